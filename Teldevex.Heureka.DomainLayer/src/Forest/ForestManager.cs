/*
 * Reads the forest database into the domain objects: areas (roots, children, counts), treatment
 * units with their stand objects and correction factors, and, when a unit is filled, its
 * prediction units with trees, treatment history, dead trees and tree layers. Every read opens
 * its own forest context. The constructor with years keeps only treatment units inventoried in
 * that span. Areas read once are kept, so a unit finds its area again; RemoveLoadedAreas forgets
 * them after areas are deleted. The treatment unit and the tree are built from records laid out
 * as their DBCol enums say, which are made here from the entities.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Reader of the forest database.
    /// </summary>
    public partial class ForestManager
    {
        /// <summary>
        /// The database every read of this manager opens a new forest context on; it is set once by
        /// the constructor and never changed.
        /// </summary>
        private readonly DBInfo _db;
        /// <summary>
        /// Null unless the constructor with years was used; while null, inYears accepts every date,
        /// including a missing one.
        /// </summary>
        private readonly int? _minYear;
        /// <summary>
        /// Set together with _minYear, so the two are either both null or both hold a year; inYears
        /// only compares against it once _minYear is set.
        /// </summary>
        private readonly int? _maxYear;
        /// <summary>
        /// Areas by guid, filled by readAreas through GetOrAdd and read by GetArea, so every later
        /// read of the same area hands back the first instance built. Only RemoveLoadedAreas
        /// empties it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Area> _loadedAreas = new ConcurrentDictionary<Guid, Area>();

        public ForestManager(DBInfo db)
        {
            // A null database fails here at construction, not later on the first read.
            _db = db ?? throw new ArgumentNullException(nameof(db));
        }

        /// <summary>
        /// A reader that keeps only the treatment units inventoried from minYear to maxYear.
        /// </summary>
        public ForestManager(DBInfo db, int minYear, int maxYear) : this(db)
        {
            // Both years are stored as given; the constructor does not check that minYear is at
            // most maxYear, and if it is larger, inYears accepts no date at all.
            _minYear = minYear;
            _maxYear = maxYear;
        }

        /// <summary>
        /// The same DBInfo the manager was built with.
        /// </summary>
        public DBInfo Database => _db;

        /// <summary>
        /// Without a span this falls back to the current calendar year, although reads are then not
        /// filtered at all.
        /// </summary>
        public int MinYear => _minYear ?? DateTime.Now.Year;

        /// <summary>
        /// Falls back to the current year in the same way as MinYear.
        /// </summary>
        public int MaxYear => _maxYear ?? DateTime.Now.Year;

        #region Areas

        /// <summary>
        /// A maxPeriods below 1 is raised to 1 inside readAreas.
        /// </summary>
        public AreaCollection GetRootAreas(int maxPeriods = 1)
        {
            // Root areas are the ones without a parent guid.
            return readAreas(a => a.ParentAreaGuid == null, maxPeriods);
        }

        /// <summary>
        /// A cached area is returned as it was first built, so the maxPeriods passed here only
        /// counts when the area is read for the first time.
        /// </summary>
        public Area GetArea(Guid areaGuid, int maxPeriods)
        {
            if (_loadedAreas.TryGetValue(areaGuid, out Area area))
            {
                return area;
            }
            // Null when no area has that guid.
            return readAreas(a => a.AreaGuid == areaGuid, maxPeriods).FirstOrDefault();
        }

        public AreaCollection GetChildAreas(Area parent, int maxPeriods)
        {
            // readAreas returns the cached instances, so the parent set below is set on the same
            // objects that every other caller gets.
            var areas = readAreas(a => a.ParentAreaGuid == parent.AreaGuid, maxPeriods);
            foreach (var area in areas)
            {
                area.SetParent(parent);
            }
            return areas;
        }

        /// <summary>
        /// Counts straight from the database, ignoring both the cache and the year span.
        /// </summary>
        public int GetChildAreaCount(Area area)
        {
            using var context = _db.CreateForestContext();
            return context.Areas.Count(a => a.ParentAreaGuid == area.AreaGuid);
        }

        /// <summary>
        /// The areas of the treatment units, each with these units selected.
        /// </summary>
        public IEnumerable<Area> GetAreas(IEnumerable<Guid> treatmentUnitGuids, int maxPeriods)
        {
            // Duplicate guids collapse here, so each treatment unit is selected only once.
            var guids = new HashSet<Guid>(treatmentUnitGuids);
            var areas = new Dictionary<Guid, Area>();
            // Units outside the year span are dropped by the info read, so an area whose units all
            // fall outside it is not returned.
            foreach (var info in GetTreatmentUnitInfos(guids))
            {
                // Keyed by area guid, so an area that owns several of the units is fetched once
                // and then only gets more units selected on it.
                if (!areas.TryGetValue(info.OwningArea.AreaGuid, out Area area))
                {
                    // GetArea looks in the cache before it reads, so this is usually the instance
                    // the info already refers to.
                    area = GetArea(info.OwningArea.AreaGuid, maxPeriods);
                    areas[area.AreaGuid] = area;
                }
                area.SelectTreatmentUnit(info.Guid);
            }
            return areas.Values;
        }

        /// <summary>
        /// Forgets the areas read so far, after areas were removed from the database.
        /// </summary>
        public void RemoveLoadedAreas()
        {
            // Only the cache is cleared; Area objects that callers already hold stay as they are.
            _loadedAreas.Clear();
        }

        public ForestDeleter GetDeleter(AreaCollection areas)
        {
            // The deleter gets this manager as well as the database.
            return new ForestDeleter(this, _db, areas);
        }

        /// <summary>
        /// Runs two queries on one context: first the matching areas, then the dates of their
        /// treatment units, from which each area's inventory span is built.
        /// </summary>
        private AreaCollection readAreas(System.Linq.Expressions.Expression<Func<AreaEntity, bool>> filter, int maxPeriods)
        {
            using var context = _db.CreateForestContext();
            // The filter is an expression, so it is run in the database and not in memory.
            var entities = context.Areas.AsNoTracking().Where(filter).ToList();
            var areaGuids = entities.Select(a => a.AreaGuid).ToList();
            // The dates are loaded first and only then filtered with inYears, because that is a C#
            // method the query cannot run. For example, with units dated 2019, 2021 and 2023 and
            // years 2020 to 2022, only 2021 is left, so Min and Max are both 2021.
            var dates = context.TreatmentUnits.AsNoTracking()
                .Where(t => areaGuids.Contains(t.AreaGuid))
                .Select(t => new { t.AreaGuid, t.Date })
                .ToList()
                .Where(t => inYears(t.Date))
                .GroupBy(t => t.AreaGuid)
                .ToDictionary(g => g.Key, g => new
                {
                    Min = g.Min(t => t.Date).ToNullableDateTime(),
                    Max = g.Max(t => t.Date).ToNullableDateTime()
                });
            var areas = new AreaCollection();
            // Areas come back sorted by description.
            foreach (var entity in entities.OrderBy(a => a.Description))
            {
                // An area without units in the span has no entry, so span is null and both of its
                // dates are passed as null.
                dates.TryGetValue(entity.AreaGuid, out var span);
                // A maxPeriods of 0 or less becomes 1 here.
                var area = new Area(entity, this, Math.Max(1, maxPeriods), span?.Min, span?.Max);
                // When the guid is already cached, the new Area is thrown away and the cached one,
                // with its first maxPeriods and dates, is added instead.
                areas.Add(_loadedAreas.GetOrAdd(area.AreaGuid, area));
            }
            return areas;
        }

        /// <summary>
        /// Example with years 2020 to 2022: a date in 2021 passes, a date in 2019 fails, and a null
        /// date fails too, because a null year makes both lifted comparisons false.
        /// </summary>
        private bool inYears(DateOnly? date)
        {
            // The date is turned into a DateTime only to read its year.
            int? year = date?.ToDateTime(TimeOnly.MinValue).Year;
            return _minYear == null || (year >= _minYear && year <= _maxYear);
        }

        #endregion

        #region Treatment unit infos

        /// <summary>
        /// Reads and year-filters all the infos of the area just to count them.
        /// </summary>
        public int GetTreatmentUnitCount(Area area) => GetTreatmentUnitInfos(area).Count;

        public IList<TreatmentUnitInfo> GetTreatmentUnitInfos(Area area)
        {
            using var context = _db.CreateForestContext();
            // Passing the area lets each info refer to it directly, with no GetArea call.
            return toInfos(context.TreatmentUnits.AsNoTracking().Where(t => t.AreaGuid == area.AreaGuid), area);
        }

        public ICollection<TreatmentUnitInfo> GetTreatmentUnitInfos(ICollection<Guid> treatmentUnitGuids)
        {
            using var context = _db.CreateForestContext();
            // Copied to a list so that Contains can be used in the query's filter.
            var guids = treatmentUnitGuids.ToList();
            // With no area given, toInfos looks up each unit's area through GetArea with one
            // period, which returns the cached area when there is one.
            return toInfos(context.TreatmentUnits.AsNoTracking().Where(t => guids.Contains(t.TreatmentUnitGuid)), null);
        }

        private IList<TreatmentUnitInfo> toInfos(IQueryable<TreatmentUnitEntity> query, Area area)
        {
            // Only the needed columns are selected; StandRegisterId comes back null when the unit
            // has no stand object.
            return query
                .Select(t => new
                {
                    t.TreatmentUnitGuid, t.Description, t.AreaGuid, t.Date, t.Area, t.AreaFactor,
                    t.SetAsideWithinTreatmentUnit, t.SetAsideType,
                    StandRegisterId = t.StandObject == null ? (int?)null : t.StandObject.StandRegisterId
                })
                .ToList()
                .Where(t => inYears(t.Date))
                .OrderBy(t => t.Description)
                .Select(t => new TreatmentUnitInfo(t.TreatmentUnitGuid, t.Description, area ?? GetArea(t.AreaGuid, 1),
                    t.Date.ToNullableDateTime() ?? DateTime.MinValue, t.AreaFactor ?? t.Area, t.SetAsideWithinTreatmentUnit,
                    (SetAsideType?)t.SetAsideType, t.StandRegisterId))
                .ToList();
        }

        /// <summary>
        /// Gives one info per cell of the treatment unit; a DataOrigin that is not a valid enum
        /// value becomes NotDefined.
        /// </summary>
        public IEnumerable<PredictionUnitInfo> GetPredictionUnitInfos(Guid treatmentUnitGuid)
        {
            using var context = _db.CreateForestContext();
            return context.Cells.AsNoTracking()
                .Where(c => c.TreatmentUnitGuid == treatmentUnitGuid)
                .Select(c => new { c.CellGuid, c.ReferenceUnit.DataOrigin })
                .ToList()
                .Select(c => new PredictionUnitInfo(c.CellGuid, c.DataOrigin.ToValidEnumOrDefault(DataOrigin.NotDefined)))
                .ToList();
        }

        #endregion

        #region Treatment units

        public IList<TreatmentUnit> GetTreatmentUnits(Area area, int maxPeriods)
        {
            using var context = _db.CreateForestContext();
            // This query is not filtered by year; readTreatmentUnits filters after loading.
            return readTreatmentUnits(context, context.TreatmentUnits.Where(t => t.AreaGuid == area.AreaGuid), maxPeriods);
        }

        public List<TreatmentUnit> GetTreatmentUnits(ICollection<TreatmentUnitInfo> treatmentUnitInfos, int maxPeriods)
        {
            using var context = _db.CreateForestContext();
            // Only the guids of the infos are used, so their other fields play no part in what is
            // read.
            var guids = treatmentUnitInfos.Select(t => t.Guid).ToList();
            return readTreatmentUnits(context, context.TreatmentUnits.Where(t => guids.Contains(t.TreatmentUnitGuid)), maxPeriods).ToList();
        }

        /// <summary>
        /// Reads the treatment units batch by batch and fills their prediction units.
        /// </summary>
        public async Task<List<TreatmentUnit>> GetTreatmentUnits(ICollection<TreatmentUnitInfo> treatmentUnitInfos, int maxPeriods, int batchSize)
        {
            var result = new List<TreatmentUnit>();
            // Pairs each info with its index and groups by index divided by the batch size, which
            // is raised to at least 1. For example, 5 infos with batchSize 2 give groups 0, 0, 1,
            // 1, 2, that is batches of 2, 2 and 1.
            foreach (var batch in treatmentUnitInfos.Select((t, i) => (t, i)).GroupBy(x => x.i / Math.Max(1, batchSize), x => x.t))
            {
                // Each batch is read on the thread pool, but it is awaited before the next one
                // starts, so batches run one after another.
                var tUnits = await Task.Run(() => GetTreatmentUnits(batch.ToList(), maxPeriods));
                // The prediction units are filled on the continuation, after the read, using a
                // context of its own.
                FillTreatmentUnits(tUnits);
                result.AddRange(tUnits);
            }
            return result;
        }

        /// <summary>
        /// The treatment units of the guids, grouped by their areas.
        /// </summary>
        public Dictionary<Area, TreatmentUnitCollection> GetTreatmentUnits(IList<Guid> treatmentUnitGuids, int maxPeriods)
        {
            using var context = _db.CreateForestContext();
            var guids = treatmentUnitGuids.ToList();
            var result = new Dictionary<Area, TreatmentUnitCollection>();
            // All the units are read in one query; each one lands in the collection of the
            // OwningArea it reports, keyed with Area's own equality.
            foreach (var tUnit in readTreatmentUnits(context, context.TreatmentUnits.Where(t => guids.Contains(t.TreatmentUnitGuid)), maxPeriods))
            {
                var area = tUnit.OwningArea;
                if (!result.TryGetValue(area, out var collection))
                {
                    result[area] = collection = new TreatmentUnitCollection();
                }
                collection.Add(tUnit);
            }
            return result;
        }

        /// <summary>
        /// The treatment units of the guids grouped by their areas, read batchSize guids at a time.
        /// </summary>
        public Dictionary<Area, TreatmentUnitCollection> GetTreatmentUnitsToAreaDictionary(IList<Guid> treatmentUnitGuids, int maxPeriods, int batchSize)
        {
            var result = new Dictionary<Area, TreatmentUnitCollection>();
            // The step is at least 1. For example, 250 guids with batchSize 100 give i = 0, 100
            // and 200, that is reads of 100, 100 and 50 guids.
            for (int i = 0; i < treatmentUnitGuids.Count; i += Math.Max(1, batchSize))
            {
                foreach (var pair in GetTreatmentUnits(treatmentUnitGuids.Skip(i).Take(Math.Max(1, batchSize)).ToList(), maxPeriods))
                {
                    // The first batch that brings an area supplies that area's collection; units
                    // of later batches for the same area are appended to it.
                    if (!result.TryGetValue(pair.Key, out var collection))
                    {
                        result[pair.Key] = pair.Value;
                        continue;
                    }
                    foreach (var tUnit in pair.Value)
                    {
                        collection.Add(tUnit);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// One treatment unit, or null when the guid names none (or one outside the years).
        /// </summary>
        public TreatmentUnit GetTreatmentUnit(Guid treatmentUnitGuid, int maxPeriods)
        {
            using var context = _db.CreateForestContext();
            // FirstOrDefault gives null when the guid is missing or its unit's date lies outside
            // the year span.
            return readTreatmentUnits(context, context.TreatmentUnits.Where(t => t.TreatmentUnitGuid == treatmentUnitGuid), maxPeriods).FirstOrDefault();
        }

        /// <summary>
        /// The treatment units of an area in batches of batchSize, read as the caller asks.
        /// </summary>
        public async IAsyncEnumerable<IList<TreatmentUnit>> GetAllTreatmentUnitsInChunk(Area area, int maxPeriods, int batchSize)
        {
            // The infos are read and year-filtered up front, sorted by description, so the batches
            // follow that order.
            var infos = GetTreatmentUnitInfos(area);
            for (int i = 0; i < infos.Count; i += Math.Max(1, batchSize))
            {
                var batch = infos.Skip(i).Take(batchSize).ToList();
                // Being an async iterator, the next batch is only read once the caller asks for
                // it.
                yield return await Task.Run(() => (IList<TreatmentUnit>)GetTreatmentUnits(batch, maxPeriods));
            }
        }

        private IList<TreatmentUnit> readTreatmentUnits(ForestDbContext context, IQueryable<TreatmentUnitEntity> query, int maxPeriods)
        {
            // Each unit's stand object is loaded with its layers and its overstorey and retention
            // data; the year filter and the sort by description then run in memory.
            var entities = query.AsNoTracking()
                .Include(t => t.StandObject).ThenInclude(s => s.StandObjectLayers)
                .Include(t => t.StandObject).ThenInclude(s => s.OverstoreyStandObjectData)
                .Include(t => t.StandObject).ThenInclude(s => s.RetentionStandObjectData)
                .ToList()
                .Where(t => inYears(t.Date))
                .OrderBy(t => t.Description)
                .ToList();
            var guids = entities.Select(t => t.TreatmentUnitGuid).ToList();
            // The correction factors of all units come from a single query; the lookup gives an
            // empty sequence for a unit that has none.
            var factors = context.CorrectionFactors.AsNoTracking().Where(c => guids.Contains(c.TreatmentUnitGuid)).ToList()
                .ToLookup(c => c.TreatmentUnitGuid);
            var result = new List<TreatmentUnit>(entities.Count);
            foreach (var entity in entities)
            {
                // A unit without a stand object gets null stand object data.
                var standObject = entity.StandObject == null ? null : new StandObjectData(entity.StandObject);
                // Every unit gets its own three dictionaries, one per layer, so factors never leak
                // from one unit into another.
                var main = new CorrectionFactorDictionary();
                var overstorey = new CorrectionFactorDictionary();
                var retention = new CorrectionFactorDictionary();
                foreach (var factor in factors[entity.TreatmentUnitGuid])
                {
                    addCorrectionFactor(factor, main, overstorey, retention);
                }
                // The unit is built from a record laid out by toRecord, with maxPeriods raised to
                // at least 1.
                result.Add(new TreatmentUnit(Math.Max(1, maxPeriods), toRecord(entity), main, overstorey, retention, standObject, this));
            }
            return result;
        }

        /// <summary>
        /// Tree height factors go to the height fields, form height factors to the volume fields,
        /// each into the dictionary of its layer.
        /// </summary>
        private static void addCorrectionFactor(CorrectionFactorEntity entity, CorrectionFactorDictionary main,
            CorrectionFactorDictionary overstorey, CorrectionFactorDictionary retention)
        {
            // The overstorey types go to the overstorey dictionary, the retention types to the
            // retention one, and any other type to the main one.
            var type = (CorrectionType)entity.CorrectionType;
            var dictionary = type switch
            {
                CorrectionType.OverstoreyHeight or CorrectionType.OverstoreyFormHeight => overstorey,
                CorrectionType.RetentionHeight or CorrectionType.RetentionFormHeight => retention,
                _ => main
            };
            // A species code of 0 means the record gives only a species group, which is then
            // turned into a species code.
            var species = entity.SpeciesCode != 0
                ? (SpeciesCode)entity.SpeciesCode
                : SpeciesCodeConverter.GetSpeciesCode((SpeciesGroupCode)entity.SpeciesGroup);
            // Records of the same species and layer share one factor, so a height record and a
            // form height record for one species fill both halves of the same CorrectionFactor; a
            // later record of the same kind overwrites the earlier value.
            if (!dictionary.TryGetValue(species, out var factor))
            {
                factor = new CorrectionFactor { TreatmentUnitGUID = entity.TreatmentUnitGuid, Species = species };
                dictionary[species] = factor;
            }
            // Only the three height types write the height fields; every other type writes the
            // volume fields. Each value is stored both as the unit's factor and as the calculated
            // one.
            if (type is CorrectionType.TreeHeight or CorrectionType.OverstoreyHeight or CorrectionType.RetentionHeight)
            {
                factor.CorrFactorHeightTreatmentUnit = entity.CorrectionFactor;
                factor.CorrFactorHeightCalculated = entity.CorrectionFactor;
            }
            else
            {
                factor.CorrFactorVolumeTreatmentUnit = entity.CorrectionFactor;
                factor.CorrFactorVolumeCalculated = entity.CorrectionFactor;
            }
        }

        /// <summary>
        /// A record laid out as TreatmentUnit.DBCol.
        /// </summary>
        private static IDataRecord toRecord(TreatmentUnitEntity entity)
        {
            // The columns are added in the order the treatment unit reads them, so adding,
            // removing or moving one shifts every column after it.
            var table = new DataTable();
            table.Columns.Add("TreatmentUnitGuid", typeof(Guid));
            table.Columns.Add("Area", typeof(float));
            table.Columns.Add("Description", typeof(string));
            table.Columns.Add("AreaGuid", typeof(Guid));
            table.Columns.Add("OwnerType", typeof(int));
            table.Columns.Add("Date", typeof(DateTime));
            table.Columns.Add("AreaFactor", typeof(float));
            table.Columns.Add("IsSamplePlot", typeof(bool));
            table.Columns.Add("IsCircular", typeof(bool));
            table.Columns.Add("StandObjectGuid", typeof(Guid));
            table.Columns.Add("SetAsideWithinTreatmentUnit", typeof(Guid));
            table.Columns.Add("SetAsideType", typeof(int));
            table.Columns.Add("Shape", typeof(byte[]));
            // Missing values become DBNull, except that a null description becomes an empty
            // string, a null date becomes DateTime.MinValue, null sample plot and circular flags
            // become false, and Shape is always DBNull.
            table.Rows.Add(entity.TreatmentUnitGuid, entity.Area, entity.Description ?? string.Empty, entity.AreaGuid,
                (object)entity.OwnerType ?? DBNull.Value, entity.Date.ToNullableDateTime() ?? DateTime.MinValue,
                (object)entity.AreaFactor ?? DBNull.Value, entity.IsSamplePlot ?? false, entity.IsCircular ?? false,
                (object)entity.StandObjectGuid ?? DBNull.Value, (object)entity.SetAsideWithinTreatmentUnit ?? DBNull.Value,
                (object)entity.SetAsideType ?? DBNull.Value, DBNull.Value);
            var reader = table.CreateDataReader();
            // Read moves the reader onto the single row; without it the returned record would not
            // be positioned on any row.
            reader.Read();
            return reader;
        }

        #endregion

        #region Prediction units

        /// <summary>
        /// Reads the prediction units of the treatment unit, one a cell, with their trees,
        /// treatment history, dead trees and tree layers.
        /// </summary>
        public void FillTreatmentUnit(TreatmentUnit tUnit, bool single)
        {
            // Passes the unit on to the batch fill as an array of one.
            FillTreatmentUnits(new[] { tUnit });
        }

        public void FillTreatmentUnits(IEnumerable<TreatmentUnit> treatmentUnits)
        {
            var tUnits = treatmentUnits.ToList();
            // An empty input returns before any database context is opened.
            if (tUnits.Count == 0)
            {
                return;
            }
            using var context = _db.CreateForestContext();
            var guids = tUnits.Select(t => t.TreatmentUnitGuid).ToList();
            // The cells of all the units come from one query, with their site positions and their
            // reference unit and its region, grouped by treatment unit.
            var cells = context.Cells.AsNoTracking()
                .Include(c => c.SitePositions)
                .Include(c => c.ReferenceUnit).ThenInclude(r => r.IpakRegionNavigation)
                .Where(c => guids.Contains(c.TreatmentUnitGuid))
                .ToList()
                .ToLookup(c => c.TreatmentUnitGuid);
            foreach (var tUnit in tUnits)
            {
                var predictionUnits = new PredictionUnitCollection();
                foreach (var cell in cells[tUnit.TreatmentUnitGuid])
                {
                    // Each cell becomes one prediction unit, using the treatment unit's MaxPeriod.
                    var predictionUnit = new PredictionUnit(tUnit.MaxPeriod, tUnit, cell, cell.ReferenceUnit);
                    // The same context is reused to read the trees, history, dead trees and layers
                    // of every cell: four queries per cell.
                    fillPredictionUnit(context, predictionUnit, cell.ReferenceUnitGuid);
                    predictionUnits.Add(predictionUnit);
                }
                // Called for every unit, so a unit without cells gets an empty collection.
                tUnit.InitializePredictionUnits(predictionUnits);
            }
        }

        /// <summary>
        /// Fills the trees, treatment history, dead trees and tree layers of a prediction unit
        /// that was read without them.
        /// </summary>
        public void LoadPredictionUnitSingle(PredictionUnit predictionUnit)
        {
            using var context = _db.CreateForestContext();
            // All four collections are replaced with new empty ones before filling, so anything
            // they held before is dropped, not added to.
            predictionUnit.Trees = new TreeCollection(predictionUnit.TreatmentUnit.MaxPeriod, predictionUnit);
            predictionUnit.PreviousTreatments = new TreatmentCollection(predictionUnit.TreatmentUnit, predictionUnit.TreatmentUnit.MaxPeriod);
            predictionUnit.DeadTrees = new List<DeadTree>();
            predictionUnit.TreeLayers = new List<TreeLayer>();
            fillPredictionUnit(context, predictionUnit, predictionUnit.ReferenceUnitGuid);
        }

        /// <summary>
        /// Reads the rows keyed by the reference unit guid, not by the cell.
        /// </summary>
        private static void fillPredictionUnit(ForestDbContext context, PredictionUnit predictionUnit, Guid referenceUnitGuid)
        {
            int maxPeriods = predictionUnit.TreatmentUnit.MaxPeriod;
            // Trees are added in the order of their OriginalId.
            foreach (var tree in context.Trees.AsNoTracking().Where(t => t.ReferenceUnitGuid == referenceUnitGuid).OrderBy(t => t.OriginalId).ToList())
            {
                predictionUnit.Trees.Add(new Tree(maxPeriods, predictionUnit, toRecord(tree)));
            }
            // The dominant species is taken from the first before-state after the trees are added,
            // and every history record is then added with it.
            var dominantSpecies = predictionUnit.BeforeArray[0].DominantPineOrSpruce;
            foreach (var history in context.TreatmentHistories.AsNoTracking().Where(t => t.ReferenceUnitGuid == referenceUnitGuid).ToList())
            {
                predictionUnit.PreviousTreatments.Add(history, dominantSpecies);
            }
            foreach (var deadTree in context.DeadTrees.AsNoTracking().Where(t => t.ReferenceUnitGuid == referenceUnitGuid).ToList())
            {
                predictionUnit.DeadTrees.Add(new DeadTree(predictionUnit, deadTree));
            }
            // Layers come with their distributions, in the order of their OrdinalNumber.
            foreach (var layer in context.TreeLayers.AsNoTracking().Include(l => l.TreeLayerDistributions)
                         .Where(l => l.ReferenceUnitGuid == referenceUnitGuid).OrderBy(l => l.OrdinalNumber).ToList())
            {
                predictionUnit.TreeLayers.Add(new TreeLayer(layer));
            }
        }

        /// <summary>
        /// A record laid out as Tree.DBCol.
        /// </summary>
        private static IDataRecord toRecord(TreeEntity entity)
        {
            // As with the treatment unit record, the order of the columns is the layout the tree
            // reads, so it must not change.
            var table = new DataTable();
            table.Columns.Add("TreeGuid", typeof(Guid));
            table.Columns.Add("SpeciesCode", typeof(int));
            table.Columns.Add("Diameter", typeof(double));
            table.Columns.Add("Stems", typeof(double));
            table.Columns.Add("TypeCode", typeof(int));
            table.Columns.Add("GPSEast", typeof(double));
            table.Columns.Add("GPSNorth", typeof(double));
            table.Columns.Add("SpeciesGroup", typeof(int));
            table.Columns.Add("Height", typeof(float));
            table.Columns.Add("ReferenceUnitGuid", typeof(Guid));
            table.Columns.Add("OriginalId", typeof(int));
            table.Columns.Add("Age", typeof(float));
            table.Columns.Add("TreeOrigin", typeof(int));
            // A null stem count becomes 1. The species group is derived from the species code, not
            // read from the entity, and height and age are narrowed to float; any other null
            // becomes DBNull.
            table.Rows.Add(entity.TreeGuid, entity.SpeciesCode, (object)entity.Diameter ?? DBNull.Value, entity.Stems ?? 1d,
                entity.TypeCode, (object)entity.GPSEast ?? DBNull.Value, (object)entity.GPSNorth ?? DBNull.Value,
                (int)SpeciesCodeConverter.GetSpeciesGroupCode((SpeciesCode)entity.SpeciesCode),
                entity.Height.HasValue ? (object)(float)entity.Height.Value : DBNull.Value, entity.ReferenceUnitGuid,
                (object)entity.OriginalId ?? DBNull.Value, entity.Age.HasValue ? (object)(float)entity.Age.Value : DBNull.Value,
                (object)entity.TreeOrigin ?? DBNull.Value);
            var reader = table.CreateDataReader();
            reader.Read();
            return reader;
        }

        /// <summary>
        /// Fills the trial series revisions of the treatment units.
        /// </summary>
        public void FillTrialSeries(IEnumerable<TreatmentUnit> treatmentUnits)
        {
            // Unlike FillTreatmentUnits, an empty list still opens a context and runs the query.
            var tUnits = treatmentUnits.ToList();
            using var context = _db.CreateForestContext();
            var guids = tUnits.Select(t => t.TreatmentUnitGuid).ToList();
            // The revisions of all units come from one query, with their trees and treatments,
            // grouped by treatment unit.
            var revisions = context.TrialSerieRevisions.AsNoTracking()
                .Include(r => r.TrialSerieTrees)
                .Include(r => r.TrialSerieTreatments)
                .Where(r => guids.Contains(r.TreatmentUnitGuid))
                .ToList()
                .ToLookup(r => r.TreatmentUnitGuid);
            foreach (var tUnit in tUnits)
            {
                // Each unit gets its revisions sorted by revision date; a unit without any gets an
                // empty sequence.
                TrialSerieFactory.AssignTrialSeries(tUnit, revisions[tUnit.TreatmentUnitGuid].OrderBy(r => r.RevisionDate));
            }
        }

        #endregion

        #region Polygons

        /// <summary>
        /// The outline of a treatment unit, with the unit's description as stand id and its area's
        /// description; null when the unit has no polygon.
        /// </summary>
        public GIS.TreatmentUnitPolygon GetPolygon(Guid treatmentUnitGuid)
        {
            using var context = _db.CreateForestContext();
            // Units without a polygon are filtered out in the query, so both a missing guid and a
            // missing polygon give null.
            var unit = context.TreatmentUnits.AsNoTracking()
                .Where(t => t.TreatmentUnitGuid == treatmentUnitGuid && t.GIS_Polygon != null)
                .Select(t => new { t.GIS_Polygon, t.Description, AreaDescription = t.AreaNavigation.Description })
                .FirstOrDefault();
            return unit == null ? null : new GIS.TreatmentUnitPolygon(unit.GIS_Polygon, unit.Description, unit.AreaDescription);
        }

        #endregion

        #region Stand registers

        public IList<StandObjectData> GetStandObjects(int standRegisterId)
        {
            using var context = _db.CreateForestContext();
            // The stand objects are loaded with the same three related collections as in
            // readTreatmentUnits, then wrapped.
            return context.StandObjects.AsNoTracking()
                .Include(s => s.StandObjectLayers)
                .Include(s => s.OverstoreyStandObjectData)
                .Include(s => s.RetentionStandObjectData)
                .Where(s => s.StandRegisterId == standRegisterId)
                .ToList()
                .Select(s => new StandObjectData(s))
                .ToList();
        }

        public StandRegisterEntity GetStandRegister(int standRegisterId)
        {
            using var context = _db.CreateForestContext();
            // Null when no register has that id.
            return context.StandRegisters.AsNoTracking().FirstOrDefault(s => s.StandRegisterId == standRegisterId);
        }

        public dsForest.StandRegisterDataTable GetStandRegisters()
        {
            var table = new dsForest().StandRegister;
            using var context = _db.CreateForestContext();
            // Rows are added in the order of StandRegisterId.
            foreach (var entity in context.StandRegisters.AsNoTracking().OrderBy(s => s.StandRegisterId).ToList())
            {
                var row = table.NewStandRegisterRow();
                row.StandRegisterId = entity.StandRegisterId;
                row.Description = entity.Description;
                row.CreatedBy = entity.CreatedBy;
                row.CreatedDate = entity.CreatedDate;
                // A null DataUsage leaves that column of the row unset.
                if (entity.DataUsage.HasValue)
                {
                    row.DataUsage = entity.DataUsage.Value;
                }
                table.Rows.Add(row);
            }
            // Marks every added row as unchanged, so the table reports no pending changes.
            table.AcceptChanges();
            return table;
        }

        /// <summary>
        /// Fills the register's row and, with includeStandObjects, its stand objects into ds.
        /// </summary>
        public void FillStandRegister(dsForest ds, int standRegisterId, bool includeStandObjects)
        {
            using var context = _db.CreateForestContext();
            // The rows are added to the tables of ds, next to any rows those tables already hold.
            fillTable(ds.StandRegister, context.StandRegisters.AsNoTracking().Where(s => s.StandRegisterId == standRegisterId).ToList());
            if (includeStandObjects)
            {
                fillTable(ds.StandObject, context.StandObjects.AsNoTracking().Where(s => s.StandRegisterId == standRegisterId).ToList());
            }
        }

        /// <summary>
        /// Fills the areas that the condition (an SQL WHERE clause, or empty) selects into ds.
        /// </summary>
        public void FillAreas(dsForest ds, string condition)
        {
            using var context = _db.CreateForestContext();
            // The condition is put straight after the table name, so an empty condition reads
            // every area, and anything else must begin with its own WHERE.
            fillTable(ds.Area, context.Areas.FromSqlRaw("SELECT * FROM Area " + condition).AsNoTracking().ToList());
        }

        /// <summary>
        /// The overstorey layer (layer 2) of a stand object as a row of its own dsForest, or null.
        /// </summary>
        public dsForest.StandObjectRow GetStandObjectOverstoreyLayer(Guid standObjectGuid)
        {
            using var context = _db.CreateForestContext();
            // Layer 2 is looked for among the stand objects whose parent is the given stand
            // object; the first match is taken.
            var layer = context.StandObjects.AsNoTracking().FirstOrDefault(s => s.ParentStandObjectGuid == standObjectGuid && s.Layer == 2);
            if (layer == null)
            {
                return null;
            }
            // Constraints are switched off so the single row can be added without the dataset
            // checking it against its other tables.
            var ds = new dsForest { EnforceConstraints = false };
            fillTable(ds.StandObject, new[] { layer });
            return ds.StandObject[0];
        }

        /// <summary>
        /// Adds one row per entity, each column taking the entity's property of the same name (in
        /// any letter case); the rows are left unchanged, as a database adapter's fill leaves them.
        /// </summary>
        private static void fillTable(DataTable table, IEnumerable<object> entities)
        {
            foreach (var entity in entities)
            {
                var row = table.NewRow();
                foreach (var property in entity.GetType().GetProperties())
                {
                    // The column collection's name lookup is what lets a property match a column
                    // whatever the letter case; properties without a matching column, such as
                    // navigation collections, are skipped.
                    var column = table.Columns[property.Name];
                    if (column == null)
                    {
                        continue;
                    }
                    var value = property.GetValue(entity);
                    if (value is DateOnly date)
                    {
                        // DateOnly values are turned into DateTime before being stored.
                        value = ((DateOnly?)date).ToNullableDateTime();
                    }
                    // Null becomes DBNull; a convertible value is changed to the column's type,
                    // for example an int property into a long column, and any other value, such as
                    // a Guid or a byte array, is stored as it is.
                    row[column] = value == null ? DBNull.Value : value is IConvertible ? Convert.ChangeType(value, column.DataType) : value;
                }
                table.Rows.Add(row);
            }
            // Rows are marked unchanged only after every entity has been added.
            table.AcceptChanges();
        }

        #endregion
    }
}
