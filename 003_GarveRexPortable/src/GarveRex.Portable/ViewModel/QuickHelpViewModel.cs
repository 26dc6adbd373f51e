/*
 * Carries two flags from navigation into a help screen. Init copies them into properties the view
 * reads to choose which help to show, and GoBack closes the screen.
 */
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.ViewModel
{
    [Microsoft.WindowsAzure.MobileServices.Preserve(AllMembers = true)]
    public class QuickHelpViewModel : MvxViewModel
    {
        public void Init(bool isStandardHelp, bool isIntervalHelp)
        {
            ShowStandardHelp = isStandardHelp;
            ShowIntervalHelp = isIntervalHelp;
        }

        public bool ShowIntervalHelp { get; set; }

        public bool ShowStandardHelp { get; set; }

        public void GoBack()
        {
            Close(this);
        }
    }
}
