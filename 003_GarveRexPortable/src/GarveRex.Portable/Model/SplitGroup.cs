/*
 * Builds an ordered list of relative split decorators from raw splits in one pass. Each split is
 * wrapped, numbered, flagged as a lap when the input lengths differ, and compared with the overall
 * average speed. Afterwards the earliest shortest and earliest longest times are marked fastest
 * and slowest. The group inherits List, so its items are the decorators, and Splits is a separate
 * list held alongside them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarveRex.Portable.Model
{
    public class SplitGroup : List<RelativeSplitDecorator> {
        private double _averageSpeed;
        private List<RelativeSplitDecorator> _splits;
        private bool _areLaps;

        public List<RelativeSplitDecorator> Splits
        {
            get { return _splits; }
            set { _splits = value; }
        }
        
        /// <summary>
        /// Setting it pushes the lap flag onto every decorator currently in the group.
        /// </summary>
        public bool areLaps
        {
            get { return _areLaps; }
            set { 
                _areLaps = value;
                foreach (RelativeSplitDecorator s in this)
                    s.IsLap = value;
            }
        }

        public static SplitGroup SplitGroups(List<ISplit> splits)
        {
            // Rejects null or empty input, so the sums have terms and index 0 exists for the
            // fastest and slowest flags.
            if (splits == null || splits.Count == 0) throw new ArgumentException("Splits must be non-null and contain at least one element.");

            SplitGroup splitGroup = new SplitGroup();

            // Total distance over total time, not the mean of split speeds: 1000 in 200 plus 1000
            // in 300 gives 2000 / 500 = 4, where the mean of 5 and 3.33 would be 4.17.
            double averageSpeed = splits.Sum(s => s.Length) / splits.Sum(s => s.Time);
            // Starting at the extremes means the first split sets both; strict comparisons keep
            // the earliest index on ties.
            double minTime = Double.MaxValue;
            double maxTime = Double.MinValue;
            int minIndex = 0;
            int maxIndex = 0;

            for (int i = 0, j = splits.Count; i < j; i++)
            {
                RelativeSplitDecorator currClone = new RelativeSplitDecorator(splits[i]);

                // Only splits without their own index get a one-based position, so the third split
                // becomes 3.
                if (currClone.Number == 0) currClone.Number = 1 + i;
                

                // Any mix of input lengths marks every split as a lap; for example, lengths 1000,
                // 1000 and 500 give 2 distinct values.
                int listLength = splits.Select(s => s.Length).Distinct().ToList().Count;
                if (listLength > 1)
                    currClone.IsLap = true;

                if (currClone.Time < minTime)
                {
                    minIndex = i;
                    minTime = currClone.Time;
                }
                if (currClone.Time > maxTime) 
                {
                    maxIndex = i;
                    maxTime = currClone.Time;
                }

                // Strictly greater, so a split exactly at the average is not flagged.
                currClone.IsFasterThanAverage = currClone.Speed > averageSpeed;

                splitGroup.Insert(i, currClone);
            }

            // Fastest and slowest are judged by raw time, not by speed.
            splitGroup[minIndex].isFastest = true;
            splitGroup[maxIndex].isSlowest = true;

            splitGroup.AverageSpeed = averageSpeed;

            return splitGroup;
        }

        /// <summary>
        /// Compares against the stored _averageSpeed, which is 0 until AverageSpeed is set.
        /// </summary>
        public Boolean isFasterThanAverage(Split split)
        {
            return split.Speed > _averageSpeed;
        }

        public double AverageSpeed { get { return _averageSpeed; } set { _averageSpeed = value; } }
    }
}
