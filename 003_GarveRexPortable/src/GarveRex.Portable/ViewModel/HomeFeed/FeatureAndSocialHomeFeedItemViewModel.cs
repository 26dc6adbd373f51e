/*
 * Supplies one home-feed item made of two half-width cards: the left card shows a randomly chosen
 * in-app feature and the right card a randomly chosen social action. The constructor resolves the
 * utility and sync services and builds both card pools. ChooseRandomFeature and
 * ChooseRandomSocialAction then copy one card's title, colors, icon and tap command into the base
 * class's left or right properties. Until those methods are called, the tap commands fall back to
 * fixed defaults and the other card properties keep their defaults. The challenge card builds its
 * share text from a random synced record, or uses a generic invitation when there are no records.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarveRex.Portable.Converter;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.ViewModel.HomeFeed
{
	public class FeatureAndSocialHomeFeedItemViewModel : TwoHalfWidthFeedItemBase
    {
        /// <summary>
        /// Left-side pool of three entries, so the random index in ChooseRandomFeature is 0, 1 or
        /// 2.
        /// </summary>
        private List<ActionCard> _appFeatures;
        /// <summary>
        /// Right-side pool of four entries. Each one opens an external page or hands text to
        /// ShareTask instead of navigating inside the app.
        /// </summary>
        private List<ActionCard> _socialActions;
        private readonly IUtilityService _utilityService;
        private readonly IAzureMobileClientService _azureService;
        /// <summary>
        /// Backing fields for the tap commands. The ChooseRandom methods overwrite them directly
        /// because the overridden properties are get-only.
        /// </summary>
        private MvxCommand _leftCardTapCommand;
        private MvxCommand _rightCardTapCommand;
        
        public FeatureAndSocialHomeFeedItemViewModel()
        {
            // Resolved from the MvvmCross container. The social card commands read these fields
            // when they run, not when they are built.
            _utilityService = Mvx.Resolve<IUtilityService>();
            _azureService = Mvx.Resolve<IAzureMobileClientService>();
            PopulateActionCards();
        }

        /// <summary>
        /// Builds both card pools. Each card's Action is a ready command, so picking a card later
        /// only needs to copy the command reference.
        /// </summary>
        private void PopulateActionCards()
        {
            _appFeatures = new List<ActionCard>
            {
                new ActionCard()
                {
                    Title = "Tried out an interval training?",
                    IconPath = "ic_home_feature_intervals",
                    BackgroundColor = new MvxColor(4288407651u),
                    Action =
                        new MvxCommand(
                            () =>
                            {
                                ShowViewModel<IntervalTrainingSelectionViewModel>();
                            })
                },

                new ActionCard()
                {
                    Title = "How about a paced run today?",
                    IconPath = "ic_home_feature_pacer",
                    BackgroundColor = new MvxColor(4284600045u),
                    Action = new MvxCommand(() => ShowViewModel<PacerSetupViewModel>())
                },

                new ActionCard()
                {
                    Title = "Forgot phone? Log a run!",
                    IconPath = "ic_home_feature_log_run",
                    BackgroundColor = new MvxColor(4294427230u),
                    Action = new MvxCommand(() => ShowViewModel<LogRunViewModel>())
                }
            };

            _socialActions = new List<ActionCard>
            {
                new ActionCard()
                {
                    Title = "Like us on Facebook",
                    IconPath = "ic_home_social_fb",
                    BackgroundColor = new MvxColor(UInt32.MaxValue),
                    TitleColor = new MvxColor(3724541952u),
                    Action = new MvxCommand(() => _utilityService.OpenUrl("https://www.facebook.com/examplerunningapp/"))
                },
                
                new ActionCard()
                {
                    Title = "Follow us on Twitter",
                    IconPath = "ic_home_social_twitter_whitebird",
                    BackgroundColor = new MvxColor(UInt32.MaxValue),
                    TitleColor = new MvxColor(3724541952u),
                    Action = new MvxCommand(() => _utilityService.OpenUrl("https://twitter.com/examplerunningapp"))
                },
                
                new ActionCard()
                {
                    Title = "#garverexapp on Instagram",
                    IconPath = "ic_home_social_instagram",
                    BackgroundColor = new MvxColor(UInt32.MaxValue),
                    TitleColor = new MvxColor(3724541952u),
                    Action = new MvxCommand(() => _utilityService.OpenUrl("https://www.instagram.com/explore/tags/garverexapp/"))
                },
                
                new ActionCard()
                {
                    Title = "Challenge friends",
                    IconPath = "ic_home_social_challenge",
                    BackgroundColor = new MvxColor(UInt32.MaxValue),
                    TitleColor = new MvxColor(3724541952u),
                    Action = new MvxCommand(async () =>
                    {
                        // The share text may need a remote fetch, so the command awaits it before
                        // passing it to ShareTask as plain text.
                        var shareMessage = await ChallengeFriends();
                        _utilityService.ShareTask(shareMessage, "Challenge friends", "text/plain");
                    })
                },
            };
        }

	    /// <summary>
	    /// Picks an index with Random.Next(Count), which yields 0 to Count - 1, and copies that
	    /// card into the left-side properties. LeftCardTapCommand has no setter, so the field is
	    /// replaced and the change is raised by hand. Without that, a bound view would keep the old
	    /// command.
	    /// </summary>
	    public void ChooseRandomFeature()
	    {
	        var r = new Random();
	        var randomAppFeature = _appFeatures[r.Next(_appFeatures.Count)];
            LeftBackgroundColor = randomAppFeature.BackgroundColor;
            LeftTitle = randomAppFeature.Title;
            // If the card has no title color, null is passed on and the base getter falls back to
            // its default color.
            LeftTitleColor = randomAppFeature.TitleColor;
	        _leftCardTapCommand = randomAppFeature.Action;
	        RaisePropertyChanged(() => LeftCardTapCommand);
	        LeftIcon = randomAppFeature.IconPath;
	    }

        /// <summary>
        /// Same steps as ChooseRandomFeature for the right side, drawing from the four social
        /// cards.
        /// </summary>
        public void ChooseRandomSocialAction()
        {
            var r = new Random();
            var randomSocialAction = _socialActions[r.Next(_socialActions.Count)];
            RightBackgroundColor = randomSocialAction.BackgroundColor;
            RightTitle = randomSocialAction.Title;
            RightTitleColor = randomSocialAction.TitleColor;
            _rightCardTapCommand = randomSocialAction.Action;
            RaisePropertyChanged(() => RightCardTapCommand);
            RightIcon = randomSocialAction.IconPath;
        }
        /// <summary>
        /// Before ChooseRandomFeature runs, a tap opens interval training selection. This default
        /// is created once and then replaced by any random pick.
        /// </summary>
        public override MvxCommand LeftCardTapCommand
        {
            get
            {
                return _leftCardTapCommand ?? (_leftCardTapCommand = new MvxCommand(() => ShowViewModel<IntervalTrainingSelectionViewModel>()));
            }
        }

        /// <summary>
        /// The default right tap navigates to pacer setup until ChooseRandomSocialAction installs a
        /// social card's command.
        /// </summary>
        public override MvxCommand RightCardTapCommand
        {
            get
            {
                return _rightCardTapCommand ?? (_rightCardTapCommand = new MvxCommand(() => ShowViewModel<PacerSetupViewModel>()));
            }
        }

        /// <summary>
        /// Builds the share text for the challenge card. A null or empty synced record list gives
        /// the generic invitation. Otherwise one record is picked at random and its time and
        /// distance are put into the message.
        /// </summary>
        private async Task<string> ChallengeFriends()
        {
            var message = string.Empty;
            var syncedRecords = await _azureService.GetSyncedTableListAsync<Record>();
            if (syncedRecords != null && syncedRecords.Count > 0)
            {
                var r = new Random();
                var randomRecord = syncedRecords[r.Next(syncedRecords.Count)];
                var timespanConverter = new SecondsToHrMinSecConverter();
                // Time is rounded to whole seconds before it is formatted with the "medium"
                // converter parameter; for example, 1234.6 becomes 1235.
                var time = timespanConverter.Convert(Math.Round(randomRecord.Time), null, "medium",
                    System.Globalization.CultureInfo.CurrentCulture);
                var distance = LengthConverter.DistanceToDescription(randomRecord.Distance, true);
                message = string.Format(
                    "My {0} record with #garverexapp is {1}. Try to beat that! Download app at http://www.runningapp.example",
                    distance, time);
            }
            else
            {
                message =
                    "Let's see who can run faster! Download #garverexapp at http://www.runningapp.example and show how fast you really are!";
            }
            return message;
        }
    }
}
