/*
 * Turns a run's computed coordinates into a local geometry centred on the route's length-weighted
 * centroid, and uses that geometry to describe, compare, name and split tracks. The Run
 * constructor and Subtrack fill four parallel structures through Coordinates: Cartesian points,
 * polar points, cumulative distances and per-block maximum step lengths. Every geometric method
 * reads these structures, so they are null on instances made by the parameterless or copy
 * constructor. Rays cast from the centre (RadialIntersections) feed GenerateTrackCoordinates,
 * Equals and the lap search. IdentifyLaps chains IntersectionNumberGuess, FindStartOfCandidate,
 * CheckCandidateForLaps and CandidateToSplits to turn a looping run into lap splits.
 */
namespace GarveRex.Portable.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using GarveRex.Portable.Model.Helpers;
    using GarveRex.Portable.Utilities;
    using Newtonsoft.Json;

    /// <summary>
    /// Only the scalar properties raise PropertyChanged, and only when the new value differs from
    /// the stored one; TrackRecord never raises it.
    /// </summary>
    public class Track : BaseEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// Grouping limits passed to MathStatic.GroupFunctionPoints: 35 is used while searching
        /// backward for a start line, and 30 when grouping ray and normal-line intersections.
        /// </summary>
        private const int VARIANCE_FIND_START_CANDIDATE = 35;
        private const int VARIANCE_LIMIT_CONSTANT_ANGLE = 30;

        /// <summary>
        /// Step width when checking radial intersections
        /// </summary>
        private const double DISTANCE_BETWEEN_NORMAL_LINE_CHECKS = 100;

        /// <summary>
        /// Granularity of checking for an intial candidate ie. a track for a run
        /// </summary>
        private const double DISTANCE_BETWEEN_NORMAL_LINE_START_CANDIDATE = 10;

        /// <summary>
        /// Maximum number of points in a segment
        /// </summary>
        private const int MAXIMAL_STEP_LENGTH = 50;

        /// <summary>
        /// Number of radial lines initially tried when searching for an outside ring
        /// </summary>
        private const int START_CANDIDATES_SUBDIVISIONS = 16;

        /// <summary>
        /// Max variance of track coordinates compared to another
        /// </summary>
        private const double TRACK_IDENTIFY_VARIANCE = 15 * 15;

        /// <summary>
        /// Processing laps is dependent on this resolution. The smaller the resolution the more accurately laps are found
        /// </summary>
        private const double SPLITS_FOR_LAP_RESOLUTION = 20;

        /// <summary>
        /// the min matching track coordinates to find a matching track
        /// </summary>
        private const double TRACK_IDENTIFY_PERCENTAGE = 0.8;

        #region Fields
        /// <summary>
        /// CheckCandidateForLaps rejects a candidate whose two closest consecutive crossings are
        /// less than this far apart along the run.
        /// </summary>
        private const double MINIMAL_LAP_LENGTH = 100;
        /// <summary>
        /// Lap tracks match in Equals only if their lengths differ by at most the larger of 100 and
        /// 5% of this track's length.
        /// </summary>
        private const double MAX_TRACK_MATCH_LAP_DIFFERENCE = 100;
        private const double MAX_TRACK_MATCH_LAP_DIFFERENCE_PERCENTAGE = 0.05;
        #endregion

        #region Properties
        /// <summary>
        /// Backing fields for the properties below; writing them directly skips PropertyChanged.
        /// </summary>
        public string _name;
        internal string _trackRecordId;
        private TrackRecord _trackRecord;
        public double _centreLatitude;
        public double _length;
        public string _locatility;
        public double _centreLongitude;
        public bool _isLap;

        /// <summary>
        /// Relative coordinates in polar coordinate system
        /// Relative to second to last step
        /// </summary>
        private List<PolarCoordinate> _polars;

        /// <summary>
        /// Relative coordinates in cartesian coordinate system
        /// Relative to second to last step
        /// </summary>
        private List<CartesianCoordiate> _points;

        /// <summary>
        /// The walked distances of a run
        /// </summary>
        private List<double> _distances;

        /// <summary>
        /// Max distance of every STEP_LENGTH points
        /// </summary>
        private List<double> _maximumDistances;

        
        #endregion
        #region Constructors

        /// <summary>
        /// Throws unless the run has at least three computed coordinates, so the geometry always
        /// has at least two segments.
        /// </summary>
        public Track(Run run) : this()
        {
            if (run.ComputedCoordinates.Count <= 2)
                throw new ArgumentException("A run needs to have at least 2 coordinates to identify its track.");

            CoordinateSystemsFromRun(run);
        }

        /// <summary>
        /// The field initializer also runs for the copy constructor, which does not chain to
        /// this(), so TrackCoordinates is never null.
        /// </summary>
        private List<TrackCoordinate> _trackCoordinates = new List<TrackCoordinate>();
        public Track()
        {
            this._trackCoordinates = new List<TrackCoordinate>();
        }

        /// <summary>
        /// Copies only the identity and scalar values; track coordinates, TrackRecord and all
        /// geometry are not carried over.
        /// </summary>
        public Track(Track track)
        {
            this.Id = track.Id;
            this.Length = track.Length;
            this.Name = track.Name;
            this.CentreLatitude = track.CentreLatitude;
            this.CentreLongitude = track.CentreLongitude;
            this.Islap = track.Islap;
        }
        #endregion

        #region Properties
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; NotifyPropertyChanged("Name"); } }
        }

        public string TrackRecordId
        {
            get { return _trackRecordId; }
            set { if (_trackRecordId != value) { _trackRecordId = value; NotifyPropertyChanged("TrackRecordId"); } }
        }
        
        /// <summary>
        /// Excluded from JSON serialisation.
        /// </summary>
        [JsonIgnore]
        public TrackRecord TrackRecord
        {
            get { return this._trackRecord; }
            set { if (this._trackRecord != value) { this._trackRecord = value; } }
        }

        public double CentreLatitude
        {
            get { return _centreLatitude; }
            set { if (_centreLatitude != value) { _centreLatitude = value; NotifyPropertyChanged("CentreLatitude"); } }
        }

        public double Length
        {
            get { return _length; }
            set { if (_length != value) { _length = value; NotifyPropertyChanged("Length"); } }
        }

        public string Locality
        {
            get { return _locatility; }
            set { if (_locatility != value) { _locatility = value; NotifyPropertyChanged("Locality"); } }
        }

        public double CentreLongitude
        {
            get { return _centreLongitude; }
            set { if (_centreLongitude != value) { _centreLongitude = value; NotifyPropertyChanged("CentreLongitude"); } }
        }

        public bool Islap
        {
            get { return _isLap; }
            set { if (_isLap != value) { _isLap = value; NotifyPropertyChanged("Islap"); } }
        }

        /// <summary>
        /// Excluded from JSON; filled by GenerateTrackCoordinates or assigned by the caller.
        /// </summary>
        [JsonIgnore]
        public List<TrackCoordinate> TrackCoordinates
        {
            get { return this._trackCoordinates; }
            set { if (value != this._trackCoordinates) { this._trackCoordinates = value; NotifyPropertyChanged("TrackCoordinates"); } }
        }
        #endregion

        /// <summary>
        /// Create the different coordinate systems
        /// </summary>
        private void CoordinateSystemsFromRun(Run run)
        {
            // Each computed coordinate is mapped to a CartesianCoordiate using the first
            // coordinate as reference, so the first point sits at the origin before recentring.
            var origin = run.ComputedCoordinates.First();
            var points = new List<CartesianCoordiate>(run.ComputedCoordinates.Count);

            points = run.ComputedCoordinates.Select(c => Coordinate.CoordinateFromReference(c, origin)).ToList();

            this.Coordinates(points);
        }

        private void Coordinates(List<Point> points)
        {
            this.Coordinates(points.Select(p => new CartesianCoordiate(p)).ToList());
        }
        /// <summary>
        /// Builds the geometry state. The centre is the length-weighted average of segment
        /// midpoints: for (0,0),(10,0),(10,10) both segments have length 10 with midpoints (5,0)
        /// and (10,5), giving centerX 150 and centerY 50 over a total of 20, so the centre is
        /// (7.5,2.5) and every point is shifted by (-7.5,-2.5).
        /// </summary>
        private void Coordinates(List<CartesianCoordiate> points)
        {
            var centerX = 0.0;
            var centerY = 0.0;
            var totalDistance = 0.0;
            var currentDistance = 0.0;
            var currentMaximumStepLength = 0.0;

            this._points = new List<CartesianCoordiate>(points.Count);
            this._polars = new List<PolarCoordinate>(points.Count);
            // Starts with 0 so that _distances[i] is the path length from the first point to point
            // i, using the same index as _points.
            this._distances = new List<double>(points.Count) { 0 };

            this._maximumDistances = new List<double>();

            #region Create polar and cartesian coordinates
            for (int i = 1; i < points.Count; i++)
            {
                currentDistance = (points[i] - points[i - 1]).Norm;
                totalDistance += currentDistance;
                centerX += currentDistance * (1.0 / 2.0) * (points[i].X + points[i - 1].X);
                centerY += currentDistance * (1.0 / 2.0) * (points[i].Y + points[i - 1].Y);
                this._distances.Add(totalDistance);

                if (currentDistance > currentMaximumStepLength)
                    currentMaximumStepLength = currentDistance;

                // At every 50th point, stores the longest step of the block just ended and resets,
                // so block j covers points up to 50(j+1).
                if (i % Track.MAXIMAL_STEP_LENGTH == 0)
                {
                    this._maximumDistances.Add(currentMaximumStepLength);
                    currentMaximumStepLength = 0;
                }
            }

            // Recentring on the weighted centroid makes polar angles and radii describe the route
            // as seen from its middle.
            var translate = new Vector(-centerX / totalDistance, -centerY / totalDistance);

            this._points = points.Select(p => p + translate).ToList();
            this._polars = this._points.Select(p => new PolarCoordinate(p)).ToList();
            #endregion

            // Length is the total path length along the run.
            this.Length = this._distances.Last();
            // The last partial block's maximum is appended twice so that IntersectionWithLine's
            // lookup of block j+1 stays in range for the final block.
            this._maximumDistances.Add(currentMaximumStepLength);
            this._maximumDistances.Add(currentMaximumStepLength);
        }

        /// <summary>
        /// Create a subtrack
        /// </summary>
        /// <param name="start">Distance from start</param>
        /// <param name="length">In meters</param>
        /// <param name="offset">Index of first coordinate other than start in the returned Track</param>
        /// <returns>A new track with start as the first coordinate</returns>
        public Track Subtrack(double start, double length, ref int offset)
        {
            // The new track gets its own centroid from Coordinates, so its points are not in this
            // track's frame.
            var ret = new Track();

            // IndexOfCoordinate yields the last point at or before the given distance, so each
            // index marks the segment containing that distance.
            var indexStart = IndexOfCoordinate(start, this._distances);
            var indexEnd = IndexOfCoordinate(start + length, this._distances);

            var points = this._points.GetRange(indexStart, indexEnd - indexStart + 1);

            // Moves the first point forward along its segment by the remaining distance: with
            // distances [0,10,20] and start 15, indexStart is 1 and the point moves 5 units toward
            // point 2.
            points[0] = points[0] + (start - this._distances[indexStart]) * (this._points[indexStart + 1] - this._points[indexStart]).Direction();
            // The end is interpolated only when it falls before the last point; otherwise the
            // subtrack ends at the last original point.
            if (indexEnd < this._distances.Count - 1)
            {
                points.Add(this._points[indexEnd] + (start + length - this._distances[indexEnd]) * (this._points[indexEnd + 1] - this._points[indexEnd]).Direction());
            }

            ret.Coordinates(points);

            // Index in this track of the first original point that follows the interpolated start.
            offset = indexStart + 1;
            return ret;
        }

        /// <summary>
        /// create a subtrack
        /// </summary>
        /// <returns>A new track with start as the first coordinate</returns>
        public Track Subtrack(double start, double length)
        {
            var offset = 0;
            return this.Subtrack(start, length, ref offset);
        }

        /// <summary>
        /// Casts 32 rays, each 2π/32 apart, and appends one coordinate per intersection group,
        /// whose radius is the group's average signed radius; the list is not cleared first.
        /// </summary>
        public void GenerateTrackCoordinates()
        {
            int resolution = 32;
            TrackCoordinate tc;

            for (int i = 0; i < resolution; i++)
            {
                var theta = i * 2 * Math.PI / resolution;
                foreach (Dictionary<int, double> dict in Track.RadialIntersections(theta, this._polars))
                {
                    tc = new TrackCoordinate();
                    tc.Theta = theta;
                    tc.R = dict.Values.Average();
                    tc.TrackId = this.Id;
                    this._trackCoordinates.Add(tc);
                }
            }
        }

        /// <summary>
        /// Treats c as the geocoordinate of local point i and moves it by the negated point offset
        /// to get the geocoordinate of the local origin, the centroid.
        /// </summary>
        public void LatLongForCentreGivenGeocoordinate(Coordinate c, int i)
        {
            var centreCoordinate = Coordinate.AddXYToCoordinate(-this._points[i].X, -this._points[i].Y, c);
            this.CentreLatitude = centreCoordinate.Latitude;
            this.CentreLongitude = centreCoordinate.Longitude;
            Coordinate.PointFromCoordinateAndReference(c, centreCoordinate);
        }

        /// <summary>
        /// Make a cheap estimate of the amount of intersections for choosing an initial value
        /// </summary>
        public int IntersectionNumberGuess()
        {
            int wholeResult;
            int partitionResult;

            // Along each of four axis rays, a counterclockwise crossing counts +1 and a clockwise
            // one −1 through the sign of its radius; the lowest total over the rays is taken, so
            // three counterclockwise passes on every ray give 3.
            wholeResult =
                (from double start in new List<double>() { 0, 1 * Math.PI / 2, 1 * Math.PI, -1 * Math.PI / 2 }
                 select (from Dictionary<int, double> dict in Track.RadialIntersections(start, this._polars)
                         select (from double r in dict.Values.ToList() select Math.Sign(r)).Sum()).Sum()).Min();

            partitionResult =
                (from double start in new List<double>() { 0, 1 * Math.PI / 2, 1 * Math.PI, -1 * Math.PI / 2 }
                 select (from Dictionary<int, double> dict in Track.RadialIntersections(start, this._polars)
                         select (from double r in dict.Values.ToList() select Math.Sign(r)).Sum()).Sum()).Min();

            
            if (wholeResult >= 0)
                return wholeResult;

            return partitionResult;
        }

        public bool Equals(Track otherTrack)
        {
            // A lap track never matches a non-lap track; for two laps the lengths must also be
            // close, e.g. length 3000 allows 150 difference and length 1000 allows 100.
            if (this.Islap && !otherTrack.Islap)
                return false;

            if (this.Islap && otherTrack.Islap)
            {
                var maxLength = Math.Max(Track.MAX_TRACK_MATCH_LAP_DIFFERENCE, this.Length * Track.MAX_TRACK_MATCH_LAP_DIFFERENCE_PERCENTAGE);
                if (Math.Abs(this.Length - otherTrack.Length) > maxLength)
                    return false;
            }

            // This track's points are shifted by the negated offset computed between the two
            // centres, so their polar angles can be compared column by column with otherTrack's
            // stored coordinates.
            var vector = -1 * new Vector(Coordinate.PointFromCoordinateAndReference(otherTrack.CentreLatitude, otherTrack.CentreLongitude, this.CentreLatitude, this.CentreLongitude));

            var outside = new List<double>();
            var inside = new List<double>();
            // Each group holds otherTrack's stored radii for one ray angle.
            var columnsWithSameTheta = otherTrack.TrackCoordinates.GroupBy(tc => tc.Theta);
            var polars = this._points.Select(p => new PolarCoordinate(p + vector)).ToList();

            foreach (var columnWithSameTheta in columnsWithSameTheta)
            {
                foreach (var dict in Track.RadialIntersections(columnWithSameTheta.Key, polars))
                {
                    // Each intersection group on this track is reduced to its average radius and
                    // compared with the closest stored radius, both as it is and mirrored through
                    // the centre.
                    var averageDistance = dict.Any() ? dict.Values.Average() : 0;
                    var o = columnWithSameTheta.Min(tc => Math.Abs(tc.R - averageDistance));
                    var i = columnWithSameTheta.Min(tc => Math.Abs(tc.R + averageDistance)); // synthetically mirrored track to see if that fit better instead

                    outside.Add(o);
                    inside.Add(i);
                }
            }

            // Keeps whichever error list has the smaller total, so a mirrored fit can win.
            var variance = outside.Sum() > inside.Sum() ? inside : outside;
            var intersectionCount = variance.Count;

            // No ray crossed this track, so there is nothing to compare.
            if (intersectionCount == 0)
                return false;

            // Removes the error furthest from the mean until the spread is at most 15 squared.
            while ((variance.Count > 0) && (variance.Variance(0) > TRACK_IDENTIFY_VARIANCE))
            {
                variance.Remove(variance.FurthestAwayFromMean(0));
            }

            // At least 80% of the errors must survive the pruning, e.g. 16 of 20 gives exactly 0.8
            // and matches.
            return ((double)variance.Count / intersectionCount) >= TRACK_IDENTIFY_PERCENTAGE;
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Functions assumes distances is sorted ascendingly
        /// </summary>
        public static int IndexOfCoordinate(double distance, List<double> distances)
        {
            // Binary search that returns an exact match, or otherwise the largest index whose
            // value is below distance. For [0,10,20,30], 15 gives 1 and 20 gives 2. A value below
            // the first entry gives 0, a value beyond the end gives the last index, and an empty
            // list gives 0.
            int right = distances.Count;
            int left = 0;
            int pos = 0;

            while (right - left > 1)
            {
                pos = left + (right - left) / 2;
                if (distances[pos] < distance)
                    left = pos;
                else
                    right = pos;
            }

            if (right < distances.Count && distances[right] == distance)
                return right;

            return left;
        }

        /// <summary>
        /// Returns all coordinates on a track crossed by a line
        /// </summary>
        /// <param name="line">Line that intersects track</param>
        /// <returns>Position along the line and distance from the segment start, by segment index</returns>
        private Dictionary<int, Point> IntersectionWithLine(Line line)
        {
            var index = new Dictionary<int, Point>();
            double p0, p1, s;
            CartesianCoordiate I0, I1, J;
            Vector normal, normalSegment;
            normal = line.V.Normal();
            // n0 is the line's offset along its normal, so p0 and p1 below are the signed
            // distances of a segment's endpoints from the line.
            var n0 = line.P.X * normal.X + line.P.Y * normal.Y;

            for (int i = 0; i < this._points.Count - 1; i++)
            {
                I0 = this._points[i];
                I1 = this._points[i + 1];

                p0 = I0.X * normal.X + I0.Y * normal.Y - n0;
                p1 = I1.X * normal.X + I1.Y * normal.Y - n0;

                // A segment is recorded when its endpoints lie on opposite sides of the line or
                // its first endpoint lies on it.
                if ((p0 > 0 && p1 < 0) || (p0 < 0 && p1 > 0) || p0 == 0 || p1 == 0 && i == this._points.Count - 1)
                {
                    normalSegment = (I1 - I0).Normal();

                    var r = I1 - line.P;

                    // Parallel segments get parameter 0; otherwise s is where the line meets the
                    // segment's supporting line.
                    if ((line.V * normalSegment) == 0)
                        s = 0;
                    else
                        s = (r * normalSegment) / (line.V * normalSegment);

                    J = line.P + s * line.V;

                    // X is the position along the line and Y is the distance from the segment's
                    // start point to the crossing.
                    index[i] = new Point(s, CartesianCoordiate.Distance(I0, J));
                }
                else
                {
                    // No step in this block or the next is longer than max, so the path needs at
                    // least |p1|/max steps to reach the line, and that many segments are skipped,
                    // at most 50; e.g. |p1| = 400 and max 20 skips 20 segments.
                    int j = i / Track.MAXIMAL_STEP_LENGTH;
                    double max = Math.Max(this._maximumDistances[j], this._maximumDistances[j + 1]);
                    int candidateStepLength = (int)(Math.Abs(p1) / max);
                    i += (candidateStepLength > Track.MAXIMAL_STEP_LENGTH ? Track.MAXIMAL_STEP_LENGTH : candidateStepLength);
                }
            }

            return index;
        }

        #region Laps
        /// <summary>
        /// Checks if a candidate for lap track works
        /// </summary>
        private bool CheckCandidateForLaps(Dictionary<int, double> candidate)
        {
            // Needs to be at least two trackCoordinates in addition to the first
            int smallestIndex = candidate.Keys.Min();
            // The second-smallest key marks where the second crossing's segment begins; Min throws
            // InvalidOperationException if the candidate has fewer than two keys.
            int outKeyMax = candidate.Keys.Where(i => i > smallestIndex).Min();

            // The walk starts at the earliest crossing distance in the candidate.
            double distance = candidate.Values.Min();
            double overallDistance = this._distances.Last();

            // Make sure the smallest distance between two points is larger than some constant
            // Protects against the most extremely streneous cases
            var minDistance = this.MinDistanceBetweenLapsInCandidate(candidate);
            // With crossings at 0, 400 and 790 along the run, the minimum gap is 390, which
            // passes.
            if (minDistance < Track.MINIMAL_LAP_LENGTH)
                return false;

            // Check at most every 100 m but no larger intervals than the smallest distance inbetween the rings in a candidate
            double stepLength = Math.Min(100, minDistance / Track.DISTANCE_BETWEEN_NORMAL_LINE_START_CANDIDATE);

            // The condition is a limit on distance travelled i.e. while there is at least another laps-distance travelled
            while (distance < overallDistance)
            {
                distance = Math.Min(distance + stepLength, overallDistance);
                int index = Track.IndexOfCoordinate(distance, this._distances);

                // Reaching the second crossing means the whole first lap kept matching segments in
                // every other lap, so the candidate is accepted.
                if (index >= outKeyMax)
                {
                    return true;
                }

                // A line normal to the path at the current sample is intersected with the whole
                // track.
                Vector direction = (this._points[index + 1] - this._points[index]).Direction();
                double partDistance = distance - this._distances[index];
                CartesianCoordiate localStart = this._points[index] + partDistance * direction;

                Vector normal = direction.Normal();
                Dictionary<int, Point> intersections = this.IntersectionWithLine(new Line(normal, localStart));
                var originalIntersections = new Dictionary<int, Point>(intersections);
                foreach (var kvp in originalIntersections)
                {
                    if (kvp.Key >= smallestIndex)
                    {
                        int smallerIndexInCandidate = candidate.Keys.Where(h => h <= kvp.Key).Max();
                        // For segments at or after the first crossing, Y becomes the distance from
                        // the nearest earlier candidate crossing, so matching points on different
                        // laps get comparable values.
                        intersections[kvp.Key] = new Point(kvp.Value.X, (kvp.Value.Y + (this._distances[kvp.Key] - candidate[smallerIndexInCandidate])));
                    }
                }

                Dictionary<int, Point> groupWithIndex = MathStatic.GroupFunctionPoints(intersections, Track.VARIANCE_LIMIT_CONSTANT_ANGLE).Where(dictionary => dictionary.ContainsKey(index)).FirstOrDefault();
                // The group containing the current segment must hold a match for every other
                // crossing; otherwise the candidate is rejected.
                if (groupWithIndex == null || (groupWithIndex.Count + 1) < candidate.Count)
                    break;
            }

            return false;
        }

        /// <summary>
        /// Divide a run according to laps
        /// </summary>
        public List<Split> SplitsForLaps(Dictionary<int, double> candidate)
        {
            #region packaging
            // Walks from the first crossing to the end of the run every 20 units, casting a normal
            // line at each sample as CheckCandidateForLaps does, and turns each consistent group
            // into splits.
            int smallestIndex = candidate.Keys.Min();

            List<double> distances = candidate.Values.OrderBy(s => s).ToList();
            double outerRing = distances[0];
            double innerRing = distances[1];
            double overallDistance = this._distances.Last();

            // Average gap between crossings: values 0, 400 and 800 give 400. At least two values
            // are required.
            double avgDistance = (distances.Last() - distances.First()) * 1.0 / (distances.Count - 1);

            int firstRoundDone = 0;

            var results = new List<Split>();

            double scanResolution = Track.SPLITS_FOR_LAP_RESOLUTION;
            while (outerRing < overallDistance)
            {
                outerRing = Math.Min(outerRing + scanResolution, overallDistance);
                int index = Track.IndexOfCoordinate(outerRing, this._distances);

                // Stops at the last point, since a direction needs a following point.
                if (index == (this._distances.Count - 1))
                    break;

                // Once the walk has passed the second crossing, one fewer matching lap is
                // required, because the last lap has no successor to match.
                if (outerRing > innerRing && firstRoundDone == 0)
                    firstRoundDone = 1;

                Vector direction = (this._points[index + 1] - this._points[index]).Direction();
                double partDistance = outerRing - this._distances[index];
                CartesianCoordiate localStart = this._points[index] + partDistance * direction;

                Vector normal = direction.Normal();
                Dictionary<int, Point> intersections = this.IntersectionWithLine(new Line(normal, localStart));
                var originalIntersections = new Dictionary<int, Point>(intersections);
                foreach (var kvp in originalIntersections)
                {
                    if (kvp.Key >= smallestIndex)
                    {
                        int smallerIndexInCandidate = candidate.Keys.Where(h => h <= kvp.Key).Max();
                        intersections[kvp.Key] = new Point(kvp.Value.X, (kvp.Value.Y + (this._distances[kvp.Key] - candidate[smallerIndexInCandidate])));
                    }
                }

                Dictionary<int, Point> groupWithIndex = MathStatic.GroupFunctionPoints(intersections, Track.VARIANCE_LIMIT_CONSTANT_ANGLE).Where(dictionary => dictionary.ContainsKey(index)).FirstOrDefault();
                if (groupWithIndex == null || ((groupWithIndex.Count + 1) - firstRoundDone) < candidate.Count)
                    break;

                // Converts each grouped intersection back to an absolute run distance by adding
                // its candidate crossing, then makes splits between consecutive ones.
                results.AddRange(this.CandidateToSplits(groupWithIndex.Where(kvp => kvp.Key >= smallestIndex).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Y + candidate[candidate.Keys.Where(h => h <= kvp.Key).Max()])));
            }

            // Drops splits shorter than half the average lap, e.g. under 200 when the gap is 400.
            results = results.Where(s => s.Length >= (avgDistance / 2)).ToList();
            #endregion
            return results;
        }

        /// <summary>
        /// Find the min distance between the track in candidate
        /// </summary>
        private double MinDistanceBetweenLapsInCandidate(Dictionary<int, double> dictionary)
        {
            // Compares values of consecutive keys: {10:0, 60:400, 110:790} gives 390; a single
            // entry gives double.MaxValue.
            var ordered = dictionary.Keys.OrderBy(i => i).ToList();
            var minDistance = double.MaxValue;
            for (int i = 1; i < ordered.Count; i++)
            {
                var distance = dictionary[ordered[i]] - dictionary[ordered[i - 1]];
                if (distance < minDistance)
                    minDistance = distance;
            }

            return minDistance;
        }

        public List<Split> IdentifyLaps(out Dictionary<int, double> resultingCandidate, int min = 2)
        {
            var initial = new List<Dictionary<int, double>>();
            // The sign gives the direction of rotation, and the magnitude plus one gives the
            // expected number of crossings: a guess of 3 expects 4 crossings and thus 3 laps.
            int loopCounter = this.IntersectionNumberGuess();
            int lcLong = Math.Abs(loopCounter) + 1;
            int sign = Math.Sign(loopCounter);

            resultingCandidate = null;
            // A guess of 0 means no net rotation, so no laps are sought and the candidate stays
            // null.
            if (sign == 0)
                return new List<Split>();

            double startAngle = this._polars[0].Theta;
            for (int i = 0; i < Track.START_CANDIDATES_SUBDIVISIONS; i++)
            {
                // Tries 16 rays starting at the first point's angle, stepping in the direction of
                // rotation.
                double alphaTry = startAngle + 2 * sign * i * Math.PI / Track.START_CANDIDATES_SUBDIVISIONS;
                // Only groups with at least min intersections that are all crossed in the same
                // direction qualify as start lines.
                foreach (var intersections in Track.RadialIntersections(alphaTry, this._polars).Where(g => (g.Count >= min) && (g.Values.Select(r => Math.Sign(r)).Distinct().Count() == 1)).ToList())
                {
                    int badEnding = 0;
                    // The backward search may sweep at most one subdivision against the direction
                    // of rotation.
                    double oppositeEnd = alphaTry - (sign * 2 * Math.PI / Track.START_CANDIDATES_SUBDIVISIONS);
                    var result = this.FindStartOfCandidate(intersections, alphaTry, oppositeEnd, lcLong);
                    // A candidate with exactly the expected number of crossings that passes the
                    // check is returned at once.
                    if (result.Count == lcLong)
                    {
                        if (this.CheckCandidateForLaps(result))
                        {
                            resultingCandidate = result;
                            return this.CandidateToSplits(result);
                        }
                        else
                        {
                            // Marks the full set as failed so that the fallbacks below start one
                            // size smaller.
                            badEnding = 1;
                        }
                    }

                    if (result.Count > min)
                    {
                        var sortedKeys = result.Keys.OrderBy(l => l).ToList();
                        // Collects every contiguous run of sorted keys whose length lies from
                        // Count − badEnding down to min + 1; for 4 keys, badEnding 1 and min 2
                        // this adds the two runs of length 3.
                        for (int k = result.Count - badEnding; k > min; k--)
                        {
                            for (int j = 0; j <= (result.Count - k); j++)
                            {
                                var subRange = sortedKeys.GetRange(j, k);
                                var subSolution = subRange.ToDictionary(l => l, l => result[l]);
                                initial.Add(subSolution);
                            }
                        }
                    }
                }
            }

            // Fallbacks are tried largest first, and the first one that passes is used.
            foreach (var iteration in initial.OrderByDescending(g => g.Count))
            {
                if (this.CheckCandidateForLaps(iteration))
                {
                    resultingCandidate = iteration;
                    return this.CandidateToSplits(iteration);
                }
            }

            return new List<Split>();
        }

        /// <summary>
        /// Discards the candidate; the dictionary created here is replaced by the out argument.
        /// </summary>
        public List<Split> IdentifyLaps(int min = 2)
        {
            var resultingCandidate = new Dictionary<int, double>();
            return this.IdentifyLaps(out resultingCandidate, min);
        }

        public List<Split> CandidateToSplits(Dictionary<int, double> candidate)
        {
            // Keys are sorted so that splits follow the run's order; n entries give n − 1 splits,
            // e.g. {5:0, 70:410, 140:815} gives 0–410 and 410–815, each marked as a lap.
            var index = candidate.Keys.ToList().OrderBy(l => l).ToList();
            var returnList = new List<Split>();

            for (int i = 0; i < candidate.Count - 1; i++)
            {
                var split = new Split(candidate[index[i]], candidate[index[i + 1]]);
                split.IsLap = true;
                returnList.Add(split);
            }
            return returnList;
        }

        /// <summary>
        /// Checks if a Candidate has been traveled over before. -- Some noisiness in Variance requirement for constant angle indexes
        /// </summary>
        /// <returns>A dictionary of distances: less traveled distances are subsets of the more traveled.</returns>
        private Dictionary<int, double> FindStartOfCandidate(Dictionary<int, double> candidate, double alpha, double? stopAtAngle = null, int stopIfCountExceeds = Int32.MaxValue)
        {
            Dictionary<int, double> result = null;

            // Walks backward from the earliest crossing in steps of 10, looking for an earlier
            // start line that more laps cross.
            double distance = this._distances[candidate.Keys.Min()];
            double legalAngle = 0;
            if (stopAtAngle != null)
                legalAngle = MathStatic.CounterClockwiseRotation((double)stopAtAngle, this._polars[candidate.Keys.Min()].Theta);

            while (distance > 0)
            {
                distance = Math.Max(0, distance - Track.DISTANCE_BETWEEN_NORMAL_LINE_START_CANDIDATE);
                int indexCandidate = Track.IndexOfCoordinate(distance, this._distances);
                
                if (stopAtAngle != null)
                {
                    double candidateAngle = MathStatic.CounterClockwiseRotation((double)stopAtAngle, this._polars[indexCandidate].Theta);
                    // The search stops when consecutive samples fall on opposite sides of π
                    // measured from stopAtAngle.
                    if (((candidateAngle < Math.PI) && (Math.PI < legalAngle)) || ((legalAngle < Math.PI) && (Math.PI < candidateAngle)))
                        break;
                    else
                        legalAngle = candidateAngle;
                }

                Vector direction = (this._points[indexCandidate + 1] - this._points[indexCandidate]).Direction();
                double partDistance = distance - this._distances[indexCandidate];
                CartesianCoordiate localStart = this._points[indexCandidate] + partDistance * direction;

                var intersections = this.IntersectionWithLine(new Line(direction.Normal(), localStart));
                // Segments heading in roughly the same direction are grouped by position along the
                // normal line, and the group containing the current segment is kept.
                var cand = MathStatic.GroupFunctionPoints(this.SegmentsInDirection(direction, intersections).ToDictionary(d => d.Key, d => d.Value.X), Track.VARIANCE_FIND_START_CANDIDATE).Where(dict => dict.ContainsKey(indexCandidate)).FirstOrDefault();

                // If fewer segments line up than in the candidate, going further back would lose
                // laps.
                if (cand == null || cand.Count < candidate.Count)
                    break;

                if (cand.Count > candidate.Count)
                {
                    // With more segments, the direction is recomputed as the sum of their raw
                    // segment vectors, so longer segments weigh more, and the test is repeated.
                    direction = cand.Aggregate(new Vector(0, 0), (total, next) => total + (this._points[next.Key + 1] - this._points[next.Key])).Direction();
                    intersections = this.IntersectionWithLine(new Line(direction.Normal(), localStart));
                    var betterCand = MathStatic.GroupFunctionPoints(this.SegmentsInDirection(direction, intersections).ToDictionary(d => d.Key, d => d.Value.X), Track.VARIANCE_FIND_START_CANDIDATE).Where(dict => dict.ContainsKey(indexCandidate)).FirstOrDefault();

                    if (betterCand != null && betterCand.Count == cand.Count)
                    {
                        // The result holds absolute run distances: the distance within each
                        // segment plus that segment's cumulative start distance.
                        result = betterCand.ToDictionary(kvp => kvp.Key, kvp => intersections[kvp.Key].Y + this._distances[kvp.Key]);
                        // Stops as soon as the expected number of crossings is reached.
                        if (result.Count >= stopIfCountExceeds)
                            break;
                        continue;
                    }
                }
            }

            // Without a better start line, each original crossing is placed on the ray at alpha
            // with radius |R| and turned into a run distance.
            if (result == null)
            {
                result = new Dictionary<int, double>();
                foreach (var kvp in candidate)
                {
                    CartesianCoordiate p = new CartesianCoordiate(new PolarCoordinate(alpha, Math.Abs(kvp.Value)));
                    CartesianCoordiate p1 = this._points[kvp.Key];

                    result[kvp.Key] = CartesianCoordiate.Distance(p1, p) + this._distances[kvp.Key];
                }
            }

            return result;
        }

        /// <summary>
        /// Returns only the segments arriving in a direction
        /// </summary>
        private Dictionary<int, T> SegmentsInDirection<T>(Vector v, Dictionary<int, T> segments)
        {
            var result = new Dictionary<int, T>();
            Vector vSegment;

            foreach (var iterator in segments)
            {
                vSegment = (this._points[iterator.Key + 1] - this._points[iterator.Key]).Direction();
                if ((v * vSegment) > 0.7)
                {
                    result.Add(iterator.Key, iterator.Value);
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Computes the radial segment halves intersecting a ray starting in the origo
        /// Groups these intersections by the index of the segment
        /// </summary>
        public static List<Dictionary<int, double>> RadialIntersections(double alpha, List<PolarCoordinate> polars)
        {
            // Keys are segment indices, where segment i runs from point i to point i+1.
            var intersections = new Dictionary<int, double>();

            for (int i = 1; i < polars.Count; i++)
            {
                var pNext = polars[i];
                var pPrev = polars[i - 1];

                // Both rotations are measured counterclockwise from the segment's start angle, one
                // to its end and one to the ray.
                double angleDiffrence = MathStatic.CounterClockwiseRotation(pPrev.Theta, pNext.Theta);
                double angleDiffrenceActs = MathStatic.CounterClockwiseRotation(pPrev.Theta, alpha);
                // A ray exactly through the start point counts as a full turn, so the
                // counterclockwise test below excludes it.
                if (angleDiffrenceActs == 0)
                    angleDiffrenceActs = 2 * Math.PI;

                #region Checking to see if raydirection is right
                // A counterclockwise segment sweeping across the ray gives a positive radius, and
                // a clockwise one a negative radius, so the sign records the direction of travel.
                if (angleDiffrence < Math.PI && angleDiffrenceActs < angleDiffrence)
                {
                    intersections[i - 1] = MathStatic.R(alpha, pPrev, pNext);
                }

                if (angleDiffrence > Math.PI && angleDiffrenceActs > angleDiffrence)
                {
                    intersections[i - 1] = -MathStatic.R(alpha, pPrev, pNext);
                }
                #endregion
            }

            // Nearby crossings are grouped, so one dictionary is returned per cluster of
            // intersections.
            return MathStatic.GroupFunctionPoints(intersections, Track.VARIANCE_LIMIT_CONSTANT_ANGLE);
        }

        /// <summary>
        /// Returns true if the name assigned to a track is a Default track name -- excludes the first name in a list of tracks
        /// </summary>
        public static bool isDefaultTrackname(string trackname)
        {
            // Null is not a default name; "Unknown track" is, and so are names such as "Track 12",
            // but not "Track 1a".
            if (trackname == null)
            {
                return false;
            }

            if (trackname == "Unknown track")
            {
                return true;
            }

            Regex regex = new Regex("^Track\\s\\d+$");
            
            return regex.IsMatch(trackname);
        }

        /// <summary>
        /// Returns a default name that complements two others
        /// </summary>
        public static string defaultTrackname(Track track, List<Track> tracks)
        {

            // Without existing tracks the first default name is returned.
            if (tracks == null || tracks.Count < 1)
            {
                return "Track 1";
            }

            Regex filter = new Regex("^Track\\s\\d+$");
            // Takes the highest number among default-style names and adds one: "Track 2", "Track
            // 7" and "Home" give "Track 8". A null name makes IsMatch throw ArgumentNullException,
            // and a number too large for int makes int.Parse throw OverflowException.
            List<string> previousFiltered = tracks.Select(t => t.Name).Where(s => filter.IsMatch(s)).ToList();

            int maxVal = 0;

            if (previousFiltered != null && previousFiltered.Count > 0)
            {
                // Substring(5) removes "Track"; int.Parse then ignores the leading whitespace.
                maxVal = previousFiltered.Max(i => int.Parse(i.Substring(5)));
            }

            return string.Format("Track {0}", maxVal += 1);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when there are subscribers; otherwise nothing happens.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
