/*
 * Gear screen bound to a GearViewModel. It opens the add/edit dialog when the view model raises
 * its add or edit events, and gives the view model again to a dialog that Android restored. A
 * long-press on the list opens a context menu, and its delete item removes the gear that was
 * long-pressed. The only state shared between steps is that gear, which the long-press stores
 * before the menu opens.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using GarveRex.Droid.Views.Fragments;
using GarveRex.Portable.Model;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Views
{
	[Activity(Label = "Gear")]
	public class GearView : MvxFragmentActivity
	{
        /// <summary>
        /// One tag is used both to show the dialog and to find it again in OnCreate, so both places
        /// must keep the same value.
        /// </summary>
        const string addGearTag = "Add Edit Gear Dialog";
        /// <summary>
        /// Set by the long-press command just before the context menu opens, and read when delete
        /// is chosen; it stays null until the first long-press.
        /// </summary>
        private Gear _contextMenuGear;

	    public new GearViewModel ViewModel
	    {
	        get { return (GearViewModel)base.ViewModel; }
	        set { base.ViewModel = value; }
	    }

	    protected override void OnViewModelSet()
	    {
	        SetContentView(Resource.Layout.Gear_Layout);
	        ViewModel.AddGearClickedEvent += ShowAddGearDialog;
            ViewModel.EditGearClickedEvent += ShowEditGearDialog;
	    }

        private void ShowEditGearDialog(object sender, EditGearEventArgs eventArgs)
        {
            // Copies the chosen gear into the view model's dialog fields, so the shared dialog
            // opens already filled in.
            ViewModel.SetGearDialogDataAccordingToGear(eventArgs.Gear);
            var dialog = new AddEditGearDialogFragment();
            dialog.ViewModel = ViewModel;
            dialog.Show(SupportFragmentManager, addGearTag);
        }

	    private void ShowAddGearDialog(object sender, System.EventArgs eventArgs)
	    {
            // Clears the dialog fields so that adding starts empty rather than with the values of
            // the last gear edited.
            ViewModel.ResetGearDialogData();
	        var dialog = new AddEditGearDialogFragment();
	        dialog.ViewModel = ViewModel;
	        dialog.Show(SupportFragmentManager, addGearTag);
	    }


        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            // After the activity is recreated, Android restores a dialog that was open, but its
            // ViewModel property is not restored, so it is set again here; the result is null when
            // no dialog was showing.
            var dialogFragment = (AddEditGearDialogFragment)SupportFragmentManager.FindFragmentByTag(addGearTag);
            if (dialogFragment != null)
            {
                dialogFragment.ViewModel = ViewModel;
            }

            // This lookup relies on base.OnCreate having run OnViewModelSet, which sets the
            // layout.
            var gearRecyclerView = FindViewById<MvxRecyclerView>(Resource.Id.gearRecyclerView);
            RegisterForContextMenu(gearRecyclerView);
            // a recycler view gives its context menu no position: the long-pressed gear is kept for it
            gearRecyclerView.ItemLongClick = new MvxCommand<Gear>(gear =>
            {
                _contextMenuGear = gear;
                OpenContextMenu(gearRecyclerView);
            });
        }

        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            var inflater = new MenuInflater(this);
            inflater.Inflate(Resource.Menu.gear_context_menu, menu);
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            var menuItemId = item.ItemId;

            switch (menuItemId)
            {
                // Delete acts on the gear stored by the long-press; any other item goes to the
                // base handler.
                case Resource.Id.menu_delete:
                    {
                        ViewModel.DeleteGear(_contextMenuGear);
                        return true;
                    }
            }
            return base.OnContextItemSelected(item);
        }
    }
}
