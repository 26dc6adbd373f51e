/*
 * Shows the gear list and turns GearViewModel events into UI. The add event opens the gear type
 * chooser, edit opens the edit dialog, delete asks for confirmation, share sends text through the
 * system chooser, and a list item click opens the gear menu. Every dialog fragment shown here gets
 * this fragment's own view model, so their bindings and commands act on the same state. Handlers
 * are attached in OnCreateView and detached in OnDestroyView, and the list reloads on each resume.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Nito.AsyncEx;
using GarveRex.Droid.Views.Utilities;
using GarveRex.Portable.Converter;
using GarveRex.Portable.Model;
using GarveRex.Portable.ViewModel;
using Android.Runtime;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Views.Fragments
{
    [Register("garverex.droid.views.fragments.GearFragment")]
    public class GearFragment : MvxFragment
    {
		/// <summary>
		/// Set in OnAttach and used to reach the support fragment manager when the edit and menu
		/// dialogs are shown.
		/// </summary>
		private MvxAppCompatActivity _context;
        /// <summary>
        /// Tags under which each dialog fragment is added to the fragment manager.
        /// </summary>
        private const string addGearTag = "Add Gear Dialog";
        private const string editGearTag = "Edit Gear Dialog";
        private const string gearMenuTag = "gear menu dialog";

        public GearViewModel GearViewModel
        {
            get { return (GearViewModel)base.ViewModel; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // When no view model was assigned, the fragment takes the GearViewModel from its
            // MainView host, so the activity must be a MainView or this line throws.
            if (GearViewModel == null)
                ViewModel = (Activity as MainView).ViewModel.GearViewModel;

            // Each subscription here has a matching removal in OnDestroyView. Without it, a
            // rebuilt view would add a second handler and every dialog would open twice.
            GearViewModel.AddGearClickedEvent += ShowAddGearDialog;
            GearViewModel.EditGearClickedEvent += ShowEditGearDialog;
            GearViewModel.DeleteGearClickedEvent += ShowDeleteDialog;
            GearViewModel.ShareGearClickedEvent += ShareGear;
            GearViewModel.GearListItemClicked += ShowGearMenu;

            var view = this.BindingInflate(Resource.Layout.gearfragment, null);

            var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.GearListView);
            // Draws a divider under each visible row of the list.
            recyclerView.AddItemDecoration(new SimpleDividerDecoration(Activity));

            return view;
        }

		public override async void OnResume()
		{
			base.OnResume();

			// Reloads the gear items on every resume, so changes made elsewhere appear when the
			// user returns.
			await GearViewModel.RefreshGearItems();
		}

		private void ShareGear(object sender, EditGearEventArgs e)
		{
			var lengthConverter = new LengthConverter();
			var stringToShare = string.Format("I ran a total of {0} with my {1}.",
				lengthConverter.Convert(e.Gear.Mileage, null, "rounddown2unit", System.Globalization.CultureInfo.CurrentCulture),
				e.Gear.Name);

			Intent sendIntent = new Intent();
			sendIntent.SetAction(Intent.ActionSend);

			sendIntent.SetType("text/plain");
			sendIntent.PutExtra(Intent.ExtraText, stringToShare);
			// The chooser, titled with the gear's name, lets the user pick any app that accepts
			// plain text.
			StartActivity(Intent.CreateChooser(sendIntent, $"Share {e.Gear.Name}"));
		}

        public override void OnDestroyView()
        {
            GearViewModel.AddGearClickedEvent -= ShowAddGearDialog;
            GearViewModel.EditGearClickedEvent -= ShowEditGearDialog;
            GearViewModel.DeleteGearClickedEvent -= ShowDeleteDialog;
            GearViewModel.ShareGearClickedEvent -= ShareGear;
            GearViewModel.GearListItemClicked -= ShowGearMenu;
            base.OnDestroyView();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        private void ShowDeleteDialog(object sender, EditGearEventArgs e)
        {
            // Builds and shows the dialog on the UI thread, whichever thread raised the event.
            Activity.RunOnUiThread(() =>
            {
                var deleteDialog = new AlertDialog.Builder(Activity);
                deleteDialog.SetTitle("Delete gear?");
                deleteDialog.SetMessage($"Would you like to delete {e.Gear.Name}?");
                deleteDialog.SetPositiveButton("delete", delegate (object o, DialogClickEventArgs args)
                {
                    // Only the delete button removes the gear, and cancel closes the dialog with
                    // no other effect.
                    GearViewModel.DeleteGear(e.Gear);
                });
                deleteDialog.SetNegativeButton("cancel", delegate (object o, DialogClickEventArgs args) { });
                deleteDialog.Create().Show();
            });
        }

        private void ShowGearMenu(object sender, EventArgs eventArgs)
        {
            GearMenuDialogFragment gearMenuDialog = new GearMenuDialogFragment()
            {
                ViewModel = ViewModel
            };
            gearMenuDialog.Show(_context.SupportFragmentManager, gearMenuTag);
        }

        private void ShowEditGearDialog(object sender, EditGearEventArgs eventArgs)
        {
            //set the dialogs textbox texts to the gear data
            GearViewModel.SetGearDialogDataAccordingToGear(eventArgs.Gear);
            AddEditGearDialogFragment editGearDialog = new AddEditGearDialogFragment()
            {
                ViewModel = ViewModel
            };
            editGearDialog.Show(_context.SupportFragmentManager, editGearTag);
        }

        private void ShowAddGearDialog(object sender, EventArgs eventArgs)
        {
            // Clears the dialog data first, so fields left from an earlier edit do not show when
            // new gear is added.
            GearViewModel.ResetGearDialogData();
            ChooseGearDialogFragment chooseGearDialog = new ChooseGearDialogFragment()
            {
                ViewModel = ViewModel
            };
            chooseGearDialog.Show(Activity.SupportFragmentManager, addGearTag);
        }

        public override void OnAttach(Activity activity)
        {
            _context = (MvxAppCompatActivity)activity;
            base.OnAttach(activity);
        }
    }
}
