/*
 * Chooses the first screen: if HasBeenLaunchedSetting is set, it requests a sync and opens
 * MainViewModel; otherwise it opens LoginViewModel.
 */
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.ViewModel.Utilities
{
    public class CustomAppStart
        : MvxNavigatingObject
        , IMvxAppStart
    {
        public void Start(object hint = null)
        {
			if (Globals.Settings.HasBeenLaunchedSetting)
			{
				Globals.Settings.SyncNowSetting = true;
				ShowViewModel<MainViewModel>();
			}
			else
			{
				ShowViewModel<LoginViewModel>();
            }
		}
    }
}
