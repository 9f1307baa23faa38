/*
 * Caches storm inputs per simulation run, keyed by the control table's RuntimeGuid: windload data
 * grouped by period and county, and one exposure value per county. Both getters use double-checked
 * locking: a lookup without locking, then a per-Guid lock from a concurrent dictionary and a
 * second lookup. This builds each run's data once even when many threads ask at the same time.
 * ClearCache swaps in empty caches, so the next call for any run rebuilds its data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Tariff;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Storm
{
	public static class StormConfigurationHandler
	{
		private static IDictionary<Guid, IDictionary<int,IDictionary<CountyCode, StormPeriodData>>> _periodData;
		private static IDictionary<Guid, IDictionary<CountyCode, double>> _exposureData;
		private static object _periodConcLock;
		/// <summary>
		/// One lock object per run, so building data for one run does not block callers asking for
		/// a different run.
		/// </summary>
		private static ConcurrentDictionary<Guid, object> _periodConcLocks;
		private static ConcurrentDictionary<Guid, object> _exposureConcLocks;

		static StormConfigurationHandler()
		{
			_periodConcLock = new object();
			_periodConcLocks = new ConcurrentDictionary<Guid, object>();
			_exposureConcLocks = new ConcurrentDictionary<Guid, object>();
			ClearCache();
		}

	    public static void ClearCache()
	    {
		    _periodData = new  ConcurrentDictionary<Guid,IDictionary<int, IDictionary<CountyCode, StormPeriodData>>>();
		    _exposureData = new ConcurrentDictionary<Guid, IDictionary<CountyCode, double>>();
		}

		public static IDictionary<int, IDictionary<CountyCode, StormPeriodData>> GetPeriodData(TreatmentModelControlTable tmct)
		{
			// Fast path without locking; ConcurrentDictionary allows this read while other threads
			// add entries.
			if (!_periodData.TryGetValue(tmct.RuntimeGuid, out IDictionary<int, IDictionary<CountyCode, StormPeriodData>> pd))
			{
				object preConcLock = _periodConcLocks.GetOrAdd(tmct.RuntimeGuid, _ => new object());
				lock (preConcLock)
				{
					// Checked again under the lock, because another thread may have built the data
					// while this one waited.
					if (!_periodData.TryGetValue(tmct.RuntimeGuid, out pd))
					{
						preparePeriodData(tmct);
						pd = _periodData[tmct.RuntimeGuid];
					}
				}
			}
			return pd;


		}

		public static IDictionary<CountyCode, double> GetExposureData(TreatmentModelControlTable tmct)
		{
			if (!_exposureData.TryGetValue(tmct.RuntimeGuid, out IDictionary<CountyCode, double> ed))
			{
				object exConcLock = _exposureConcLocks.GetOrAdd(tmct.RuntimeGuid, _ => new object());
				lock (exConcLock)
				{
					if (!_exposureData.TryGetValue(tmct.RuntimeGuid, out ed))
					{
						prepareExposureData(tmct);
						ed = _exposureData[tmct.RuntimeGuid];
					}
				}
			}
			return ed;
		}

		private static void preparePeriodData(TreatmentModelControlTable tmct)
		{
			Dictionary<int, IDictionary<CountyCode, StormPeriodData>> data = new Dictionary<int, IDictionary<CountyCode, StormPeriodData>>();

			// Only the first history row for a given period and county is kept; later duplicates
			// are skipped.
			foreach (StormHistoryData sd in tmct.StormHistory.History)
			{
				if (!data.TryGetValue(sd.Period, out IDictionary<CountyCode, StormPeriodData> periodData))
				{
					periodData = new Dictionary<CountyCode, StormPeriodData>();
					data.Add(sd.Period, periodData);
				}

				CountyCode county = (CountyCode)sd.County;

				if (!periodData.ContainsKey(county))
				{
					StormPeriodData spd = new StormPeriodData(sd.Windload, sd.HgvCounty, sd.HarvestProportion);
					periodData.Add(county, spd);
				}
			}
			// The finished map is stored in a single assignment, so readers of the cache never see
			// a partly filled period map.
			_periodData[tmct.RuntimeGuid] = data;

		}

		private static void prepareExposureData(TreatmentModelControlTable tmct)
		{
			Dictionary<CountyCode, double> data = new Dictionary<CountyCode, double>();

			foreach (StormExposureData ed in tmct.StormExposure.ExposureData)
			{
				CountyCode county = (CountyCode)ed.County;

				// The first exposure row per county wins.
				if (!data.ContainsKey(county))
				{
					data.Add(county, calcExposure(ed.Apatch, ed.Ffor));
				}
			}
			_exposureData[tmct.RuntimeGuid] = data;
		}

		private static double calcExposure(double apatch, double ffor)
		{
			// Exposure falls as ffor and apatch rise: apatch = 4 and ffor = 0.5 give (1 − 0.4) × 2
			// / 2 = 0.6; apatch must be positive.
			return (1 - 0.8 * ffor) * 2 / (Math.Sqrt(apatch));
		}
	}
}
