/*
 * Divides simulation time into numbered periods, each with a start year, an end year and a
 * treatment year. Settings are kept per managed thread in a static dictionary guarded by one lock,
 * so threads running different simulations do not see each other's settings; a thread without
 * settings uses a strategic default with no midpoint. GetPeriods builds an endless, lazy sequence
 * of PeriodRange values from the current thread's settings, and the lookup methods walk it until
 * they find a match. UpdateSimulationParametersStrategic or UpdateSimulationParametersTactical has
 * to run on a thread before UpdateCustomPeriodLengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Teldevex.Heureka.DomainLayer.Forest
{

    public class PeriodHandler
    {
        private readonly int _tacticalPeriods; private readonly int _periodLengthTactical;
        private readonly bool _periodMidthStrategic, _periodMidthTactical;
        private readonly bool _tactical;
        /// <summary>
        /// Lengths in years for successive strategic periods; GetPeriods passes them only when the
        /// handler is not tactical.
        /// </summary>
        private IList<double> _customPeriodLengths;

        public PeriodHandler(bool periodMidthStrategic) 
        { 
            _tactical = false; 
            _periodMidthStrategic = periodMidthStrategic;
            _customPeriodLengths = new List<double>();
        }

        public PeriodHandler(int tacticalPeriods, int periodLengthTactical, bool periodMidthTactical, bool periodMidthStrategic)
        {
            _tactical = true;
            _tacticalPeriods = tacticalPeriods; _periodLengthTactical = periodLengthTactical;
            _periodMidthTactical = periodMidthTactical;_periodMidthStrategic = periodMidthStrategic;
            _customPeriodLengths = new List<double>();
        }

        private static readonly object _lock = new object();

        private static readonly IDictionary<int, PeriodHandler> _periodHandlers =  new Dictionary<int, PeriodHandler>();
        /// <summary>
        /// Returned for any thread without an entry: strategic, no midpoint and no custom lengths,
        /// so periods are 5 years each from year 0.
        /// </summary>
        private static readonly PeriodHandler Default = new PeriodHandler(false);

        public static void UpdateSimulationParametersStrategic(bool periodMidth)
        { 
            // Replaces any earlier entry for the thread, which also drops custom lengths set
            // before; entries stay until ClearCachedPeriodHandlers, so later work on the same
            // managed thread sees them.
            lock(_lock) _periodHandlers[Thread.CurrentThread.ManagedThreadId] = new PeriodHandler(periodMidth);
        }

        public static void UpdateSimulationParametersTactical(int tacticalPeriods, int periodLengthTactical, bool periodMidthTactical, bool periodMidthStrategic)
        {
            lock(_lock) _periodHandlers[Thread.CurrentThread.ManagedThreadId ] = new PeriodHandler( tacticalPeriods,  periodLengthTactical,  periodMidthTactical,  periodMidthStrategic);
        }

        public static void UpdateCustomPeriodLengths(IEnumerable<double> pLengths)
        {
            lock (_lock)
            {
                // The indexer throws KeyNotFoundException if this thread has no entry yet, because
                // only the two UpdateSimulationParameters methods add one. The lengths are copied
                // into a new list, and sequences already obtained from GetPeriods keep the
                // previous list.
                _periodHandlers[Thread.CurrentThread.ManagedThreadId]._customPeriodLengths = new List<double>(pLengths);
            }
        }
        public static void ClearCachedPeriodHandlers()
        {
            lock (_lock)
            {
                // Removes the settings of every thread, so all threads fall back to Default.
                _periodHandlers.Clear();
            }
        }

        private static PeriodHandler getHandlerForCurrentThread()
        {
            PeriodHandler handler;
            lock (_lock)
            {
                if (!_periodHandlers.TryGetValue(Thread.CurrentThread.ManagedThreadId, out handler))
                    return Default;
            }
            return handler;
        }

        /// <summary>
        /// Returns all period ranges for a simulation
        /// </summary>
        public static IEnumerable<PeriodRange> GetPeriods()
        {
            // Neither branch ends, so callers must stop enumerating themselves, for example
            // through First or an early return.
            var handler = getHandlerForCurrentThread();
            if (handler._tactical)
                return GetTacticalPeriods(handler._tacticalPeriods, handler._periodLengthTactical, handler._periodMidthTactical, handler._periodMidthStrategic);
            else
                return GetStrategicPeriods(handler._periodMidthStrategic, handler._customPeriodLengths);
            
                
        }

        /// <summary>
        /// Yields tacticalPeriods periods of periodLengthTactical years from year 0, then at most
        /// one filler period ending on the 5-year grid shifted by pStart, then 5-year periods
        /// forever. Example: 3 periods of 1 year with a tactical midpoint gives periods 1 to 3 as
        /// [0,1], [1,2], [2,3] treated at 0.5, 1.5, 2.5; without a strategic midpoint st is 3, so
        /// the filler is [3,5] treated at 5, followed by [5,10] treated at 5.
        /// </summary>
        private static IEnumerable<PeriodRange> GetTacticalPeriods(int tacticalPeriods, int periodLengthTactical, bool tacticalPeriodMidth, bool additionalPeriodsPeriodMidth)
        {
            int periodNo = tacticalPeriodMidth ? 1 : 0;
            double lastYear = 0;
            double maxYear = 0;
            for (int p = 0; p < tacticalPeriods; p++)
            {
                lastYear = p * periodLengthTactical;
                maxYear = (p + 1)*periodLengthTactical;
                yield return new PeriodRange(periodNo++, lastYear, maxYear, lastYear + (tacticalPeriodMidth ? periodLengthTactical*0.5 : 0), true, tacticalPeriodMidth);
            }

            double pStart = (additionalPeriodsPeriodMidth) ? 2.5 : 0;
            // Adding 5 before the second modulo keeps st non-negative, since C# % keeps the sign
            // of the dividend: with no tactical periods and pStart 2.5, (0 - 2.5) % 5 is -2.5 and
            // st becomes 2.5.
            double st = ((maxYear - pStart)%5 + 5)%5;
            if (st > 0)
            {
                lastYear = maxYear;
                // With a strategic midpoint and maxYear 3, st is 0.5 and this gives ceil(7.5 / 5)
                // * 5 = 10, so the filler is [3,10] treated at 7.5, and the next period [10,15] is
                // treated at 12.5.
                maxYear = (int)Math.Ceiling((lastYear + 5 - st) / 5) * 5;
                yield return new PeriodRange(periodNo++, lastYear, maxYear, lastYear + 5 - st, false, additionalPeriodsPeriodMidth);
            }

            while (true)
            {
                lastYear = maxYear;
                maxYear = lastYear + 5;
                yield return new PeriodRange(periodNo++, lastYear, maxYear, lastYear + pStart, false, additionalPeriodsPeriodMidth);
            }
        }

        private static IEnumerable<PeriodRange> GetStrategicPeriods(bool periodMidth, IList<double> customPeriodLengths)
        {
            int periodNo = periodMidth ? 1 : 0;
            double lastYear = 0;
            double st;
            int pi = 0;

            while (true)
            {
                // Uses the custom length at this index, and 5 years once the list is exhausted.
                // Example with lengths 10 and 3 and a midpoint: [0,10] at 5, [10,13] at 11.5, then
                // [13,18] at 15.5 and 5-year periods after that.
                st = (pi < 0 || pi >= customPeriodLengths.Count) ? 5 : customPeriodLengths[pi];
                lastYear += st;
                var ha = periodMidth ? st * 0.5 : 0;
                yield return new PeriodRange(periodNo++, lastYear-st, lastYear, lastYear-st+ha, false, periodMidth);
                pi++;
            }
        }

        /// <summary>
        /// Returns a specific period range based on period number (i.e Period 1 = [5-10], Period 2 = [10-15], etc)
        /// </summary>
        public static PeriodRange GetPeriodRange(IEnumerable<PeriodRange> ranges, int period)
        {
            var handler = getHandlerForCurrentThread();
            if (period < 0)
                throw new ArgumentException("Period must be >= 0", "period");
            bool isFirst = true;
            foreach (var range in ranges)
            {
                // When the sequence is numbered from 1, period 0 is not in it, so a zero-length
                // range at year 0 is made up, taking Tactical from the first range and the
                // midpoint flag from the current thread's settings.
                if (isFirst && period == 0 && range.Period == 1) return new PeriodRange(0, 0, 0, 0, range.Tactical, range.Tactical ? handler._periodMidthTactical : handler._periodMidthStrategic); // i.e we request period 0
                isFirst = false;
                if (period == range.Period)
                    return range;
            }

            // In a sequence from GetPeriods, numbers rise by one from 0 or 1, so every
            // non-negative period is found there; this throw is reached only when a finite ranges
            // sequence lacks the number.
            throw new Exception("No range was found");
        }

        /// <summary>
        /// Returns a specific period range based on period number (i.e Period 1 = [5-10], Period 2 = [10-15], etc)
        /// </summary>
        public static PeriodRange GetPeriodRange(int period)
        {
            var handler = getHandlerForCurrentThread();
            if (period < 0)
                throw new ArgumentException("Period must be >= 0", "period");
            bool isFirst = true;
            // Same search as the overload above, run over a fresh GetPeriods sequence for the
            // current thread.
            foreach (var range in GetPeriods())
            {
                if (isFirst && period == 0 && range.Period == 1) return new PeriodRange(0, 0, 0, 0, range.Tactical, range.Tactical ? handler._periodMidthTactical : handler._periodMidthStrategic); // i.e we request period 0
                isFirst = false;
                if (period == range.Period)
                    return range;
            }

            throw new Exception("No range was found");
        }
        
        /// <summary>
        /// Returns a specific period range based on a year (i.e 2006 = [2005-2010])
        /// </summary>
        public static PeriodRange GetPeriodForYear(double year)
        {
            // A year equal to a period's Max belongs to the next period: with 5-year periods from
            // 0, year 5 falls in [5,10].
            return (from PeriodRange r in GetPeriods() where year < r.Max select r).First();
        }
        
        /// <summary>
        /// Returns a specific period range that is closest to the treatment year
        /// </summary>
        public static PeriodRange GetPeriodClosestToTreatmentYear(double year)
        {
            var handler = getHandlerForCurrentThread();
            // NaN and positive infinity never compare below a treatment year, so the search over
            // the endless sequence would not end.
            if (Double.IsNaN(year) || Double.IsInfinity(year))
                throw new ArgumentException("Argument year was invalid: " + year, "year");
            // Starting point standing for period 0 at year 0, so a year before the first treatment
            // year can be matched to it.
            PeriodRange lastRange = new PeriodRange(0, 0, 0, 0, handler._tactical, handler._tactical ? handler._periodMidthTactical : handler._periodMidthStrategic);
            foreach (var periodRange in GetPeriods())
            {
                if (year < periodRange.TreatmentYear)
                    return (Math.Abs(year - lastRange.TreatmentYear) < Math.Abs(year - periodRange.TreatmentYear)) ? lastRange : periodRange;
                lastRange = periodRange;
            }
            return lastRange;
        }

        /// <summary>
        /// Returns a specific period range that is closest to the minimum range year
        /// </summary>
        public static PeriodRange GetPeriodClosestToMinYear(double year)
        {
            var handler = getHandlerForCurrentThread();
            PeriodRange lastRange = new PeriodRange(0, 0, 0, 0, handler._tactical, handler._tactical ? handler._periodMidthTactical : handler._periodMidthStrategic);
            foreach (var periodRange in GetPeriods())
            {
                if (year < periodRange.Min)
                    return (Math.Abs(year - lastRange.Min) < Math.Abs(year - periodRange.Min)) ? lastRange : periodRange;
                lastRange = periodRange;
            }
            return lastRange;
        }
    }
    /// <summary>
    /// Value type with public fields, so changing a copy taken from a sequence affects no other
    /// copy.
    /// </summary>
    public struct PeriodRange
    {
        /// <summary>
        /// The minimum bounding period (i.e in year)
        /// </summary>
        public double Min;
        /// <summary>
        /// The maximum time frame (i.e in year)
        /// </summary>
        public double Max;

        /// <summary>
        /// The actual time for the element (i.e pinpoints treatmet year to the mid of the min and max period)
        /// </summary>
        public double TreatmentYear;

        /// <summary>
        /// Period number, is required when the year is needed
        /// </summary>
        public int Period;

        /// <summary>
        /// True if the period is part of a tactical simulation
        /// </summary>
        public bool Tactical;

        /// <summary>
        /// True if the midth of the period is selected, false otherwise
        /// </summary>
        public bool PeriodMidth;
        
        public PeriodRange(int period, double min, double max, double treatmentYear, bool tactical, bool midPoint)
        {
            Period = period;
            Min = min;
            Max = max;
            TreatmentYear = treatmentYear;
            Tactical = tactical;
            PeriodMidth = midPoint;
        }

        public double Length
        {
            get { return Max - Min; }
        }

    }
}
