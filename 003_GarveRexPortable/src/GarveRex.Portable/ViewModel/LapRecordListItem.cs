/*
 * A bindable row for a lap record, holding display values and a command that opens the detail view
 * of the run given by RunId.
 */
using System;
using MvvmCross.Core.ViewModels;

namespace GarveRex.Portable.ViewModel
{
    public class LapRecordListItem : MvxViewModel
    {
        public string Name { get; set; }
        public double Time { get; set; }
        public int Orientation { get; set; }
        public string RunId { get; set; }
        public double Improvement { get; set; }
        public DateTime? Date { get; set; }

        public MvxCommand _showRunForTrackRecordCommand;
        public MvxCommand ShowRunForTrackRecordCommand
        {
            get
            {
                // Built on first read and reused; RunId is read when the command runs, not when it
                // is built.
                return _showRunForTrackRecordCommand ?? (_showRunForTrackRecordCommand = new MvxCommand (() => ShowViewModel<RunDetailViewModel> (new { id = RunId })));
            }
        }
    }
}
