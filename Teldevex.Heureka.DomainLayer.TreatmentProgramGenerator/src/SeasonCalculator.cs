/*
 * Turns two revision dates into a fractional number of growth years and splits that into whole
 * five-year periods plus a remainder. A date's place in a fixed May 20 to August 29 season is
 * mapped through a logistic curve, and the difference of the two curve values is added to the
 * calendar-year difference.
 */
using System; 
using Teldevex.Heureka.BaseLayer.HeurekaMath; 

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    public static class SeasonCalculator
    {
        internal static double CalculateRelativeTimeOfSeason(DateTime revisionDate)
        {
            var start = new DateTime(revisionDate.Year, 5, 20); 
            var end = new DateTime(revisionDate.Year, 8, 29); 
            // The span is 101 days in every year, since it contains no February.
            var duration = end - start; 
            var date = HMath.MinMax(start, revisionDate, end); 
            return (double)(date - start).Days / duration.Days; 
        }

        internal static double GetGrowthDuringGrowthSeason(DateTime revision)
        {
            var r = CalculateRelativeTimeOfSeason(revision);
            // Logistic curve centred mid-season: r = 0 gives about 0.0067, r = 0.5 gives 0.5, and
            // r = 1 gives about 0.9933.
            return 1.0 / (1.0 + Math.Exp(5 - (10 * r)));
        }

        internal static double GetAdjustedYears(DateTime revision1, DateTime revision2)
        {
            var seasonGrowth1 = GetGrowthDuringGrowthSeason(revision1);
            var seasonGrowth2 = GetGrowthDuringGrowthSeason(revision2);
            var seasonDifference = seasonGrowth2 - seasonGrowth1;
            var calendarYears = revision2.Year - revision1.Year;
            // Example: from May 20 2020 to August 29 2023 this gives 3 + 0.9866, about 3.99.
            return calendarYears + seasonDifference;
        }

        internal static void GetPeriodLengths(double yearsToGrow, out int noOf5YearPeriods, out double additionalYears)
        {
            // Floor rounds toward negative infinity. For example, 12.4 gives 2 periods and 2.4
            // years, and -2 gives -1 period and 3 years.
            noOf5YearPeriods = (int)Math.Floor(yearsToGrow / 5);
            //Deal with the additional years. 
            additionalYears = yearsToGrow - (noOf5YearPeriods * 5);
        }

        internal static void GetPeriodLengths(DateTime revision1, DateTime revision2, out int noOf5YearPeriods, out double additionalYears)
        {
            var yearsToGrow = GetAdjustedYears(revision1, revision2);
            noOf5YearPeriods = (int)Math.Floor(yearsToGrow / 5);
            //Deal with the additional years. 
            additionalYears = yearsToGrow - (noOf5YearPeriods * 5);
        }
    }
}
