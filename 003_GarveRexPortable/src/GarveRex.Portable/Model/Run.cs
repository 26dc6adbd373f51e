using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Text;
using GarveRex.Portable.Converter.Json;

namespace GarveRex.Portable.Model
{
	/// <summary>
	/// Maps this class to the Azure Mobile Services table "RunDto". Members marked JsonIgnore are
	/// kept off that table's payload.
	/// </summary>
	[DataTable("RunDto")]
	public class Run: BaseEntity, INotifyPropertyChanged
	{
		private List<Coordinate> _coordinates = new List<Coordinate>();

		private List<RunInterval> _runIntervals = new List<RunInterval> ();

		private bool _selectedInList = false;

		private DateTime _start;
		private DateTime? _startUTC;
		private int _duration;

		private List<Record> _records;
		
		internal string _trackRecordId;
		private TrackRecord _trackRecord;

		private double _length;
		private int _averageHeartrate;

		private int? _maxHeartRate;
		private double? _distanceWhenMaxHROccured;

		private int? _stepCount;
		private string _notes;
		private double? _temperature;
		private double? _windspeed;
		private WeatherCondition _weatherCondition;
		private WeatherWindDirection _windDirection;

		private RunType _type = RunType.Standard;

		// Pacer run-specific
		private double? _pacerTime;
		private double? _pacerDistance;

		// Interval training-specific
		private string _intervalTrainingSessionName;

		/// <summary>
		/// The empty delegate keeps PropertyChanged non-null even when nobody subscribes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = delegate { };

		/// <summary>
		/// Start holds the local-time view and StartUTC the given instant. Both setters raise
		/// PropertyChanged.
		/// </summary>
		public Run (DateTime startUTC)
		{
			this.Start = startUTC.ToLocalTime ();
			this.StartUTC = startUTC;
		}

		public Run () : this(DateTime.UtcNow)
		{
		}

		/// <summary>
		/// Returns the uppercase hex SHA-1 of the start's text plus a random integer, with
		/// BitConverter's dashes removed, so always 40 characters. The text of start follows the
		/// current culture.
		/// </summary>
		public static string GenerateRunIdentifier(DateTime start)
		{
			Random rnd = new Random();
			return BitConverter.ToString(CalculateSha1Hash(start.ToString() + rnd.Next().ToString())).Replace("-", "");
		}

		private static byte[] CalculateSha1Hash(string input)
		{
			PCLCrypto.IHashAlgorithmProvider algorithm = PCLCrypto.WinRTCrypto.HashAlgorithmProvider.OpenAlgorithm(PCLCrypto.HashAlgorithm.Sha1);
			byte[] inputBytes = Encoding.UTF8.GetBytes(input);
			return algorithm.HashData(inputBytes);
		}

		#region Properties

		public bool SelectedInList {
			get { return _selectedInList; }
			set {
				if (_selectedInList == value)
					return;

				_selectedInList = value;

				NotifyPropertyChanged("SelectedInList");
			}
		}

		/// <summary>
		/// Length is the only thing tested, so a run with coordinates but zero Length counts as
		/// corrupted.
		/// </summary>
		public static bool IsUncorrupted(Run run)
		{
			return run.Length > 0;
		}

		[JsonIgnore]
		public bool IsStandardRun {
			get { return Type == RunType.Standard ? true : false; }
		}

		[JsonIgnore]
		public bool IsPacerRun {
			get { return Type == RunType.Pacer; }
		}

		[JsonIgnore]
		public bool IsIntervalTrainingRun {
			get { return Type == RunType.Interval; }
		}

		#region -= Core =-
		public DateTime Start {
			get { return _start; }
			set {
				if (_start != value)
				{
					_start = value;
					NotifyPropertyChanged("Start");
				}
			}
		}

		public DateTime? StartUTC {
			get { return _startUTC; }
			set {
				if (_startUTC != value)
				{
					_startUTC = value;
					NotifyPropertyChanged("StartUTC");
				}
			}
		}

		public int Duration {
			get { return _duration; }
			set
			{
				if (_duration != value)
				{
					_duration = value;
					NotifyPropertyChanged("Duration");
				}
			}
		}

		/// <summary>
		/// Set only by ComputedCoordinates, from the unrounded sum of Deltas. It stays 0 until that
		/// property has run over a non-empty list, and the time-segment methods use it as their
		/// upper bound.
		/// </summary>
		[JsonIgnore]
		public double HighPrecisionDuration { get; set; }

		[JsonIgnore]
		public List<Coordinate> Coordinates {
			// A null backing list yields a fresh empty list each time, so anything added to that
			// result is not kept.
			get {
				if (_coordinates == null)
					return new List<Coordinate>();
				return _coordinates;
			}
			set {
				if (value != _coordinates)
				{
					_coordinates = new List<Coordinate>();
					_coordinates = value;
					NotifyPropertyChanged("Coordinates");
					// Drops the cached ComputedCoordinates so totals are rebuilt from the new
					// list.
					_computedCoordinates = null;
				}
			}
		}

		[JsonIgnore]
		public List<RunInterval> RunIntervals {
			get {
				if (_runIntervals == null)
					return new List<RunInterval>();
				return _runIntervals;
			}
			set
			{
				// value must not be null, because the loop below reads it before it is stored.
				if (value != _runIntervals)
				{
					_runIntervals = new List<RunInterval>();

					// Set foreign key for all intervals
					foreach (var runInterval in value)
						runInterval.RunId = this.Id;

					_runIntervals = value;
					NotifyPropertyChanged("RunIntervals");
				}
			}
		}

		[JsonIgnore]
		public List<Record> Records {
			get { return _records; }
			set {
				if (_records != value)
					_records = value;
			}
		}

		public string TrackRecordId {
			get { return _trackRecordId; }
			set
			{
				if (_trackRecordId != value)
				{
					_trackRecordId = value;
					NotifyPropertyChanged("TrackRecordId");
				}
			}
		}

		[JsonIgnore]
		public TrackRecord TrackRecord {
			get { return _trackRecord; }
			set {
				if (_trackRecord != value)
					_trackRecord = value;
			}
		}


		public double Length {
			get { return _length; }
			set
			{
				if (_length != value)
				{
					_length = value;
					NotifyPropertyChanged("Length");
				}
			}
		}

		public void RaiseLengthChanged()
		{
			NotifyPropertyChanged ("Length");
		}

		public int AverageHeartrate {
			get { return _averageHeartrate; }
			set {
				if (_averageHeartrate != value)
				{
					_averageHeartrate = value;
					NotifyPropertyChanged("AverageHeartrate");
				}
			}
		}
		public int? MaxHeartRate {
			get { return _maxHeartRate; }
			set {
				if (_maxHeartRate != value)
				{
					_maxHeartRate = value;
					NotifyPropertyChanged("MaxHeartRate");
				}
			}
		}
		/// <summary>
		/// Unlike its neighbours, this setter raises no PropertyChanged.
		/// </summary>
		public double? DistanceWhenMHROccured {
			get { return _distanceWhenMaxHROccured; }
			set {
				if (_distanceWhenMaxHROccured != value) {
					_distanceWhenMaxHROccured = value;
				}
			}
		}
		public int? StepCount {
			get { return _stepCount; }
			set {
				if (_stepCount != value)
				{
					_stepCount = value;
					NotifyPropertyChanged("StepCount");
				}
			}
		}

		#region -= Weather =-

		public string Notes {
			get { return _notes; }
			set {
				if (_notes != value)
				{
					_notes = value;
					NotifyPropertyChanged("Notes");
				}
			}
		}


		public double? Temperature {
			get { return _temperature; }
			set
			{
				if (_temperature != value)
				{
					_temperature = value;
					NotifyPropertyChanged("Temperature");
				}
			}
		}

		public double? Windspeed {
			get { return _windspeed; }
			set
			{
				if (_windspeed != value)
				{
					_windspeed = value;
					NotifyPropertyChanged("Windspeed");
				}
			}
		}

		public WeatherCondition WeatherCondition {
			get { return _weatherCondition; }
			set
			{
				if (_weatherCondition != value)
				{
					_weatherCondition = value;
					NotifyPropertyChanged("WeatherCondition");
				}
			}
		}

		public WeatherWindDirection WindDirection {
			get { return _windDirection; }
			set
			{
				if (_windDirection != value)
				{
					_windDirection = value;
					NotifyPropertyChanged("WindDirection");
				}
			}
		}

		#endregion

		#endregion

		#region -= Run Type =-

		[JsonProperty(PropertyName="runtype")]
		public RunType Type
		{
			get { return _type; }
			set
			{
				if (_type != value)
				{
					_type = value;
					NotifyPropertyChanged("Type");
				}
			}
		}

		public double? PacerTime
		{
			get{ return _pacerTime; }
			set
			{
				if (_pacerTime != value)
				{
					_pacerTime = value;
					NotifyPropertyChanged("PacerTime");
				}
			}
		}

		public double? PacerDistance
		{
			get { return _pacerDistance; }
			set
			{
				if (_pacerDistance != value)
				{
					_pacerDistance = value;
					NotifyPropertyChanged("PacerDistance");
				}
			}
		}

		public string IntervalTrainingSessionName
		{
			get { return _intervalTrainingSessionName; }
			set
			{
				if (_intervalTrainingSessionName != value)
				{
					_intervalTrainingSessionName = value;
					NotifyPropertyChanged("IntervalTrainingSessionName");
				}
			}
		}

		#endregion

		[JsonIgnore]
		public List<Gear> Gears { get; set; }

		#region -=Computed from Core=-

		[JsonIgnore]
		public double Speed {
			// Duration is an int but _length is a double, so this is floating-point division. A
			// zero Duration gives Infinity, or NaN when Length is also 0, rather than an
			// exception.
			get { return _length / Duration; }
		}

		#endregion

		#region Server-provided

		/// <summary>
		/// JSON translator that was necessary as server imports bad boolean, such that the default bahaviour threw a JSONException on serialisation.
		/// That's why this class exists: it ignores improper import formatting caused by bad serialisation on the server, or more generally,
		/// any null values that it encounters on serialisation. On the client, edge cases here could more easily be handled by just nullable
		/// types.
		/// </summary>
		/// <value><c>true</c> if exclude records; otherwise, <c>false</c>.</value>
		[JsonConverter(typeof(JsonNullToBooleanConverter))]
		public bool ExcludeRecords { get; set; }

		public string Trackname { get; set; }

		public string TrackId {
			get { return _trackId; }
			set {
				if (_trackId != value)
				{
					_trackId = value;
					NotifyPropertyChanged("TrackId");
				}
			}
		}

		[JsonIgnore]
		public Model.Track Track {
			get { return _track; }
			set {
				// Raises PropertyChanged even when the same track is assigned again.
				_track = value;
				NotifyPropertyChanged ("Track");
			}
		}

		#endregion

		#region -=Computed=-

		[JsonIgnore]
		public double Pace
		{
			// The inverse of Speed, i.e. Duration / Length (seconds per metre going by the m/s
			// thresholds below).
			get { return 1 / Speed; }
		}

		[JsonIgnore]
		public List<Coordinate> ComputedCoordinates
		{
			get
			{
				// Lazily built and cached until Coordinates is set or AddCoordinate runs. It
				// writes running totals into the Coordinate objects themselves, in Order sequence.
				if (_computedCoordinates == null)
				{
					float totalDistance = 0;
					double pathDistance = 0;
					float totalTime = 0;

					_computedCoordinates = new List<Coordinate>();

					Coordinate previous = null;
					foreach (Coordinate coord in Coordinates.OrderBy(c => c.Order))
					{
						// First coordinate isn't a valid previous as it'll create a huge time span. 
						double distanceDelta = previous == null ? 0 : Coordinate.ApproximateD(previous, coord);
						// A coordinate with Delta 0 still adds its hop to PathDistanceTotal but
						// adds nothing to TotalDistance. For example, a 40 m jump after a pause
						// grows the path by 40 and the covered distance by 0. TimeForSegment
						// relies on that gap to spot breaks.
						float coveredDelta = coord.Delta == 0 ? 0 : (float)distanceDelta;
						// The distanceDelta and the path Distance need to both
						// be set so we can separately track total distance covered and pathDistance
						pathDistance = coord.PathDistanceTotal = pathDistance + distanceDelta;
						totalDistance = coord.TotalDistance = totalDistance + coveredDelta;
						totalTime = coord.TotalTime = totalTime + coord.Delta;
						coord.DistanceDelta = coveredDelta;

						previous = coord;
						_computedCoordinates.Add (coord);
					}

					// On an empty list Length and Duration keep their previous values. Otherwise
					// these setters fire PropertyChanged from inside a getter.
					if (_computedCoordinates.Count > 0)
					{
						Length = totalDistance;
						Duration = (int)Math.Round(totalTime);
						HighPrecisionDuration = totalTime;
					}
				}
				return _computedCoordinates;
			}
		}

		private List<Coordinate> _computedCoordinates = null;
		[JsonIgnore]
		private Dictionary<int, double> _lapCandidate;
		[JsonIgnore]
		private List<Split> _laps;
		[JsonIgnore]
		private Split _fastestLap;
		[JsonIgnore]
		private Track _lapTrack;
		[JsonIgnore]
		private int? _orientation; // Orientation is 0 if not yet computed; 1 if clockwise; -1 if anticlockwise.
		internal string _trackId;
		private Track _track;

		public void AddCoordinate(Coordinate coordinate)
		{
			// The first coordinate, and any coordinate with Delta 0, adds no distance. The hop is
			// measured to the last coordinate in insertion order, not in Order.
			if (_coordinates.Count > 0 && coordinate.Delta != 0)
			{
				// Calculate delta in Length from last coordinate.
				coordinate.DistanceDelta = Coordinate.ApproximateD(coordinate, _coordinates.Last ());
			} 
			else
				coordinate.DistanceDelta = 0;

			Length += coordinate.DistanceDelta;
			_coordinates.Add (coordinate);
			_computedCoordinates = null;
		}

		/// <summary>
		/// This method attempts to detect significant changes in speed that cannot be explained with
		/// any kind of nominal variation, and concludes the records are not reliable in such a case.
		/// To do this, it checks whether any two adjacent records have an inordinate
		/// degree of deviation in their average speed.
		/// </summary>
		/// <value><c>true</c> if are records reliable; otherwise, <c>false</c>.</value>
		[JsonIgnore]
		public bool AreRecordsReliable
		{
			get
			{ 
				// Example: with a run average of 3 m/s the first limit is max(10, 9) = 10 m/s, and
				// with 4 m/s it is 12 m/s. A hop over 50 m is also flagged once it exceeds 1.75
				// times the average.
				if (_coordinates.Any(c => 
					// Check for unlikely big changes in speed. 10 m/s (36 km/h) is very fast,
					// but still feasible for many runners. 3x the average is a good indicator
					// of a drastic change too, at which speed we can consider the run to be
					// reliably corrupted with bad data.

					// Under 1 second, 50 meters for runners is a massive shift in speed. Let's
					// assume that the work left to be done to truly clean the run up (break it down
					// into segments, see if it holds, interpolate or discard, etc) can be done to satisfy itself.

					(c.Delta != 0 && c.Speed > Math.Max(10, 3 * Speed)) ||
					(c.DistanceDelta > 50 && c.Speed > 1.75 * Speed)))
						return false;
				return true;
			}
		}

		/// <summary>
		/// n is the number of cleaning passes per segment. Both limits come from the run's speed
		/// before any coordinate is dropped. Assigning Coordinates at the end also clears the
		/// computed cache.
		/// </summary>
		public void FilterCoordinates(int n)
		{
			double expectedMaxSpeed = 1.5 * Speed;
			double criticalSpeed = Math.Max(10, 3 * Speed);

			// Find outliers by comparing the run to its average speed. The outliers are quite
			// easy to identify - must be corrupted and marked for deletion.

			// Longer segments between unconnected points could mean a fake jump forward.
			// Make sure those are dealt with first, to bring everything on track. 

			List<List<Coordinate>> coordinateSegments = RunSegments(_coordinates.OrderBy(c => c.Order).ToList ());
			foreach (List<Coordinate> segment in coordinateSegments) {
				for (int i=0; i<n; i++)
					FilterCoordinatesForSegment(expectedMaxSpeed, criticalSpeed, segment);
			}

			var newCoordinates = new List<Coordinate> ();
			newCoordinates.AddRange (coordinateSegments.SelectMany (c => c));
			Coordinates = newCoordinates;
		}

		/// <summary>
		/// DistanceDelta is recomputed in list order. The first entry gets 0 and each later one
		/// gets its hop from the entry before it.
		/// </summary>
		public static void NormaliseSegment(List<Coordinate> coordinates)
		{
			Coordinate last = null;
			foreach (var coord in coordinates) {
				coord.Delta -= coordinates [0].Delta;

				if (last != null)
					coord.DistanceDelta = Coordinate.ApproximateD (coord, last);
				else
					coord.DistanceDelta = 0;
				last = coord;
			}
		}

		/// <summary>
		/// start/end are the segment's TotalTime bounds and the trims are seconds removed.
		/// interval.End - interval.Duration is the interval's start time. Example: with End 100,
		/// Duration 30 and start 10, a 4 s start trim shifts End to 96. If start falls inside the
		/// interval, Duration shrinks by 4 instead.
		/// </summary>
		private void NormaliseIntervals(double start, double end, double trimmedOffAtStart, double trimmedOffAtEnd)
		{
			if (Type == RunType.Interval && (trimmedOffAtStart > 0 || trimmedOffAtEnd > 0) && RunIntervals != null && RunIntervals.Count > 0)
			{
				foreach (var interval in RunIntervals)
				{
					if (start <= interval.End - interval.Duration)
						interval.End -= trimmedOffAtStart;
					else if (start <= interval.End)
						interval.Duration -= trimmedOffAtStart;

					if (end < interval.End - interval.Duration)
						interval.End -= trimmedOffAtEnd;
					else if (end < interval.End)
						interval.Duration -= trimmedOffAtEnd;
				}
			}
		}
		
		/// <summary>
		/// Runs are sometimes comprised of separate segments of GPS coordinates. This class segments them up.
		/// </summary>
		/// <returns>The segments.</returns>
		public static List<List<Coordinate>> RunSegments(List<Coordinate> coordinates)
		{
			// Each coordinate flagged isSegmentStart opens a new list, and the ones after it join
			// that list until the next flag.
			var coordinateSegments = new List<List<Coordinate>> ();

			// The first coordinate mustn't have a timestamp of 0, i.e. have an end timestamp, else the 
			// segmentation kills the first coordinate's total run time.
			if (coordinates.Count > 0)
			{
				// If the first isn't either a segment end being represented by itself, or the 
				// segment start being begin represented by itself (in all other cases), we're 
				// assuming we've got a corrupted first tag.

				if (!coordinates [0].isSegmentStart)
				{
					// Mutates the caller's coordinates in place.
					NormaliseSegment (coordinates);
				}
			}
				
			// Last() throws InvalidOperationException while no segment is open yet. When that
			// happens the segments built so far are returned.
			try {
				// By definition all segments (including the first) are not 0, but have a delta.
				foreach (Coordinate c in coordinates) {
					if (c.isSegmentStart)
						coordinateSegments.Add (new List<Coordinate> ());
					coordinateSegments.Last ().Add (c);
				}
			} catch (ArgumentNullException) {
				; // no-op
			} catch (InvalidOperationException) {
				; // no-op
			}

			return coordinateSegments;
		}

		/// <summary>
		/// Works in three stages. It first finds a stretch of five consecutive coordinates under
		/// upperSpeedLimit. It then walks back and forward from that stretch, dropping points whose
		/// hop speed exceeds criticalSpeedLimit. Finally it trims jumpy ends.
		/// </summary>
		private void FilterCoordinatesForSegment(double upperSpeedLimit, double criticalSpeedLimit, List<Coordinate> segmentCoordinates)
		{
			const float segmentStartDiscardThreshold = 30;

			int i;
			const int requiredCompetentCount = 5;
			int competenceMedianI = 0;
			int competentCount = 0;
			var markedForRemoval = new List<Coordinate> ();

			// Do a forward pass first.
			competenceMedianI = segmentCoordinates.Count / 4;
			while (++competenceMedianI < segmentCoordinates.Count && competentCount < requiredCompetentCount)
			{
				if (segmentCoordinates[competenceMedianI].Speed > upperSpeedLimit)
					competentCount = 0;
				else
					competentCount++;
			}

			// We don't have a statistically significant competence median.
			if (competentCount < requiredCompetentCount)
				return;

			// All cleared. Now we clean up.
			i = competenceMedianI;

			// Go through all the points between the last "sanitised" point,
			// and the competence median, like a hand pulling over a piece of fabric
			// that has bumps on it and smoothing it out
			while (--i > 0)
			{
				// The removed predecessor's Delta is folded into coordinate i so the segment's
				// total time is kept.
				if (Coordinate.ApproximateD(segmentCoordinates[i], segmentCoordinates[i - 1]) / segmentCoordinates[i].Delta > criticalSpeedLimit)
				{
					// Normalise time
					segmentCoordinates[i].Delta += segmentCoordinates[i - 1].Delta;

					// Bump down (drag out the previous upper speed limit violating point from their hold
					markedForRemoval.Add (segmentCoordinates[i - 1]);
					// The i-- plus the loop's own --i skip the entry that slid into i - 1. The
					// median index is lowered so it still names the same coordinate.
					segmentCoordinates.RemoveAt(i - 1);

					// Compensate for the shift upwards (there's now one coordinate less, start from that one)
					i--;

					// Compensate for the competence median shift upwards as well
					competenceMedianI--;
				}
			}

			// Go through everything after the competence median. Same rationale applies.
			i = competenceMedianI;
			// i + 2 must exist because the removed point's Delta is moved onto it.
			while (++i + 2 < segmentCoordinates.Count)
			{
				if (Coordinate.ApproximateD(segmentCoordinates[i + 1], segmentCoordinates[i]) / segmentCoordinates[i + 1].Delta > criticalSpeedLimit)
				{
					// Normalise time
					segmentCoordinates[i + 2].Delta += segmentCoordinates[i + 1].Delta;

					// Tidy up
					markedForRemoval.Add (segmentCoordinates[i + 1]);
					segmentCoordinates.RemoveAt(i + 1);
					i--;
				}
			}

			// Fix edge cases per segment
			// Last coordinate
			if (segmentCoordinates.Count > 1 && Coordinate.ApproximateD(segmentCoordinates.Last(), segmentCoordinates[segmentCoordinates.Count - 2])
			    / segmentCoordinates.Last().Delta > criticalSpeedLimit)
			{
				// The last coordinate has no successor, so its Delta is dropped along with it.
				markedForRemoval.Add (segmentCoordinates [segmentCoordinates.Count - 1]);
				segmentCoordinates.RemoveAt (segmentCoordinates.Count - 1);
			}

			// The cruft of segment starts
			double startingTimeOffset = 0;
			double endingTimeOffset = 0;

			// Taken before any trimming below so that NormaliseIntervals sees the segment's
			// original time span.
			var segStart = segmentCoordinates [0].TotalTime;
			var segEnd = segmentCoordinates.Last().TotalTime;

			// Drops leading points whose first hop exceeds 30 while at least two remain. Each drop
			// adds the hop's time (the new first point's Delta) to the start trim.
			while (segmentCoordinates.Count > 2 && Coordinate.ApproximateD(segmentCoordinates[0], segmentCoordinates[1]) > segmentStartDiscardThreshold)
			{
				startingTimeOffset += segmentCoordinates [1].Delta;
				markedForRemoval.Add (segmentCoordinates [0]);
				segmentCoordinates.RemoveAt (0);
			}
				
			// The cruft of segment ending points. 
			while (segmentCoordinates.Count > 2 && Coordinate.ApproximateD(segmentCoordinates.Last(), segmentCoordinates[segmentCoordinates.Count - 2]) > segmentStartDiscardThreshold)
			{
				endingTimeOffset += segmentCoordinates.Last ().Delta;
				markedForRemoval.Add (segmentCoordinates.Last());
				segmentCoordinates.Remove (segmentCoordinates.Last ());
			}

			// Only segments that lost a point are renormalised. Removing from _coordinates keeps
			// the backing list in step with the segment lists.
			if (markedForRemoval.Count > 0)
			{
				NormaliseSegment (segmentCoordinates);
				NormaliseIntervals (segStart, segEnd, startingTimeOffset, endingTimeOffset);
				foreach (Coordinate c in markedForRemoval)
					_coordinates.Remove (c);
			}
		}

		#region -= Calculations =-

		/// <summary>
		/// Cuts the run into consecutive splits of the given distance. The overshoot past each
		/// boundary is timed at the current coordinate's pace and carried into the next split.
		/// Example: with distance 1000, reaching 1020 on a coordinate with pace 0.3 books the split
		/// at currentTime - 6 and carries 20 m and 6 s forward.
		/// </summary>
		public List<IndexBasedSplit> Splits(double distance)
		{
			List<IndexBasedSplit> splits = new List<IndexBasedSplit> ();
			List<Coordinate> runCoordinates = ComputedCoordinates;

			double currentDistance = 0;
			double currentTime = 0, heartbeats = 0;
			double distanceForAllCoordinatesWithHRM = 0;

			// Cap off the end to make easy comparisons
			for (int i=0, j=runCoordinates.Count; i<j; i++)
			{
				// Gigantic assumption here. The runs passed to this method are assumed to have
				// valid non-dummy Deltas - that fdistance/ftime is NOT 0. 0 Deltas should be
				// discarded upon preliminary import of the coordinates.

				Coordinate coord = runCoordinates[i];
				currentDistance += coord.DistanceDelta;
				currentTime += coord.Delta;

				// Heart rate is averaged by distance, over only the distance that has HRM
				// readings.
				distanceForAllCoordinatesWithHRM += coord.HasHRMReading ? coord.DistanceDelta : 0;
				heartbeats += coord.Heartrate * coord.DistanceDelta;

				// A loop rather than an if, because one long hop can complete several splits.
				while (currentDistance > distance)
				{
					double excessDistance = currentDistance - distance;
					double excessTime = excessDistance * coord.Pace;
					double excessDistanceForAllCoordinatesWithHRM = coord.HasHRMReading ? excessDistance : 0;
					double excessHeartbeats = excessDistance * coord.Heartrate;

					double averageHeartRate = 0;
					if (distanceForAllCoordinatesWithHRM - excessDistanceForAllCoordinatesWithHRM > 0)
						averageHeartRate = (heartbeats - excessHeartbeats) / (distanceForAllCoordinatesWithHRM - excessDistanceForAllCoordinatesWithHRM);

					splits.Add (new IndexBasedSplit() {
						Index = splits.Count + 1,
						Length = distance,
						Time = currentTime - excessTime,
						AverageHR = averageHeartRate
					});

					currentDistance = excessDistance;
					currentTime = excessTime;
					heartbeats = excessHeartbeats;
					distanceForAllCoordinatesWithHRM = excessDistanceForAllCoordinatesWithHRM;
				}
			}

			return splits;
		}

		public int? ComputeMaxHeartRate()
		{
			List<Coordinate> computedCoordinates = this.ComputedCoordinates;
			// Takes the highest minimum over every window of five consecutive HRM readings, so a
			// single spike cannot set the maximum. Example: readings 150, 160, 190, 165, 170 score
			// 150. The recorded distance is that of the window's middle coordinate.
			if (computedCoordinates.Count(c => c.HasHRMReading) >= 5)
			{

				int maxHR = int.MinValue;
				double distance = 0;

				// Looking 5 points forward is a hack, but is fairly sufficient in practice
				for (int i = 0; i <= computedCoordinates.Count - 5; i++)
				{
					// This is a bit cheeky, but we just want to bomb out the non-HR stuff
					// we don't want them showing a value of 0
					var computedCoordinatesSegment = computedCoordinates.GetRange(i, 5);
					if (computedCoordinatesSegment.TrueForAll(c => c.HasHRMReading))
					{
						int lowestHeartRate = computedCoordinatesSegment.Min(c => c.Heartrate);
						if (lowestHeartRate > maxHR)
						{
							maxHR = lowestHeartRate;
							distance = computedCoordinatesSegment[2].TotalDistance;
						}
					}
				}

				// The properties are written only when a positive value was found.
				if (maxHR > 0)
				{
					MaxHeartRate = maxHR;
					DistanceWhenMHROccured = distance;
					return maxHR;
				}
			}

			return null;
		}

		/// <summary>
		/// Each split's Elevation is the distance-weighted mean altitude over it. A missing
		/// altitude counts as 0. Start is the split index times distance.
		/// </summary>
		public List<ElevationSplit> ElevationSplits(double distance)
		{
			List<ElevationSplit> splits = new List<ElevationSplit>();
			var computedCoordinates = ComputedCoordinates;

			double currentDistance = 0;
			// This'll end up being the sum of the distances * aggregate distamce elevation product
			double aggregateElevation = 0;

			// Cap off the end to make easy comparisons
			for (int i=0, j=computedCoordinates.Count; i<j; i++)
			{
				Coordinate coord = computedCoordinates[i];
				currentDistance += coord.DistanceDelta;

				aggregateElevation += coord.DistanceDelta * (coord.Altitude ?? 0);

				while (currentDistance > distance)
				{
					double excessDistance = currentDistance - distance;
					double excessElevation = (currentDistance - distance) * (coord.Altitude ?? 0);

					splits.Add(new ElevationSplit()
					{
						Length = distance,
						Elevation = (aggregateElevation - excessElevation) / distance,
						Start = splits.Count * distance
					});

					currentDistance = excessDistance;
					aggregateElevation = excessElevation;
				}
			}

			return splits;
		}

		[JsonIgnore]
		public double CumulativeElevationGain
		{
			get
			{
				var results = new List<Tuple<int, double>> ();
				// Create a copy, as we trim off points that don't contribute.
				var cc = new List<Coordinate> (ComputedCoordinates);

				// Sigmas _should_ be dynamic from guesstimates. Right now
				// it's set to half a ten meter threshold, because you need
				// significance for most people. Running over a 10m deep crevice
				// isn't worth reporting instead of the way, way more likely explanation
				// of an imprecise measurement, and most people that care about re-visiting
				// their elevation records want to have logically reasonable records.
				double sigma = 7.5;
				double cumulativeElevation = 0;

				// We should really require at least 10 records for any reliability, but this is acceptable for now
				if (cc.TrueForAll(c => c.Altitude.HasValue && c.Altitude.HasValue)
				    && cc.Count >= 2)
				{
					// Seed a forward check for up and down turns.
					// Polarity 0 is ignored in an if later on.
					results.Add(Tuple.Create<int, double>(Math.Sign (cc[0].Altitude.Value - cc[1].Altitude.Value), 
						cc[0].Altitude.Value));


					// This skips the first, and always valid, coordinate for safety.
					// The first is seeded with the forward check above.
					int ci = 1;
					for (/* pre-seeded */; ci < cc.Count - 1; ci++)
					{
						double e = cc [ci].Altitude.Value;
						double a = cc [ci - 1].Altitude.Value;
						double b = cc [ci + 1].Altitude.Value;

						// Discard duplicate neighbours. It's one less coordinate we have to deal with.
						// No info lost here, except a theoretical time difference between the 2 points.
						// but that wouldn't be observable to end user, anyway.
						if (e == b) {
							// Only the local copy loses the point. ci-- re-examines the same
							// position against its new neighbour.
							cc.RemoveAt (ci);
							ci--;
						}
						else
						{
							double min = Math.Min (a, b);
							double max = Math.Max (a, b);

							// It's a turning point!
							if (e >= max && e >= min)
								results.Add (Tuple.Create (Math.Sign (e - min), cc [ci].Altitude.Value));
							else if (e <= min && e <= max)
								results.Add (Tuple.Create (Math.Sign (e - max), cc [ci].Altitude.Value));
						}
					}
					// We still have to account for the extremity.
					if (cc.Count >= 2)
						results.Add(Tuple.Create<int, double>(
						Math.Sign(cc[cc.Count - 1].Altitude.Value - cc[cc.Count - 2].Altitude.Value), 
						cc[cc.Count - 1].Altitude.Value));

					// Remove all cases that are incapable of forming a valid sequence.
					results.RemoveAll (i => i.Item1 == 0);

					// Remove all cases that are "eclipsed" by the order of their neighbours, such as
					// a small bump does not contribute alone to elevation (-+-)
					// 
					for (int i = 0; i < results.Count - 3; i++)
					{
						// Valid first
						if (results [i].Item1 != -1)
							continue;

						double a = results [i].Item2;
						double b = results [i + 1].Item2;
						double c = results [i + 2].Item2;
						double d = results [i + 3].Item2;

						// eg, 107m/114m/106m/112m to be albe to count as +6m.
						// So if the peaks are both within 5m of each other, and the points form
						// a 'phalanx' (a < c < b, a < d < b), then weed out the points b and c,
						// since they cannot contribute to CEG meaningfully.
						if (Math.Abs(b - c) < sigma && a < c && b < d)
						{
							results.RemoveAt (i + 1);
							results.RemoveAt (i + 1);
							// Restarts the scan from the beginning, since a removal can create a
							// new eclipsed pattern earlier on.
							i = -1;
						}
					}

					if (results.Count >= 2)
					{
						// Promise of validity is that all the items are "alternate"
						// polarity
						for (int i = results[0].Item1 == -1 ? 0 : 1; i < results.Count - 1; i+=2)
						{
							double a = results [i].Item2;
							double b = Math.Abs (results [i + 1].Item2 - a);
							if (b > sigma)
								cumulativeElevation += b;
						}
					}
				}

				return cumulativeElevation;
			}
		}

		[JsonIgnore]
		public double NetElevationGain
		{
			get
			{
				return 0;
			}
		}

		[JsonIgnore]
		public List<Split> Laps
		{
			get
			{
				// With three or fewer coordinates RefreshLapData sets nothing, so this stays null
				// and every access tries again.
				if (_laps == null)
					RefreshLapData ();
				return _laps;
			}
		}

		[JsonIgnore]
		public Track LapTrack
		{
			get
			{
				if (_lapTrack == null)
					RefreshLapData();
				return _lapTrack;
			}
		}

		[JsonIgnore]
		public Split FastestLap
		{
			get
			{
				if (_fastestLap == null && Laps != null && Laps.Count > 0)
					ComputeFastestLap ();
				return _fastestLap;
			}
		}

		[JsonIgnore]
		public int Orientation
		{
			get
			{
				if (!_orientation.HasValue)
					RefreshLapData ();
				// Reads 0 when there is too little data to build laps.
				return _orientation ?? 0;
			}
		}

		/// <summary>
		/// This method creates a fictive Track, with elements corresponding tothe run's laps,
		/// attached as an internal member of itself. This makes the heavy process of computing
		/// information on the coordinates singular, returning only a Split collection to track
		/// laps. It may be preferred that a Track implements ISplittable as it is an integral
		/// part of the runner's domain.
		/// </summary>
		private void RefreshLapData()
		{
			// Only if we have 3+ coordinates is this method useful.
			if (ComputedCoordinates.Count > 2) 
			{
				// The Track is built from this run, and the lap splits are then timed against the
				// computed coordinates.
				_lapTrack = new Track (this);

				_laps = _lapTrack.IdentifyLaps (out _lapCandidate, 1);

				bool continuous;

				foreach (Split s in _laps)
					s.Time = TimeForSegment (s.Start, s.Length, out continuous);
				
				ComputeOrientation ();
			}
		}

		/// <summary>
		/// Computes whether the run was performed clockwise or anticlockwise.
		/// </summary>
		private void ComputeOrientation()
		{
			_orientation = 0;

			if (_laps != null && _lapTrack != null && _laps.Count > 0) {
				// Falls back to the first lap alone when the whole track gives no clear sign.
				_orientation = Math.Sign(_lapTrack.IntersectionNumberGuess());
				if (_orientation == 0)
					_orientation = Math.Sign (_lapTrack.Subtrack (_laps [0].Start, _laps [0].Length).IntersectionNumberGuess ());
			}
		}

		private void ComputeFastestLap()
		{
			HeartRateSplit fastestLapCandidate = null;

			if (_laps.Count > 0)
			{
				var lapSplits = _lapTrack.SplitsForLaps(_lapCandidate);
				double fastestTime = double.MaxValue;
				foreach (var lap in lapSplits)
				{
					bool continuous;
					lap.Time = TimeForSegment(lap.Start, lap.Length, out continuous);
					// Only laps flagged continuous by TimeForSegment can win. If none qualify,
					// _fastestLap stays null and the next FastestLap access computes it again.
					if (lap.Time < fastestTime & continuous)
					{
						fastestLapCandidate = new HeartRateSplit(lap);
						fastestTime = fastestLapCandidate.Time;
					}
				}

				if (fastestLapCandidate != null)
					fastestLapCandidate.AverageHR = HeartrateForDistanceSegment(fastestLapCandidate.Start, fastestLapCandidate.Length);
			}

			_fastestLap = fastestLapCandidate;
		}

		/// <summary>
		/// Slides a window over the computed coordinates to find the quickest stretch covering
		/// distance. The window grows at the finish while short of distance and shrinks at the
		/// start while over it.
		/// </summary>
		public Split FastestDistance(int distance)
		{
			List<Coordinate> coordinates = ComputedCoordinates;

			double currentDistance = 0, tempoFromStartToFinish = 0, gaugedTempo = 0;
			double fastestTempo = double.MaxValue;
			double candidateDistanceMark = 0;
			int finishIndex = 0;
			int startIndex = 0;
			int limit = coordinates.Count - 1;

			// A request longer than the run is rejected instead of returning an empty split.
			if (distance > _length)
				throw new ArgumentException("Distance required greater than run distance");

			// Slide along
			while (finishIndex < limit || (finishIndex == limit && currentDistance > distance && startIndex + 1 < limit))
			{
				if (currentDistance <= distance) {
					finishIndex++;
					currentDistance += coordinates[finishIndex].DistanceDelta;
					tempoFromStartToFinish += coordinates[finishIndex].Delta;
					if (currentDistance < distance)
						continue;
				}
				else
				{
					startIndex++;
					currentDistance -= coordinates[startIndex].DistanceDelta;
					tempoFromStartToFinish -= coordinates[startIndex].Delta;

					if (currentDistance > distance)
						continue;
				}

				if (coordinates[startIndex + 1].DistanceDelta != 0 && tempoFromStartToFinish - coordinates[startIndex + 1].Delta - coordinates[finishIndex].Delta < fastestTempo)
				{
					gaugedTempo = Coordinate.TrimUsingLinearInterpolation(distance, coordinates[startIndex + 1], coordinates[finishIndex]);
					if (gaugedTempo < fastestTempo)
					{
						fastestTempo = gaugedTempo;
						double overshoot = coordinates[finishIndex].Speed > coordinates[startIndex + 1].Speed ? coordinates[startIndex + 1].Pace * (currentDistance - distance) : 0;
						candidateDistanceMark = coordinates[startIndex].TotalDistance - overshoot;
					}
				}
			}

			// Start is truncated to whole distance units.
			return new Split() {
				Start = (int)candidateDistanceMark,
				Length = distance,
				Time = fastestTempo
			};
		}

		public double TimeForSegment(double start, double length, out bool continuous)
		{
			double runDistance = ComputedCoordinates.DefaultIfEmpty(new Coordinate()).Last().PathDistanceTotal;

			// Bounds are checked against the path distance, which includes hops made with Delta 0.
			if (length < 0 || start < 0 || start + length > runDistance)
				throw new ArgumentException("The segment defined by start/length is not a valid.");

			List<double> distances = (from c in ComputedCoordinates
				select c.PathDistanceTotal).ToList ();

			// Coordinates are located by path distance. The time is then corrected at both ends by
			// the distance between the requested bound and the located coordinate, times a
			// neighbouring pace. Example: start 500 with the located coordinate at 495 and pace
			// 0.3 removes 1.5 s.
			int startIndex = Track.IndexOfCoordinate(start, distances);
			int endIndex = Track.IndexOfCoordinate (start + length, distances);

			//  start                                        start + length
			//    v                                                 v
			// -[Align]---[a1]-[a2]----[a3]-----------[b1]---[b2]-[Align]-
			//

			// Time
			double time = ComputedCoordinates [endIndex].TotalTime - 
				ComputedCoordinates [startIndex].TotalTime;

			// Actual Distance covered
			double distance = ComputedCoordinates [endIndex].TotalDistance - 
				ComputedCoordinates [startIndex].TotalDistance;

			// Path distance. If there is a console break in between, etc, there'll be a significant difference
			double pathDistance = ComputedCoordinates [endIndex].PathDistanceTotal - 
				ComputedCoordinates [startIndex].PathDistanceTotal;

			// If the distance doesn't substantially change, it can be considered to be run consecutively.
			// A big difference in path travelled vs. displacement would suggest a non-consecutive stretch
			// of coordinates.
			continuous = pathDistance - distance < 10; // Why 10? Better than 0, and doesn't adversely effect behaviour.

			double averagePace = time / distance;
			double pace;

			pace = ComputedCoordinates [startIndex + 1].PaceIsFinite ? ComputedCoordinates [startIndex + 1].Pace : averagePace;
			time -= (start - ComputedCoordinates[startIndex].PathDistanceTotal) * pace; // Overcounted before start

			// It's possible there's nothing after the end, or a huge change in speed afterwards
			pace = (endIndex + 1 >= ComputedCoordinates.Count || !ComputedCoordinates [endIndex + 1].PaceIsFinite) ? 
				averagePace : ComputedCoordinates [endIndex + 1].Pace;
			time += (start + length - ComputedCoordinates[endIndex].PathDistanceTotal) * pace; // Undercounted up to end
			
			return time;
		}

		public double HeartrateForTimeSegment(double start, double end)
		{
			if (start < 0 || end > this.HighPrecisionDuration)
				throw new ArgumentException("The segment defined by the time start/end is not valid.");

			List<double> times = (from c in this.ComputedCoordinates
				select (double)c.TotalTime).ToList();

			// GetRange below excludes the coordinate at endIndex, and the mean is unweighted per
			// coordinate.
			int startIndex = Track.IndexOfCoordinate(start, times);
			int endIndex = Track.IndexOfCoordinate(end, times);

			if (startIndex == endIndex)
				return this.ComputedCoordinates[startIndex].Heartrate;

			return (from coord in this.ComputedCoordinates.GetRange(startIndex, endIndex - startIndex)
	           	 select coord.Heartrate).Average();
		}

		public double HeartrateForDistanceSegment(double start, double length)
		{
			double runDistance = ComputedCoordinates.DefaultIfEmpty (new Coordinate()).Last().PathDistanceTotal;

			if (length < 0 || start > this.Length || start + length > runDistance)
				throw new ArgumentException("The segment defined by start/length is not a valid.");

			List<double> distances = (from c in this.ComputedCoordinates
				select c.PathDistanceTotal).ToList();

			int startIndex = Track.IndexOfCoordinate(start, distances);
			int endIndex = Track.IndexOfCoordinate (start + length, distances);

			if (startIndex == endIndex)
				return this.ComputedCoordinates[startIndex].Heartrate;

			return (from coord in this.ComputedCoordinates.GetRange(startIndex, endIndex - startIndex)
				select coord.Heartrate).Average();
		}

		/// <summary>
		/// Returns the distance covered in the range specified by the timestamps.
		/// </summary>
		/// <returns>The for time segment.</returns>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		public double DistanceForTimeSegment(double start, double end)
		{
			// Mirrors TimeForSegment with time and distance swapped. The gap between each
			// requested time and its located coordinate is converted to distance with a
			// neighbouring pace.
			if (start < 0 || end > HighPrecisionDuration)
				throw new ArgumentException("The segment defined by the time start/end is not valid.");

			List<double> times = (from c in this.ComputedCoordinates
				select (double)c.TotalTime).ToList();

			int startIndex = Track.IndexOfCoordinate(start, times);
			int endIndex = Track.IndexOfCoordinate(end, times);

			// Time between timestamps at the bookmarks
			double timeDelta = ComputedCoordinates [endIndex].TotalTime - ComputedCoordinates [startIndex].TotalTime;

			// Actual distance between timestamps at the bookmarks
			double actualDistanceDelta = ComputedCoordinates [endIndex].TotalDistance - ComputedCoordinates [startIndex].TotalDistance;

			// Overall pace
			double averagePace = timeDelta / actualDistanceDelta;

			// Now to trim off all the Path that's not between the two given timestamps.

			// First we'll try to solve the considerably more likely case that we're trimming off
			// the start of the track, since if the first timestamp _is_ zero, we want and end result of 0.

			// * Startpoint: 0; Means 6m might have already been travelled (the earliest coordinate recorded)
			// This means we might end up with -6/N = (about) -3s, but if a run progresses linearly, the
			// pace will normalise back to average (3s), and if it slowed leading up to the start, we would have just
			// subtracted an artificially low amount of time.

			double pace = ComputedCoordinates [startIndex + 1].PaceIsFinite ? ComputedCoordinates [startIndex + 1].Pace : averagePace;

			// Inaccurate recording? This doesn't ignore the the start of the run, just the selection is not
			// dead-on. Punish the first coordinate for overcounting beyond the start.
			actualDistanceDelta -= (start - ComputedCoordinates[startIndex].TotalTime) / pace;

			// Special case the possibility the last coordinate is negative
			// Using a 'lower bound', congruent with the lower bound clause above.
			pace = endIndex + 1 < ComputedCoordinates.Count && ComputedCoordinates [endIndex + 1].PaceIsFinite ? 
				ComputedCoordinates [endIndex + 1].Pace : averagePace;

			// If all's linear, will normalise back to average. Otherwise, a leftover that may have been
			// un-"compensated for" in the first clause while the book-ended ends got sorted out, due to
			// the abrupt drop.
			actualDistanceDelta += (end - ComputedCoordinates[endIndex].TotalTime) / pace;

			return actualDistanceDelta;
		}

		/// <summary>
		/// speed is in m/s and duration in seconds. The daily BMR is spread over 86400 s and
		/// subtracted so only the exercise surplus remains. Example: 3 m/s (10.8 km/h) gives about
		/// 37.0 MET. For 1800 s at 70 kg that is about 388.8 kcal. A 175 cm, 30-year-old male's BMR
		/// share is about 34.4, leaving about 354.5.
		/// </summary>
		public static double Calories(double speed, int duration, int weight, int height, int age, bool isMale)
		{
			// Credit to http://www.topendsports.com/resources/calories/met.htm, alongside the
			// Harris Benedict reference entry @ http://www.topendsports.com/testing/norms-calories.htm

			// Coefficients found through least-squares analysis on a linespace given on the former site, on
			// a webpage that was attempting to reproduce the results from the charts TEI published (who had
			// to utilise furhter guesswork to get there).

			// ESTIMATING CALORIES USED DURING STEADY STATE AEROBIC EXERCISE:
			// Calories needed for resting (per day) = BMR + Incremental need for exercise (actual MET)
			// BMR in males =  10 Weight + 6.25 Height - 5 Age + 5
			// BMR in females = 10 Weight + 6.25 Height - 5 Age - 161
			// Age is in years; Weight in kilograms; Height in cm
			//
			// Use corrected (for height and age) Oxygen demand (for MET), here documented for male (female)
			// y = 0.000525542x3 + 3.163x + 2.209
			// where y is the MET score and x is the speed (km/h)
			//
			// For distance, use:
			// Y = 5 × Weight × MET × Duration / 60
			// Y in Kcal, weight in kilograms, duration in minutes, MET

			double speedInKilometersPerHour = speed * 3.6;

			double mets = 2.209 + 3.163 * speedInKilometersPerHour + 0.000525542 * speedInKilometersPerHour * speedInKilometersPerHour * speedInKilometersPerHour;

			double exerciseCalories = duration * 5 * weight * mets / 60000;

			double maleCoefficient = isMale ? 5 : -161;

			double bmrCalories = (10 * weight + 6.25 * height - 5 * age + maleCoefficient) / 86400 * duration;

			return exerciseCalories - bmrCalories;
		}

		public double Calories(int weight, int height, int age, bool isMale)
		{
			double output = Calories(Speed, Duration, weight, height, age, isMale);
			// Only NaN is replaced, e.g. from Speed when both Length and Duration are 0.
			if (!double.IsNaN (output))
				return output;
			return 0;
		}

		#endregion

		#endregion

		#endregion

		private void NotifyPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
