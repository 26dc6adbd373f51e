/*
 * Captures a run's fastest lap on a track. RecordForRun returns null unless the run has at least
 * two computed coordinates and a fastest lap. Otherwise it copies the lap time, the run's
 * orientation, the track's length, both ids and the exclusion flag. Run and Track are excluded
 * from JSON, so only RunId and TrackId survive serialization. Orientation accepts only +1 or -1.
 */
using System;
using Newtonsoft.Json;
using GarveRex.Portable.Converter.Json;
using System.ComponentModel;

namespace GarveRex.Portable.Model
{
	public class TrackRecord : BaseEntity, INotifyPropertyChanged
	{
		internal string _runId;
		internal Run _run;
		internal string _trackId;
		internal Track _track;
		private double _length;
		private double _time;
		private int _orientation;

		public static TrackRecord RecordForRun(Run run, Track track)
		{
			// Zero or one computed coordinate yields null before FastestLap is consulted.
			if (run.ComputedCoordinates.Count <= 1)
				return null;

			TrackRecord record = null;
			if (run.FastestLap != null)
			{
				// Length comes from the track rather than the run. Assigning Orientation here
				// throws if the run's orientation is not ±1, so the whole call fails instead of
				// returning a record.
				record = new TrackRecord
				         	{
				         		Run = run,
				         		Track = track,
				         		Orientation = run.Orientation,
				         		Time = run.FastestLap.Time,
				         		Length = track.Length,
				         		RunId = run.Id,
				         		TrackId = track.Id,
								IsExcluded = run.ExcludeRecords
				         	};
			}
			
			return record;
		}

		public string RunId
		{
			get
			{
				return _runId;
			}
			set
			{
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

		public string TrackId
		{
			get
			{
				return _trackId;
			}
			set
			{
				if (_trackId != value)
				{
					_trackId = value;
					NotifyPropertyChanged("TrackId");
				}
			}
		}

		[JsonIgnore]
		public Track Track
		{
			get
			{
				return _track;
			}
			set
			{
				if (_track != value)
				{
					_track = value;
					NotifyPropertyChanged("Track");
				}
			}
		}

		public double Length
		{
			get
			{
				return _length;
			}
			set
			{
				if (_length != value)
				{
					_length = value;
					NotifyPropertyChanged("Length");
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

		public int Orientation
		{
			get
			{
				return _orientation;
			}
			set
			{
				// Validation runs before the change check, so even re-assigning the current value
				// must be ±1. A new instance still holds 0 until Orientation is first set.
				if (value != 1 && value != -1)
				{
					throw new ArgumentException("Orientation must be +- 1");
				}
				
				if (value != _orientation)
				{
					_orientation = value;
					NotifyPropertyChanged("Orientation");
				}
			}
		}

		[JsonConverter(typeof(JsonNullToBooleanConverter))]
		public Boolean IsExcluded
		{
			get; set;
		}

		#region NotifyPropertyChanged
		
		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
