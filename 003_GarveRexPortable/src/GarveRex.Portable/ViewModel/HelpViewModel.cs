/*
 * Holds no state; its only action, GoBack, closes this view model through MvvmCross's Close.
 */
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;
using GarveRex.Portable.ViewModel.Utilities;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.ViewModel
{
    [Microsoft.WindowsAzure.MobileServices.Preserve(AllMembers = true)]
    public class HelpViewModel : MvxViewModel
    {
        public void GoBack()
        {
            Close(this);
        }
    }
}
