/*
 * Computes per-species height correction factors, keyed by treatment unit guid, that move
 * simulated mean heights toward measured ones for the main stand, overstorey and retention layers.
 * With weight w, each species factor is (w·measured + (1−w)·calculated)/calculated, and it can
 * then be rescaled so that the basal-area-weighted stand mean meets a blended total height.
 * Calculate fills three shared dictionaries in memory, and UpdateDatabase then writes them in one
 * transaction. CalculateAndSaveInBatches instead runs treatment units in parallel chunks and
 * bulk-writes to the database as the dictionaries grow. Progress and cancellation go through
 * ProgressChanged and its CancelEventArgs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Import;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
	// Denna klass är tänkt för att starta från den datan som simulatorn använder.
	public class CorrectionFactorCalculator
	{
		/// <summary>
		/// Datastruktur för korrektionsfaktorer, en per trädslag
		/// </summary>
		private ConcurrentDictionary<Guid, SpeciesCollection> _corrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
		/// <summary>
		/// Overstorey factors per treatment unit guid, filled and written like _corrFactor.
		/// </summary>
		private ConcurrentDictionary<Guid, SpeciesCollection> _overstoreyCorrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
		/// <summary>
		/// Retention factors per treatment unit guid. Only the stand-data Calculate and
		/// CalculateAndSaveInBatches fill it.
		/// </summary>
		private ConcurrentDictionary<Guid, SpeciesCollection> _retentionCorrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();

	    /// <summary>
		/// En avbryt-indikator för beräkningen
		/// </summary>
		private bool _cancelled = false;

		/// <summary>
		/// Event för att signalera förändringar i processen
		/// </summary>
		public event CancelEventHandler ProgressChanged;

		/// <summary>
		/// Guards the store, flush and clear sequence in addResultToConcurrentDictionary across
		/// parallel workers.
		/// </summary>
		private readonly object _lock = new object();
		/// <summary>
		/// Set only by CalculateAndSaveInBatches and kept after it returns. While it is null,
		/// addResultToConcurrentDictionary only stores and never flushes.
		/// </summary>
		private CorrectionFactorDbHandler _cfDb;

		private void addResultToConcurrentDictionary(ConcurrentDictionary<Guid, SpeciesCollection> dictionary, Guid key,
			SpeciesCollection value,
			CorrectionType corrType)
		{
			// The value is stored inside the lock, so a flush triggered by this call also
			// writes it. The lock lets only one worker store, flush and clear at a time, so two
			// threads cannot bulk-write the same entries.
			lock (_lock)
			{
				dictionary[key] = value;
				// Once a dictionary reaches 10000 entries, it is bulk-written and emptied, which
				// keeps memory bounded during large batch runs. Entries left below the threshold
				// are written later by finishUpdateDatabaseInBulk.
				if (dictionary.Count >= 10000 && _cfDb != null)
				{
					updateDatabaseInBulk(_cfDb, dictionary, corrType);
					dictionary.Clear();
				}
			}

		}

		/// <summary>
		/// Beräknaren av korrektionsfaktorerna - klassen använder sig av indata från simulatorn
		/// </summary>
		/// <returns></returns>
		public bool Calculate(ICollection<SimulatedStandData> standDatas, double weight)
		{
			// All three dictionaries are replaced, not cleared, so any reference a caller got
			// earlier from CorrFactor and the other properties keeps the old results.
			_cancelled = false;
			_corrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
			_overstoreyCorrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
			_retentionCorrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();

			CancelEventArgs args = new CancelEventArgs();
			foreach (SimulatedStandData standData in standDatas)
			{
				// The three tree-based mean heights (main, the group named scrubs, retention) act
				// as the "calculated" heights for the matching layer below.
				Tuple<SpeciesCollection, SpeciesCollection, SpeciesCollection> meanHeights = getMeanHeight(standData.Trees);
				SpeciesCollection meanstandHeights = meanHeights.Item1;
				SpeciesCollection meanHeightScrubs = meanHeights.Item2;
				SpeciesCollection meanHeightsRetention = meanHeights.Item3;

				// The main-stand factor is computed only when the Normal flag is among the plot
				// types.
				if ((standData.PlotType & PlotType.Normal) > 0)
				{


					StandObjectData so = standData.StandObjectData;
					SpeciesCollection basalAreaPerSpecies = getBasalAreaPerSpecies(so);
					SpeciesCollection corrFactor = getCorrectionFactors(weight, so.MeanHeight, meanstandHeights,
						so.MeanHeightTotal ?? 0d,
						so.BasalArea ?? 0d, basalAreaPerSpecies);
					// A factor equal to SpeciesCollection.One is not stored, so a unit with no
					// entry carries no correction. TryAdd keeps the first factor when a guid shows
					// up in several stands.
					if (!corrFactor.Equals(SpeciesCollection.One))
					{
						foreach (Guid t in standData.TreatmentUnitGuids)
						{
							_corrFactor.TryAdd(t, corrFactor);
						}
					}
				}

				// The overstorey layer is compared against the scrub-group heights from
				// getMeanHeight, not the main-stand heights.
				StandObjectData so_ovst = standData.StandObjectData.OverstoreyStandObjectData;
				if (so_ovst != null)
				{
					SpeciesCollection basalAreaPerSpecies_ovst = getBasalAreaPerSpecies(so_ovst);
					SpeciesCollection corrFactor_ovst = getCorrectionFactors(weight, so_ovst.MeanHeight, meanHeightScrubs,
						so_ovst.MeanHeightTotal ?? 0d, so_ovst.BasalArea ?? 0d, basalAreaPerSpecies_ovst);
					if (!corrFactor_ovst.Equals(SpeciesCollection.One))
					{
						foreach (Guid t in standData.TreatmentUnitGuids)
						{
							_overstoreyCorrFactor.TryAdd(t, corrFactor_ovst);
						}
					}
				}

				StandObjectData so_rent = standData.StandObjectData.RetentionStandObjectData;
				if (so_rent != null)
				{
					SpeciesCollection basalAreaPerSpecies_rent = getBasalAreaPerSpecies(so_rent);
					SpeciesCollection corrFactor_rent = getCorrectionFactors(weight, so_rent.MeanHeight, meanHeightsRetention,
					so_rent.MeanHeightTotal ?? 0d, so_rent.BasalArea ?? 0d, basalAreaPerSpecies_rent);
					if (!corrFactor_rent.Equals(SpeciesCollection.One))
					{
						foreach (Guid t in standData.TreatmentUnitGuids)
						{
							_retentionCorrFactor.TryAdd(t, corrFactor_rent);
						}
					}
				}

				// Propagate progress events
				if (this.ProgressChanged != null)
				{
					// One CancelEventArgs is shared by every stand, so once a handler sets Cancel,
					// the loop stops after the current stand.
					this.ProgressChanged(this, args);
				}
				if (this._cancelled || args.Cancel)
				{
					// A cancelled run returns false and leaves the factors gathered so far in the
					// dictionaries.
					return false;
				}
			}

			StringBuilder sb = new StringBuilder();
			foreach(KeyValuePair<Guid, SpeciesCollection> entry1 in _corrFactor)
			{
				sb.AppendFormat("{0};{1}", entry1.Key, entry1.Value.ToString());
				sb.AppendLine();
			}

			return true;
		}

		/// <summary>
		/// Returns basal-area-weighted mean heights per species for the main, scrub and retention
		/// tree groups, in that order. Example: one tree with Height 200, Stems 10 and Diameter 20
		/// gives r = 10 and a weight of π·100·10 ≈ 3141.6, so the height sum is 0.1·200·3141.6 and
		/// the mean is 20.
		/// </summary>
		private Tuple<SpeciesCollection, SpeciesCollection, SpeciesCollection> getMeanHeight(IList<IList<TreeAlias>> trees)
		{
			SpeciesCollection meanStandHeights = new SpeciesCollection();
			SpeciesCollection meanHeightScrubs = new SpeciesCollection();
			SpeciesCollection meanHeightRetention = new SpeciesCollection();
			SpeciesCollection stemsTimesBasalAreaStand = new SpeciesCollection();
			SpeciesCollection stemsTimesBasalAreaScrubs = new SpeciesCollection();
			SpeciesCollection stemsTimesBasalAreaRetention = new SpeciesCollection();
			SpeciesCollection heightTimesStemsTimesBasalAreaStand = new SpeciesCollection();
			SpeciesCollection heightTimesStemsTimesBasalAreaScrubs = new SpeciesCollection();
			SpeciesCollection heightTimesStemsTimesBasalAreaRetention = new SpeciesCollection();

			int nTrees = 0;
			double stems = 0;
			foreach (IList<TreeAlias> treelist in trees)
			{
				foreach (TreeAlias tree in treelist)
				{
					// nTrees and stems are counted for every tree but never feed the result.
					nTrees++;
					stems += tree.Stems;
					// Trees whose category value is 32 or above, or that have no stems, add
					// nothing to any group.
					if ((int)tree.TreeCategoryType < 32 && tree.Stems > 0f)
					{
						double r = tree.Diameter * 0.5;
						// Retention is checked first, so a tree that is flagged retention and also
						// matches mask 44 counts as retention only.
						if ((tree.TreeType & TreeType.RetentionTree) > 0)
						{
							heightTimesStemsTimesBasalAreaRetention[tree.SpeciesGroupCode] += .1 * tree.Height *
							                                       tree.Stems * r * r * Math.PI;
							stemsTimesBasalAreaRetention[tree.SpeciesGroupCode] += r * r * Math.PI * tree.Stems;
						}
						else if (((int)tree.TreeType & 44) > 0)
						{
							heightTimesStemsTimesBasalAreaScrubs[tree.SpeciesGroupCode] += .1 * tree.Height *
							                                       tree.Stems * r * r * Math.PI;
							stemsTimesBasalAreaScrubs[tree.SpeciesGroupCode] += r * r * Math.PI * tree.Stems;
						}
						else
						{
							heightTimesStemsTimesBasalAreaStand[tree.SpeciesGroupCode] += .1 * tree.Height * tree.Stems * r * r * Math.PI;
							stemsTimesBasalAreaStand[tree.SpeciesGroupCode] += r * r * Math.PI * tree.Stems;
						}
					}
				}
			}

			// Behövlig divison till sist
			foreach (SpeciesGroupCode sp in SpeciesCollection.Keys)
			{
				// A species with no weighted basal area in a group gets mean height 0, which
				// GetCorrectionFactor later treats as "no data" and answers with the default
				// factor.
				if (stemsTimesBasalAreaScrubs[sp] > double.Epsilon)
				{
					meanHeightScrubs[sp] = heightTimesStemsTimesBasalAreaScrubs[sp] / stemsTimesBasalAreaScrubs[sp];
				}
				else
				{
					meanHeightScrubs[sp] = 0;
				}

				if (stemsTimesBasalAreaRetention[sp] > double.Epsilon)
				{
					meanHeightRetention[sp] = heightTimesStemsTimesBasalAreaRetention[sp] / stemsTimesBasalAreaRetention[sp];
				}
				else
				{
					meanHeightRetention[sp] = 0;
				}

				if (stemsTimesBasalAreaStand[sp] > double.Epsilon)
				{
					meanStandHeights[sp] = heightTimesStemsTimesBasalAreaStand[sp] / stemsTimesBasalAreaStand[sp];
				}
				else
				{
					meanStandHeights[sp] = 0;
				}

			}

			return new Tuple<SpeciesCollection, SpeciesCollection, SpeciesCollection>(meanStandHeights, meanHeightScrubs, meanHeightRetention);
		}

		/// <summary>
		/// Beräknaren av korrektionsfaktorerna - klassen använder sig av indata från simulatorn
		/// </summary>
		/// <param name="rootArea"></param>
		/// <param name="weight"></param>
		/// <param name="dbInfo"></param>
		/// <param name="recalculation"></param>
		/// <returns></returns>
		public bool CalculateAndSaveInBatches(Area rootArea, double weight, DBInfo dbInfo, bool recalculation)
		{
			// This first handler is used only for the removal that recalculation needs. The bulk
			// writes use a fresh handler created below.
			CorrectionFactorDbHandler cfDB = new CorrectionFactorDbHandler(dbInfo);
			if (recalculation)
			{
				cfDB.BeginTransaction();
				removeCorrectionFactorsInChunks(cfDB, rootArea.AllTreatmentUnitInfos.Select(x => x.Guid));
				cfDB.CommitTransaction();
			}

			// A weight near zero would give factors of exactly 1, so nothing is computed. With
			// recalculation, the old factors have already been removed at this point.
			if (weight < double.Epsilon) return true;

			cfDB = new CorrectionFactorDbHandler(dbInfo);
			cfDB.SetupDatabaseForBulkCopy();

			// Setting _cfDb lets addResultToConcurrentDictionary flush to this handler during the
			// parallel loop.
			_cfDb = cfDB;
			_cancelled = false;
			_corrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
			_overstoreyCorrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
			_retentionCorrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
			ControlCategory defaultControlCategory =
				ControlCategory.GetDefault(this.CurrentProject, ControlCategoryType.ControlCategory);
			CancelEventArgs args = new CancelEventArgs();

			int nThreads = AppSettingsManager
				.Settings<PerformanceSettings>()
				.GetNumberOfThreads();
			bool cancelled = false;
			List<Guid> calculatedTUs = new List<Guid>();
			// Units are loaded and processed one chunk at a time. The chunk's guids are recorded
			// even when some units are skipped, so cancellation can remove whatever was written
			// for them.
			foreach (IList<TreatmentUnit> treatmentUnitsChunk in rootArea.FetchTreatmentUnitsInBatches(loadLevel: 1))
			{
				cancelled = ParallelHelper.RunInParallel(treatmentUnitsChunk, (tu, cancelAction) =>
				{
					// A unit is skipped only when it has neither a total mean height nor any
					// per-species mean height.
					if (!tu.StandObjectData.MeanHeightTotal.HasValue)
					{
						if (tu.StandObjectData.MeanHeight.GetTotal().Equals(0.0))
						{
							return;
						}
					}

					// The unit's in-memory factors are cleared before the engine is initialized,
					// so the pre-simulation heights read below come from uncorrected trees.
					tu.CorrectionFactors.Clear();
					tu.OverstoreyCorrectionFactors.Clear();
					tu.RetentionCorrectionFactors.Clear();
					TreatmentUnitEngine tEngine = new TreatmentUnitEngine(defaultControlCategory);
					tEngine.Initialize(tu, false, false);
					// The first SpeciesData before the result supplies the calculated heights.
					// Overstorey and retention use their own layer-only height collections from
					// it.
					SpeciesData preSd = (SpeciesData) tu.Result.Before(typeof (SpeciesData))[0];
					// The main-stand factor is computed only when the lowest plot-type bit is set.
					if (((int)tu.GetPlotTypes() & 1) > 0)
					{
						StandObjectData so = tu.StandObjectData;
						SpeciesCollection basalAreaPerSpecies = getBasalAreaPerSpecies(so);
						SpeciesCollection corrFactor = this.getCorrectionFactors(weight, so.MeanHeight, preSd.MeanHeight,
							so.MeanHeightTotal.GetValueOrDefault(), so.BasalArea.GetValueOrDefault(),
							basalAreaPerSpecies);
						addResultToConcurrentDictionary(_corrFactor, tu.TreatmentUnitGuid, corrFactor,
							CorrectionType.TreeHeight);
					}

					StandObjectData so_ovst = tu.StandObjectData.OverstoreyStandObjectData;
					if (so_ovst != null)
					{


						SpeciesCollection basalAreaPerSpecies_ovst = getBasalAreaPerSpecies(so_ovst);
						SpeciesCollection corrFactor_ovst = this.getCorrectionFactors(weight, so_ovst.MeanHeight, preSd.MeanHeightOnlyOverstorey,
							so_ovst.MeanHeightTotal.GetValueOrDefault(), so_ovst.BasalArea.GetValueOrDefault(), basalAreaPerSpecies_ovst);
						addResultToConcurrentDictionary(_overstoreyCorrFactor, tu.TreatmentUnitGuid, corrFactor_ovst, CorrectionType.OverstoreyHeight);
					}

					StandObjectData so_rent = tu.StandObjectData.RetentionStandObjectData;
					if (so_rent != null)
					{
						SpeciesCollection basalAreaPerSpecies_rent = getBasalAreaPerSpecies(so_rent);
						SpeciesCollection corrFactor_rent = this.getCorrectionFactors(weight, so_rent.MeanHeight, preSd.MeanHeightOnlyRetention,
						so_rent.MeanHeightTotal.GetValueOrDefault(), so_rent.BasalArea.GetValueOrDefault(), basalAreaPerSpecies_rent);
						addResultToConcurrentDictionary(_retentionCorrFactor, tu.TreatmentUnitGuid, corrFactor_rent, CorrectionType.RetentionHeight);
					}

					this.ProgressChanged?.Invoke(this, args);
					if (_cancelled || args.Cancel)
					{
						// This asks the parallel helper to stop. Its stop status comes back as
						// cancelled when RunInParallel returns.
						cancelAction.Invoke();
					}
				}, nThreads, 5);

				calculatedTUs.AddRange(treatmentUnitsChunk.Select(x => x.TreatmentUnitGuid));
				if (cancelled)
					break;
			}

			// On cancellation, the factors written so far for the processed chunks, including
			// those already bulk-flushed, are removed, and false is returned.
			if (cancelled)
			{
				cfDB.BeginTransaction();
				removeCorrectionFactorsInChunks(cfDB, calculatedTUs);
				cfDB.CommitTransaction();
				cfDB.CancelTransaction(); // Checks to see if transaction has been initiated first. 
			}

			else finishUpdateDatabaseInBulk(cfDB);

			return !cancelled;
		}

		/// <summary>
		/// Anropar CalculateAndSaveInBatches utan omräkning.
		/// </summary>
		/// <param name="rootArea"></param>
		/// <param name="weight"></param>
		/// <param name="dbInfo"></param>
		/// <returns></returns>
		public bool CalculateAndSaveInDb(Area rootArea, double weight, DBInfo dbInfo)
		{
			return CalculateAndSaveInBatches(rootArea, weight, dbInfo, false);
		}

		/// <summary>
		/// Räkna ut korrektionsfaktorer för ett avdelningsobjekt
		/// </summary>
		/// <param name="tu">avdelningsobjekt att räkna ut för</param>
		/// <param name="weight">väg höjden med trädens grundytevikt</param>
		/// <returns>sant om det lyckas genomföra beräkningarna</returns>
		public bool Calculate(TreatmentUnitEngine tEngine, TreatmentUnit tu, double weight,
			SpeciesCollection basalAreaPerSpecies,
			SpeciesCollection heightPerSpeciesMeasured,
			double? meanHeightTotal, double? basalAreaTotPerHa, bool isOverstorey = false)
		{
			// Without an engine, a new one is built with the project's default control category.
			if (tEngine == null)
				tEngine =
					new TreatmentUnitEngine(ControlCategory.GetDefault(this.CurrentProject,
						ControlCategoryType.ControlCategory));
			_cancelled = false;
			// Only the main or the overstorey dictionary is reset, and only the matching factors
			// on the unit are cleared. Retention is never touched here.
			if (!isOverstorey)
			{
				_corrFactor = new ConcurrentDictionary<Guid,SpeciesCollection>();
				tu.CorrectionFactors.Clear();
			}
			else
			{
				_overstoreyCorrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
				tu.OverstoreyCorrectionFactors.Clear();
			}

			ConcurrentDictionary<Guid, SpeciesCollection> corrFactorListToTest =  isOverstorey ? _overstoreyCorrFactor : _corrFactor;
			tEngine.Initialize(tu, false, false);

			SpeciesData preSd = (SpeciesData) tu.Result.Before(typeof (SpeciesData))[0];
			// Unlike the batch path, the overstorey case here compares against
			// MeanHeightOverstorey.
			SpeciesCollection forestHeight = isOverstorey ? preSd.MeanHeightOverstorey : preSd.MeanHeight;

			SpeciesCollection corrFactor = this.getCorrectionFactors(weight, heightPerSpeciesMeasured, forestHeight,
				meanHeightTotal.GetValueOrDefault(),
				basalAreaTotPerHa.GetValueOrDefault(), basalAreaPerSpecies);
			
			// A null factor is stored as all ones. The method always returns true.
			corrFactorListToTest.TryAdd(tu.TreatmentUnitGuid, corrFactor ?? new SpeciesCollection(1.0));
			return true;
		}

		/// <summary>
		/// Splits the total basal area by species proportion: a BasalArea of 20 and a proportion of
		/// 0.25 give 5. It returns null when no basal area is set, which makes getCorrectionFactors
		/// skip its rescaling step.
		/// </summary>
		private SpeciesCollection getBasalAreaPerSpecies(StandObjectData so)
		{
			if (!so.BasalArea.HasValue)
			{
				return null;
			}

			SpeciesCollection basalAreaPerSpecies = new SpeciesCollection();
			foreach (SpeciesGroupCode sp in SpeciesCollection.Keys)
			{
				basalAreaPerSpecies[sp] = so.BasalArea.Value * so.Proportion[sp];
			}
			return basalAreaPerSpecies;
		}

		public void UpdateDatabase(DBInfo info, bool removeOld)
		{
			CorrectionFactorDbHandler cfDB = new CorrectionFactorDbHandler(info);

			// Removal covers main, overstorey and retention guids.
			HashSet<Guid> allGuids = new HashSet<Guid>();
			foreach (Guid guid in _corrFactor.Keys)
			{
				allGuids.Add(guid);
			}			
			foreach (Guid guid in _overstoreyCorrFactor.Keys)
			{
				allGuids.Add(guid);
			}
			foreach (Guid guid in _retentionCorrFactor.Keys)
			{
				allGuids.Add(guid);
			}

			// Removal and all writes share one transaction. Any exception rolls it all back, and
			// is passed on to the caller.
			cfDB.BeginTransaction();
			try
			{
				if (removeOld)
				{
					removeCorrectionFactorsInChunks(cfDB, allGuids);
				}

				updateDatabaseInChunks(cfDB, _corrFactor, CorrectionType.TreeHeight);
				// Main-stand factors are always written, even when there are none. Overstorey and
				// retention are written only when they hold entries.
				if (_overstoreyCorrFactor.Count > 0)
				{
					updateDatabaseInChunks(cfDB, _overstoreyCorrFactor, CorrectionType.OverstoreyHeight);
				}

				if (_retentionCorrFactor.Count > 0)
				{
					updateDatabaseInChunks(cfDB, _retentionCorrFactor, CorrectionType.RetentionHeight);
				}
				
			}
#pragma warning disable CC0004 // Catch block cannot be empty
			catch (Exception)
			{
				cfDB.CancelTransaction();
				throw;
			}
#pragma warning restore CC0004 // Catch block cannot be empty
			cfDB.CommitTransaction();
		}

		/// <summary>
		/// The removal is issued in batches of chunkSize guids. The caller owns the transaction
		/// around it.
		/// </summary>
		private void removeCorrectionFactorsInChunks(CorrectionFactorDbHandler cfDB, IEnumerable<Guid> guids, int chunkSize = 1000)
		{
			foreach (IList<Guid> chunk in Splitter.Split(guids, chunkSize))
			{
				cfDB.RemoveCorrectionFactors(chunk);
			}
		}

		/// <summary>
		/// Each bulk write is committed on its own. A failure cancels the transaction and is
		/// passed on to the caller.
		/// </summary>
		private void updateDatabaseInBulk(CorrectionFactorDbHandler cfDb, IDictionary<Guid, SpeciesCollection> dictionary,
			CorrectionType corrType)
		{
			// The bulk copy is set up again before every write, since each write is committed
			// separately.
			cfDb.SetupDatabaseForBulkCopy();
			try
			{
				cfDb.UpdateDatabaseWithBulkCopy(dictionary, corrType);
			}
#pragma warning disable CC0004 // Catch block cannot be empty
			catch (Exception)
			{
				cfDb.CancelTransaction();
				throw;
			}
#pragma warning restore CC0004 // Catch block cannot be empty

			cfDb.CommitTransaction();
		}

		/// <summary>
		/// Writes what remains in all three dictionaries after the parallel loop. The dictionaries
		/// are not cleared afterward.
		/// </summary>
		private void finishUpdateDatabaseInBulk(CorrectionFactorDbHandler cfDb)
		{
			updateDatabaseInBulk(cfDb, _corrFactor, CorrectionType.TreeHeight);
			updateDatabaseInBulk(cfDb, _overstoreyCorrFactor, CorrectionType.OverstoreyHeight);
			updateDatabaseInBulk(cfDb, _retentionCorrFactor, CorrectionType.RetentionHeight);
		}

		/// <summary>
		/// Writes in batches of chunkSize entries inside the caller's transaction.
		/// </summary>
		private void updateDatabaseInChunks(CorrectionFactorDbHandler cfDB, IDictionary<Guid, SpeciesCollection> dictionary, CorrectionType corrType, int chunkSize = 100)
		{
			foreach (IDictionary<Guid, SpeciesCollection> chunk in Splitter.Split(dictionary, chunkSize))
			{
				cfDB.UpdateDatabase(chunk, corrType);
			}
		}

		/// <summary>
		/// Hämta korrektionsfaktorer
		/// </summary>
		/// <param name="w"></param>
		/// <param name="measured"></param>
		/// <param name="calculated"></param>
		/// <param name="meanHeightTotal"></param>
		/// <param name="basalAreaTotal"></param>
		/// <param name="basalAreaPerSpecies"></param>
		/// <returns></returns>
		private SpeciesCollection getCorrectionFactors(double w, SpeciesCollection measured, SpeciesCollection calculated,
			double meanHeightTotal, double basalAreaTotal, SpeciesCollection basalAreaPerSpecies)
		{
			// w is clamped to [0, 1]. Example: with w = 0.5, measured 20 and calculated 16, the
			// first factor is (10 + 8)/16 = 1.125.
			w = HMath.MinMax(0, w, 1);
			SpeciesCollection corrFactors = getCorrectionFactors(1, measured, calculated, w);

			// The rescaling needs a total mean height, a total basal area and a per-species split.
			// Without them, the per-species factors are returned unscaled.
			if (meanHeightTotal > 0.0 && basalAreaTotal > 0.0 && basalAreaPerSpecies != null)
			{
				// This is the corrected stand mean, weighted by species basal area. For a single
				// species holding all the basal area in the example, it is 1.125·16 = 18.
				double meanHeight =
					SpeciesCollection.Keys.Sum(sp => corrFactors[sp]*calculated[sp]*basalAreaPerSpecies[sp])/
					basalAreaTotal;
				if (meanHeight > double.Epsilon)
				{
					// The target blends the measured total height with the corrected mean. With a
					// total of 22, the target is 0.5·22 + 0.5·18 = 20, so every factor is
					// multiplied by 20/18 and 1.125 becomes 1.25.
					double totalForestHeight = w*meanHeightTotal + (1 - w)*meanHeight;
					foreach (SpeciesGroupCode scode in SpeciesCollection.Keys)
					{
						corrFactors[scode] *= totalForestHeight/meanHeight;
					}
				}
			}

			return corrFactors;
		}

		public SpeciesDict GetCorrectionFactors(TreatmentUnit treatmentUnit, SpeciesDict meanHeight, double weight = 0.5)
		{
			// Per species, dictionary1 sums height·stems·basal area, dictionary2 sums stems·basal
			// area, and dictionary3 is their ratio, the weighted mean height from the first
			// prediction unit's trees.
			SpeciesDict speciesDict = new SpeciesDict();
			SpeciesDict dictionary1 = new SpeciesDict();
			SpeciesDict dictionary2 = new SpeciesDict();
			SpeciesDict dictionary3 = new SpeciesDict();
			weight = HMath.MinMax(0.0, weight, 1.0);
			foreach (Tree tree in treatmentUnit.PredictionUnits[0].Trees)
			{
				dictionary1[tree.Species] += tree.Height * tree.Stems * tree.BasalArea;
				dictionary2[tree.Species] += tree.Stems * tree.BasalArea;
			}
			foreach (SpeciesCode key in dictionary1.Keys)
			{
				dictionary3[key] = dictionary1[key]/dictionary2[key];
			}
			foreach (SpeciesCode key in meanHeight.Keys)
			{
				// A NaN, infinite or non-positive tree mean, such as the 0/0 result for a species
				// with no basal area, gives factor 1.
				if (double.IsNaN(dictionary3[key]) || double.IsInfinity(dictionary3[key]) ||
				    dictionary3[key] <= double.Epsilon)
				{
					speciesDict[key] = 1.0;
				}
				else
				{
					double num = 1.0;
					if (meanHeight[key] > 0.0)
					{
						// The given meanHeight is scaled by 10 before blending, unlike the other
						// overloads, and a non-positive given height leaves the factor at 1.
						num = (weight*meanHeight[key]*10.0 + (1.0 - weight)*dictionary3[key])/dictionary3[key];
					}
					speciesDict[key] = num;
				}
			}
			return speciesDict;
		}

	    /// <summary>
	    /// Hämta korrektionsfaktorer
	    /// </summary>
	    /// <param name="treeCollection"></param>
	    /// <param name="meanHeight"></param>
	    /// <param name="meanHeightForSpeciesNotPresent">bestånds medelhöjd</param>
	    /// <param name="includeTreesWithInitialHeight"></param>
	    /// <param name="weight"></param>
	    /// <param name="corrFactorBoundFunc"></param>
	    /// <returns></returns>
	    public SpeciesCollection GetCorrectionFactors(TreeCollection treeCollection, SpeciesCollection meanHeight,
			double meanHeightForSpeciesNotPresent, bool includeTreesWithInitialHeight, double weight = 0.5, Func<double, double> corrFactorBoundFunc = null)
		{
			double basalAreaTot = 0;
			List<SpeciesGroupCode> speciesToSetValue = new List<SpeciesGroupCode>();
			// Species with a given mean height get their blended factor from the overload below.
			// With no meanHeight at all, every factor starts at 1.
			SpeciesCollection corrFactors = (meanHeight==null ? new SpeciesCollection(1.0) : GetCorrectionFactors(treeCollection, meanHeight, weight));
			double totalHeightTimesBasalAreaMeasured, totalHeightTimesBasalAreaCalculated;

			foreach (SpeciesGroupCode speciesCode in Enum.GetValues(typeof (SpeciesGroupCode)))
			{
				// Each species whose given height is missing or near zero gets one shared factor,
				// computed at the end.
				if (meanHeight == null || meanHeight[speciesCode] <= double.Epsilon)
				{
					speciesToSetValue.Add(speciesCode);
				}
			}

			totalHeightTimesBasalAreaMeasured = 0.0;
			totalHeightTimesBasalAreaCalculated = 0.0;

			foreach (Tree tree in treeCollection)
			{
				// Trees with a recorded initial height (unless they are included) add their
				// uncorrected height to the calculated sum, whatever their species.
				if (!includeTreesWithInitialHeight && !tree.IsInitialHeightNull() && tree.InitialHeight > double.Epsilon)
				{
					totalHeightTimesBasalAreaCalculated += 0.1 * tree.Height * tree.Stems * tree.BasalArea;
				}
				else if (speciesToSetValue.Contains(tree.SpeciesGroup))
				{
					// Trees of species still to be set add their uncorrected height to the
					// measured sum, which is the part the shared factor will scale.
					totalHeightTimesBasalAreaMeasured += 0.1 * tree.Height * tree.Stems * tree.BasalArea;
				}
				else if (corrFactorBoundFunc == null)
				{
					totalHeightTimesBasalAreaCalculated += corrFactors[tree.SpeciesGroup] * tree.Height * 0.1 * tree.Stems * tree.BasalArea;
				}
				else
				{
					// The optional bound function limits each species factor before it weights the
					// tree's height.
					totalHeightTimesBasalAreaCalculated += corrFactorBoundFunc(corrFactors[tree.SpeciesGroup]) * tree.Height * 0.1 * tree.Stems * tree.BasalArea;					
				}

				basalAreaTot += tree.Stems * tree.BasalArea;
			}

			// Both means are divided by the same total basal area, so they are shares of one stand
			// mean. An empty collection gives 0/0 = NaN, and GetCorrectionFactor then returns 1.
			double meanHeightMeasured = totalHeightTimesBasalAreaMeasured / basalAreaTot;
			double meanHeightCalculated = totalHeightTimesBasalAreaCalculated / basalAreaTot;
			// The shared factor scales the unset species toward the height still missing. Example:
			// target 20, corrected part 12, unset part 6 and weight 1 give (20 − 12)/6 ≈ 1.333,
			// which brings the stand mean to 20. If the target does not exceed the corrected part,
			// the factor stays 1.
			double setTo = GetCorrectionFactor(meanHeightMeasured, meanHeightForSpeciesNotPresent - meanHeightCalculated, weight, 1);
			
			foreach (SpeciesGroupCode code in speciesToSetValue)
			{
				corrFactors[code] = setTo;
			}

			return corrFactors;
		}

		/// <summary>
		/// Hämta korrektionsfaktorer
		/// </summary>
		/// <param name="treeCollection"></param>
		/// <param name="meanHeight"></param>
		/// <param name="weight"></param>
		/// <param name="plants"></param>
		/// <returns></returns>
		public SpeciesCollection GetCorrectionFactors(TreeCollection treeCollection, SpeciesCollection meanHeight,
			double weight = 0.5, bool plants = false)
		{
			SpeciesCollection sumHeightHa = new SpeciesCollection();
			SpeciesCollection sumGvhaOrStems = new SpeciesCollection();
			SpeciesCollection meanHeightInitial = new SpeciesCollection();
			
            foreach (Tree tree in treeCollection)
			{
				// With plants set, heights are weighted by stems only instead of stems times basal
				// area.
				float gorS = (plants ? 1.0f : tree.BasalArea);
				sumHeightHa[tree.SpeciesGroup] += tree.Height * 0.1 * tree.Stems * gorS;
				sumGvhaOrStems[tree.SpeciesGroup] += tree.Stems * gorS;
			}

			foreach (SpeciesGroupCode species in SpeciesCollection.Keys)
			{
				// A species with no trees gives 0/0 = NaN here, and GetCorrectionFactor turns that
				// into the default factor.
				meanHeightInitial[species] = sumHeightHa[species] / sumGvhaOrStems[species];
			}

		    return getCorrectionFactors(1, meanHeight, meanHeightInitial, weight);
		}

		/// <summary>
		/// Applies GetCorrectionFactor species by species, with weight clamped to [0, 1].
		/// </summary>
		private static SpeciesCollection getCorrectionFactors(double defaultCorrFactor, SpeciesCollection meanHeight,
			SpeciesCollection calculatedMeanHeight, double weight)
		{
			SpeciesCollection corrFactor = new SpeciesCollection();
			weight = HMath.MinMax(0.0, weight, 1.0);

			foreach (SpeciesGroupCode species in SpeciesCollection.Keys)
			{
				corrFactor[species] = GetCorrectionFactor(calculatedMeanHeight[species], meanHeight[species],
					weight,
					defaultCorrFactor);
			}
			return corrFactor;
		}

		/// <summary>
		/// Blends the heights as (weight·meanHeight + (1 − weight)·calculated)/calculated, so
		/// weight 0 gives 1 and weight 1 gives meanHeight/calculated. Example: weight 0.5,
		/// meanHeight 20 and calculated 16 give 1.125. It returns defaultCorrFactor when calculated
		/// is NaN, infinite or not positive, or when meanHeight is not positive.
		/// </summary>
		public static double GetCorrectionFactor(double calculatedMeanHeight, double meanHeight, double weight,
			double defaultCorrFactor = 1)
		{
			if (double.IsNaN(calculatedMeanHeight) || double.IsInfinity(calculatedMeanHeight) ||
			    calculatedMeanHeight <= double.Epsilon || meanHeight <= double.Epsilon)
			{
				return defaultCorrFactor;
			}
			double corrFactor = defaultCorrFactor;
			if (calculatedMeanHeight > 0.0)
			{
				corrFactor = (weight*meanHeight + (1.0 - weight)*calculatedMeanHeight)/
				             calculatedMeanHeight;
			}
			return corrFactor;
		}

		/// <summary>
		/// Felhantering
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		protected bool importError(string message)
		{
			// Only the first error that is not cancelled is reported. After that, _errorHasOccured
			// makes later calls return false silently.
			if (!_errorHasOccured)
			{
				if (_errorOccured != null)
				{
					CorrectionFactorErrorEventArgs cfeea = new CorrectionFactorErrorEventArgs(message);
					_errorOccured(this, cfeea);
					// A handler that cancels makes the call return true and leaves the flag unset,
					// so the next error raises the event again.
					if (cfeea.Cancel)
						return true;

					_errorHasOccured = true;
					return false;
				}
				// With no subscriber, the error is thrown instead of reported.
				throw new HeurekaModelErrorException(message);
			}
			return false;
		}

		/// <summary>
		/// Event att slå in.
		/// Nivå för event finns med bara i CorrectionFactorErrorEventArgs
		/// </summary>
		public event EventHandler<CorrectionFactorErrorEventArgs> ErrorOccured
		{
			// The accessors forward to the private _errorOccured event that importError raises.
			add { _errorOccured += value; }
			remove { _errorOccured -= value; }
		}

		/// <summary>
		/// Loginformation.
		/// </summary>
		private event EventHandler<CorrectionFactorErrorEventArgs> _errorOccured;

		/// <summary>
		/// Har fel uppträtt?
		/// </summary>
		private bool _errorHasOccured;

		/// <summary>
		/// Returns the live dictionary. After a batch run, it holds only the entries that were not
		/// flushed at the 10000 threshold.
		/// </summary>
		public IDictionary<Guid,SpeciesCollection> CorrFactor
		{
			get { return _corrFactor; }
		}

		public IDictionary<Guid, SpeciesCollection> OverstoreyCorrFactor
		{
			get { return _overstoreyCorrFactor; }
		}

		public IDictionary<Guid, SpeciesCollection> RetentionCorrFactor
		{
			get { return _retentionCorrFactor; }
		}

		private IProject _project;

		public IProject CurrentProject
		{
			// With no project set, this falls back to the service's active project on every read.
			get { return _project ?? Service<IProjectService>.Get().ActiveProject; }
			set { _project = value; }
		}
	}
}
