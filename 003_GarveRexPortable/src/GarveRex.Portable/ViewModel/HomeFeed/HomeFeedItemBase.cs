/*
 * Base view model for every home-feed item. It holds the title and icon path shared by all items
 * and raises a change notification when either one changes.
 */
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;

namespace GarveRex.Portable.ViewModel.HomeFeed
{
    [Preserve(AllMembers = true)]
	public abstract class HomeFeedItemBase : MvxViewModel
    {
        private string _title;
        private string _iconPath;

        public string Title
        {
            get { return _title; }
            // Assigning an equal value returns early, so bindings are notified only on real
            // changes. IconPath follows the same rule.
            set
            {
                if (_title == value)
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string IconPath
        {
            get { return _iconPath; }
            set
            {
                if (_iconPath == value)
                {
                    return;
                }

                _iconPath = value;
                RaisePropertyChanged(() => IconPath);
            }
        }
    }
}
