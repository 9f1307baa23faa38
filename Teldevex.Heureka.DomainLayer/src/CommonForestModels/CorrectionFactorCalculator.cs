/*
 * Derives per-species height correction factors by blending measured stand heights with heights
 * modelled from trees, for three tree layers per treatment unit: main stand, overstorey and
 * retention. Each layer's factors sit in its own concurrent dictionary keyed by treatment unit
 * GUID, and every calculation entry point replaces that dictionary first. The batch path fills the
 * dictionaries from parallel workers, flushes one to the database whenever it holds 10,000
 * entries, and saves the remainder at the end. If a batch reports an error, it instead deletes
 * every factor row for the units already processed. All factor formulas end in
 * GetCorrectionFactor, which blends measured and calculated height by a weight clamped to 0..1.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Teldevex.Heureka.BaseLayer.AppSettings;
using static Teldevex.Heureka.BaseLayer.AppSettings.AppSettingsManager;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using StandObjectData = Teldevex.Heureka.DomainLayer.Forest.StandObjectData;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    /// <summary>
    /// One instance keeps the results of its latest calculation in the three dictionaries; a new
    /// calculation discards them, so one instance runs one calculation at a time.
    /// </summary>
    public class CorrectionFactorCalculator
    {
        /// <summary>
        /// Reset to false at the start of each calculation; a calculation stops when this flag or
        /// the Cancel flag set by a ProgressChanged handler is true.
        /// </summary>
        private bool _cancelled;
        /// <summary>
        /// Raised once per processed stand or treatment unit; setting Cancel on the shared args
        /// stops the run, and because the args object is reused, a Cancel stays set for the rest of
        /// that run.
        /// </summary>
        public event CancelEventHandler ProgressChanged;
        /// <summary>
        /// Main-stand factors per treatment unit GUID; the overstorey and retention dictionaries
        /// below follow the same key scheme and are replaced, not cleared, when a calculation
        /// starts.
        /// </summary>
        private ConcurrentDictionary<Guid, SpeciesCollection> _corrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
        private ConcurrentDictionary<Guid, SpeciesCollection> _overstoreyCorrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
        private ConcurrentDictionary<Guid, SpeciesCollection> _retentionCorrFactor = new ConcurrentDictionary<Guid, SpeciesCollection>();
        /// <summary>
        /// Allows one flush at a time, so the count check, the database save and the removal of
        /// the saved entries run as a unit.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Stores one unit's factors, and once the dictionary reaches 10,000 entries writes all of
        /// them as rows of the given correction type. The store itself happens outside the lock;
        /// only the flush is serialised.
        /// </summary>
        private async Task addResultToConcurrentDictionary(
            DBInfo dbInfo,
            ConcurrentDictionary<Guid, SpeciesCollection> dictionary,
            Guid key,
            SpeciesCollection value,
            CorrectionType corrType)
        {
            // Add the result to the in-memory dictionary
            dictionary[key] = value;
            // Waiting here while another worker flushes keeps two workers from saving and clearing
            // the same dictionary at once.
            await _lock.WaitAsync();
            try
            {
                // Only save to DB if we've hit our desired batch size
                if (dictionary.Count >= 10_000)
                {
                    var snapshot = dictionary.ToDictionary(kv => kv.Key, kv => kv.Value);
                    await saveCorrectionFactorsAsync(dbInfo, snapshot, corrType);                    
                    // Removing the saved entries after a successful save keeps
                    // finishUpdateDatabaseInBulk from inserting these units again. If the save
                    // throws, nothing is removed and the exception leaves this method.
                    foreach (var saved in snapshot)
                    {
                        ((ICollection<KeyValuePair<Guid, SpeciesCollection>>)dictionary).Remove(saved);
                    }
                }            
            }
            finally // Ensure the lock is released even if an exception occurs
            {
                _lock.Release();
            }        
        }
        /// <summary>
        /// These return the live dictionary the current calculation writes to. After a batch run
        /// they hold only entries not yet flushed, and a reference taken earlier still points to
        /// the previous run's dictionary.
        /// </summary>
        public IDictionary<Guid, Forest.SpeciesCollection> CorrFactor => _corrFactor;
        public IDictionary<Guid, Forest.SpeciesCollection> OverstoreyCorrFactor => _overstoreyCorrFactor;
        public IDictionary<Guid, Forest.SpeciesCollection> RetentionCorrFactor => _retentionCorrFactor;


        private IProject _project;
        /// <summary>
        /// Falls back to the service's active project whenever no project has been assigned; it is
        /// used to pick the default control category for new engines.
        /// </summary>
        public IProject CurrentProject
        {
            get => _project ?? Service<IProjectService>.Get().ActiveProject;
            set => _project = value;
        }
        

        /// <summary>
        /// Calculates factors for already simulated stands without touching the database and
        /// returns false as soon as a progress handler cancels. Results that equal
        /// SpeciesCollection.One are not stored, and TryAdd keeps the first result when several
        /// stands share a treatment unit GUID.
        /// </summary>
        public bool Calculate(ICollection<SimulatedStandData> standDatas, double weight)
        {
            _cancelled = false;
            _corrFactor = new();
            _overstoreyCorrFactor = new();
            _retentionCorrFactor = new();
            CancelEventArgs args = new CancelEventArgs();
            foreach (SimulatedStandData std in standDatas)
            {
                
                // The three modelled per-layer heights come from the stand's own tree list, not
                // from an engine run.
                var theight = getMeanHeight(std.Trees);
                var calcMeanTreeHeight = theight.Item1;
                var calcMeanHeightOverstorey = theight.Item2;
                var calcMeanHeightRetention = theight.Item3;
                    
                // Main-stand factors only come from tree plots; overstorey and retention factors
                // depend only on whether that layer's stand data exists.
                if ((std.PlotType & PlotTypes.Trees) > 0)
                {
                    var so = std.StandObjectData;
                    var basalAreaPerSpecies = getBasalAreaPerSpecies(so);
                    var corr = getCorrectionFactors(weight, so.MeanHeight, calcMeanTreeHeight, so.MeanHeightTotal ?? 0, so.BasalArea ?? 0, basalAreaPerSpecies);
                    // All-ones factors would change nothing, so such units get no entry.
                    if (!corr.Equals(SpeciesCollection.One))
                    {
                        foreach (Guid tu in std.TreatmentUnitGuids)
                        {
                            _corrFactor.TryAdd(tu, corr);
                        }
                    }
                }
                
                var soOverstorey = std.StandObjectData.OverstoreyStandObjectData;
                if (soOverstorey != null)
                {
                    var basalAreaPerSpecies = getBasalAreaPerSpecies(soOverstorey);
                    var corr = getCorrectionFactors(weight, soOverstorey.MeanHeight, calcMeanHeightOverstorey, soOverstorey.MeanHeightTotal ?? 0, soOverstorey.BasalArea ?? 0, basalAreaPerSpecies);
                    if (!corr.Equals(SpeciesCollection.One))
                    {
                        foreach (Guid tu in std.TreatmentUnitGuids)
                        {
                            _overstoreyCorrFactor.TryAdd(tu, corr);
                        }
                    }
                }

                var soRetention = std.StandObjectData.RetentionStandObjectData;
                if (soRetention != null)
                {
                    var basalAreaPerSpecies = getBasalAreaPerSpecies(soRetention);
                    var corr = getCorrectionFactors(weight, soRetention.MeanHeight, calcMeanHeightRetention, soRetention.MeanHeightTotal ?? 0, soRetention.BasalArea ?? 0, basalAreaPerSpecies);
                    if (!corr.Equals(SpeciesCollection.One))
                    {
                        foreach (Guid tu in std.TreatmentUnitGuids)
                        {
                            _retentionCorrFactor.TryAdd(tu, corr);
                        }
                    }
                }
                

                // Progress is reported after all three layers of a stand are done, so a cancel
                // never leaves a stand half processed.
                ProgressChanged?.Invoke(this, args);
                if (_cancelled || args.Cancel)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns modelled heights per species for the main, overstorey and retention layers, in
        /// that order. Each layer's sum of 0.1 times height times stems times circle area is
        /// divided by its sum of circle area (pi times half the diameter squared, times stems).
        /// </summary>
        private Tuple<SpeciesCollection, SpeciesCollection, SpeciesCollection> getMeanHeight(IList<IList<TreeAlias>> trees)
        {
            SpeciesCollection meanTreeHeight = new SpeciesCollection();
            SpeciesCollection meanHeightOverstorey = new SpeciesCollection();
            SpeciesCollection meanHeightRetention = new SpeciesCollection();
            SpeciesCollection sumHeight = new SpeciesCollection();
            SpeciesCollection sumHeightOverstorey = new SpeciesCollection();
            SpeciesCollection sumHeightRetention = new SpeciesCollection();
            SpeciesCollection nPerHa = new SpeciesCollection();
            SpeciesCollection nPerHaOverstorey = new SpeciesCollection();
            SpeciesCollection nPerHaRetention = new SpeciesCollection();
            int nTrees = 0;
            double totStems = 0;
            foreach (var treePlot in trees)
            {
                foreach (var t in treePlot)
                {
                    ++nTrees;
                    totStems += t.Stems;
                    // Only standing trees (categories below WaitingTree) that have stems count;
                    // all other trees add nothing to any layer.
                    if (t.TreeCategoryType < TreeCategoryType.WaitingTree && t.Stems > 0)
                    {
                        double radius = t.Diameter * 0.5;
                        // Retention is tested first, so a tree flagged as both retention and
                        // overstorey counts only as retention.
                        if ((t.TreeType & TreeType.Retained) > 0)
                        {
                            sumHeightRetention[t.SpeciesGroupCode] += 0.1 * t.Height * t.Stems * radius * radius * Math.PI;
                            nPerHaRetention[t.SpeciesGroupCode] += radius * radius * Math.PI * t.Stems;
                        }
                        else if ((t.TreeType & (TreeType.SeedTree | TreeType.Overstorey)) > 0)
                        {
                            sumHeightOverstorey[t.SpeciesGroupCode] += 0.1 * t.Height * t.Stems * radius * radius * Math.PI;
                            nPerHaOverstorey[t.SpeciesGroupCode] += radius * radius * Math.PI * t.Stems;
                        }
                        else
                        {
                            sumHeight[t.SpeciesGroupCode] += 0.1 * t.Height * t.Stems * radius * radius * Math.PI;
                            nPerHa[t.SpeciesGroupCode] += radius * radius * Math.PI * t.Stems;
                        }
                    }
                }
            }
            // A species with no area in a layer gets 0 instead of a division by zero;
            // GetCorrectionFactor later maps a 0 calculated height to the default factor.
            foreach (SpeciesGroupCode spc in SpeciesCollection.Keys)
            {
                if (nPerHaRetention[spc] > double.Epsilon)
                {
                    // Example: one tree of diameter 2 with 10 stems and height 200 gives sum
                    // 0.1*200*10*pi = 628.3 and area pi*1*1*10 = 31.42, so 628.3/31.42 is 20.
                    meanHeightRetention[spc] = (sumHeightRetention[spc] / nPerHaRetention[spc]);
                }
                else
                {
                    meanHeightRetention[spc] = 0;
                }

                if (nPerHaOverstorey[spc] > double.Epsilon)
                {
                    meanHeightOverstorey[spc] = (sumHeightOverstorey[spc] / nPerHaOverstorey[spc]);
                }
                else
                {
                    meanHeightOverstorey[spc] = 0;
                }

                if (nPerHa[spc] > double.Epsilon)
                {
                    meanTreeHeight[spc] = (sumHeight[spc] / nPerHa[spc]);
                }
                else
                {
                    meanTreeHeight[spc] = 0;
                }
            }

            return new Tuple<SpeciesCollection, SpeciesCollection, SpeciesCollection>(meanTreeHeight, meanHeightOverstorey, meanHeightRetention);
        }

        /// <summary>
        /// Runs the engine on every treatment unit below rootArea and writes factor rows per layer
        /// to the database. Returns false after an error, in which case the factor rows of all
        /// units processed so far are deleted again.
        /// </summary>
        public async Task<bool> CalculateAndSaveInBatches(Area rootArea, double weight, DBInfo dbInfo, bool recalculation)
        {
            if (recalculation)
            {
                // On recalculation, existing rows of every unit in the area, of all correction
                // types, are removed first, in separate transactions of up to 1000 units each.
                await removeCorrectionFactorsInChunks(
                    dbInfo,
                    rootArea.AllTreatmentUnitInfos.Select(x => x.Guid),
                    1000);
            }

            // A weight near zero would give factors of 1, which are never stored, so the run ends
            // here; on recalculation the old rows are already gone by this point.
            if (weight < double.Epsilon)
            {
                return true;
            }
            _cancelled = false;
            _corrFactor = new();
            _overstoreyCorrFactor = new();
            _retentionCorrFactor = new();
            var defaultControlCategory = ControlCategory.GetDefault(CurrentProject, ControlCategoryType.ControlCategory);

            var args = new CancelEventArgs();

            var batchSize = 2000;
            // The thread count comes from the performance settings; treatment units are read from
            // the database 2000 at a time.
            var numberOfThreads = AppSettingsManager.Settings<PerformanceSettings>().GetNumberOfThreads();
            
            bool errorHasOccured = false;
            var treatmentUnitGuids = new List<Guid>();
            // Batches are processed one after another, while the units inside a batch run in
            // parallel; the three dictionaries and the flush lock are the only state the workers
            // share.
            await foreach (var tUs in rootArea.FetchTreatmentUnitsInBatches(1, batchSize))
            {
                errorHasOccured = await tUs.RunInParallelAsync(async (tu, cancelAction) =>
                {
                    // Units without a stand object (plots registered as tree data), and units that
                    // have neither a total measured height nor any per-species measured height, are
                    // skipped entirely and report no progress.
                    if (tu.StandObjectData != null && (tu.StandObjectData.MeanHeightTotal.HasValue || !tu.StandObjectData.MeanHeight.GetTotal().Equals(0d)))
                    {
                        // Remove all corr fac for this tu
                        tu.CorrectionFactors.Clear();
                        tu.OverstoreyCorrectionFactors.Clear();
                        tu.RetentionCorrectionFactors.Clear();

                        // Init
                        var tEngine = new TreatmentUnitEngine(defaultControlCategory);
                        // Initializing the engine fills tu.Result, whose SpeciesData entry holds
                        // the modelled heights compared with the measured ones.
                        tEngine.Initialize(tu);

                        // Get result after Init
                        var speciesData = (SpeciesData) tu.Result.Before(typeof(SpeciesData))[0];

                        // Unlike the other Calculate, results equal to one are stored here too;
                        // saveCorrectionFactorsAsync drops values of exactly 1.00, so they produce
                        // no rows.
                        if (tu.GetPlotTypes().HasFlag(PlotTypes.Trees))
                        {
                            var so = tu.StandObjectData;
                            var basalAreaPerSpecies = getBasalAreaPerSpecies(so);

                            var tuCorrFac = getCorrectionFactors(weight, so.MeanHeight, speciesData.MeanHeight,
                                so.MeanHeightTotal ?? 0, so.BasalArea ?? 0, basalAreaPerSpecies);
                            await addResultToConcurrentDictionary(dbInfo, _corrFactor, tu.TreatmentUnitGuid, tuCorrFac,
                                CorrectionType.TreeHeight);
                        }
                        
                        var soOverstorey = tu.StandObjectData.OverstoreyStandObjectData;
                        if (soOverstorey != null)
                        {
                            var basalAreaPerSpecies = getBasalAreaPerSpecies(soOverstorey);

                            var tuCorrFac = getCorrectionFactors(weight, soOverstorey.MeanHeight,
                                speciesData.MeanHeightOnlyOverstorey, soOverstorey.MeanHeightTotal ?? 0,
                                soOverstorey.BasalArea ?? 0, basalAreaPerSpecies);
                            await addResultToConcurrentDictionary(dbInfo, _overstoreyCorrFactor,
                                tu.TreatmentUnitGuid, tuCorrFac, CorrectionType.OverstoreyHeight);
                        }

                        var soRetention = tu.StandObjectData.RetentionStandObjectData;
                        if (soRetention != null)
                        {

                            var basalAreaPerSpecies = getBasalAreaPerSpecies(soRetention);

                            var tuCorrFac = getCorrectionFactors(weight, soRetention.MeanHeight,
                                speciesData.MeanHeightOnlyRetention, soRetention.MeanHeightTotal ?? 0,
                                soRetention.BasalArea ?? 0, basalAreaPerSpecies);
                            await addResultToConcurrentDictionary(dbInfo, _retentionCorrFactor,
                                tu.TreatmentUnitGuid, tuCorrFac, CorrectionType.RetentionHeight);
                        }

                        // Notify that we have finished calculating correction factors for this tu
                        ProgressChanged?.Invoke(this, args);
                        // cancelAction lets the parallel runner stop the remaining units of this
                        // batch.
                        if (_cancelled || args.Cancel)
                        {
                            cancelAction();
                        }
                    }
                }, numberOfThreads, batchMultiplier: 5);
                
                // Add ids
                treatmentUnitGuids.AddRange(tUs.Select(x => x.TreatmentUnitGuid));
                if (errorHasOccured)
                {
                    break;
                }
            }
            
            // The rows deleted on error include rows that were already flushed in 10,000-entry
            // batches, so the earlier saves do not remain half done.
            if (errorHasOccured)
            {
                await removeCorrectionFactorsInChunks(dbInfo, treatmentUnitGuids, 1000);
            }
            else
            {
                // Saves whatever each dictionary still holds after the last batch flush.
                await finishUpdateDatabaseInBulk(dbInfo);
            }

            return !errorHasOccured;
        }

        public async Task<bool> CalculateAndSaveInDb(Area rootArea, double weight, DBInfo dbInfo)
        {
            return await CalculateAndSaveInBatches(rootArea, weight, dbInfo, false);
        }

        /// <summary>
        /// Computes one layer's factors for a single unit from the measured values passed in and
        /// stores them in the main or overstorey dictionary; it never touches the database and
        /// always returns true.
        /// </summary>
        public bool Calculate(TreatmentUnitEngine tEngine, TreatmentUnit tu, double weight, SpeciesCollection basalAreaPerSpecies, SpeciesCollection heightPerSpeciesMeasured, double? meanHeightTotal, double? basalAreaTotPerHa, bool isOverstorey = false)
        {
            if (tEngine == null)
            {
                tEngine = new TreatmentUnitEngine(ControlCategory.GetDefault(CurrentProject, ControlCategoryType.ControlCategory));
            }
            // Only the chosen layer's dictionary and the unit's matching factor list are reset;
            // the other layer keeps its earlier results.
            _cancelled = false;
            if (!isOverstorey)
            {
                _corrFactor = new();
                tu.CorrectionFactors.Clear();
            }
            else
            {
                _overstoreyCorrFactor = new();
                tu.OverstoreyCorrectionFactors.Clear();
            }
            var dictionary = isOverstorey
                ? _overstoreyCorrFactor
                : _corrFactor;

            // The false argument is passed on to Initialize; the modelled heights are then read
            // from tu.Result in the same way as in the batch run.
            tEngine.Initialize(tu, false);
            var speciesData = (SpeciesData)tu.Result.Before(typeof(SpeciesData))[0];
            SpeciesCollection regionalHeightPerSpecies =
                isOverstorey ? speciesData.MeanHeightOverstorey : speciesData.MeanHeight;
            var z = getCorrectionFactors(weight, heightPerSpeciesMeasured, regionalHeightPerSpecies,
                meanHeightTotal ?? 0, basalAreaTotPerHa ?? 0, basalAreaPerSpecies);
            // An all-ones collection stands in for a null result, so the unit always gets an entry
            // unless it already has one.
            dictionary.TryAdd(tu.TreatmentUnitGuid, z ?? new SpeciesCollection(1.0));
            return true;
        }

        /// <summary>
        /// Splits the stand's total basal area over species by their proportions. Null when the
        /// total is unknown, which turns off the total-height rescaling in getCorrectionFactors.
        /// </summary>
        private SpeciesCollection getBasalAreaPerSpecies(StandObjectData so)
        {
            if (so.BasalArea == null)
            {
                return null;
            }

            var basalAreaPerSpecies = new SpeciesCollection();
            foreach (var sp in SpeciesCollection.Keys)
            {
                basalAreaPerSpecies[sp] = so.BasalArea.Value * so.Proportion[sp];
            }

            return basalAreaPerSpecies;
        }

        /// <summary>
        /// Deletes in chunks so each delete statement carries at most chunkSize GUIDs in its
        /// filter.
        /// </summary>
        private async Task removeCorrectionFactorsInChunks(DBInfo dbInfo, IEnumerable<Guid> guids, int chunkSize = 1000)
        {
            foreach (var chunk in guids.Split(chunkSize))
            {
                await removeCorrectionFactors(dbInfo, chunk);
            }
        }

        /// <summary>
        /// Deletes every factor row of the given units, of any correction type, in one set-based
        /// delete inside its own context and transaction; an empty list returns before any
        /// connection is opened.
        /// </summary>
        private static async Task removeCorrectionFactors(DBInfo dbInfo, IList<Guid> guidsToRemove)
        {
            if (guidsToRemove.Count == 0)
            {
                return; // Nothing to remove
            }
            await using var context = dbInfo.CreateForestContext();
            
            // Wrap in transaction
            var transaction = await context.Database.BeginTransactionAsync();
            try
            {
                await context.CorrectionFactors.Where(cf => guidsToRemove.Contains(cf.TreatmentUnitGuid))
                    .ExecuteDeleteAsync();
                await transaction.CommitAsync();
            }
            catch
            {
                // The rollback runs before the exception is rethrown, so a failed chunk leaves its
                // rows as they were; earlier chunks stay committed.
                await transaction.RollbackAsync();
                throw;
            }
        }
        
        /// <summary>
        /// Turns the dictionary into one row per unit and species whose factor is not exactly 1.00,
        /// and bulk inserts them in one transaction. Each call opens its own context, so the three
        /// calls in finishUpdateDatabaseInBulk run concurrently without sharing one.
        /// </summary>
        private static async Task saveCorrectionFactorsAsync(DBInfo dbInfo, IDictionary<Guid, SpeciesCollection> corrFactors, CorrectionType corrType)
        {
            if ((corrFactors?.Count ?? 0) == 0) return; // Early return if there are no corrFactors to save

            // Prepare the data for insertion
            List<CorrectionFactorEntity> entitiesToSave = new List<CorrectionFactorEntity>(corrFactors.Keys.Count * SpeciesCollection.Keys.Length);
            foreach(var gid in corrFactors.Keys)
            {
                foreach (SpeciesGroupCode spc in SpeciesCollection.Keys)
                {
                    double corrFactorValue = corrFactors[gid][spc];
                    // Example: factors 1.00 for pine and 1.05 for spruce give one spruce row; a
                    // factor of 0.9999999 is not exactly 1.00 and is still written.
                    if (corrFactorValue != 1.00)
                    {
                        // Add the correction factor to list
                        entitiesToSave.Add(new CorrectionFactorEntity
                        {
                            TreatmentUnitGuid = gid,
                            CorrectionFactor = corrFactorValue,
                            CorrectionType = (int)corrType,
                            SpeciesGroup = (int)spc
                        });
                    }
                }
            }
            
            // context
            await using var context = dbInfo.CreateForestContext();
            
            // Start a transaction
            await using var transaction = await context.Database.BeginTransactionAsync();  
            // If the bulk insert fails, no rows of this call remain and the exception reaches the
            // caller.
            try
            {
                // Perform the bulk insert
                await DbBulkOperation.Create(context).BulkInsertAsync(entitiesToSave);
                
                // Commit transaction
                await transaction.CommitAsync();
            }
            catch
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        
        
        /// <summary>
        /// Runs the three layer saves concurrently and completes only when all three have finished;
        /// a failure in any of them faults the returned task.
        /// </summary>
        private async Task finishUpdateDatabaseInBulk(DBInfo dbInfo)
        {
            await Task.WhenAll(
                saveCorrectionFactorsAsync(dbInfo, _corrFactor, CorrectionType.TreeHeight),
                saveCorrectionFactorsAsync(dbInfo, _overstoreyCorrFactor, CorrectionType.OverstoreyHeight),
                saveCorrectionFactorsAsync(dbInfo, _retentionCorrFactor, CorrectionType.RetentionHeight)
            );
        }
        
        /// <summary>
        /// Builds per-species factors from measured and calculated heights, then rescales them all
        /// by one common factor so the stand's basal-area-weighted corrected height moves toward
        /// the measured total height by the same weight.
        /// </summary>
        private SpeciesCollection getCorrectionFactors(double w, SpeciesCollection measured, SpeciesCollection calculated, double meanHeightTotal, double basalAreaTotal, SpeciesCollection basalAreaPerSpecies)
        {
            w = HMath.MinMax(0, w, 1);
            // The inner overload clamps the weight again and uses 1 as the default for species
            // with missing or invalid heights.
            SpeciesCollection corrFactors = getCorrectionFactors(1, measured, calculated, w);
            // The rescaling needs a positive total height, a positive total basal area and the
            // per-species basal area; otherwise the per-species factors are returned unchanged.
            if (meanHeightTotal > 0 && basalAreaTotal > 0 && basalAreaPerSpecies != null)
            {
                double fromSim = SpeciesCollection.Keys.Sum(sp => corrFactors[sp] * calculated[sp] * basalAreaPerSpecies[sp]) /
                                 basalAreaTotal;
                if (fromSim > double.Epsilon)
                {
                    // Example: fromSim 20, meanHeightTotal 22 and w 0.5 give hCalc 21, so every
                    // factor is multiplied by 21/20 = 1.05.
                    var hCalc = w * meanHeightTotal + (1 - w) * fromSim;
                    foreach (SpeciesGroupCode spc in SpeciesCollection.Keys)
                    {
                        corrFactors[spc] *= hCalc / fromSim;
                    }
                }
                
            }

            return corrFactors;
        }
        
        /// <summary>
        /// Works on the first prediction unit's trees only, with each tree's weight being stems
        /// times basal area. Only species that are keys of meanHeight appear in the result.
        /// </summary>
        public SpeciesDict GetCorrectionFactors(TreatmentUnit treatmentUnit, SpeciesDict meanHeight, double weight = 0.5)
        {

            SpeciesDict corrFactor = new SpeciesDict();
            SpeciesDict sumHeight = new SpeciesDict();
            SpeciesDict sumWeight = new SpeciesDict();
            SpeciesDict calculatedMeanHeight = new SpeciesDict();
            weight = HMath.MinMax(0.0, weight, 1.0);

            // A species absent from the trees keeps sum and weight 0, and 0/0 gives NaN, which the
            // check below turns into factor 1.
            foreach (Tree tree in treatmentUnit.PredictionUnits[0].Trees)
            {
                sumHeight[tree.Species] += tree.Height * (double)tree.Stems * (double)tree.BasalArea;
                sumWeight[tree.Species] += (double)tree.Stems * (double)tree.BasalArea;
            }

            foreach (SpeciesCode species in sumHeight.Keys)
            {
                calculatedMeanHeight[species] = sumHeight[species] / sumWeight[species];
            }

            foreach (SpeciesCode species in meanHeight.Keys)
            {
                // NaN, infinite or non-positive calculated heights give factor 1 rather than a
                // division by an unusable value.
                if (double.IsNaN(calculatedMeanHeight[species]) || double.IsInfinity(calculatedMeanHeight[species]) || calculatedMeanHeight[species] <= double.Epsilon)
                {
                    corrFactor[species] = 1.0;
                }
                else
                {
                    double factor = 1.0;
                    if (meanHeight[species] > 0.0)
                    {
                        // The measured height is multiplied by 10 before blending. Example:
                        // measured 2.2, calculated 20, weight 0.5 give (0.5*22 + 0.5*20)/20 =
                        // 1.05.
                        factor = (weight * meanHeight[species] * 10.0 + (1.0 - weight) * calculatedMeanHeight[species]) / calculatedMeanHeight[species];
                    }

                    corrFactor[species] = factor;
                }
            }

            return corrFactor;

        }

        /// <summary>
        /// Like the overload below, but species without a usable measured height share one factor,
        /// chosen so the stand's weighted corrected height moves toward
        /// meanHeightForSpeciesNotPresent. Trees with an initial height can be kept uncorrected,
        /// and corrFactorBoundFunc can limit the factors used in that sum.
        /// </summary>
        public SpeciesCollection GetCorrectionFactors(TreeCollection treeCollection, SpeciesCollection meanHeight, double meanHeightForSpeciesNotPresent, bool includeTreesWithInitialHeight, double weight = 0.5, Func<double, double> corrFactorBoundFunc = null)
        {
            double totBAHa = 0;
            List<SpeciesGroupCode> speciesWithoutSimHeight = new List<SpeciesGroupCode>();
            SpeciesCollection corrFactors = (meanHeight == null ? new SpeciesCollection(1.0) : GetCorrectionFactors(treeCollection, meanHeight, weight));
            foreach (SpeciesGroupCode c in Enum.GetValues(typeof(SpeciesGroupCode)))
            {
                // A null meanHeight puts every species in this list, so all of them end up with
                // the shared factor.
                if (meanHeight == null || meanHeight[c] <= double.Epsilon)
                {
                    speciesWithoutSimHeight.Add(c);
                }
            }

            double totFromSimSpeciesWithoutSimHeight = 0;
            double totFromSimOther = 0;
            // Each tree adds 0.1 times height times stems times basal area to one of two totals,
            // and stems times basal area to the weight.
            foreach (Tree t in (IEnumerable<Tree>)treeCollection)
            {
                // When trees with an initial height are excluded, they count in the other total
                // with no factor applied.
                if (!includeTreesWithInitialHeight && !t.IsInitialHeightNull() && t.InitialHeight > double.Epsilon)
                {
                    totFromSimOther += t.Height * 0.1 * t.Stems * t.BasalArea;
                }
                else if (speciesWithoutSimHeight.Contains(t.SpeciesGroup))
                    totFromSimSpeciesWithoutSimHeight += t.Height * 0.1 * t.Stems * t.BasalArea;
                else
                {
                    if (corrFactorBoundFunc == null)
                    {
                        totFromSimOther += corrFactors[t.SpeciesGroup] * t.Height * 0.1 * t.Stems * t.BasalArea;
                    }
                    else
                    {
                        totFromSimOther += corrFactorBoundFunc(corrFactors[t.SpeciesGroup]) * t.Height * 0.1 * t.Stems * t.BasalArea;
                    }
                }
                totBAHa += t.Stems * t.BasalArea;
            }

            // With no trees the weight is 0 and both values become NaN; GetCorrectionFactor then
            // returns 1 for the shared factor.
            double fromSimSpeciesWithoutSimHeight = totFromSimSpeciesWithoutSimHeight / totBAHa;
            double fromSimOther = totFromSimOther / totBAHa;
            // The target for the species without height is what remains of the measured height
            // after the other species' contribution. Example: target 22, fromSimOther 15,
            // fromSimSpeciesWithoutSimHeight 5 and weight 0.5 give (0.5*7 + 0.5*5)/5 = 1.2.
            double corrFactorForSpeciesNotPresent = GetCorrectionFactor(fromSimSpeciesWithoutSimHeight, meanHeightForSpeciesNotPresent - fromSimOther, weight);

            foreach (SpeciesGroupCode spc in speciesWithoutSimHeight)
            {
                corrFactors[spc] = corrFactorForSpeciesNotPresent;
            }

            return corrFactors;

        }

        /// <summary>
        /// Computes calculated mean heights per species as 0.1 times height, weighted by stems
        /// times basal area, or by stems alone when plants is true, and blends them with
        /// meanHeight.
        /// </summary>
        public SpeciesCollection GetCorrectionFactors(TreeCollection treeCollection, SpeciesCollection meanHeight, double weight = 0.5, bool plants = false)
        {
            SpeciesCollection sumHeight = new SpeciesCollection();
            SpeciesCollection sumWeight = new SpeciesCollection();
            SpeciesCollection calculatedMeanHeight = new SpeciesCollection();
            foreach (Tree t in (IEnumerable<Tree>)treeCollection)
            {
                // With plants set, every stem weighs 1, so the mean is stem-weighted instead of
                // basal-area-weighted.
                double treeWeight = ((!plants) ? t.BasalArea : 1.0);
                sumHeight[t.SpeciesGroup] += t.Height * 0.1 * t.Stems * treeWeight;
                sumWeight[t.SpeciesGroup] += t.Stems * treeWeight;
            }

            foreach (SpeciesGroupCode key in SpeciesCollection.Keys)
            {
                // Species with no trees get 0/0 = NaN here, which GetCorrectionFactor maps to the
                // default factor 1.
                calculatedMeanHeight[key] = sumHeight[key] / sumWeight[key];
            }

            return getCorrectionFactors(1.0, meanHeight, calculatedMeanHeight, weight);
        }

        /// <summary>
        /// Applies GetCorrectionFactor per species with one clamped weight; species with unusable
        /// heights get defaultCorrFactor.
        /// </summary>
        private static SpeciesCollection getCorrectionFactors(double defaultCorrFactor, SpeciesCollection meanHeight, SpeciesCollection calculatedMeanHeight, double weight)
        {
            SpeciesCollection corrFactor = new SpeciesCollection();
            weight = HMath.MinMax(0, weight, 1);
            foreach (SpeciesGroupCode sp in SpeciesCollection.Keys)
            {
                corrFactor[sp] = GetCorrectionFactor(calculatedMeanHeight[sp], meanHeight[sp], weight, defaultCorrFactor);
            }
            return corrFactor;
        }

        /// <summary>
        /// Returns (weight*measured + (1-weight)*calculated)/calculated, so weight 0 gives 1 and
        /// weight 1 gives measured/calculated. Example: calculated 20, measured 24, weight 0.5 give
        /// (12 + 10)/20 = 1.1.
        /// </summary>
        public static double GetCorrectionFactor(double calculatedMeanHeight, double meanHeight, double weight, double defaultCorrFactor = 1)
        {
            // A non-finite or non-positive calculated height, or a non-positive measured height,
            // gives the default instead of a factor.
            if (double.IsNaN(calculatedMeanHeight) || double.IsInfinity(calculatedMeanHeight) ||
                calculatedMeanHeight <= double.Epsilon || meanHeight <= double.Epsilon)
            {
                return defaultCorrFactor;
            }

            double corrFactor = defaultCorrFactor;
            if (calculatedMeanHeight > 0.0)
            {
                corrFactor = (weight * meanHeight + (1.0 - weight) * calculatedMeanHeight) / calculatedMeanHeight;
            }
            return corrFactor;
        }

        /// <summary>
        /// Backing field for ErrorOccured; ImportError only raises it and never resets it.
        /// </summary>
        private event EventHandler<CorrectionFactorErrorEventArgs> _errorOccured;
        /// <summary>
        /// Reports an error once per instance. Without a subscriber it throws
        /// HeurekaModelErrorException. With one, it returns true when the handler sets Cancel;
        /// otherwise it records the error and returns false, and later calls return false without
        /// raising the event.
        /// </summary>
        protected bool ImportError(string message)
        {
            if (!_errorHasOccured)
            {
                if (_errorOccured != null)
                {
                    var e = new CorrectionFactorErrorEventArgs(message);
                    _errorOccured(this, e);
                    if (e.Cancel)
                    {
                        return true;
                    }
                    _errorHasOccured = true;
                    return false;
                }
                throw new HeurekaModelErrorException(message);
            }
            return false;
        }

        /// <summary>
        /// Explicit accessors forward subscriptions to the private field, so ImportError can test
        /// whether anyone is subscribed.
        /// </summary>
        public event EventHandler<CorrectionFactorErrorEventArgs> ErrorOccured
        {
            add
            {
                _errorOccured += value;
            }
            remove
            {
                _errorOccured -= value;
            }
        }

        /// <summary>
        /// Set only by ImportError after a handler declined to cancel; once true, further errors
        /// are neither raised nor thrown.
        /// </summary>
        private bool _errorHasOccured;
    }
}
