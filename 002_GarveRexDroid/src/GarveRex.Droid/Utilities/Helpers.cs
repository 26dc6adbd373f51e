/*
 * Static helpers: a check that an email address has the right shape, and conversion from DateTime
 * to Java date values.
 */
using System;
using System.Text.RegularExpressions;

namespace GarveRex.Droid.Utilities
{
    public static class Helpers
    {
        static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && EmailPattern.IsMatch(email);
        }

        // milliseconds since the Unix epoch, as Java's Date and Android's DatePicker count them
        public static long ToJavaDateMillis(DateTime date)
        {
            // DateTimeOffset takes the local offset for Local and Unspecified kinds and zero for
            // Utc before counting milliseconds.
            return new DateTimeOffset(date).ToUnixTimeMilliseconds();
        }

        public static Java.Util.Date ToJavaDate(this DateTime date)
        {
            return new Java.Util.Date(ToJavaDateMillis(date));
        }
    }
}
