/*
 * Maps a date to its place in a fixed growing season, 20 May to 29 August of the same year. A
 * logistic curve then turns that place into the share of the year's growth done by that date.
 * GetAdjustedYears uses this share to count growth-weighted years between two dates.
 * GetPeriodLengths splits such a count into whole 5-year periods and a remainder.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using System;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public static class SeasonCalculator
    {
        public static double CalculateRelativeTimeOfSeason(DateTime revisionDate)
        {

            DateTime start = StartSeason(revisionDate.Year);
            DateTime end = EndSeason(revisionDate.Year);
            TimeSpan diff = end - start;
            var daysInsideSeason = HMath.MinMax(start, revisionDate, end) - start;
            // The season spans 101 days. For 1 July, 42 days have passed since 20 May, giving
            // 42/101 ≈ 0.416. Only whole days count, so the time of day is dropped.
            double fraction = ((double)daysInsideSeason.Days) / diff.Days;

            return fraction;
        }

        private static DateTime StartSeason(int year)
        {
            return new DateTime(year, 5, 20);
        }

        private static DateTime EndSeason(int year)
        {
            return new DateTime(year, 8, 29);
        }

        public static double GetGrowthDuringGrowthSeason(DateTime revision)
        {
            double at = CalculateRelativeTimeOfSeason(revision);
            // The logistic curve gives about 0.0067 at 0 and 0.9933 at 1. Returning the fraction
            // itself at the two ends pins growth to exactly 0 before the season and 1 after it.
            if ((at < 1e-6) || (Math.Abs(at - 1) < 1e-6))
            {
                // linear integration end/start
                return at;
            }
            // This curve gives 0.5 at mid-season. At 0.416 it gives 1/(1+e^0.84) ≈ 0.30.
            return 1.0 / (1 + Math.Exp(5 - 10 * at));

        }

        public static double GetAdjustedYears(DateTime revision1, DateTime revision2)
        {
            if (revision1 > revision2)
            {
                // Swapping the arguments and negating the result keeps the sign when the dates
                // arrive in reverse order.
                return -GetAdjustedYears(revision2, revision1);
            }
            double adjustedYears = 0;
            if (revision1.Year == revision2.Year)
            {

                double firstPeriod = GetGrowthDuringGrowthSeason(revision1);
                adjustedYears = GetGrowthDuringGrowthSeason(revision2) - firstPeriod;
            }
            else
            {
                // in heureka average time diff is assumed between revision1 and 2
                // so it is what we use here
                adjustedYears = (revision2.Year - revision1.Year
                + GetGrowthDuringGrowthSeason(revision2) - GetGrowthDuringGrowthSeason(revision1));
            }

            // Results below one day's worth of a year, including equal dates, become 0.
            if (adjustedYears < 1d / 366d)
            {
                // fix rounding issues for small values and same date
                return 0;
            }

            return adjustedYears;
        }

        public static void GetPeriodLengths(double yearsToGrow, out int noOf5YearPeriods, out double additionalYears)
        {
            // For 12.3 years this gives 2 periods and 2.3 extra years.
            noOf5YearPeriods = (int)Math.Floor(yearsToGrow / 5d);
            additionalYears = yearsToGrow - noOf5YearPeriods * 5d;
        }

        public static void GetPeriodLengths(DateTime revision1, DateTime revision2, out int noOf5YearPeriods, out double additionalYears)
        {
            double adjustedYears = GetAdjustedYears(revision1, revision2);
            noOf5YearPeriods = (int)Math.Floor(adjustedYears / 5d);
            additionalYears = adjustedYears - noOf5YearPeriods * 5d;
        }
    }
}
