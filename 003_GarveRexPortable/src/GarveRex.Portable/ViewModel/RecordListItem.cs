/*
 * A bindable row for a record, carrying display values and a command that opens the detail view of
 * the run with this RunId.
 */
using System;
using MvvmCross.Core.ViewModels;

namespace GarveRex.Portable.ViewModel
{
    public class RecordListItem : MvxViewModel
    {
        public int Title { get; set; }
        public double Time { get; set; }
        public DateTime Date { get; set; }
        public string RunId { get; set; }
        public double Improvement { get; set; }

        public MvxCommand _showRunForRecordCommand;
        public MvxCommand ShowRunForRecordCommand
        {
            get
            {
                // Created once on first access; RunId is taken at execution time.
                return _showRunForRecordCommand ?? (_showRunForRecordCommand = new MvxCommand (() => ShowViewModel<RunDetailViewModel> (new { id = RunId })));
            }
        }
    }
}
