/*
 * View item for a pivot of split lists, holding a name, a heart-rate column flag and a list of
 * split groups. Only Visibility raises a change notification. The other members are plain
 * auto-properties, so changing them after binding does not refresh views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GarveRex.Portable.Model
{
    public class SplitsPivotListItem : INotifyPropertyChanged
    {
        private bool _visibility;

        public SplitsPivotListItem() { }

        public string SplitName { get; set; }
        public bool ShowHeartRateColumn { get; set; }
        public List<SplitGroup> SplitList { get; set; }

        public bool Visibility
        {
            get { return _visibility; }
            set { _visibility = value; NotifyPropertyChanged("Visibility"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so one removed in between can't
        /// cause a null reference.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler propertyChangedHandler = PropertyChanged;
            if (propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
