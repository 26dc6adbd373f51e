/*
 * Holds one recorded track point: position, altitude, heart rate, step count, and the time and
 * distance since the previous point. Setters of these stored fields raise PropertyChanged when the
 * value changes. Newtonsoft.Json serialises the stored fields, while running totals, the recording
 * time and derived values such as Speed and Pace are marked JsonIgnore and left out. Static
 * helpers project latitude and longitude onto a flat plane around a reference point in metres,
 * using an equirectangular approximation, and back. TrimUsingLinearInterpolation combines the
 * running totals and per-point paces to estimate time over part of a distance.
 */
using System;
using System.Linq;
using GarveRex.Portable.Model.Helpers;
using System.ComponentModel;

using Newtonsoft.Json;

namespace GarveRex.Portable.Model
{
    public class Coordinate: INotifyPropertyChanged
    {
        /// <summary>
        /// The geometry helpers below scale radians by this, so their outputs are in metres.
        /// </summary>
        public const double EARTH_RADIUS = 6367000.0; // in meters

        #region Keys to be stored
        // Used for indexing and maybe joining
        internal int _order = 0;
 
        /// <summary>
        /// A zero here marks a segment start (isSegmentStart) and makes Speed divide by zero.
        /// </summary>
        private float _delta = 0; //time
        private float _distanceDelta = 0;//distance
        private double _latitude;
        private double _longitude;
        private double? _altitude;
        private int? _stepDelta;
        private int _heartrate;
        #endregion

        #region Keys to be recalculated
        /// <summary>
        /// These are not serialised and raise no notification. TrimUsingLinearInterpolation treats
        /// TotalDistance minus DistanceDelta as the running total before this point.
        /// </summary>
        private float _totalDistance = 0;
        private float _totalTime = 0;
        #endregion

        public Coordinate()
        {
        }




        public override string ToString()
        {
            return "Altitude: " + Altitude + ", totalTime: " + TotalTime + ", totalDistance: " + TotalDistance + ", timeDelta: " + Delta + ", distanceDelta: " + DistanceDelta + ", speed:" + Speed + ", HR:" + Heartrate;
        }

        #region Very basic getters and setters
        /// <summary>
        /// Each stored property's setter raises PropertyChanged with its own name, and only when
        /// the value actually changes.
        /// </summary>
        public int Order {
            get {
                return _order;
            }
            set {
                if (_order != value) {
                    _order = value;
                    NotifyPropertyChanged ("Order");
                }
            }
        }

        public float Delta {
            get {
                return _delta;
            }
            set {
                if (_delta != value) {
                    _delta = value;
                    NotifyPropertyChanged ("Delta");
                }
            }
        }

        public float DistanceDelta {
            get {
                return _distanceDelta;
            }
            set {
                if (_distanceDelta != value) {
                    _distanceDelta = value;
                    NotifyPropertyChanged ("DistanceDelta");
                }
            }
        }

        [JsonIgnore]
        public double PathDistanceTotal {
            get;
            set;
        }

        public double Latitude {
            get {
                return _latitude;
            }
            set {
                if (_latitude != value) {
                    _latitude = value;
                    NotifyPropertyChanged ("Latitude");
                }
            }
        }

        public double Longitude {
            get {
                return _longitude;
            }
            set {
                if (_longitude != value) {
                    _longitude = value;
                    NotifyPropertyChanged ("Longitude");
                }
            }
        }

        /// <summary>
        /// For nullable fields, != treats null and a number as different, so both setting and
        /// clearing a value notify.
        /// </summary>
        public double? Altitude {
            get {
                return _altitude;
            }
            set {
                if (_altitude != value) {
                    _altitude = value;
                    NotifyPropertyChanged ("Altitude");
                }
            }
        }

        [JsonIgnore]
        public DateTime UTCTimeRecorded {
            get;
            set;
        }

        public int? StepDelta {
            get {
                return _stepDelta;
            }
            set {
                if (_stepDelta != value) {
                    _stepDelta = value;
                    NotifyPropertyChanged ("StepDelta");
                }
            }
        }

        public int Heartrate {
            get {
                return _heartrate;
            }
            set {
                if (_heartrate != value) {
                    _heartrate = value;
                    NotifyPropertyChanged ("Heartrate");
                }
            }
        }

        /// <summary>
        /// A heart rate of zero or below counts as no reading.
        /// </summary>
        [JsonIgnore]
        public bool HasHRMReading {
            get {
                return Heartrate > 0;
            }
        }

        /// <summary>
        /// Both null and zero mean there is no step reading.
        /// </summary>
        [JsonIgnore]
        public bool HasStepReading {
            get {
                return StepDelta != null && StepDelta > 0;
            }
        }

        // Assigned later, not a simple get-set.
        [JsonIgnore]
        public float TotalDistance {
            get {
                return _totalDistance;
            }
            // Unlike the stored properties, changing this raises no notification.
            set {
                if(_totalDistance!=value)
                    _totalDistance = value;
            }
        }

        [JsonIgnore]
        public float TotalTime {
            get {
                return _totalTime;
            }
            set {
                if(_totalTime!=value)
                    _totalTime = value;
            }
        }

        /// <summary>
        /// Float division: with Delta 0 this gives Infinity, or NaN when both deltas are 0, instead
        /// of throwing.
        /// </summary>
        [JsonIgnore]
        public float Speed {
            get {
                return _distanceDelta / _delta;
            }
        }

        [JsonIgnore]
        public float Pace {
            get {
                return _delta / _distanceDelta;
            }
        }

        /// <summary>
        /// True only when both deltas are positive, which is exactly when Speed and Pace are both
        /// finite and positive.
        /// </summary>
        [JsonIgnore]
        public bool PaceIsFinite {
            get {
                return _delta > 0 && _distanceDelta > 0;
            }
        }

        [JsonIgnore]
        public bool isSegmentStart {
            get {
                return _delta == 0;
            }
        }

        #endregion

        #region Tools for converting GPS to Cartesian and (rough) distance calculations between two
        /// <summary>
        /// Flat-earth distance: the longitude difference is scaled by the cosine of the first
        /// point's latitude and combined with the latitude difference by Pythagoras. Points one
        /// degree of latitude apart give 6367000 × 0.017453, about 111125 m.
        /// </summary>
        public static float ApproximateD (double lat1, double long1, double lat2, double long2)
        {
            // In the wrap below, longitudes 179 and -179 differ by 358 degrees (about 6.248 rad);
            // subtracting 2π leaves -2 degrees, so points on either side of ±180 come out close.
            double deltalongMiddlelat = (long1 - long2) / 180 * Math.PI;
            double deltalat = (lat1 - lat2) / 180 * Math.PI;
            double meanlat1 = (lat1) / 180 * Math.PI;
            // Handle long distances and angle back-conversion here.
            if (deltalongMiddlelat < -Math.PI)
                deltalongMiddlelat += 2 * Math.PI;
            else if (deltalongMiddlelat > Math.PI)
                deltalongMiddlelat -= 2 * Math.PI;
            if (deltalat < -Math.PI)
                deltalat += 2 * Math.PI;

            return (float)(EARTH_RADIUS * Math.Sqrt (Math.Pow (deltalongMiddlelat, 2) * Math.Pow (Math.Cos (meanlat1), 2) + Math.Pow (deltalat, 2)));

        }

        /// <summary>
        /// Only latitude and longitude are read; altitude is ignored.
        /// </summary>
        public static float ApproximateD (Coordinate coord1, Coordinate coord2)
        {
            return ApproximateD( coord1.Latitude, coord1.Longitude, coord2.Latitude, coord2.Longitude );
        }

        public static Point PointFromCoordinateAndReference (Coordinate coord, Coordinate origin)
        {
            return Coordinate.PointFromCoordinateAndReference (coord.Latitude, coord.Longitude, origin.Latitude, origin.Longitude);
        }

        /// <summary>
        /// Wraps the same east/north offset in a CartesianCoordiate.
        /// </summary>
        public static CartesianCoordiate CoordinateFromReference (Coordinate coord, Coordinate origin)
        {
            return new CartesianCoordiate(Coordinate.PointFromCoordinateAndReference (coord.Latitude, coord.Longitude, origin.Latitude, origin.Longitude));
        }

        /// <summary>
        /// The inverse of the projection: moves c by x metres east and y metres north and returns a
        /// new Coordinate with only Latitude and Longitude set. For example, y = 1000 adds
        /// 1000/6367000 rad, about 0.009 degrees of latitude; the longitude step grows as the
        /// cosine of c's latitude shrinks.
        /// </summary>
        public static Coordinate AddXYToCoordinate (double x, double y, Coordinate c)
        {
            return new Coordinate () {
                Latitude = c.Latitude + (y / EARTH_RADIUS) * (180 / Math.PI),
                Longitude = c.Longitude + (x / (Math.Cos (c.Latitude*Math.PI/180) * EARTH_RADIUS) ) * (180 / Math.PI)

            };
        }

        /// <summary>
        /// The same projection as ApproximateD, keeping both parts: the first is metres east, the
        /// second metres north, of the reference at (lat2, long2).
        /// </summary>
        public static Point PointFromCoordinateAndReference (double lat1, double long1, double lat2, double long2)
        {
            double deltalongMiddlelat = (long1 - long2) / 180 * Math.PI;
            double deltalat = (lat1 - lat2) / 180 * Math.PI;
            double meanlat1 = (lat1) / 180 * Math.PI;
            // Handle long distances and angle back-conversion here.
            if (deltalongMiddlelat < -Math.PI)
                deltalongMiddlelat += 2 * Math.PI;
            else if (deltalongMiddlelat > Math.PI)
                deltalongMiddlelat -= 2 * Math.PI;
            if (deltalat < -Math.PI)
                deltalat += 2 * Math.PI;

            return new Point(EARTH_RADIUS * Math.Cos (meanlat1) * deltalongMiddlelat, EARTH_RADIUS * (deltalat));
        }
        #endregion

        #region Trim functions
        // This function estimates the fraction of duration to be kept from coord1 to coord2 (using linear interpolation of speeds).
        public static double TrimUsingLinearInterpolation (int distance, Coordinate coord1, Coordinate coord2)
        {
            // The span starts where coord1's segment begins, so coord1's own delta is added back.
            // deltaDistance is how far the span overshoots the target distance, and deltaTime is
            // the span's duration in Delta's units.
            double deltaDistance = coord2.TotalDistance - coord1.TotalDistance + coord1.DistanceDelta - distance;
            double deltaTime = coord2.TotalTime - coord1.TotalTime + coord1.Delta; ;
            double remainingDistance, startUsingSpeedDistance;
            // Equal speeds, or a NaN speed, make the comparison false, so coord2 becomes the fast
            // point and coord1 the slow one.
            Coordinate coordFast = coord1.Speed > coord2.Speed ? coord1 : coord2;
            Coordinate coordSlow = coord1.Speed > coord2.Speed ? coord2 : coord1;
            // An overshoot is converted to time and removed, first at the slow point's pace up to
            // its segment length, then at the fast point's pace. For example, coord1 has Delta 10,
            // DistanceDelta 20 and totals 100 and 50; coord2 has Delta 10, DistanceDelta 40 and
            // totals 140 and 60; the distance is 50. The overshoot is 10 and the slow pace is 0.5,
            // so the result is 20 - 5 = 15.
            if (deltaDistance > 0) {
                startUsingSpeedDistance = Math.Min (deltaDistance, coordSlow.DistanceDelta);
                remainingDistance = deltaDistance - startUsingSpeedDistance;
                if (startUsingSpeedDistance > 0)
                    deltaTime -= coordSlow.Pace * startUsingSpeedDistance;
                if (remainingDistance > 0)
                    deltaTime -= coordFast.Pace * remainingDistance;
            } else {
                // A shortfall is added back, at the fast pace first and then at the slow pace; a
                // zero overshoot also lands here, leaving both amounts 0 and the time unchanged.
                startUsingSpeedDistance = Math.Min (-deltaDistance, coordFast.DistanceDelta);
                remainingDistance = -deltaDistance - startUsingSpeedDistance;
                if (startUsingSpeedDistance > 0)
                    deltaTime += coordFast.Pace * startUsingSpeedDistance;
                if (remainingDistance > 0)
                    deltaTime += coordSlow.Pace * remainingDistance;
            }
            return deltaTime;
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises only when there is at least one subscriber; every caller is a setter that has
        /// already stored the new value, so handlers read the updated property.
        /// </summary>
        private void NotifyPropertyChanged (String propertyName)
        {
            if (null != PropertyChanged) {
                PropertyChanged (this, new PropertyChangedEventArgs (propertyName));
            }
        }
        #endregion
    }
}
