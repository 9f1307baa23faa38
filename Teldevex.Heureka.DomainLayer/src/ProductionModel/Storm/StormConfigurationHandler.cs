/*
 * Builds and caches storm inputs for each run, keyed by the control table's RuntimeGuid: the
 * damage history is indexed by period and then county, and one exposure value is kept per county.
 * Each getter first checks its cache without locking. On a miss it takes a lock object kept for
 * that run and cache, then builds the data from the control table, stores it and reads it back.
 * ClearCache swaps in empty caches but keeps the per-run lock objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Math = System.Math;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Storm
{
    /// <summary>
    /// A class for handling storm data.
    /// </summary>
    public static class StormConfigurationHandler
    {
        private static object _periodConcLock = new object();
        /// <summary>
        /// Separate lock objects per run and per cache let different runs, or the two kinds of
        /// data, be built at the same time.
        /// </summary>
        private static ConcurrentDictionary<Guid, object> _periodConcLocks = new ConcurrentDictionary<Guid, object>();
        private static ConcurrentDictionary<Guid, object> _exposureConcLocks = new ConcurrentDictionary<Guid, object>();
        /// <summary>
        /// Outer key is the run GUID, then period, then county.
        /// </summary>
        private static IDictionary<Guid, IDictionary<int, IDictionary<CountyCode, StormPeriodData>>> _periodData = null;
        private static IDictionary<Guid, IDictionary<CountyCode, double>> _exposureData = null;

        static StormConfigurationHandler()
        {
            ClearCache();
        }
        /// <summary>
        /// Reset the internal data structure to zero anything that was calculated.
        /// </summary>
        public static void ClearCache()
        {
            // Replaces both caches with empty ones, so the next request for any run rebuilds its
            // data from that run's control table.
            _periodData = new ConcurrentDictionary<Guid, IDictionary<int, IDictionary<CountyCode, StormPeriodData>>>();
            _exposureData = new ConcurrentDictionary<Guid, IDictionary<CountyCode, double>>();
        }

        /// <summary>
        /// Loads a StormPeriodData-dictionary based on the storm timber volume loss historic.
        /// </summary>
        /// <param name="tmct">The current TreatmentModelControlTable</param>
        /// <returns>A StormPeriodData-dictionary, the first dictionary contains those who are valid for all the counties in the current test.</returns>
        public static IDictionary<int, IDictionary<CountyCode, StormPeriodData>> GetPeriodData(TreatmentModelControlTable tmct)
        {
            IDictionary<int, IDictionary<CountyCode, StormPeriodData>> ret; 
            // A hit returns the cached dictionary itself, so every caller for one run shares the
            // same instance.
            if (!_periodData.TryGetValue(tmct.RuntimeGuid, out ret))
            {
                var lok = _periodConcLocks.GetOrAdd(tmct.RuntimeGuid, _ => new object());
                lock (lok)
                {
                    if (!_periodData.TryGetValue(tmct.RuntimeGuid, out ret))
                    {
                        preparePeriodData(tmct);
                        ret = _periodData[tmct.RuntimeGuid];
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Loads a [county: exposure]-dictionary based on storm exposure data.
        /// </summary>
        /// <param name="tmct">The current TreatmentModelControlTable</param>
        /// <returns>A [county: exposure]-dictionary based on storm exposure data.</returns>
        public static IDictionary<CountyCode, double> GetExposureData(TreatmentModelControlTable tmct)
        {
            IDictionary<CountyCode, double> ret;
            if (!_exposureData.TryGetValue(tmct.RuntimeGuid, out ret))
            {
                var lok = _exposureConcLocks.GetOrAdd(tmct.RuntimeGuid, _ => new object());
                lock (lok)
                {
                    if (!_exposureData.TryGetValue(tmct.RuntimeGuid, out ret))
                    {
                        prepareExposureData(tmct);
                        ret = _exposureData[tmct.RuntimeGuid];
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Groups history records by period and then by county. For each period and county pair,
        /// the first record is kept and later ones are ignored: two records for period 2 in one
        /// county give only the first record's values.
        /// </summary>
        private static void preparePeriodData(TreatmentModelControlTable tmct)
        {
            
            var periodData = new Dictionary<int, IDictionary<CountyCode, StormPeriodData>>();

            foreach(var record in tmct.StormHistory.History)
            {
                IDictionary<CountyCode, StormPeriodData> countyLimitedDict;
                if (!periodData.TryGetValue(record.Period, out countyLimitedDict))
                {
                    countyLimitedDict = new Dictionary<CountyCode, StormPeriodData>();
                    periodData.Add(record.Period, countyLimitedDict);
                }

                // The record's county number is cast straight to the enum.
                var countyCode = (CountyCode)record.County;
                if (!countyLimitedDict.ContainsKey(countyCode))
                {
                    var stormPeriodData = new StormPeriodData(record.Windload, record.HgvCounty, record.HarvestProportion);
                    countyLimitedDict.Add(countyCode, stormPeriodData);
                }
            }

            _periodData[tmct.RuntimeGuid] = periodData;

        }

        /// <summary>
        /// Keeps one exposure value per county, computed from the first record for that county;
        /// later records for the same county are skipped.
        /// </summary>
        private static void prepareExposureData(TreatmentModelControlTable tmct)
        {
            var expData = new Dictionary<CountyCode, double>();

            foreach(var record in tmct.StormExposure.ExposureData)
            {
                var countyCode = (CountyCode)record.County;
                if (!expData.ContainsKey(countyCode))
                {
                    expData.Add(countyCode, calcExposure(record.Apatch, record.Ffor));
                }
            }
            _exposureData[tmct.RuntimeGuid] = expData;
        }

        /// <summary>
        /// Exposure is (1 − 0.8·ffor)·2/√apatch. For apatch = 4 and ffor = 0.5: (1 − 0.4)·2/2 =
        /// 0.6. It falls as either input grows, and an apatch of 0 gives an infinite result.
        /// </summary>
        private static double calcExposure(double apatch, double ffor)
        {
            return (1 - 0.8 * ffor) * 2.0 / Math.Sqrt(apatch);
        }
    }
}
