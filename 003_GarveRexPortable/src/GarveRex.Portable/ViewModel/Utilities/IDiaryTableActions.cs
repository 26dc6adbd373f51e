namespace GarveRex.Portable.ViewModel.Utilities
{
   /// <summary>
    /// Interface for rows on a table that respond to user actions of either remove row (on iOS, swipe left) or share (swipe right).
    /// </summary>
    public interface IDiaryTableActions
    {
        /// <summary>
        /// Has the same remove and share commands as ITableActions but no EditRowCommand; the two
        /// interfaces are unrelated types.
        /// </summary>
        System.Windows.Input.ICommand RemoveRowCommand { get; }
        System.Windows.Input.ICommand ShareRowCommand { get; }
    }
}
