/*
 * Sorts runs into recency buckets, each one a list of runs with a display key. CreateGroups orders
 * runs newest first, builds one group per title from GroupedRunTitles back to the oldest run, and
 * then places each run with GroupedRunIndex. Both static methods share one slot layout: 0 Today, 1
 * Yesterday, 2 to 6 weekdays, 7 Last Week, 8 Two Weeks Ago, 9 This Month, 10 Last Month, then one
 * slot for each earlier month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using GarveRex.Portable.Utilities;
using System.Globalization;

namespace GarveRex.Portable.Model
{
    public class RunKeyGroup<T> : List<T>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

        public RunKeyGroup(string name) 
        {
            Key = name;
        }

        string _key;
        public string Key
        {
            get { return _key; }
            set
            {
                _key = value;
                NotifyPropertyChanged("Key");
            }
        }

        public DateTime Relative { get; set; }

        static List<string> GroupedRunTitles(DateTime? until = null)
        {
            var relative = DateTime.Today;
            var result = new List<string>();
            until = until == null ? relative.AddYears(-10) : until.Value;
            result.Add("Today");
            result.Add("Yesterday");

            // Slot i names the weekday of the day i days before today.
            for(int i = 2; i <= 6; i++)
                result.Add(relative.AddDays(-i).DayOfWeek.ToString());

            result.Add("Last Week");
            result.Add("Two Weeks Ago");
            result.Add("This Month");
            result.Add("Last Month");

            var firstOfMonth = new DateTime(relative.Year, relative.Month, 1);
            firstOfMonth = firstOfMonth.AddMonths(-1);

            // Slot 11 is two months back; months are added until one starts before until, and that
            // month is kept.
            for(int i = 2; true; i++)
            {
                firstOfMonth = firstOfMonth.AddMonths(-1);
                result.Add(firstOfMonth.ToString("Y"));
                if (firstOfMonth < until)
                    break;

            }
            return result;
        }

        public static int GroupedRunIndex(DateTime date, CultureInfo ci, DateTime? until = null)
        {
            var relative = DateTime.Today;
            until = until == null ? relative.AddYears(-10) : until.Value;

            var firstDayOfWeek = ci.DateTimeFormat.FirstDayOfWeek;
            // Today
            var today = relative;
            var Yesterday = today.AddDays(-1);

            var startOfWeek = today.StartOfWeek(firstDayOfWeek);
            var lastWeek = startOfWeek.AddDays(-7);
            var twoWeeksAgo = lastWeek.AddDays(-7);

            var thisMonth = new DateTime(today.Year, today.Month, 1);
            var lastMonth = thisMonth.AddMonths(-1);

            // Each test is strict, so exactly midnight today falls into Yesterday, and any future
            // date falls into Today.
            if (date > today)
                return 0;
            if (date > Yesterday)
                return 1;

            // Weekday slots apply only after the culture's start of this week; a run three days
            // ago returns 3 if it falls in this week, otherwise it goes to Last Week.
            if (date > startOfWeek)
                for(int i = 2; i <= 6; i++)
                    if (date > today.AddDays(-i))
                        return i;

            if (date > lastWeek)
                return 7;
            if (date > twoWeeksAgo)
                return 8;

            if (date > thisMonth)
                return 9;
            if (date > lastMonth)
                return 10;

            for(int i = 1; ; i++)
            {
                // i = 1 is two months back, matching title slot 11; a date three months back
                // returns 12.
                var month = lastMonth.AddMonths(-i);
                if (date > month)
                    return 10 + i;
                else if (month < until)
                    break ;
            }

            throw new Exception("Date not within the last 10 years");
        }


        public static List<RunKeyGroup<Run>> CreateGroups(IEnumerable<Run> items, CultureInfo ci)
        {
            var keys = new List<RunKeyGroup<Run>>();

            items = items?.OrderByDescending(r => r.Start);

            // Null or empty input returns an empty list.
            if (items == null || items.Count() == 0)
                return keys;

            //Set up the keys for the list
            foreach (var key in GroupedRunTitles(items.Last().Start))
                keys.Add(new RunKeyGroup<Run>(key));
            foreach (var run in items)
            {
                // Passing the oldest run as until matches the titles' limit, so both stop at the
                // same month; any index out of range is dropped without notice.
                var index = GroupedRunIndex(run.Start, ci, items.Last().Start);

                if(index >= 0 && index < keys.Count)
                    keys[index].Add(run);
            }
            
            return keys;
        }

        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
