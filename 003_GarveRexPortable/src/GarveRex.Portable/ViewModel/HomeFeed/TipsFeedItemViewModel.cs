/*
 * Provides the tips card of the home feed: a fixed list of help topics shown one at a time, with
 * the topic title as the message and its explanation as the expandable text. The constructor sets
 * the labels and icon and then calls SetupHelpItems, which fills the list and starts at a random
 * topic. The PREV and NEXT commands move a shared index through the list with wrap-around. Each
 * move copies the new topic into Message and FullText, so the index and the displayed text always
 * move together.
 */
using System;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.ViewModel.HomeFeed
{
	public class TipsFeedItemViewModel : FullWidthFeedItemBase
    {
        /// <summary>
        /// Eleven topics in display order. PREV and NEXT step through them by position.
        /// </summary>
        private List<HelpItem> _helpItems;
        /// <summary>
        /// Position of the topic currently shown. The wrap checks in both commands keep it between
        /// 0 and _helpItems.Count - 1.
        /// </summary>
        private int _helpItemIndex;
        private MvxCommand _previousButtonCommand;
        private MvxCommand _nextButtonCommand;

        /// <summary>
        /// The labels and flags are fixed here; the text on show comes only from SetupHelpItems,
        /// called at the end.
        /// </summary>
        public TipsFeedItemViewModel()
        {
            Title = "Did you know?";

            LeftButtonText = "PREV";
            RightButtonText = "NEXT";
            ShowLeftButton = true;
            ShowRightButton = true;
            ShowExpander = true;

            IconPath = "ic_home_tips_bulb";
            SetupHelpItems();
        }

        /// <summary>
        /// Public and repeatable: each call rebuilds the list and jumps to a new random topic. The
        /// cached PREV and NEXT commands use the new list because they read _helpItems when they
        /// run.
        /// </summary>
        public void SetupHelpItems()
        {
            _helpItems = new List<HelpItem>
            {
                new HelpItem()
                {
                    Title = "TRACKING A RUN",
                    Explanation = "Navigate to the run screen by tapping the play button located in the lower right corner of the start screen. Choose from the selection of run types (from top to bottom: logging an untracked run, starting an interval training, starting a paced run or starting a regular tracked run). \n \nOn the run screen, the red location icon marks your starting position, the circular marker your current position. \n \nFrom the run screen, there are two easy ways to start tracking your run: you can use the auto-start feature and just get running or hit the play button on the run screen to activate tracking manually. \n \nTo auto-start, simply start moving above your usual walking speed. GarveRex will detect your movement and automatically start tracking your run. In the settings, you can choose between three different walking speeds to determine when the app should start tracking your movements. \n \nIf you prefer to activate tracking manually or are using GarveRex to track your walk, you can also tap the play button on the run screen and tracking will start immediately."
                },
                new HelpItem()
                {
                    Title = "STOP OR PAUSE TRACKING",
                    Explanation = "Tapping the back button or the pause button on the run screen will pause your run and take you to the tracking paused screen. \n \nHere, you have the options to save your run, discard it, or continue tracking your run. You will find links to the quick help and quick settings pages as well. Saving the run will take you to the diary entry page of your run."
                },
                new HelpItem()
                {
                    Title = "DURING YOUR RUN",
                    Explanation = "You will see your pace, distance, last split, and total time on the purple information bars. Tap the white quick settings button to manage your voice notifications and change units to metric or imperial."
                },
                new HelpItem()
                {
                    Title =  "STEP COUNT AND STRIDE RATE",
                    Explanation = "Step counting and stride rate is only available for devices with motion sensors. For most accurate results, wear your phone on your body or in a pocket, not in a sports armband. To compare your stride rate of different shoes, use the gear tracking feature."
                },
                new HelpItem()
                {
                    Title = "HEART RATE MONITOR SUPPORT",
                    Explanation = "GarveRex supports Bluetooth 4.0 (BT LE/Smart) heart rate monitors. We have verified support for a number of heart rate monitors."
                },
                new HelpItem()
                {
                    Title = "LOGGING AN UNTRACKED RUN",
                    Explanation = "If you wish to add a treadmill or indoors run manually, just tap the play button on the start page and choose the top most option - log run. Please note that only tracked runs are factored into the records."
                },
               new HelpItem()
                {
                    Title = "INTERVALS",
                    Explanation = "Access the interval feature by tapping the play button from the start page, then choosing the interval option from the list. GarveRex provides you with 4 preset interval trainings for different skill levels. You can easily add a customized training by tapping the “+” button. Intervals can be time or distance based. \n \nDuring the interval workout, voice feedback keeps you informed about your progress and performance. Please note that in areas with poor GPS reception it may not be possible to measure your speed/pace to sufficient accuracy and as a result voice notifications may not correctly reflect your performance."
                },
                new HelpItem()
                {
                    Title =  "PACER",
                    Explanation = "Use the pacer to maintain a constant pace throughout your run, when attempting to set a new personal best or during a race for example. \n \nVoice notifications will coach you through your run. You can also enable “negative splits”, meaning that your speed increases throughout your run. This technique, if employed correctly, conserves energy for the latter parts of a race for improved race times. You can see a list of your splits before the run by tapping the icon on the top."
                },
                new HelpItem()
                {
                    Title =  "SYNCRONISING RUNS",
                    Explanation = "When logged in via Facebook, the sync feature will automatically back up your runs, notes, and gear but not your personal information (height, weight, age, gender) on our remote server. Syncronising ensures that you can access run data from different devices or recover data after loss of your phone. \n \nThis feature will only work if logged in with your Facebook account. You can disable the feature in the settings - sync but please note that if you do not backup your runs they will only be stored on your device and loss of the device will result in loss of data."
                },
                new HelpItem()
                {
                    Title =  "GPX IMPORT AND EXPORT",
                    Explanation = "GarveRex gives you the option to import your runs from other running apps to consolidate them with your GarveRex runs. \n \nTo import runs into GarveRex, simply email yourself the GPX file as attachment. Open the email app on the phone, download the attachment and tap it. Select GarveRex and the app will open and import your file. \n \nYou can also export GPX files of your runs. To export runs as GPX, navigate to the diary on the main page and tap and hold the run you would like to export. The app bar will turn grey and display an export icon. You can also select multiple runs for export by tapping and holding any number of other runs. The exported runs will be emailed to an address of your choice (you can set up or change the email address in settings - sync). \n \nPlease note that your notes and weather data will not be exported when using the GPX export feature."
                },
                new HelpItem()
                {
                    Title = "TRACK AND LAP RECOGNITION",
                    Explanation = "GarveRex recognizes tracks you have run (and named) before and automatically labels them. It also recognizes when you run laps and gives you lap splits and fastest lap records. Note that a track containing laps will be labeled with the lap name and not be given a distinct track name as long as the laps make up a significant portion of the overall track."
                }
            };
            // Random.Next(11) gives a start index from 0 to 10, so the first topic shown varies
            // between instances.
            var r = new Random();
            _helpItemIndex = r.Next(_helpItems.Count);
            Message = _helpItems[_helpItemIndex].Title;
            FullText = _helpItems[_helpItemIndex].Explanation;
        }

        /// <summary>
        /// PREV command, created once on first read and then reused.
        /// </summary>
        public override MvxCommand LeftButtonCommand
        {
            get
            {
                return _previousButtonCommand
                       ?? (_previousButtonCommand = new MvxCommand(() =>
                       {
                           // Decrement, then wrap. At index 0 the value becomes -1 and is reset to
                           // Count - 1, so with 11 topics, PREV from the first topic shows the
                           // eleventh.
                           _helpItemIndex--;
                           if (_helpItemIndex < 0)
                           {
                               _helpItemIndex = _helpItems.Count - 1;
                           }
                           // Title and explanation are written together, so the collapsed message
                           // and the expanded text never show different topics.
                           Message = _helpItems[_helpItemIndex].Title;
                           FullText = _helpItems[_helpItemIndex].Explanation;
                       }));
            }
        }

        /// <summary>
        /// NEXT command, also created once and cached.
        /// </summary>
        public override MvxCommand RightButtonCommand
        {
            get
            {
                return _nextButtonCommand ?? (_nextButtonCommand = new MvxCommand(() =>
                {
                    // Increment, then wrap. From index 10 the value becomes 11, which equals
                    // Count, so it resets to 0 and the first topic is shown again.
                    _helpItemIndex++;
                    if (_helpItemIndex >= _helpItems.Count)
                    {
                        _helpItemIndex = 0;
                    }
                    // Same paired update as PREV, keeping Message and FullText on the same topic.
                    Message = _helpItems[_helpItemIndex].Title;
                    FullText = _helpItems[_helpItemIndex].Explanation;
                }));
            }
        }
    }
}
