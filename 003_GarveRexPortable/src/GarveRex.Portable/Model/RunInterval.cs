/*
 * A data-table entity, stored as RunIntervalDto by the Azure Mobile Services client, that holds
 * one interval linked to a parent run id, with start, end, duration, pace and optional time and
 * distance, and raises PropertyChanged when a property changes.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System.ComponentModel;

namespace GarveRex.Portable.Model
{
    [DataTableAttribute("RunIntervalDto")]
    public class RunInterval : BaseEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// Internal, so code in the same assembly can set the run id directly, which skips the
        /// notification that the RunId setter raises.
        /// </summary>
        internal string _runId;
        public RunInterval()
        {

        }

        /// <summary>
        /// Relation to parent Run
        /// </summary>
        public string RunId
        {
            get { return _runId; }
            set
            {
                // Comparing first stops a repeated assignment from raising an event; every setter
                // below follows this pattern.
                if (_runId != value)
                {
                    _runId = value;
                    NotifyPropertyChanged("RunId");
                }
            }
        }

        double _start;
        /// <summary>
        /// Json.NET skips Start when it serializes or deserializes this object, so unlike End,
        /// Duration and Pace it stays a local value.
        /// </summary>
        [JsonIgnore]
        public double Start
        {
            get { return _start; }
            set
            {
                // NaN never equals itself, so assigning NaN raises the event every time.
                if (_start != value)
                {
                    _start = value;
                    NotifyPropertyChanged("Start");
                }
            }
        }
        double _end;
        public double End
        {
            get { return _end; }
            set
            {
                if (_end != value)
                {
                    _end = value;
                    NotifyPropertyChanged("End");
                }
            }
        }
        double _duration;
        public double Duration
        {
            get { return _duration; }
            set
            {
                if(_duration != value)
                {
                    _duration = value;
                    NotifyPropertyChanged("Duration");
                }
            }
        }
        double _pace;
        public double Pace
        {
            get { return _pace; }
            set
            {
                if(_pace != value)
                {
                    _pace = value;
                    NotifyPropertyChanged("Pace");
                }
            }
        }
        double? _time;
        public double? Time
        {
            get { return _time; }
            set
            {
                // Nullable comparison treats null and null as equal, so nothing is raised, while a
                // change from null to a number or back raises Time.
                if(_time != value)
                {
                    _time = value;
                    NotifyPropertyChanged("Time");
                }
            }
        }
        double? _distance;
        public double? Distance
        {
            get { return _distance; }
            set
            {
                if (_distance != value)
                {
                    _distance = value;
                    NotifyPropertyChanged("Distance");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(string propertyName)
        {
            // The event is null until something subscribes, hence the check.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
