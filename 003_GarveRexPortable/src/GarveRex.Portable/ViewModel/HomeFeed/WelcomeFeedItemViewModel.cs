/*
 * Produces the greeting card at the top of the home feed: a random short greeting, optionally
 * followed by the user's name, plus a fixed message and icon.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.ViewModel.HomeFeed
{
	public class WelcomeFeedItemViewModel : FullWidthFeedItemBase
    {
        private string[] WelcomeTitleStrings = new[]
        {
            "Hello",
            "Hi",
            "Hey"
        };

        private string _name;

        public WelcomeFeedItemViewModel()
        {
            // Runs while Name is still null, so the first title is the greeting alone.
            SetupTitle();
            SetupMessage();
            IconPath = "ic_home_welcome_shoe";
        }

        public string Name
        {
            get { return _name; }
            // Setting a new name reruns SetupTitle, so the greeting word may change as well as the
            // name.
            set
            {
                if (_name == value)
                {
                    return;
                }
                _name = value;
                RaisePropertyChanged(() => Name);
                SetupTitle();
            }
        }

        /// <summary>
        /// With Name set, a pick of "Hi" gives "Hi " followed by the name. With a null or empty
        /// Name the greeting stands alone. The title color is reassigned on every call.
        /// </summary>
        private void SetupTitle()
        {
            var r = new Random();
            var titleNoName = WelcomeTitleStrings[r.Next(WelcomeTitleStrings.Length)];
            if (!string.IsNullOrEmpty(Name))
            {
                Title = string.Format("{0} {1}", titleNoName, Name);
            }
            else
            {
                Title = titleNoName;
            }
            TitleColor = new MvxColor(4278238419u);
        }

        private void SetupMessage()
        {
            Message = "Thank you for testing. Enjoy your run today.";
        }

        /// <summary>
        /// Neither command is ever assigned, so both stay null.
        /// </summary>
        public override MvxCommand LeftButtonCommand { get; }

        public override MvxCommand RightButtonCommand { get; }
    }
}
