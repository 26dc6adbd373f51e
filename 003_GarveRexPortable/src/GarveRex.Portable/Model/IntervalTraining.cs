using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace GarveRex.Portable.Model
{
    /// <summary>
    /// A custom interval training of the user, stored in the IntervalTrainingDto table; its intervals are the
    /// IntervalTrainingSessionInterval rows whose TrainingSessionId is its Id.
    /// </summary>
    [Preserve(AllMembers = true)]
    [DataTable("IntervalTrainingDto")]
    public class IntervalTraining : BaseEntity, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }

        [JsonIgnore]
        public List<IntervalTrainingSessionInterval> Intervals { get; set; }

        [JsonIgnore]
        public IEnumerable<IntervalTrainingSessionInterval> OrderedIntervals
        {
            get { return Intervals.OrderBy(i => i.Order); }
        }
    }
}
