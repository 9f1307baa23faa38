/*
 * Projects a forest area to a target date and saves the result as a new area in the forest
 * database. Project first works in memory. For each treatment unit it initializes the growth
 * engine, applies supplied treatment proposals dated no later than the target, and grows the unit
 * to that date. It then opens one transaction and copies the area tree, stand register, reference
 * units, treatment units, cells, surviving trees and, optionally, map polygons. Each copy step
 * returns an old-to-new GUID map that later steps use to repoint foreign keys, so the steps must
 * run in this order. Cancellation and any failure throw, and the whole transaction is rolled back.
 */
using System.ComponentModel;
using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling;

/// <summary>
/// Runs as a background operation: DoWork runs Project and stores the new root area GUID in
/// AreaProduced, while the three events report status, progress and a cancel check to the host.
/// </summary>
public class AreaProjector : ILongRunningOperation, IBackgroundOperation
{
    #region definitions
    /// <summary>
    /// Maximum number of GUIDs sent in one Contains query when source rows are loaded block by
    /// block, so each database query gets a bounded parameter list.
    /// </summary>
    private const int BLOCKSIZE = 100;
    /// <summary>
    /// New GUID of the root area created by the last DoWork call; it stays at its default until
    /// Project completes and commits.
    /// </summary>
    public Guid AreaProduced;
    #endregion

    #region private fields

    private readonly IProject            _project;
    private readonly DBInfo              _dbInfo;
    /// <summary>
    /// Source area whose treatment units are grown in place by Project; they stay advanced in
    /// memory even if saving later fails or is cancelled.
    /// </summary>
    private readonly Area                _area;
    /// <summary>
    /// Target date; units whose current date is already later are neither treated nor grown, and
    /// proposals dated after it are dropped.
    /// </summary>
    private readonly DateTime            _date;
    private readonly string              _newAreaName;
    private readonly bool                _copyMaps;
    private readonly bool                _removeOverstorey;

    /// <summary>
    /// Treatment proposals keyed by treatment unit GUID; Project prunes these lists in place, so
    /// the caller's collections lose entries dated after the target date.
    /// </summary>
    private readonly IDictionary<Guid, TreatmentProposalCollection>? _treatmentProposals;
    #endregion

    #region events
    public event EventHandler<StatusEventArgs>? StatusChanged;
    public event CancelEventHandler? ProgressChanged;
    /// <summary>
    /// Raised by the tryStop check in Project; a handler that sets Cancel to true makes the
    /// projection throw and roll back.
    /// </summary>
    public event CancelEventHandler? WorkChanged;
    #endregion

    #region initialization
    /// <summary>
    /// Set to true only just before the cancellation exception is thrown, so a caller catching that
    /// exception can tell a user cancel from another failure.
    /// </summary>
    public bool Cancelled { get; private set; }
    public AreaProjector(IProject project, DBInfo dbInfo, Area area, DateTime date, string newAreaName,
        IDictionary<Guid, TreatmentProposalCollection>? treatmentProposals, bool copyMaps, bool removeOverstorey)
    {
        _project           = project;
        _dbInfo            = dbInfo;
        _area              = area;
        _date              = date;
        _newAreaName       = newAreaName;
        _treatmentProposals = treatmentProposals;
        _copyMaps          = copyMaps;
        _removeOverstorey  = removeOverstorey;
    }
    #endregion

    #region public members

    public int NumberOfBigSteps => 8;

    public void DoWork()
    {
        AreaProduced = Project();
    }

    public Guid Project()
    {
        // Each StatusEventArgs carries a step weight as its second argument; steps that do nothing
        // still send an empty message with weight 1 so the total advance is the same on every run.
        StatusChanged?.Invoke(this, new StatusEventArgs("", 0));

        var controlCategory              = ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory)?.Clone();
        var domainCategory               = ControlCategory.GetDefault(_project, ControlCategoryType.DomainSettingsCategory);

        ArgumentNullException.ThrowIfNull(controlCategory, nameof(controlCategory));
        ArgumentNullException.ThrowIfNull(domainCategory, nameof(domainCategory));

        // When the overstorey is to be kept, the cloned local category's treatment model is told
        // to leave any existing overstorey, so growth and proposals below run with that setting.
        if (!_removeOverstorey)
        {
            var tmct = controlCategory.GetControlTable<TreatmentModelControlTable>() ?? throw new ArgumentNullException("TreatmentModelControlTable");
            tmct.RemoveExistingOverstorey = RemoveExistingOverstoreyStrategy.Leave;
        }

        var fdt = ProjectItemLoader<ForestDomainTemplate>.FindItem(_project, "Active", true);

        var cancelEventArgs = new CancelEventArgs();
        // Cancellation check called between phases. It raises WorkChanged with one shared
        // CancelEventArgs, so once a handler sets Cancel every later check also stops. On cancel
        // it throws instead of returning true, so the value it returns is always false.
        Func<bool> tryStop  = () => {
            WorkChanged?.Invoke(this, cancelEventArgs);
            if (cancelEventArgs.Cancel) {
                Cancelled = true;
                throw new Exception("Cancelled by user");
            }

            return cancelEventArgs.Cancel;
        };

        var tus = _area.AllTreatmentUnitInfos;
        // Evaluates the active forest domain template against all treatment units, giving each
        // domain the units that fall in it.
        var domainLookUp = fdt.EvaluateForestDomains(_project, tus, false, null, null);

        var tuIdForestDomainLookup = new Dictionary<Guid, ForestDomain>();
        // Flattens domain to units into unit GUID to domain; TryAdd keeps the first domain seen
        // when a unit appears under more than one.
        foreach (var fdItem in domainLookUp) {
            foreach (var tu in fdItem.Value) {
                tuIdForestDomainLookup.TryAdd(tu.Guid, fdItem.Key);
            }
        }

        tryStop();
        StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Projecting_treatment_units, 1));
        // Storm configuration cache and strategic simulation parameters are refreshed before any
        // unit is grown, so every unit in this run uses the same current settings.
        StormConfigurationHandler.ClearCache();

        // Ensure area projector has the most uptodate info of initializer (avoid double growth in cuffing case)
        var engine = new TreatmentUnitEngine(controlCategory, domainCategory);

        PeriodHandler.UpdateSimulationParametersStrategic(false);
        foreach (var treatmentUnit in _area.AllTreatmentUnitsEnumerable)
        {
            // The regeneration specification is fetched per unit from the local treatment model
            // table and throws if that table is missing.
            var regSpec = controlCategory.GetControlTable<TreatmentModelControlTable>().ValidOrThrow("TreatmentModelControlTable")
                                         .GetRegenerationSpecificationForTreatmentUnit(treatmentUnit);
            // Every unit is initialized, including units later than the target date, which are
            // then left without treatment or growth.
            engine.Initialize(treatmentUnit, regSpec, new double[] {0}, true, false);
            if (_date >= treatmentUnit.CurrentDate)
            {
                if (_treatmentProposals is not null && _treatmentProposals.TryGetValue(treatmentUnit.TreatmentUnitGuid,
                                                       out var treatmentProposals))
                {
                    // Drops proposals whose treatment year maps to a date after the target.
                    // Example: unit date 2020, target 2030, proposals for years mapping to 2025
                    // and 2035; only the 2025 one is kept and applied.
                    Teldevex.Heureka.BaseLayer.Utilities.Extensions.IListExtension.RemoveAll(treatmentProposals, item => treatmentUnit.DateForPeriod(item.TreatmentYear).CompareTo(_date) > 0);

                    treatmentUnit.AddTreatmentProposal(TreatmentProposalSource.Generated, treatmentProposals);
                    var treatmentProposalManager = new TreatmentProposalManager(false, true, new List<double>(), false, false, false);
                    treatmentProposalManager.ApplyTreatmentProposals(treatmentUnit, controlCategory, domainCategory,
                        TreatmentProposalSource.Generated);
                }

                // Number of years to grow is taken from SeasonCalculator between the unit's
                // current date and the target, then passed to Grow.
                var yearsToApply = SeasonCalculator.GetAdjustedYears(treatmentUnit.CurrentDate, _date);
                engine.Grow(treatmentUnit, yearsToApply);

                // Remove treatment proposals from generation
                treatmentUnit.TreatmentProposals?.Remove(TreatmentProposalSource.Generated);
            }
        }

        // User name and timestamp are read once so every row written in this run shares the same
        // CreatedBy and CreatedDate.
        var user = Environment.UserName;
        var now = DateTime.Now;

        using var forestDb = _dbInfo.CreateForestContext();

        // All database writes below share this one transaction; nothing reaches the database until
        // Commit, and the catch block rolls everything back on any exception, including the cancel
        // thrown by tryStop.
        using var transaction = forestDb.Database.BeginTransaction();
        try
        {
            tryStop();
            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_a_new_area_for_the_projection, 1));

            var guidMap = new Dictionary<Guid, Guid>();
            // ToList is required: duplicateArea is a lazy iterator that fills guidMap only while
            // it is enumerated, and guidMap is read later by projectTreatmentUnits. The first row
            // is always the root area.
            var rows = duplicateArea(_area, guidMap, null, _newAreaName, now, user).ToList();
            DbBulkOperation.Create(forestDb).BulkInsert(rows);

            // Only the stand register of the first treatment unit that has stand object data is
            // copied; units linked to another register are not handled separately.
            int? standRegisterId = null;
            foreach (var treatmentUnit in _area.AllTreatmentUnits) {
                if (treatmentUnit.StandObjectData != null) {
                    standRegisterId = treatmentUnit.StandObjectData.StandRegisterId;
                    break;
                }
            }
            tryStop();
            if (standRegisterId != null) {
                StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_stand_register, 1));
            }
            else {
                StatusChanged?.Invoke(this, new StatusEventArgs("", 1));
            }

            // Returns old to new stand object GUIDs; the map is empty when there is no register,
            // and projectTreatmentUnits uses it to relink units.
            var standObjectGuidMap = projectStandObjects(forestDb, _area, standRegisterId, _date, user, now);

            tryStop();
            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_reference_units, 3));

            // Prediction units are indexed by their reference unit GUID. Add throws if two
            // prediction units share a reference unit, so that one-to-one link is required. The
            // HashSet then holds the same GUIDs for the block queries.
            var predictionUnitLookup = new Dictionary<Guid, PredictionUnit>();
            var referenceUnitGuids   = new HashSet<Guid>();
            foreach (var treatmentUnit in _area.AllTreatmentUnitsEnumerable)
            {
                foreach (var predictionUnit in treatmentUnit.PredictionUnits)
                {
                    referenceUnitGuids.Add(predictionUnit.ReferenceUnitGuid);
                    predictionUnitLookup.Add(predictionUnit.ReferenceUnitGuid, predictionUnit);
                }
            }

            // Reference units must be written before treatment units, cells and trees, because
            // those steps look up the new reference unit GUIDs in the returned map.
            var referenceUnitGuidMap = projectReferenceUnits(forestDb, _date, referenceUnitGuids, predictionUnitLookup, user, now);

            tryStop();
            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_treatment_units, 1));

            // guidMap.Keys are the old GUIDs of the root area and all its descendants, used to
            // load their treatment unit rows.
            var treatmentUnitGuidMap = projectTreatmentUnits(forestDb, _area, _date, guidMap.Keys, guidMap,
                standObjectGuidMap, referenceUnitGuidMap, user, now);

            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_cells, 1));
            // Cells need both the reference unit map and the treatment unit map, so this step must
            // follow the two above.
            projectCells(forestDb, predictionUnitLookup, referenceUnitGuidMap, treatmentUnitGuidMap);

            tryStop();
            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Creating_new_trees, 1));
            // Trees are written for surviving, non-waiting trees only; the returned set names the
            // units that had waiting saplings skipped.
            projectTrees(forestDb, predictionUnitLookup, referenceUnitGuidMap, out var treatmentUnitsWithWaitingSaplingsSkipped);
            // Warnings are per unit description, once each, because the set removes duplicates.
            foreach (var treatmentUnitDescription in treatmentUnitsWithWaitingSaplingsSkipped) {
                OutputWindow.OutputWarning("The stand '" + treatmentUnitDescription + "' was initialized with saplings that didn't reach activation age before end of projection. These saplings will not be saved in the projected stand.");
            }

            // Map polygons are copied only on request; otherwise an empty status step keeps the
            // step count equal on every run.
            if (_copyMaps)
            {
                StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Copying_maps, 1));
                copyMapsToProjection(forestDb, treatmentUnitGuidMap);
            }
            else
            {
                StatusChanged?.Invoke(this, new StatusEventArgs("", 1));
            }

            tryStop();
            // The last cancellation check is made before Commit, so a cancel can still discard
            // every row written above.
            transaction.Commit();

            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.AreaProjector_Done, 1));
            // The first row from duplicateArea is the root area's copy, so this is the new root
            // GUID that DoWork stores in AreaProduced.
            return rows.First().AreaGuid;
        }
        catch (Exception)
        {
            transaction.Rollback();
            throw;
        }
    }
    #endregion

    #region private static methods

    /// <summary>
    /// Recursively yields a new AreaEntity for the area and then for each descendant in pre-order,
    /// linking each copy to its parent's new GUID. The old to new GUID pair is added to
    /// areaRemapping only when a row is yielded, so the map is complete only after full
    /// enumeration. Add throws if an area GUID appears twice in the tree.
    /// </summary>
    private static IEnumerable<AreaEntity> duplicateArea(Area area, IDictionary<Guid, Guid> areaRemapping, Guid? parent, string? description, DateTime creationDate, string createdBy)
    {
        var row = new AreaEntity
        {
            AreaGuid		 = Guid.NewGuid(),
            Description		 = description ?? area.Description,
            Size			 = area.Size.ToNullableFloat(),
            ImportSource	 = (int) area.ImportSource,
            HasInventoryYears= area.HasInventoryYears,
            CreatedDate		 = creationDate,
            ParentAreaGuid	 = parent,
            IsRoot			 = area.IsRoot(),
            SamplingType	 = (int) area.SamplingTypeCode,
            CreatedBy		 = createdBy,
        };
            
        areaRemapping.Add(area.AreaGuid, row.AreaGuid);
        
        yield return row;

        foreach (var child in area.Children)
        {
            // Children pass null as description, so only the root takes the new name and
            // descendants keep their own descriptions.
            foreach (var subRow in duplicateArea(child, areaRemapping, row.AreaGuid, null, creationDate, createdBy))
            {
                yield return subRow;
            }
        }
    }

    /// <summary>
    /// Formats GUIDs as a quoted, comma-separated list, for example 'a','b', ready for an SQL IN
    /// clause.
    /// </summary>
    private static string guidStringify(IEnumerable<Guid> guids) =>
        string.Join(",", guids.Select(guid => $"'{guid}'"));

    /// <summary>
    /// Same format as the overload above, with each GUID taken from an item through getGuidFunc.
    /// </summary>
    private static string guidStringify<T>(IEnumerable<T> col, Func<T, Guid> getGuidFunc) =>
        string.Join(",", col.Select(t => $"'{getGuidFunc.Invoke(t)}'"));

    /// <summary>
    /// Loads the referenced reference unit rows with their treatment histories and gives each a new
    /// GUID. It overwrites site and stand fields from the grown prediction unit and bulk-inserts
    /// the copies with their histories. Returns a map from old to new reference unit GUID.
    /// </summary>
    private static Dictionary<Guid, Guid> projectReferenceUnits(ForestDbContext context, DateTime date,
        ICollection<Guid> newReferenceUnitGuids,
        Dictionary<Guid, PredictionUnit> predictionUnitLookup,
        string createdBy, DateTime creationDate)
    {
        var referenceUnitEntities = new List<ReferenceUnitEntity>(newReferenceUnitGuids.Count);
        foreach (var block in Splitter.Split(newReferenceUnitGuids, BLOCKSIZE))
        {
            // AsNoTracking means the context does not track these entities, so they can be changed
            // and bulk-inserted as new rows while the source rows stay untouched.
            var entities = context.ReferenceUnits
                .Where(refUnit => block.Contains(refUnit.ReferenceUnitGuid))
                .Include(refUnit => refUnit.TreatmentHistories)
                .AsNoTracking()
                .ToList();
    
            referenceUnitEntities.AddRange(entities);
        }

        var guidMap = new Dictionary<Guid, Guid>();
        // make some modifications
        foreach (var referenceUnit in referenceUnitEntities)
        {
            var oldGuid                  = referenceUnit.ReferenceUnitGuid;
            referenceUnit.ReferenceUnitGuid = Guid.NewGuid();

            // Indexing cannot miss here, because the loaded rows were filtered by the same GUID
            // set that filled predictionUnitLookup.
            var predictionUnit = predictionUnitLookup[oldGuid];
            var siteData       = predictionUnit.SiteData;

            referenceUnit.Altitude               = (float?) siteData.Altitude;
            referenceUnit.CreatedBy              = createdBy;
            referenceUnit.CreatedDate            = creationDate;
            referenceUnit.ClimateCode            = (int?) siteData.Climate;
            // Nullable site values overwrite the stored column only when present, so a missing
            // value keeps the source row's value rather than clearing it; plain casts on other
            // fields always overwrite.
            if (siteData.Damage != null)
            {
                referenceUnit.Damage = (int?) (short?) siteData.Damage;
            }

            if (predictionUnit.DataOrigin != DataOrigin.NotDefined)
            {
                referenceUnit.DataOrigin = (int?) predictionUnit.DataOrigin;
            }
            
            referenceUnit.DataTypeCode           = (int?) predictionUnit.DataType;
            if (siteData.DistanceToCoast != null)
            {
                referenceUnit.DistanceToCoast = (int?) siteData.DistanceToCoast;
            }
            referenceUnit.Ditch                  = (bool?) siteData.Ditch;
            referenceUnit.DominantSpeciesCode    = (int?) siteData.SiteIndexSpecies;
            // Even-aged code comes from the first entry of BeforeArray, whereas mean ages come
            // from the trees' After state.
            referenceUnit.EvenAgedCode           = (int?) predictionUnit.BeforeArray[0].EvenAged;
            if (siteData.FieldEstimatedBasalArea != null)
            {
                referenceUnit.FieldEstimatedBasalArea = (float?) siteData.FieldEstimatedBasalArea;
            }

            if (siteData.GroundLayer != null)
            {
                referenceUnit.GroundLayerCode = (int?) siteData.GroundLayer;
            }

            if (siteData.GroundWater != null)
            {
                referenceUnit.GroundWaterCode = (int?) siteData.GroundWater;
            }
            if (siteData.Humidity != null)
            {
                referenceUnit.Humidity           = (int?) (short?) siteData.Humidity;
            }
            if (siteData.ImpedimentFraction != null)
            {
                referenceUnit.ImpedimentFraction = (float?) siteData.ImpedimentFraction;
            }

            // The copy is dated at the projection target, not at the unit's own current date.
            referenceUnit.Date                 = DateOnly.FromDateTime(date);
            referenceUnit.Latitude             = (float?) siteData.Latitude;
            referenceUnit.MaturityClassCode    = (int?) siteData.MaturityClass;
            referenceUnit.MeanAgeBreastHeight   = (float?) predictionUnit.Trees.After.MeanAgeBH;
            referenceUnit.MeanAgeTotal          = (float?) predictionUnit.Trees.After.MeanAgeTotal;
            if (siteData.InitialMeanHeightArithmetic != null)
            {
                referenceUnit.MeanHeightArithmetic  = (float?) siteData.InitialMeanHeightArithmetic;
            }
            referenceUnit.Peat                 = (bool?) siteData.Peat;
            referenceUnit.PlotArea             = (float?) predictionUnit.PlotArea;
            referenceUnit.PlotTypeCode         = (int?) predictionUnit.After.PlotType;

            if (predictionUnit.RegenerationProposal != null)
            {
                referenceUnit.RegenerationProposal = (int?) predictionUnit.RegenerationProposal;
            }
            if (predictionUnit.CleaningProposal != null)
            {
                referenceUnit.CleaningProposal = (int?) predictionUnit.CleaningProposal.ToIpakCode();
            }
            if (siteData.SeedTrees != null)
            {
                referenceUnit.SeedTrees            = (int?) siteData.SeedTrees;
            }
            referenceUnit.SiteIndex            = (float?) siteData.SiteIndex;

            // SiteIndex2 stores the site index of the other main conifer: the spruce value when
            // pine is the site index species, otherwise the pine value, rounded to a whole number.
            // Math.Round rounds halves to even, so 26.4 gives 26 and 24.5 gives 24.
            if (siteData.SiteIndexSpecies == SpeciesGroupCode.Pine)
            {
                referenceUnit.SiteIndex2         = (float?) Math.Round(siteData.SiteIndexSpruce, 0);
            }
            else
            {
                referenceUnit.SiteIndex2         = (float?) Math.Round(siteData.SiteIndexPine, 0);
            }

            if (siteData.SiteIndexH != null)
            {
                referenceUnit.SiteIndexH         = (float?) siteData.SiteIndexH;
            }
            if (siteData.SlopeDirection != null)
            {
                referenceUnit.SlopeDirectionCode = (int?) siteData.SlopeDirection;
            }
            if (siteData.Slope != null)
            {
                referenceUnit.SlopeTypeCode      = (int?) siteData.Slope;
            }
            if (siteData.SoilDepth != null)
            {
                referenceUnit.SoilDepthCode      = (int?) siteData.SoilDepth;
            }
            
            referenceUnit.SoilMoistCode        = (int?) siteData.SoilMoistCode;
            referenceUnit.Split                = (bool?) siteData.Split;

            if (siteData.Texture != null)
            {
                referenceUnit.TextureCode        = (int?) siteData.Texture;
            }

            // Total basal area takes the same field-estimated value written to
            // FieldEstimatedBasalArea above.
            if (siteData.FieldEstimatedBasalArea != null)
            {
                referenceUnit.TotalBasalArea     = (float?) siteData.FieldEstimatedBasalArea;
            }
            referenceUnit.VegetationTypeCode   = (int?) siteData.VegetationTypeCode;

            if (siteData.Surface != null)
            {
                referenceUnit.Surface = (int?) siteData.Surface;
            }

            if (siteData.SoilBearingCapacity != null)
            {
                referenceUnit.SoilBearingCapacity = (int?) siteData.SoilBearingCapacity;
            }

            // Histories get new GUIDs and are pointed at the new reference unit so they can be
            // inserted as separate rows after it.
            foreach (var treatmentHistory in referenceUnit.TreatmentHistories)
            {
                treatmentHistory.TreatmentHistoryGuid = Guid.NewGuid();
                treatmentHistory.ReferenceUnitGuid    = referenceUnit.ReferenceUnitGuid;
            }

            guidMap.Add(oldGuid, referenceUnit.ReferenceUnitGuid);
        }

        // Reference units are inserted before their histories so that each history's parent row
        // already exists.
        var db = DbBulkOperation.Create(context);
        db.BulkInsert(referenceUnitEntities);
        db.BulkInsert(referenceUnitEntities.SelectMany(ru => ru.TreatmentHistories));
        
        return guidMap;
    }

    /// <summary>
    /// Loads treatment unit rows for all old areas with external info and neighbours, rewrites keys
    /// and dates from the in-memory units, and bulk-inserts the copies. Returns a map from old to
    /// new treatment unit GUID.
    /// </summary>
    private static Dictionary<Guid, Guid> projectTreatmentUnits(ForestDbContext context, Area area, DateTime date,
        ICollection<Guid> areaGuids,
        Dictionary<Guid, Guid> areaRemapping,
        Dictionary<Guid, Guid> standObjectRemapping, Dictionary<Guid, Guid> referenceUnitRemapping, string createdBy, DateTime creationDate)
    {
        var treatmentUnitEntities = new Dictionary<Guid, TreatmentUnitEntity>(areaGuids.Count);
        foreach (var block in Splitter.Split(areaGuids, BLOCKSIZE))
        {
            var entities = context.TreatmentUnits
                .Where(tu => block.Contains(tu.AreaGuid))
                .Include(tu => tu.TreatmentUnitExternalInfo)
                .Include(tu => tu.TreatmentUnitNeighbours)
                .AsNoTracking()
                .ToList();
            
            foreach (var treatmentUnit in entities)
            {
                treatmentUnitEntities.Add(treatmentUnit.TreatmentUnitGuid, treatmentUnit);
            }
        }

        var guidMap = new Dictionary<Guid, Guid>();

        foreach (var treatmentUnit in area.AllTreatmentUnitsEnumerable)
        {
            // Throws if an in-memory treatment unit had no row in the database.
            var entity = treatmentUnitEntities[treatmentUnit.TreatmentUnitGuid];

            entity.TreatmentUnitGuid		= Guid.NewGuid();
            entity.Area						= (float) treatmentUnit.Area;
            entity.AreaFactor				= (float?) treatmentUnit.AreaFactor;
            entity.AreaGuid					= areaRemapping[treatmentUnit.AreaGuid];
            entity.CreatedBy				= createdBy;
            entity.CreatedDate				= creationDate;
            // Uses the target date only when the unit has moved past period 0 and the target is
            // after its start date. Example: start 2020-06-01, current period 2, target 2030-06-01
            // gives 2030-06-01; a unit still at period 0 keeps 2020-06-01. DateFrom always holds
            // the start date.
            entity.Date						= treatmentUnit.CurrentPeriod > 0 && date > treatmentUnit.Date ? DateOnly.FromDateTime(date) : DateOnly.FromDateTime(treatmentUnit.Date);
            entity.DateFrom					= DateOnly.FromDateTime(treatmentUnit.Date);
            entity.Description				= treatmentUnit.Description;
            entity.IsCircular				= treatmentUnit.IsCircular;
            entity.IsSamplePlot				= treatmentUnit.IsSamplePlot;
            entity.OwnerType				= (int?) treatmentUnit.OwnerType;
            entity.SetAsideType				= (int?) treatmentUnit.SetAsideType;
            if (treatmentUnit.ParentTreatmentUnitGuid.HasValue)
            {
                entity.SetAsideWithinTreatmentUnit = (Guid?) treatmentUnit.ParentTreatmentUnitGuid;
            }
            // A unit with stand data must have its stand object GUID in the map built by
            // projectStandObjects; an empty GUID is skipped.
            if (treatmentUnit.StandObjectData != null && treatmentUnit.StandObjectData.Guid != Guid.Empty)
            {
                entity.StandObjectGuid = standObjectRemapping[treatmentUnit.StandObjectData.Guid];
            }
            if (entity.TreatmentUnitExternalInfo != null)
            {
                entity.TreatmentUnitExternalInfo.TreatmentUnitGuid = entity.TreatmentUnitGuid;
            }

            guidMap.Add(treatmentUnit.TreatmentUnitGuid, entity.TreatmentUnitGuid);
        }

        // Neighbour links are fixed in a second pass because a neighbour's new GUID is known only
        // after every unit has been given one. A neighbour outside the projected area has no copy,
        // so that link is not carried over.
        foreach (var entity in treatmentUnitEntities.Values)
        {
            if (entity.SetAsideWithinTreatmentUnit.HasValue &&
                guidMap.TryGetValue(entity.SetAsideWithinTreatmentUnit.Value, out var newParentGuid))
            {
                entity.SetAsideWithinTreatmentUnit = newParentGuid;
            }

            entity.TreatmentUnitNeighbours.RemoveAll(neighbour => !guidMap.ContainsKey(neighbour.TreatmentUnitNeighbourGuid));
            foreach (var neighbour in entity.TreatmentUnitNeighbours)
            {
                neighbour.TreatmentUnitGuid	= entity.TreatmentUnitGuid;
                neighbour.TreatmentUnitNeighbourGuid		= guidMap[neighbour.TreatmentUnitNeighbourGuid];
            }
        }

        // Units first, then external info (nulls removed by OfType), then neighbours, so parent
        // rows exist before rows that refer to them.
        var db       = DbBulkOperation.Create(context);
        db.BulkInsert(treatmentUnitEntities.Values);
        db.BulkInsert(treatmentUnitEntities.Values.Select(tu => tu.TreatmentUnitExternalInfo).OfType<TreatmentUnitExternalInfoEntity>());
        db.BulkInsert(treatmentUnitEntities.Values.SelectMany(tu => tu.TreatmentUnitNeighbours));

        return guidMap;
    }

    /// <summary>
    /// Copies the cell rows of the projected prediction units with their site positions, assigning
    /// new GUIDs and repointing reference and treatment unit keys through the two maps.
    /// </summary>
    private static void projectCells(ForestDbContext context, Dictionary<Guid, PredictionUnit> predictionUnitLookup, Dictionary<Guid, Guid>	referenceUnitRemapping, Dictionary<Guid, Guid> treatmentUnitRemapping)
    {
        var cellEntities = new List<CellEntity>(predictionUnitLookup.Count);
        // Cells are matched by prediction unit GUID against CellGuid, so each prediction unit's
        // GUID is expected to equal its cell's GUID.
        foreach (var block in Splitter.Split(predictionUnitLookup.Values.Select(p => p.PredictionUnitGuid), BLOCKSIZE))
        {
            var entities = context.Cells
                .Where(cell => block.Contains(cell.CellGuid))
                .Include(cell => cell.SitePositions)
                .AsNoTracking()
                .ToList();

            cellEntities.AddRange(entities);
        }

        foreach (var entity in cellEntities)
        {
            entity.CellGuid          = Guid.NewGuid();
            entity.ReferenceUnitGuid = referenceUnitRemapping[entity.ReferenceUnitGuid];
            entity.TreatmentUnitGuid = treatmentUnitRemapping[entity.TreatmentUnitGuid];

            // Site positions get new GUIDs and the new cell GUID so they insert as children of the
            // copied cell.
            foreach (var sitePosition in entity.SitePositions)
            {
                sitePosition.SitePositionGuid = Guid.NewGuid();
                sitePosition.CellGuid         = entity.CellGuid;
            }
        }

        var db = DbBulkOperation.Create(context);
        db.BulkInsert(cellEntities);
        db.BulkInsert(cellEntities.SelectMany(cell => cell.SitePositions));
    }

    /// <summary>
    /// Builds new tree rows from each prediction unit's in-memory trees at its current period,
    /// linked to the new reference unit. Dead, removed, future and waiting-sapling trees are left
    /// out, and the descriptions of units that lost waiting saplings go into the out set.
    /// </summary>
    private static void projectTrees(ForestDbContext context, Dictionary<Guid, PredictionUnit> predictionUnitLookup,
        Dictionary<Guid, Guid> referenceUnitRemapping, out ISet<string> treatmentUnitsWithWaitingSaplingsSkipped)
    {
        treatmentUnitsWithWaitingSaplingsSkipped = new HashSet<string>();
        var treeEntities = new List<TreeEntity>(predictionUnitLookup.Values.Sum(p => p.Trees.Count)); // A bit more than what we need due to dead trees in the future probably

        foreach (var pu in predictionUnitLookup.Values)
        {
            // The current period is per prediction unit, so units grown by different numbers of
            // periods are each read at their own end state.
            int currentPeriod = pu.CurrentPeriod;
            var referenceUnitGuid = referenceUnitRemapping[pu.ReferenceUnitGuid];
            foreach (var tree in pu.Trees)
            {
                // Remove dead trees
                // Remove future trees
                if (tree.StemsResidual <= 0d ||
                    tree.TreeType.HasFlag(TreeType.Dead) ||
                    !tree.IsValidAndNotRemoved(false, currentPeriod))
                {
                    continue;
                }
                // Waiting saplings still alive at the end are not written; their unit is recorded
                // so Project can warn once per unit.
                if (((TreeCategoryType)tree.TreeCategoryResidualArray[currentPeriod]).HasFlag(TreeCategoryType.WaitingSapling)) {
                    treatmentUnitsWithWaitingSaplingsSkipped.Add(pu.TreatmentUnit.Description);
                    continue;
                }

                var entity = new TreeEntity
                {
                    ReferenceUnitGuid = referenceUnitGuid,
                    Age               = pu.BeforeArray[currentPeriod].PlotType.HasFlag(PlotTypes.Trees) ? tree.AgeBH : (float?) null,

                    Diameter          = tree.Diameter,
                    GPSEast           = tree.GPSEast,
                    GPSNorth          = tree.GPSNorth,
                    Height            = tree.Height,
                    OriginalId        = tree.OriginalId,
                    SpeciesCode       = (int) tree.Species,
                    Stems             = tree.StemsResidual,
                    TreeGuid          = Guid.NewGuid(),
                    TreeOrigin        = (int?) tree.TreeOrigin,
                    TypeCode          = (int) Tree.ToExternalFormat(tree.TreeTypeResidual),
                };
                treeEntities.Add(entity);
            }
        }

        var db = DbBulkOperation.Create(context);
        db.BulkInsert(treeEntities);
    }


    /// <summary>
    /// Copies each readable and writable public property from source to destination by reflection.
    /// It skips properties named Item or ItemArray or ending in Row. If the type has a matching
    /// Is&lt;Name&gt;Null method, a property is copied only when that method returns false; for
    /// example, Height is skipped when IsHeightNull says it is null.
    /// </summary>
    private static void copyProperties<T>(T destination, T source)
    {
        var tableType = typeof(T);
        foreach (var propDesc in tableType.GetProperties())
        {
            if (propDesc.Name.EndsWith("Row") ||
                propDesc.Name.Equals("Item") ||
                propDesc.Name.Equals("ItemArray") ||
                !propDesc.CanRead ||
                !propDesc.CanWrite)
            {
                continue;
            }

            var methodName   = "Is" + propDesc.Name + "Null";
            var nullGetter   = tableType.GetMethod(methodName);
            if (nullGetter != null)
            {
                var isNull = (bool) nullGetter.Invoke(source, null);
                if (!isNull)
                {
                    propDesc.SetValue(destination, propDesc.GetValue(source));
                }
            }
            else
            {
                propDesc.SetValue(destination, propDesc.GetValue(source));
            }
        }
    }

    /// <summary>
    /// Copies the given stand register with its column alias, stand objects, shapes and layers
    /// under new GUIDs and dates, updates the objects from the grown area, and inserts everything.
    /// Returns old to new stand object GUIDs, or an empty map when no register ID is given or no
    /// register with that ID is found.
    /// </summary>
    private Dictionary<Guid, Guid> projectStandObjects(ForestDbContext context, Area area,
        int? standRegisterId, DateTime projectionDate,
        string createdBy, DateTime creationDate)
    {
        var standObjectGuidMap = new Dictionary<Guid, Guid>();
        if (!standRegisterId.HasValue)
        {
            return standObjectGuidMap;
        }

        // SingleOrDefault returns null when the register is missing and throws if more than one
        // row has the same ID.
        var standRegisterEntity = context.StandRegisters
            .Include(sr => sr.StandRegisterColumnAlias)
            .Include(sr => sr.StandObjects)
            .ThenInclude(so => so.Shapes)
            .Include(sr => sr.StandObjects)
            .ThenInclude(so => so.StandObjectLayers)
            .AsNoTracking()
            .SingleOrDefault(sr => sr.StandRegisterId == standRegisterId.Value);
        if (standRegisterEntity == null)
        {
            return standObjectGuidMap;
        }

        // The copy takes the descriptive fields and unit count of the source register, but gets
        // the current user and time as its creator and creation date.
        var standRegisterEntityCopy = new StandRegisterEntity
        {
            Description = standRegisterEntity.Description,
            DataUsage = standRegisterEntity.DataUsage,
            Note = standRegisterEntity.Note,
            CreatedDate = creationDate,
            CreatedBy = createdBy,
            NCUnitsCreated = standRegisterEntity.NCUnitsCreated,
        };

        var db = DbBulkOperation.Create(context);
        // The database makes the register's ID on insert, so the register is written first and
        // its alias and stand objects below take that ID.
        db.SingleInsert(standRegisterEntityCopy);

        var standRegisterColumnAlias = standRegisterEntity.StandRegisterColumnAlias;
        if (standRegisterColumnAlias != null)
        {
            standRegisterColumnAlias.StandRegisterId = standRegisterEntityCopy.StandRegisterId;
            standRegisterEntityCopy.StandRegisterColumnAlias = standRegisterColumnAlias;
        }

        var standObjects = new Dictionary<Guid, StandObjectEntity>();
        foreach (var standObject in standRegisterEntity.StandObjects)
        {
            var monthSpan = projectionDate - standObject.Date.Value.ToDateTime(TimeOnly.MinValue);

            standObject.StandRegisterId = standRegisterEntityCopy.StandRegisterId;
            var standObjectGuid         = standObject.StandObjectGuid;
            standObject.StandObjectGuid = Guid.NewGuid();
            standObjectGuidMap.Add(standObjectGuid, standObject.StandObjectGuid);

            standObject.Date       = DateOnly.FromDateTime(projectionDate);
            standObject.CreateDate = creationDate;
            // Mean age is advanced by elapsed time only when no treatment proposals were supplied;
            // writeNewStandObjectValues later overwrites it with the larger of the simulated and
            // stored age.
            if (_treatmentProposals == null || !_treatmentProposals.Any()) { // Can't calculate the right age if there is a gran plan involved in projection
                standObject.MeanAge    += (float)(monthSpan.TotalDays / 365d);
            }

            // Runs after the object's GUID has been replaced, so its shapes and layers are given
            // the new GUID.
            adjustStandObjectChildren(standObject, standObjectGuidMap);

            standRegisterEntityCopy.StandObjects.Add(standObject);
            standObjects.Add(standObjectGuid, standObject);
        }

        // Overwrites the copied objects with values from the grown treatment units before anything
        // is inserted.
        writeNewStandObjectValues(standObjects, area);

        // Insert order after the register is alias (a register may have none), stand objects, then
        // layers and shapes, so each parent row is written before its children.
        if (standRegisterEntityCopy.StandRegisterColumnAlias != null)
        {
            db.SingleInsert(standRegisterEntityCopy.StandRegisterColumnAlias);
        }
        db.BulkInsert(standRegisterEntityCopy.StandObjects);
        db.BulkInsert(standRegisterEntityCopy.StandObjects.SelectMany(so => so.StandObjectLayers));
        db.BulkInsert(standRegisterEntityCopy.StandObjects.SelectMany(so => so.Shapes));
        
        return standObjectGuidMap;
    }

    /// <summary>
    /// Writes the grown state of each treatment unit that has stand object data onto its stand
    /// object entity: site, basal area, mean size and age, last treatment years, and per-species
    /// mean diameter, height and proportion. Units without stand data are skipped.
    /// </summary>
    private static void writeNewStandObjectValues(Dictionary<Guid, StandObjectEntity> standObjectEntities, Area area)
    {
        foreach (var treatmentUnit in area.AllTreatmentUnits)
        {
            if (treatmentUnit.StandObjectData is null)
            {
                continue;
            }
            
            var standObjectEntity = standObjectEntities[treatmentUnit.StandObjectData.Guid];
            var speciesData = treatmentUnit.Result.After<SpeciesData>().First();
            var forestData = treatmentUnit.After;
            
            standObjectEntity.Altitude = (float)treatmentUnit.SiteData.Altitude;
            standObjectEntity.AreaFactor = (float)treatmentUnit.AreaFactor;
            standObjectEntity.BasalArea = (float)forestData.BasalArea;
            // Mean diameter, age and height take the larger of the simulated and stored values, so
            // projection never lowers them; a null stored value counts as 0.
            standObjectEntity.MeanDiameterTotal = (float)Math.Max(forestData.MeanDiameterDGVAll, standObjectEntity.MeanDiameterTotal ?? 0);
            // Stands with saplings take the mean age of the main saplings, other stands the total
            // mean age.
            if (treatmentUnit.GetPlotTypes().HasFlag(PlotTypes.Saplings))
            {
                standObjectEntity.MeanAge = (float)Math.Max(forestData.MeanAgeMainSaplings, standObjectEntity.MeanAge ?? 0);
            }
            else
            {
                standObjectEntity.MeanAge = (float)Math.Max(forestData.MeanAgeTotal, standObjectEntity.MeanAge ?? 0);
            }
            standObjectEntity.MeanHeightTotal = (float)Math.Max(treatmentUnit.After.MeanHeightAll, standObjectEntity.MeanHeightTotal ?? 0);
            var currentPeriod = treatmentUnit.CurrentPeriod;

            // Find returns -1 when no treatment of that type is recorded, leaving the stored year
            // unchanged. Otherwise the year is the unit's start year plus GetYear of the periods
            // from that treatment to the current period.
            var lastFertilizationIndex = treatmentUnit.Treatments.Find(TreatmentType.Fertilization);
            if (lastFertilizationIndex != -1) 
            {
                standObjectEntity.LastFertilizationYear = treatmentUnit.Date.Year + (int)treatmentUnit.GetYear(currentPeriod - lastFertilizationIndex);
            }

            // The type flags are combined, so either final felling or final felling with seed
            // trees counts as the last final felling.
            var lastFinalFellingIndex = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
            if (lastFinalFellingIndex != -1) 
            {
                standObjectEntity.LastFinalFellingYear = treatmentUnit.Date.Year + (int)treatmentUnit.GetYear(currentPeriod - lastFinalFellingIndex);
            }

            var lastRegenerationIndex = treatmentUnit.Treatments.Find(TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration);
            if (lastRegenerationIndex != -1) 
            {
                standObjectEntity.LastRegenerationYear = treatmentUnit.Date.Year + (int)treatmentUnit.GetYear(currentPeriod - lastRegenerationIndex);
            }

            var lastThinningIndex = treatmentUnit.Treatments.Find(TreatmentType.Thinning);
            if (lastThinningIndex != -1) 
            {
                standObjectEntity.LastThinningYear = treatmentUnit.Date.Year + (int)treatmentUnit.GetYear(currentPeriod - lastThinningIndex);
            }

            standObjectEntity.MeanDiameter_Aspen = speciesData.MeanDiameter[SpeciesGroupCode.Aspen];
            standObjectEntity.MeanDiameter_Beech = speciesData.MeanDiameter[SpeciesGroupCode.Beech];
            standObjectEntity.MeanDiameter_Birch = speciesData.MeanDiameter[SpeciesGroupCode.Birch];
            standObjectEntity.MeanDiameter_Contorta = speciesData.MeanDiameter[SpeciesGroupCode.Contorta];
            standObjectEntity.MeanDiameter_Larch = speciesData.MeanDiameter[SpeciesGroupCode.Larch];
            standObjectEntity.MeanDiameter_Oak = speciesData.MeanDiameter[SpeciesGroupCode.Oak];
            standObjectEntity.MeanDiameter_OtherBroadleaf = speciesData.MeanDiameter[SpeciesGroupCode.OtherBroadleaf];
            standObjectEntity.MeanDiameter_Pine = speciesData.MeanDiameter[SpeciesGroupCode.Pine];
            standObjectEntity.MeanDiameter_SouthernBroadleaf = speciesData.MeanDiameter[SpeciesGroupCode.SouthernBroadleaf];
            standObjectEntity.MeanDiameter_Spruce = speciesData.MeanDiameter[SpeciesGroupCode.Spruce];

            standObjectEntity.MeanHeight_Aspen = speciesData.MeanHeight[SpeciesGroupCode.Aspen];
            standObjectEntity.MeanHeight_Beech = speciesData.MeanHeight[SpeciesGroupCode.Beech];
            standObjectEntity.MeanHeight_Birch = speciesData.MeanHeight[SpeciesGroupCode.Birch];
            standObjectEntity.MeanHeight_Contorta = speciesData.MeanHeight[SpeciesGroupCode.Contorta];
            standObjectEntity.MeanHeight_Larch = speciesData.MeanHeight[SpeciesGroupCode.Larch];
            standObjectEntity.MeanHeight_Oak = speciesData.MeanHeight[SpeciesGroupCode.Oak];
            standObjectEntity.MeanHeight_OtherBroadleaf = speciesData.MeanHeight[SpeciesGroupCode.OtherBroadleaf];
            standObjectEntity.MeanHeight_Pine = speciesData.MeanHeight[SpeciesGroupCode.Pine];
            standObjectEntity.MeanHeight_SouthernBroadleaf = speciesData.MeanHeight[SpeciesGroupCode.SouthernBroadleaf];
            standObjectEntity.MeanHeight_Spruce = speciesData.MeanHeight[SpeciesGroupCode.Spruce];

            // Per-species mean diameters are stored as Dgv, which is marked explicitly here.
            standObjectEntity.DiameterType = (int)StandObjectDiameterType.DGV;

            standObjectEntity.Proportion_Aspen = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.Aspen);
            standObjectEntity.Proportion_Beech = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.Beech);
            standObjectEntity.Proportion_Birch = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.Birch);
            standObjectEntity.Proportion_Contorta = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.Contorta);
            standObjectEntity.Proportion_Larch = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.Larch);
            standObjectEntity.Proportion_Oak = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.Oak);
            standObjectEntity.Proportion_OtherBroadleaf = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.OtherBroadleaf);
            standObjectEntity.Proportion_Pine = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.Pine);
            standObjectEntity.Proportion_SouthernBroadleaf = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.SouthernBroadleaf);
            standObjectEntity.Proportion_Spruce = proportionForSpecies(forestData, speciesData, SpeciesGroupCode.Spruce);
        }
    }

    /// <summary>
    /// Share of one species, using the first basis available: basal area excluding overstorey for
    /// tree plots, stem count for sapling plots, otherwise volume excluding overstorey; 0 when
    /// every basis is zero. Example: a tree plot with 20 m² basal area, 12 of them pine, gives pine
    /// 0.6.
    /// </summary>
    private static float proportionForSpecies(ForestData forestData, SpeciesData speciesData, SpeciesGroupCode speciesGroup)
    {
        // This is reimplemented from calculateShareOfSpecies, which we don't have access to here.
        if ((forestData.PlotTypes & PlotTypes.Trees) > 0 && forestData.BasalAreaExclOverstorey > 0)
        {
            return (float)(forestData.SpeciesBasalAreaExclOverstorey[speciesGroup] /
                    forestData.BasalAreaExclOverstorey);
        }
        if ((forestData.PlotTypes & PlotTypes.Saplings) > 0 && forestData.NoOfStems > 0)
        {
            return (float)(speciesData.NoOfStems[speciesGroup] / forestData.NoOfStems);
        }
        if (forestData.VolumeExclOverstorey > 0)
        {
            return (float)(speciesData.VolumeExclOverstorey[speciesGroup] /
                    forestData.VolumeExclOverstorey);

        }

        return 0.0f;
    }

    /// <summary>
    /// Sets the stand object GUID on every shape and layer to the object's current GUID, so they
    /// follow the object when inserted; each layer gets a new GUID of its own, as the source's
    /// layers keep theirs.
    /// </summary>
    private static void adjustStandObjectChildren(StandObjectEntity standObject, Dictionary<Guid, Guid> standObjectRemapping)
    {
        var oldGuid = standObject.StandObjectGuid;

        foreach (var shape in standObject.Shapes)
        {
            shape.StandObjectGuid = oldGuid;
        }

        foreach (var layer in standObject.StandObjectLayers)
        {
            layer.StandObjectGuid = oldGuid;
            layer.StandObjectLayerGuid = Guid.NewGuid();
        }
    }


    /// <summary>
    /// Loads map polygons of the old treatment units in blocks, points each at the matching new
    /// treatment unit GUID, and bulk-inserts them as new rows; units without polygons just add
    /// nothing.
    /// </summary>
    private static void copyMapsToProjection(ForestDbContext context, Dictionary<Guid, Guid> treatmentUnitRemapping)
    {
        var gisPolygons = new List<GIS_Polygon>(treatmentUnitRemapping.Count);
        foreach (var block in Splitter.Split(treatmentUnitRemapping.Keys, BLOCKSIZE))
        {
            var entities = context.GIS_Polygons
                .Where(poly => block.Contains(poly.TreatmentUnitGuid))
                .AsNoTracking()
                .ToList();
            
            gisPolygons.AddRange(entities);
        }

        foreach (var gisPolygon in gisPolygons)
        {
            gisPolygon.TreatmentUnitGuid = treatmentUnitRemapping[gisPolygon.TreatmentUnitGuid];
        }

        DbBulkOperation.Create(context).BulkInsert(gisPolygons);
    }

    #endregion
}
