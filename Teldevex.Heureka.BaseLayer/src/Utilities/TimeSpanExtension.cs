/*
 * Formats a TimeSpan as comma-separated days, hours, minutes and seconds, leaving out zero parts
 * and milliseconds.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class TimeSpanExtension
    {
        /// <summary>
        /// Create a readable string for a timespan.
        /// </summary>
        public static string ToReadableString(this TimeSpan span)
        {
            // Each part is tested on the absolute Duration but printed from the signed component;
            // 1 day and 5 minutes first gives "1 day, 5 minutes, ".
            string formatted = string.Format("{0}{1}{2}{3}",
                span.Duration().Days > 0 ? string.Format("{0:0} day{1}, ", span.Days, span.Days == 1 ? String.Empty : "s") : string.Empty,
                span.Duration().Hours > 0 ? string.Format("{0:0} hour{1}, ", span.Hours, span.Hours == 1 ? String.Empty : "s") : string.Empty,
                span.Duration().Minutes > 0 ? string.Format("{0:0} minute{1}, ", span.Minutes, span.Minutes == 1 ? String.Empty : "s") : string.Empty,
                span.Duration().Seconds > 0 ? string.Format("{0:0} second{1}", span.Seconds, span.Seconds == 1 ? String.Empty : "s") : string.Empty);

            if (formatted.EndsWith(", ")) formatted = formatted.Substring(0, formatted.Length - 2);

            // Spans under one second, including zero, end up here.
            if (string.IsNullOrEmpty(formatted)) formatted = "0 seconds";

            return formatted;
        }
    }
}
