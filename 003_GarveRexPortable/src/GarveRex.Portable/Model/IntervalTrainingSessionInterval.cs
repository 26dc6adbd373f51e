/*
 * Holds one interval of a stored interval-training plan, mapped to the
 * IntervalTrainingSessionIntervalDto table and serialised with Json.NET, and raises
 * PropertyChanged so bound views refresh. An interval is sized by Time in seconds or by Distance:
 * giving either one a non-null value clears the other through its setter. OrderPlus1,
 * PaceAsIntensity, MaxSliderLevel and TimeAsTimeSpan are marked JsonIgnore and recomputed on each
 * read. The Order and Pace setters also announce OrderPlus1 and PaceAsIntensity, because those
 * read-only values have no setter of their own to do it.
 */
using System;
using System.ComponentModel;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.Model
{
    [DataTable("IntervalTrainingSessionIntervalDto")]
    public class IntervalTrainingSessionInterval : BaseEntity, INotifyPropertyChanged
    {   
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first, so a change made before any view binds raises nothing and
        /// does not throw.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        internal int _order = 0;
        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                if (_order != value)
                {
                    _order = value;
                    NotifyPropertyChanged("Order");
                    // OrderPlus1 is derived from Order, so a one-based label bound to it only
                    // refreshes if it is announced here as well.
                    NotifyPropertyChanged("OrderPlus1");
                }
            }
        }

        [JsonIgnore]
        public int OrderPlus1
        {
            get
            {
                return Order + 1;
            }
        }

        internal string _trainingSessionId = null;
        public string TrainingSessionId
        {
            get
            {
                return _trainingSessionId;
            }
            set
            {
                // Unlike the other setters, a change of session id raises no PropertyChanged.
                if (_trainingSessionId != value)
                {
                    _trainingSessionId = value;
                }            
            }
        }

        private double? _time = null;
        public double? Time
        {
            get
            {
                return _time;
            }
            set
            {
                if (_time != value)
                {
                    _time = value;
                    // Only a non-null Time clears Distance; setting Time to null leaves Distance
                    // as it was, so both can end up null.
                    if (value != null)
                    {
                        // The Distance setter sees the new null value, so it does not call back
                        // into Time and the two setters cannot recurse. Its Distance notification
                        // is raised before Time's.
                        Distance = null;
                    }

                    NotifyPropertyChanged("Time");
                }
            }
        }

        [JsonIgnore]
        public TimeSpan? TimeAsTimeSpan
        {
            get
            {
                if (Time == null)
                    return null;


                // Time holds seconds, so 90.0 becomes 00:01:30.
                return TimeSpan.FromSeconds(Time.Value);
            }
            set
            {
                if (value == null)
                {
                    Time = null;
                    return;
                }

                // Goes through the Time setter, so Distance is cleared and Time is notified; a
                // two-minute span stores 120.0.
                Time = value.Value.TotalSeconds;
            }
        }

        private double? _distance = null;
        public double? Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                if (_distance != value)
                {
                    _distance = value;
                    if (value != null)
                    {
                        // Mirrors the Time setter: only a non-null distance clears Time.
                        Time = null;
                    }

                    NotifyPropertyChanged("Distance");
                }
            }
        }

        private double _pace;
        public double Pace
        {
            get
            {
                return _pace;
            }
            set
            {
                if (_pace != value)
                {
                    _pace = value;
                    NotifyPropertyChanged("Pace");
                    NotifyPropertyChanged("PaceAsIntensity");
                }
            }
        }

        public bool hasNonZeroSize()
        {
            // && binds tighter than ||, so this reads as (Distance > 0) or (Time > 1). A
            // one-second time does not count, any positive distance does, and both null gives
            // false.
            return this.Distance != null && this.Distance.Value > 0 || this.Time != null && this.Time.Value > 1;
        }

        [JsonIgnore]
        public IntervalIntesity PaceAsIntensity
        {
            get
            {
                // Recomputed from Pace on every read; the Pace setter announces it.
                return IntervalIntesity.PaceToIntensity(Pace);

            }
        }

        [JsonIgnore]
        public int MaxSliderLevel
        {
            get
            {
                return IntervalIntesity.MaxIntensityLevel;
            }
        }
    }
}
