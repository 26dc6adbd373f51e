/*
 * Date helpers for grouping by week and day. StartOfWeek snaps a date back to midnight of the most
 * recent given weekday, WeekOfYear numbers weeks by a culture's calendar, and TimeOfDayDescriptive
 * labels an hour. Each DateTimeOffset overload passes the offset's clock time to the DateTime
 * version.
 */
using System;
using System.Globalization;

namespace GarveRex.Portable.Utilities
{
    public static class DateTimeExtensions
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // Subtracting the enums gives -6 to 6. For example, Wednesday (3) minus Monday (1) is
            // 2, so the date moves back two days.
            int diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0)
            {
                // Sunday (0) with a Monday start gives -1, and adding 7 makes 6, so the result is
                // the previous Monday rather than the next one.
                diff += 7;
            }

            // .Date drops the time of day, so the result is always midnight.
            return dt.AddDays(-1 * diff).Date;
        }

        public static DateTimeOffset StartOfWeek(this DateTimeOffset dt, DayOfWeek startOfWeek)
        {
            // dt.DateTime is the offset's clock time, so the result is midnight in that same
            // offset, not midnight in UTC.
            return new DateTimeOffset(StartOfWeek(dt.DateTime, startOfWeek), dt.Offset);
        }

        public static int WeekOfYear(this DateTime dt, CultureInfo ci = null)
        {
            if (ci == null) ci = CultureInfo.CurrentCulture;

            // Week 1 is the first week with at least four days of the new year, and weeks start on
            // the culture's first weekday.
            return ci.Calendar.GetWeekOfYear(dt, CalendarWeekRule.FirstFourDayWeek, ci.DateTimeFormat.FirstDayOfWeek);
        }

        public static int WeekOfYear(this DateTimeOffset dt, CultureInfo ci = null)
        {
            return WeekOfYear(dt.DateTime, ci);
        }

        public static string TimeOfDayDescriptive(this DateTime dt)
        {
            switch (dt.Hour)
            {
                // Each guard checks only an upper bound, so the order of the cases matters. Hour 9
                // fails n < 5 and then matches n < 12. Hours 0–4 and 22–23 both give "night".
                case int n when (n < 5):
                    return "night";
                case int n when (n < 12):
                    return "morning";
                case int n when (n < 18):
                    return "afternoon";
                case int n when (n < 22):
                    return "evening";
                default:
                    return "night";
            }
        }
    }
}
