/*
 * Hosts the diary list. On view creation it takes its view model from MainView when none was
 * given, subscribes to the model's PropertyChanged, inflates the layout with bindings, and sets up
 * a sectioned adapter with dividers. The subscription made in OnCreateView is removed in
 * OnDestroyView, so each view lifetime holds one handler. OnResume lets the view model react to a
 * unit change made while the tab was away.
 */
using System.ComponentModel;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using GarveRex.Droid.Views.Utilities;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Views.Fragments
{
    // The diary tab: the runs grouped by date; a tap opens a run, a long tap selects it for delete or export.
    [Register("garverex.droid.views.fragments.DiaryListFragment")]
    public class DiaryListFragment : MvxFragment
    {
        /// <summary>
        /// Null until ViewModel is set, either by MvvmCross or by OnCreateView below.
        /// </summary>
        public DiaryListViewModel DiaryListViewModel
        {
            get { return (DiaryListViewModel)base.ViewModel; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The cast requires the fragment to be hosted in MainView; the diary list is taken
            // from that activity's view model.
            if (DiaryListViewModel == null)
                ViewModel = (Activity as MainView).ViewModel.DiaryListViewModel;

            // Must stay paired with the removal in OnDestroyView, or each recreated view would add
            // a further handler.
            DiaryListViewModel.PropertyChanged += DiaryListViewModelPropertyChanged;

            var view = this.BindingInflate(Resource.Layout.DiaryList, null);

            var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.diary_runs);
            // The sectioned adapter shows the runs under date headings, with dividers drawn
            // between rows.
            recyclerView.Adapter = new SectionedRecyclerViewAdapter();
            recyclerView.AddItemDecoration(new SimpleDividerDecoration(Activity));

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Runs on every return to the tab, so units changed on another screen can update the
            // list.
            DiaryListViewModel.UpdateIfUnitsChanged();
        }

        public override void OnDestroyView()
        {
            // Unhooked before base, so the view model, which outlives the view, no longer holds or
            // calls this fragment.
            DiaryListViewModel.PropertyChanged -= DiaryListViewModelPropertyChanged;
            base.OnDestroyView();
        }

        // A new list of runs (after a delete or a sync) starts without a selection.
        private void DiaryListViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DiaryListViewModel.Runs))
                DiaryListViewModel.ResetSelectedRuns();
        }
    }
}
