/*
 * Compares DateTime values by calendar day alone, dropping the time of day and ignoring Kind.
 */
using System;

namespace Teldevex.Heureka.HeurekaAPI.Helpers {
    internal static class ExtensionMethods {
        internal static bool IsSameDate(this DateTime date, DateTime other) {
            return date.Year == other.Year && date.Month == other.Month && date.Day == other.Day;
        }

        internal static bool IsEarlierThan(this DateTime date, DateTime other) {
            // Both sides are cut to midnight, so 23:59 on one day is earlier than 00:01 the next
            // day. Two times on the same day are neither earlier nor later.
            var from = new DateTime(date.Year, date.Month, date.Day);
            var to = new DateTime(other.Year, other.Month, other.Day);
            return from < to;
        }

        internal static bool IsLaterThan(this DateTime date, DateTime other) {
            var from = new DateTime(date.Year, date.Month, date.Day);
            var to = new DateTime(other.Year, other.Month, other.Day);
            return from > to;
        }
    }
}
