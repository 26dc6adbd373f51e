/*
 * Lists interval trainings in a sectioned recycler view and shows a contextual action bar with
 * edit and delete actions while the view model reports a long-pressed item. OnViewModelSet
 * subscribes to the view model's LongItemSelectionChanged event, and ItemSelectionChanged starts
 * or finishes the action mode from it. An action click runs the matching command on
 * SelectedForEditing and then finishes the mode. OnDestroyActionMode clears the stored mode and
 * deselects the item. Each OnResume starts reloading the training data.
 */
using Android.App;
using Android.Views;
using Android.OS;
using MvvmCross.Droid.Support.V7.AppCompat;
using GarveRex.Portable.ViewModel;
using GarveRex.Portable.Model;
using Nito.AsyncEx;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Widget;
using Android.Content.PM;
using MvvmCross.Droid.Support.V7.RecyclerView;
using GarveRex.Droid.Views.Utilities;

namespace GarveRex.Droid.Views
{
    [Activity(Label = "intervals", Icon = "@drawable/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class IntervalSelectionView : MvxAppCompatActivity, ActionMode.ICallback
	{
		/// <summary>
		/// Non-null only while the contextual action bar is showing, so a second selection does not
		/// start a second mode.
		/// </summary>
		private ActionMode _actionMode;

		public new IntervalTrainingSelectionViewModel ViewModel
		{
			get
			{
				return (IntervalTrainingSelectionViewModel) base.ViewModel;
			}
			set { base.ViewModel = value; }
		}

        public Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

        protected override void OnViewModelSet()
		{
			// Long-press selection changes from the view model drive the contextual action bar
			// through ItemSelectionChanged.
			ViewModel.LongItemSelectionChanged += ItemSelectionChanged;
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.interval_training_selection_view);
			FindViewById<MvxRecyclerView>(Resource.Id.interval_trainings).Adapter = new SectionedRecyclerViewAdapter();

            var titleBarTextView = FindViewById<TextView>(Resource.Id.titleBarTextView);
            var type = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
            titleBarTextView.SetTypeface(type, TypefaceStyle.Normal);

            Toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (Toolbar != null)
            {
                // The title goes into the toolbar's own TextView because the built-in title is
                // hidden below.
                Toolbar.FindViewById<TextView>(Resource.Id.titleBarTextView).Text = Title;
                SetSupportActionBar(Toolbar);
            }

            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // The close icon stands in for the up arrow; presses on it arrive as
            // Android.Resource.Id.Home in OnOptionsItemSelected.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.icon_close);
            SupportActionBar.SetHomeButtonEnabled(false);
		}

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                ViewModel.GoBack();
                return true;
            }
            // Any other item is left unhandled.
            return false;
        }

		private void ItemSelectionChanged(object sender, bool isSelected)
		{
			if (!isSelected)
			{
				// Finish also calls OnDestroyActionMode, which clears the field and the item's
				// selection flag as well.
				if (_actionMode != null)
				{
					_actionMode.Finish();
					_actionMode = null;
				}
				return;
			}
			// A mode is already showing, so further selections reuse it.
			if (_actionMode != null)
			{
				return;
			}

			_actionMode = StartActionMode(this); //Show the toolbar
		}

		bool ActionMode.ICallback.OnActionItemClicked(ActionMode mode, IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.edit:
					// Both actions work on SelectedForEditing and are skipped silently when
					// CanExecute says no.
					if (ViewModel.EditIntervalTrainingCommand.CanExecute(ViewModel.SelectedForEditing))
					{
						ViewModel.EditIntervalTrainingCommand.Execute(ViewModel.SelectedForEditing);
					}
					break;
				case Resource.Id.delete:
					if (ViewModel.DeleteIntervalTrainingCommand.CanExecute(ViewModel.SelectedForEditing))
					{
						ViewModel.DeleteIntervalTrainingCommand.Execute(ViewModel.SelectedForEditing);
					}
					break;
			}
			// Any click, even on an unknown id, closes the bar and so deselects the item through
			// OnDestroyActionMode.
			mode.Finish(); //Finish the action.
			return true;
		}

		bool ActionMode.ICallback.OnCreateActionMode(ActionMode mode, IMenu menu)
		{
            mode.MenuInflater.Inflate(Resource.Menu.editDeleteActions, menu);
			return true;
		}

		void ActionMode.ICallback.OnDestroyActionMode(ActionMode mode)
		{
			_actionMode = null; //free the ActionMode object, so it can be reused..
			// Null when nothing was selected.
			if (ViewModel.SelectedForEditing != null)
			{
				ViewModel.SelectedForEditing.IsSelectedInList = false;
			}
		}

		bool ActionMode.ICallback.OnPrepareActionMode(ActionMode mode, IMenu menu)
		{
			// The menu never changes after creation, so false reports no update.
			return false;
		}

		protected override void OnResume()
		{
			// The load is wrapped rather than awaited, so OnResume returns at once while the data
			// loads.
			var task = NotifyTaskCompletion.Create(ViewModel.LoadIntervalTrainerData(false));

			base.OnResume();
            
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Hands permission results to the Plugin.Permissions implementation, so requests made
            // through that plugin complete.
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
	}
}
