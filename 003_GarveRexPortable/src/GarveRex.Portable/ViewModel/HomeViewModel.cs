/*
 * Builds the home screen's feed of cards and exposes commands that open run screens. The
 * constructor stores the three services it is given and fills HomeFeedItems in a fixed order:
 * welcome, feedback, feature-and-social, then tips. The feature-and-social card is also kept in a
 * field, so RandomizeCardContents can re-pick its content in place. The write-only FirstName
 * property finds the welcome card in the feed and sets its name. Each command is built on first
 * access and then reused.
 */
using MvvmCross.Core.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.ViewModel.HomeFeed;
using GarveRex.Portable.ViewModel.Utilities;

namespace GarveRex.Portable.ViewModel
{
    [Microsoft.WindowsAzure.MobileServices.Preserve(AllMembers = true)]
    public class HomeViewModel : MvxViewModel
    {
        private IUtilityService _utilityService;
        private IAzureMobileClientService _azureService;
        private IPopupService _popupService;
        /// <summary>
        /// This is the same instance as the third feed item, so changes made through this field
        /// show in HomeFeedItems.
        /// </summary>
        private readonly FeatureAndSocialHomeFeedItemViewModel _featureSocialCards;

        public HomeViewModel(IUtilityService utilityService, IAzureMobileClientService azureService, IPopupService popupService) : base()
        {
            _utilityService = utilityService;
            _azureService = azureService;
            _popupService = popupService;

            // Setup any dynamic Home Feed content that we will use
            _featureSocialCards = new FeatureAndSocialHomeFeedItemViewModel();

            // Add the Home Feed items
            var feedCollection = new ObservableCollection<HomeFeedItemBase>();
            feedCollection.Add(new WelcomeFeedItemViewModel());
            feedCollection.Add(new FeedbackFeedItemViewModel());
            feedCollection.Add(_featureSocialCards);
            feedCollection.Add(new TipsFeedItemViewModel());
            HomeFeedItems = feedCollection;
        }

        // Non-MvvmCross properties

        /// <summary>
        /// A range of cards that will be shown on the home screen.
        /// </summary>
        public ObservableCollection<HomeFeedItemBase> HomeFeedItems { get; private set; }

        /// <summary>
        /// The user first name,
        /// </summary>
        public string FirstName
        {
            set
            {
                // Searches by type rather than by position, so it does not depend on the feed
                // order; the first match wins.
                var welcomeCard = HomeFeedItems.FirstOrDefault(i => i is WelcomeFeedItemViewModel) as WelcomeFeedItemViewModel;
                // If no welcome card is found, the value is dropped without error.
                if (welcomeCard == null) { return; }

                welcomeCard.Name = value;
            }
        }

        /// <summary>
        /// Can be used after a get back button to prevent the same card contents from being displayed again
        /// </summary>
        public void RandomizeCardContents()
        {
            // Both calls act on the card already in the feed rather than on a new one.
            _featureSocialCards.ChooseRandomSocialAction();
            _featureSocialCards.ChooseRandomFeature();
        }

        // Commands

        private MvxCommand _beginRunCommand;
        public MvxCommand BeginRunCommand
        {
            get
            {
                // The ?? with assignment builds the command once and returns that same instance on
                // later reads.
                return _beginRunCommand ?? (_beginRunCommand = new MvxCommand(() =>
                {
                    // No parameter bundle is passed; the presentation bundle carries SelectedView
                    // set to StandardRunView.
                    ShowViewModel<TrackNewRunViewModel>((IMvxBundle)null, NavigationHelper.CreatePresentationBundle("SelectedView", "StandardRunView"));
                    Close(this);
                }));
            }
        }

        private MvxCommand _pacerRunCommand;
        public MvxCommand PacerRunCommand
        {
            get
            {
                return _pacerRunCommand ?? (_pacerRunCommand = new MvxCommand(() =>
                {
                    // Unlike the other two commands, this one does not call Close, so the home
                    // view model is not closed here.
                    ShowViewModel<PacerSetupViewModel>();
                }));
            }
        }

        private MvxCommand _intervalRunCommand;
        public MvxCommand IntervalRunCommand
        {
            get
            {
                return _intervalRunCommand ?? (_intervalRunCommand = new MvxCommand(() =>
                {
                    ShowViewModel<IntervalTrainingSelectionViewModel>();
                    Close(this);
                }));
            }
        }
    }
}
