/*
 * Wraps a Gear model with a selectable flag for data binding, and raises PropertyChanged whenever
 * IsSelected is assigned so that a bound list can show the selection.
 */
using System.ComponentModel;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.ViewModel
{
    [Microsoft.WindowsAzure.MobileServices.Preserve(AllMembers = true)]
    public class GearForViewModel : INotifyPropertyChanged
    {
        public Gear Gear { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                this._isSelected = value;
                // Raises the event on every assignment, even when the value has not changed.
                this.NotifyPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
