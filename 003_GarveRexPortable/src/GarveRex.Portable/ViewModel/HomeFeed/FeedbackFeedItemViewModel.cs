/*
 * Defines the feed card that shows release notes with an expander and a single left button, which
 * starts a feedback email through the utility service.
 */
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.ViewModel.HomeFeed
{
    [Preserve(AllMembers = true)]
	public class FeedbackFeedItemViewModel : FullWidthFeedItemBase
    {
        private IUtilityService _utilityService;
        private MvxCommand _sendEmailCommand;

        public FeedbackFeedItemViewModel()
        {
            _utilityService = Mvx.Resolve<IUtilityService>();
            Title = string.Format("What's new in {0}", "v1.08b");
            Message = "Bug fixes";
            FullText = "- Fixed a bug with excluded records\n- Fixed a sync bug\n- New duration picker";

            ShowExpander = true;
            ShowLeftButton = true;
            LeftButtonText = "SEND FEEDBACK";

            IconPath = "ic_home_feedback_paintroll";
        }

        /// <summary>
        /// Created on first read and cached, so bindings reuse one command instance.
        /// </summary>
        public override MvxCommand LeftButtonCommand
        {
            get
            {
                return _sendEmailCommand ?? (_sendEmailCommand = new MvxCommand(() =>
                {
                    _utilityService.SendEmail("support@runningapp.example", "GarveRex Feedback");
                }));
            }
        }

        /// <summary>
        /// Returns null; the constructor enables only the left button.
        /// </summary>
        public override MvxCommand RightButtonCommand
        {
            get { return null; }
        }
    }
}
