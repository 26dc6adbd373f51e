/*
 * Builds and holds a run's best times over fixed distances. RecordsForRun walks
 * Globals.FASTEST_DISTANCES in order and, for each distance shorter than the run, asks the run for
 * its fastest split over that distance. It then stores the distance, time, run link and exclusion
 * flag. Property setters raise PropertyChanged only when the value actually changes. Run is kept
 * out of JSON, so after deserialization only RunId links a record back to its run.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Newtonsoft.Json;
using GarveRex.Portable.Converter.Json;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.Model
{
    public class Record : BaseEntity, INotifyPropertyChanged
    {
        internal string _runId;
        internal Run _run;

        private int _distance;
        private double _time;

        public static List<Record> RecordsForRun(Run run)
        {
            var records = new List<Record>();

            // With no computed coordinates the result is an empty list, and FastestDistance is
            // never called.
            if (run.ComputedCoordinates.Count == 0) return records;
            foreach (var fastestDistance in Globals.FASTEST_DISTANCES)
            {
                // The comparison is strict, so a run whose length exactly equals a listed distance
                // gets no record for it; for example, a length of 5000 against a distance of 5000
                // is skipped.
                if (run.Length > fastestDistance)
                {
                    Split fastestSplit = run.FastestDistance(fastestDistance);
                    Record record = new Record
                                        {
                                            Distance = fastestDistance,
                                            Time = fastestSplit.Time,
                                            Run = run,
                                            RunId = run.Id,
                                            IsExcluded = run.ExcludeRecords
                                        };
                    records.Add(record);
                }
            }
            return records;
        }

        public string RunId
        {
            get
            {
                return _runId;
            }
            set
            {
                // String inequality compares by value, so assigning an equal id from a different
                // instance raises no notification.
                if (_runId != value)
                {
                    _runId = value;
                    NotifyPropertyChanged("RunId");
                }
            }
        }

        [JsonIgnore]
        public Run Run
        {
            get
            {
                return _run;
            }
            set
            {
                if (_run != value)
                {
                    _run = value;
                    NotifyPropertyChanged("Run");
                }
            }
        }

        public int Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                if (value != _distance)
                {
                    _distance = value;
                    NotifyPropertyChanged("Distance");
                }
            }
        }

        public double Time
        {
            get
            {
                return _time;
            }
            set
            {
                if (value != _time)
                {
                    _time = value;
                    NotifyPropertyChanged("Time");
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, IsExcluded is an auto-property and raises no
        /// PropertyChanged on change.
        /// </summary>
        [JsonConverter(typeof(JsonNullToBooleanConverter))]
        public Boolean IsExcluded
        {
            get; set;
        }

        #region NotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // With no subscribers the event is null and the notification is simply dropped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
