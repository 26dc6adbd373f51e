/*
 * Statistics helpers for doubles and 2D points, polar-angle helpers, greedy grouping of dictionary
 * values and a centimetre-to-feet/inches conversion. GroupFunctionPoints repeatedly calls Variance
 * and FurthestAwayFromMean. It strips the outermost value until the remaining spread is within the
 * threshold, then moves those entries into a new group. This repeats until every entry has been
 * grouped. Empty sequences reach LINQ Average, which throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Utilities
{
    public static class MathStatic
    {
        #region Double
        public static double Mean(IEnumerable<double> elements)
        {
            return elements.Average();
        }

        /// <summary>
        /// An empty input gives a count of 0, which takes the even branch, and ElementAt(0) then
        /// throws. Example: {3,1,2} returns the value at index 1, which is 2. {4,1,3,2} returns
        /// (3+2)/2 = 2.5.
        /// </summary>
        public static double Median(System.Collections.Generic.IEnumerable<double> elements)
        {
            int count = elements.Count();
            var ordered = elements.OrderBy(d => d);
            if (count % 2 == 1)
            {
                return ordered.ElementAt((count - 1) / 2);
            }
            else
            {
                return (ordered.ElementAt(count / 2) + ordered.ElementAt((count / 2) - 1)) / 2;
            }
        }

        /// <summary>
        /// Population variance, dividing by n rather than n-1: {1,3} has mean 2, squared deviations
        /// 1 and 1, so the result is 1. Passing mean avoids recomputing it when the caller already
        /// has it.
        /// </summary>
        public static double Variance(this IEnumerable<double> elements, double? mean = null)
        {
            if (mean == null)
            {
                mean = Mean(elements);
            }
            return elements.Select(x => (x - mean.Value) * (x - mean.Value)).Average();
        }

        public static double FurthestAwayFromMean(this IEnumerable<double> elements, double? mean = null)
        {
            if (mean == null)
            {
                mean = Mean(elements);
            }
            // OrderByDescending is stable, so on a tie the earliest element wins: {1,3} with mean
            // 2 returns 1.
            return elements.OrderByDescending(x => Math.Abs(x - mean.Value)).First();
        }
        #endregion

        #region Points
        public static Point Mean(IEnumerable<Point> elements)
        {
            var xMean = elements.Average(e => e.X);
            var yMean = elements.Average(e => e.Y);
            return new Point(xMean, yMean);
        }

        /// <summary>
        /// Averages the Euclidean distance of each point to the mean point, without squaring.
        /// </summary>
        public static double Variance(IEnumerable<Point> elements)
        {
            var mean = Mean(elements);
            return elements.Select(e => Math.Sqrt((e.X - mean.X) * (e.X - mean.X) + (e.Y - mean.Y) * (e.Y - mean.Y))).Average();
        }

        public static Point FurthestAwayFromMean(IEnumerable<Point> elements)
        {
            var mean = Mean(elements);
            // Ranks points by Manhattan distance (|dx|+|dy|) from the mean, unlike the Euclidean
            // measure used by Variance.
            return elements.OrderByDescending(e => Math.Abs(e.X - mean.X) + Math.Abs(e.Y - mean.Y)).First();
        }
        #endregion

        public static double R(double alpha, PolarCoordinate q, PolarCoordinate p)
        {
            //angle p in triangle (oqp) with edges p, q, pq
            double angleP = p.Theta - q.Theta;
            // Folds the angle difference into [0, π]. For example, -π/2 becomes 3π/2 and then π/2.
            if (angleP < 0)
            {
                angleP = angleP + 2 * Math.PI;
            }
            if (angleP > Math.PI)
            {
                angleP = 2 * Math.PI - angleP;
            }
            //angle q in triangle (oqp) with edges p, q, pq
            double angleQ = alpha - q.Theta;
            if (angleQ < 0)
            {
                angleQ = angleQ + 2 * Math.PI;
            }
            if (angleQ > Math.PI)
            {
                angleQ = 2 * Math.PI - angleQ;
            }
            // Law of cosines gives the distance between p and q. If p and q coincide this is 0,
            // and the Acos argument on the next line becomes NaN.
            var pqEdge = Math.Sqrt(p.R * p.R + q.R * q.R - 2 * p.R * q.R * Math.Cos(angleP));
            // By the law of cosines this value is the interior angle at vertex q.
            var oEdge = Math.Acos((pqEdge * pqEdge + q.R * q.R - p.R * p.R) / (2 * pqEdge * q.R)); //edge o in triangle (oqp) with edges p, q, pq
            var b = Math.Tan((0.5) * (2 * oEdge - Math.PI + angleQ)) / Math.Tan(0.5 * (Math.PI - angleQ));
            // The tangent ratio b scales q.R by (1+b)/(1-b), so the result grows without bound as
            // b approaches 1.
            return q.R * (b + 1) / (1 - b);
        }

        public static double Theta(double r, PolarCoordinate q, PolarCoordinate p)
        {
            var dr = p.R - q.R;
            var dphi = p.Theta - q.Theta;
            var q1 = dr * (Math.Sin(q.Theta) + Math.Cos(q.Theta) * dphi);
            var q2 = Math.Cos(q.Theta) * q.R * dphi;
            var p1 = dr * (Math.Cos(q.Theta) - Math.Sin(q.Theta) * dphi);
            var p2 = Math.Sin(q.Theta) * q.R * dphi;
            var q3 = q1 + q2;
            var p3 = p1 - p2;
            var qpQuotient = q3 / p3;
            var q4 = (r - q.R) * (qpQuotient * Math.Cos(q.Theta) - Math.Sin(q.Theta));
            var p4 = r * (qpQuotient * Math.Sin(q.Theta) + Math.Cos(q.Theta));
            // A zero p3 or p4 makes the division produce an infinity or NaN, which then passes
            // through the wrapping below.
            var phi = q.Theta - q4 / p4;
            // Only one 2π shift is applied in each direction, so a phi more than 2π outside [-π,
            // π] remains outside it.
            if (phi < -Math.PI)
            {	//一応
                phi += 2 * Math.PI;
            }
            if (phi > Math.PI)
            {	//一応
                phi -= 2 * Math.PI;
            }
            return phi;
        }

        /// <summary>
        /// Returns beta minus alpha wrapped into [0, 2π]. For alpha = 3π/2 and beta = π/2, the
        /// result is -π + 2π = π. An exact 2π is kept because the loop only runs while the value is
        /// greater than 2π.
        /// </summary>
        public static double CounterClockwiseRotation(double alpha, double beta)
        {
            var result = beta - alpha;
            while (result < 0)
            {
                result += 2 * Math.PI;
            }
            while (result > 2 * Math.PI)
            {
                result -= 2 * Math.PI;
            }
            return result;
        }

        public static List<Dictionary<T, double>> GroupFunctionPoints<T>(Dictionary<T, double> dictionary, double variance)
        {
            List<Dictionary<T, double>> listOfDictionaries = new List<Dictionary<T, double>>();
            // Works on a copy so the caller's dictionary is left unchanged while entries are
            // removed.
            var clonedDictionary = new Dictionary<T, double>(dictionary);
            while (clonedDictionary.Values.Count > 0)
            {
                var listOfValues = new List<double>(clonedDictionary.Values);
                double maxElement;
                // A single value has variance 0, so with a non-negative threshold each pass keeps
                // at least one value and the outer loop ends. Example with threshold 1: {a:1, b:2,
                // c:10} has variance ≈16.2, so 10 is dropped. {1,2} then has variance 0.25, giving
                // groups {a,b} and then {c}.
                while (Variance(listOfValues) > variance)
                {
                    maxElement = FurthestAwayFromMean(listOfValues);
                    listOfValues.Remove(maxElement);
                }
                var tmpDictionary = new Dictionary<T, double>();
                foreach (var element in listOfValues)
                {
                    // Entries are matched by value, so the first entry with that value is taken.
                    // Removing it means duplicate values each consume a different entry.
                    var kvp = clonedDictionary.First(kvp1 => kvp1.Value == element);
                    tmpDictionary[kvp.Key] = kvp.Value;
                    clonedDictionary.Remove(kvp.Key);
                }
                listOfDictionaries.Add(tmpDictionary);
            }
            return listOfDictionaries;
        }

        /// <summary>
        /// Same procedure for points: spread is the mean Euclidean distance, and the dropped
        /// outlier is the one farthest by Manhattan distance.
        /// </summary>
        public static List<Dictionary<T, Point>> GroupFunctionPoints<T>(Dictionary<T, Point> dictionary, double variance)
        {
            List<Dictionary<T, Point>> listOfDictionaries = new List<Dictionary<T, Point>>();
            var clonedDictionary = new Dictionary<T, Point>(dictionary);
            while (clonedDictionary.Values.Count > 0)
            {
                var listOfValues = new List<Point>(clonedDictionary.Values);
                Point maxElement;
                while (Variance(listOfValues) > variance)
                {
                    maxElement = FurthestAwayFromMean(listOfValues);
                    listOfValues.Remove(maxElement);
                }
                var tmpDictionary = new Dictionary<T, Point>();
                foreach (var element in listOfValues)
                {
                    var kvp = clonedDictionary.First(kvp1 => kvp1.Value == element);
                    tmpDictionary[kvp.Key] = kvp.Value;
                    clonedDictionary.Remove(kvp.Key);
                }
                listOfDictionaries.Add(tmpDictionary);
            }
            return listOfDictionaries;
        }

        public static void HeightToFeetInches(int heightInCm, out int feet, out int inches)
        {
            // 29.21 is 30.48 minus 1.27, half an inch. A remainder that close to a full foot
            // rounds feet up so inches cannot round to 12. Example: 182 cm leaves 29.6 over 5 ft,
            // so the result is 6 ft and round(-0.35) = 0 in. 170 cm gives 5 ft and round(6.93) = 7
            // in.
            if (heightInCm % 30.48 > 29.21)
            {
                feet = (int)(heightInCm / 30.48) + 1;
            }
            else
            {
                feet = (int)(heightInCm / 30.48);
            }
            inches = (int)Math.Round((heightInCm - 30.48 * feet) / 2.54);
        }
    }
}
