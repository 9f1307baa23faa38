/*
 * Copies a root area and its whole sub-area tree into new rows, splitting each treatment unit that
 * has a nature-conservation share into a productive unit and a set-aside unit. DoWork first asks
 * the active forest domain template for a share per treatment unit, then loads the areas without
 * tracking. It builds the split units, cells, correction factors, stand objects and polygons,
 * linked through a map keyed by the source unit guid. fixEntries then gives every row a new key
 * and rewrites each reference through a shared old-to-new guid dictionary. All rows are
 * bulk-inserted in one transaction, and the working lists are cleared afterwards.
 */
using System.ComponentModel;
using System.Data;
using DotSpatial.Data;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.GIS.SpatialRelations;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Single-use worker: the collected rows live in instance lists between the build steps and the
    /// insert, so one instance should not run DoWork concurrently.
    /// </summary>
    public class CloneAndSplitAreaWorker : ILongRunningOperation, IBackgroundOperation
    {
        private readonly DBInfo _db;
        private readonly Area _rootArea;
        /// <summary>
        /// Rows to be inserted, filled by DoWork in stages and emptied in its finally block.
        /// </summary>
        private readonly List<StandRegisterEntity> _standRegisters = new List<StandRegisterEntity>();
        private readonly List<AreaEntity> _areas = new List<AreaEntity>();
        private readonly List<TreatmentUnitEntity> _treatmentUnits = new List<TreatmentUnitEntity>();
        private readonly List<StandObjectEntity> _standObjects = new List<StandObjectEntity>();
        private readonly List<CellEntity> _cells = new List<CellEntity>();
        private readonly List<ReferenceUnitEntity> _referenceUnits = new List<ReferenceUnitEntity>();
        private readonly List<TreeEntity> _trees = new List<TreeEntity>();
        private readonly List<CorrectionFactorEntity> _correctionFactors = new List<CorrectionFactorEntity>();
        private readonly List<GIS_Polygon> _gisPolygons = new List<GIS_Polygon>();
        private readonly string _areaName;
        private readonly bool _changeManagementClassToNo;
        /// <summary>
        /// Maps each source guid (area, treatment unit, stand object, reference unit) to its new
        /// guid so child rows can be re-pointed; recreated on every DoWork call.
        /// </summary>
        private IDictionary<Guid, Guid> _translationDictionary;

        /// <summary>
        /// Only forestDb is null-checked here; a null or non-root area is reported by DoWork
        /// through Message instead of an exception.
        /// </summary>
        public CloneAndSplitAreaWorker(DBInfo forestDb, Area rootAreaToCopy, string newAreaName,
            bool changeManagementClassToNo)
        {
            ArgumentNullException.ThrowIfNull(forestDb, "forestDb");

            _db = forestDb;

            _rootArea = rootAreaToCopy;
            _areaName = newAreaName;
            _changeManagementClassToNo = changeManagementClassToNo;
        }

        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;
        /// <summary>
        /// Holds the reason for an early exit; it is not set when the copy is written.
        /// </summary>
        public string Message { get; private set; }


        /// <summary>
        /// Runs the whole copy. The order matters: the split map is filled while the treatment
        /// units are enumerated, and the later steps read that map.
        /// </summary>
        public void DoWork()
        {
            _translationDictionary = new Dictionary<Guid, Guid>();
            // A null area also fails this test, because the null-conditional call yields null and
            // null is not true.
            if (_rootArea?.IsRoot() != true)
            {
                Message = Resources.CloneAndSplitAreaWorker_No_root_selected;
                return;
            }

            IDictionary<Guid, float> ncProportionPerTreatmentUnitGuid;
            try
            {
                ncProportionPerTreatmentUnitGuid = evaluateForestDomains();
                // All() is true for an empty dictionary, so having no nature-conservation domains
                // at all also stops here.
                if (ncProportionPerTreatmentUnitGuid.Values
                    .All(v => v < double.Epsilon))
                {
                    Message = Resources.CloneAndSplitAreaWorker_No_NC_Area;
                    return;
                }
            }
            catch (Exception)
            {
                // Any failure while evaluating, such as having no active template, ends the run
                // with this message and nothing written.
                Message = "Cancelled";
                return;
            }

            // Fills _areas in parent-before-child order; fixEntries depends on that order to remap
            // parent guids.
            _db.UsingForestContext(context => fillAllAreas(context, _rootArea));

            Dictionary<Guid, NewCellData> cellMap = new();

            var sourceTreatmentUnits = _areas.SelectMany(a => a.TreatmentUnits).ToList();
            onStatusChanged("Cloning Treatment Units", 1);
            // The result is lazy; AddRange on the next line enumerates it, and that enumeration
            // fills cellMap, which the following steps need.
            var newNcTReatmentUnits = addTreatmentUnitRows(sourceTreatmentUnits,
                ncProportionPerTreatmentUnitGuid, cellMap);
            _treatmentUnits.AddRange(newNcTReatmentUnits);
            // Cells are matched to the split units through cellMap, using each cell's source
            // treatment unit guid.
            var newCells = addCellRows(sourceTreatmentUnits.SelectMany(tu => tu.Cells), cellMap);
            _cells.AddRange(newCells);

            var newCorrectionFactorTable = addCorrectionFactorRows(
                sourceTreatmentUnits.SelectMany(tu => tu.CorrectionFactors), cellMap);
            _correctionFactors.AddRange(newCorrectionFactorTable);

            // Stand objects are matched through the StandObjectGuid of each productive row, and
            // the units are given their new stand object guids.
            var newStandObjects = addStandObjectData(sourceTreatmentUnits.Select(tu => tu.StandObject), cellMap);
            _standObjects.AddRange(newStandObjects);


            // Reference units and trees come from navigations on the source cells (the new cells are
            // copies without them) and are not copied separately; they get new guids in fixEntries.
            _referenceUnits.AddRange(sourceTreatmentUnits.SelectMany(tu => tu.Cells).Select(c => c.ReferenceUnit));
            _trees.AddRange(_referenceUnits.SelectMany(ru => ru.Trees));
            _gisPolygons.AddRange(addShapeData(cellMap));
            // Must run after _standObjects is filled and before fixEntries, which renumbers the
            // register ids this query matches on.
            _standRegisters.AddRange(_db.UsingForestContext(loadReferencedStandRegisters));
            // Rewrites every key and foreign key; after this no row refers to a source guid.
            fixEntries();

            // A fresh context is used for writing; the loaded entities are untracked, so only the
            // bulk inserts write them.
            using var context = _db.CreateForestContext();
            using var trans = context.Database.BeginTransaction();
            try
            {
                var bulk = DbBulkOperation.Create(context);
                // Every insert shares one transaction, so a failure in any of them rolls back the
                // earlier ones and rethrows. Each row goes in as a copy of its columns: the loaded
                // rows' navigations reach the source rows and rows of the other lists.
                bulk.BulkInsert(_standRegisters.Select(r => r.CopyEntity()));
                bulk.BulkInsert(_areas.Select(r => r.CopyEntity()));
                bulk.BulkInsert(_standObjects.Select(r => r.CopyEntity()));
                bulk.BulkInsert(_treatmentUnits.Select(r => r.CopyEntity()));
                bulk.BulkInsert(_gisPolygons.Select(r => r.CopyEntity()));

                bulk.BulkInsert(_correctionFactors.Select(r => r.CopyEntity()));
                bulk.BulkInsert(_referenceUnits.Select(r => r.CopyEntity()));
                bulk.BulkInsert(_cells.Select(r => r.CopyEntity()));
                bulk.BulkInsert(_trees.Select(r => r.CopyEntity()));

                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                throw;
            }
            finally
            {
                // Cleared whether or not the insert succeeded, so the same instance starts empty
                // the next time.
                _standRegisters.Clear();
                _areas.Clear();
                _treatmentUnits.Clear();
                _standObjects.Clear();
                _gisPolygons.Clear();

                _correctionFactors.Clear();
                _referenceUnits.Clear();
                _cells.Clear();
                _trees.Clear();
            }
        }

        /// <summary>
        /// Gives all collected rows new identities and re-points their references. Areas must be
        /// handled before treatment units, and reference units before cells and trees, because
        /// later loops look up guids recorded by earlier ones.
        /// </summary>
        private void fixEntries()
        {
            Dictionary<int, int> standRegisterIdMap = new Dictionary<int, int>(_standRegisters.Count);
            // The nullable Max gives null on an empty table, so null + 1 is null and ?? yields 1.
            // With a current maximum of 41, new ids start at 42.
            int newStandRegisterId = _db.UsingForestContext(context => context.StandRegisters.Select(sr => (int?)sr.StandRegisterId).Max()) +
                                     1 ?? 1;
            // Registers are numbered in list order, e.g. three registers become 42, 43 and 44; the
            // map translates stand object references.
            for (var index = 0; index < _standRegisters.Count; index++)
            {
                var standRegister = _standRegisters[index];
                var id = newStandRegisterId + index;
                standRegisterIdMap[standRegister.StandRegisterId] = id;
                standRegister.StandRegisterId = id;
                standRegister.Description += " Split Copy";
            }

            // fix Areas
            foreach (var area in _areas)
            {
                // The new guid is recorded before the children are visited; child areas follow
                // their parent in _areas, so the lookup below finds it.
                _translationDictionary[area.AreaGuid] = area.AreaGuid = Guid.NewGuid();

                if (area.ParentAreaGuid.HasValue)
                {
                    // Throws KeyNotFoundException if a parent is not among the copied areas.
                    area.ParentAreaGuid = _translationDictionary[area.ParentAreaGuid.Value];
                }
                else
                {
                    // Only the copied root has no parent, so it alone takes the new name.
                    area.Description = _areaName;
                }
            }

            foreach (var treatmentUnit in _treatmentUnits)
            {
                treatmentUnit.AreaGuid = _translationDictionary[treatmentUnit.AreaGuid];
                // The guid being replaced is the source unit's (the set-aside part's is the one set
                // while splitting), which is also the guid cells, correction factors and stand
                // objects were linked to.
                _translationDictionary[treatmentUnit.TreatmentUnitGuid] = treatmentUnit.TreatmentUnitGuid = Guid.NewGuid();
                var standObject = treatmentUnit.StandObject;
                // The stand object guid is translated only once; a later unit with the same guid
                // reuses the new value recorded here.
                if (!_translationDictionary.TryGetValue(treatmentUnit.StandObjectGuid!.Value, out var newStandObjectId))
                {
                    newStandObjectId = Guid.NewGuid();
                    _translationDictionary[treatmentUnit.StandObjectGuid!.Value] =
                        standObject.StandObjectGuid = newStandObjectId;
                }

                treatmentUnit.StandObjectGuid = newStandObjectId;
                // Throws if the stand object's register was not loaded by
                // loadReferencedStandRegisters.
                standObject.StandRegisterId = standRegisterIdMap[standObject.StandRegisterId];


                // The polygon is re-pointed through the navigation, so it follows the unit's new
                // guid; an unsplit unit's polygon is the source row, whose key the database gives anew.
                if (treatmentUnit.GIS_Polygon is { } piece)
                {
                    piece.TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid;
                    piece.Id = default;
                }
            }

            // A set-aside points at the unit it lies within, which has a new guid now too.
            foreach (var treatmentUnit in _treatmentUnits.Where(tu => tu.SetAsideWithinTreatmentUnit.HasValue))
            {
                treatmentUnit.SetAsideWithinTreatmentUnit = _translationDictionary[treatmentUnit.SetAsideWithinTreatmentUnit!.Value];
            }

            foreach (var referenceUnit in _referenceUnits)
            {
                _translationDictionary[referenceUnit.ReferenceUnitGuid] = referenceUnit.ReferenceUnitGuid = Guid.NewGuid();
            }

            // Both lookups throw if a cell refers to a treatment unit or reference unit that was
            // not collected.
            foreach (var cell in _cells)
            {
                cell.TreatmentUnitGuid = _translationDictionary[cell.TreatmentUnitGuid];
                cell.ReferenceUnitGuid = _translationDictionary[cell.ReferenceUnitGuid];
            }

            foreach (var tree in _trees)
            {
                tree.ReferenceUnitGuid = _translationDictionary[tree.ReferenceUnitGuid];
                tree.TreeGuid = Guid.NewGuid();
            }

            foreach (var cf in _correctionFactors)
            {
                cf.TreatmentUnitGuid = _translationDictionary[cf.TreatmentUnitGuid];
                // Reset to the default value so no copied row carries the key of the source row.
                cf.PrimaryId = default;
            }
        }

        /// <summary>
        /// Yields the productive and set-aside polygons of every map entry. For units that were not
        /// split this is the polygon loaded with the source unit.
        /// </summary>
        private IEnumerable<GIS_Polygon> addShapeData(
            IDictionary<Guid, NewCellData> cellMap)
        {
            foreach (var cellData in cellMap.Values)
            {
                if (cellData.NewTreatmentUnitRow?.GIS_Polygon is { } tnTuPoly)
                {
                    yield return tnTuPoly;
                }

                if (cellData.NewNCUnitRow?.GIS_Polygon is { } tnNcPoly)
                {
                    yield return tnNcPoly;
                }
            }
        }

        /// <summary>
        /// Assigns the loaded treatment units to forest domains and turns the result into a
        /// set-aside share per unit guid.
        /// </summary>
        private IDictionary<Guid, float> evaluateForestDomains()
        {
            var areaTreatmentUnitInfoCollection = _rootArea.AllTreatmentUnitInfos;
            onStatusChanged("Evaluating Forest Domains", areaTreatmentUnitInfoCollection.Count);


            var project = Service<IProjectService>.Get().ActiveProject;
            if (project == null)
            {
                // A null result makes the Values check in DoWork throw, which is caught there and
                // reported as cancelled.
                return null;
            }

            // Only the first active template is used; having none throws.
            var evaluatedDomains =
                (project.GetItems<ForestDomainTemplate>().FirstOrDefault(t => t.Active)
                 ?? throw new Exception("No forest domain template selected")).EvaluateForestDomains(project,
                    areaTreatmentUnitInfoCollection, false);

            return getNCPerTreatmentUnit(evaluatedDomains);
        }

        /// <summary>
        /// Domains without a nature-conservation control table add no entries, and such units are
        /// later copied without splitting. If a unit appears in several domains, the last one wins.
        /// </summary>
        private IDictionary<Guid, float> getNCPerTreatmentUnit(
            IDictionary<ForestDomain, IList<TreatmentUnitInfo>> domainAssignment)
        {
            var ncProportionPerTreatmentUnitGuid = new Dictionary<Guid, float>();

            foreach (var domain in domainAssignment)
            {
                var ncTable = domain.Key.DomainSettingsCategory.GetControlTable<NatureConservationControlTable>();
                if (ncTable == null)
                {
                    continue;
                }

                var proportion = ncTable.AreaProportion;
                foreach (var treatmentUnitInfo in domain.Value)
                {
                    // Units that already have a parent, or are already WithinStand or EdgeZone
                    // set-asides, get 0 so they are not split again; other units get the domain's
                    // share, e.g. 0.15.
                    if (treatmentUnitInfo.ParentGuid is { } parentGuid && parentGuid != Guid.Empty ||
                        treatmentUnitInfo.SetAsideType is SetAsideType.WithinStand or SetAsideType.EdgeZone)
                    {
                        ncProportionPerTreatmentUnitGuid[treatmentUnitInfo.Guid] = 0f;
                    }
                    else
                    {
                        ncProportionPerTreatmentUnitGuid[treatmentUnitInfo.Guid] = (float)proportion;
                    }
                }
            }

            return ncProportionPerTreatmentUnitGuid;
        }

        /// <summary>
        /// Yields the source unit unchanged when it has no share, or a productive copy and a
        /// set-aside copy when it does. In both cases it records the pair in cellMap under the
        /// source guid.
        /// </summary>
        private IEnumerable<TreatmentUnitEntity> addTreatmentUnitRows(
            IEnumerable<TreatmentUnitEntity> sourceTreatmentUnits, IDictionary<Guid, float> ncPerTUnit,
            IDictionary<Guid, NewCellData> cellMap)
        {
            // create tUnits for each cell

            foreach (var originalTreatmentUnit in sourceTreatmentUnits)
            {
                var oldTreatmentUnitGuid = originalTreatmentUnit.TreatmentUnitGuid;
                var gisPolygon = originalTreatmentUnit.GIS_Polygon;

                // Units missing from the dictionary are treated the same as a zero share.
                if (!ncPerTUnit.TryGetValue(oldTreatmentUnitGuid, out var proportion) ||
                    proportion <= float.Epsilon)
                {
                    var cellData = new NewCellData(originalTreatmentUnit, null);
                    cellMap.Add(originalTreatmentUnit.TreatmentUnitGuid, cellData);
                    // The source entity itself is reused as the productive row, with no NC row in
                    // its map entry.
                    yield return originalTreatmentUnit;
                    continue;
                }

                var otherProportion = 1 - proportion;
                var newTreatmentUnitRow = originalTreatmentUnit.CopyEntity();
                var ncTreatmentUnit = originalTreatmentUnit.CopyEntity();
                // The productive copy keeps the source guid until fixEntries gives it its new one,
                // so that a set-aside within the source unit is pointed at the copy too.
                var originalTreatmentUnitGuid = newTreatmentUnitRow.TreatmentUnitGuid;

                // Area and AreaFactor are split by the share: with Area 10 and share 0.2 the
                // productive row gets 8 and the NC row gets 2.
                newTreatmentUnitRow.Area *= otherProportion;
                newTreatmentUnitRow.AreaFactor *= otherProportion;
                newTreatmentUnitRow.SetAsideType = (int)SetAsideType.WithinStand;

                ncTreatmentUnit.TreatmentUnitGuid = Guid.NewGuid();

                ncTreatmentUnit.Area *= proportion;
                ncTreatmentUnit.AreaFactor *= proportion;
                ncTreatmentUnit.Description = ncTreatmentUnit.Description.Trim() + "_NC";
                ncTreatmentUnit.SetAsideType = (int)SetAsideType.WithinStand;
                // Links the set-aside unit to the productive unit it was split from, by the
                // source guid that unit still has.
                ncTreatmentUnit.SetAsideWithinTreatmentUnit = newTreatmentUnitRow.TreatmentUnitGuid;


                // Units without a polygon are still split by area; only the geometry step is
                // skipped.
                if (gisPolygon != null)
                {
                    IFeature currentFeature = new Feature(gisPolygon.Shape);

                    var newFeature = new FeatureSet(
                        new List<IFeature>() { currentFeature });
                    newFeature.Projection = currentFeature.ParentFeatureSet.Projection;
                    newFeature.DataTable.Columns.AddRange(new[]
                        { new DataColumn("NCproportion", typeof(double)) });
                    // The share is passed to NcPatchesCalculator as a per-feature attribute on a
                    // one-feature set in the source projection.
                    newFeature.Features[0].DataRow["NCProportion"] = proportion;

                    NcPatchesCalculator ncPatchesCalculator = new NcPatchesCalculator(newFeature);

                    var splitFeatureSet = ncPatchesCalculator.CreateNewFeatureSet();

                    // The first two features are taken as the NC part and the productive part, so
                    // fewer than two aborts the whole run.
                    if (splitFeatureSet.Features.Count < 2)
                    {
                        throw new Exception($"Could not create features for treatment unit ");
                    }

                    ncTreatmentUnit.GIS_Polygon = new GIS_Polygon()
                    {
                        TreatmentUnitGuid = ncTreatmentUnit.TreatmentUnitGuid,
                        Shape = splitFeatureSet.Features[0].Geometry,
                    };

                    newTreatmentUnitRow.GIS_Polygon = new GIS_Polygon()
                    {
                        TreatmentUnitGuid = newTreatmentUnitRow.TreatmentUnitGuid,
                        Shape = splitFeatureSet.Features[1].Geometry,
                    };
                }

                cellMap.Add(originalTreatmentUnitGuid,
                    new NewCellData(newTreatmentUnitRow, ncTreatmentUnit));
                yield return newTreatmentUnitRow;
                yield return ncTreatmentUnit;
            }
        }

        /// <summary>
        /// Copies each source cell once for each row in its map entry, giving each copy a new
        /// CellGuid; cells whose unit is not in the map are dropped.
        /// </summary>
        private static IEnumerable<CellEntity> addCellRows(IEnumerable<CellEntity> originalCells,
            IReadOnlyDictionary<Guid, NewCellData> cellMap)
        {
            // create cells for new tUnits

            foreach (var originalCell in originalCells)
            {
                if (!cellMap.TryGetValue(originalCell.TreatmentUnitGuid, out var cellData))
                {
                    continue;
                }

                // Both copies are made up front; the NC copy is discarded when the unit was not
                // split.
                var newTreatmentUnitCell = originalCell.CopyEntity();
                var ncTreatmentUnitCell = originalCell.CopyEntity();
                if (cellData.NewTreatmentUnitRow != null)
                {
                    newTreatmentUnitCell.CellGuid = Guid.NewGuid();

                    newTreatmentUnitCell.TreatmentUnitGuid = cellData.NewTreatmentUnitRow.TreatmentUnitGuid;
                    yield return newTreatmentUnitCell;
                }

                if (cellData.NewNCUnitRow != null)
                {
                    ncTreatmentUnitCell.CellGuid = Guid.NewGuid();
                    ncTreatmentUnitCell.TreatmentUnitGuid = cellData.NewNCUnitRow.TreatmentUnitGuid;
                    // The NC copy is told apart by the " NC" suffix on its description.
                    ncTreatmentUnitCell.Description += " NC";
                    yield return ncTreatmentUnitCell;
                }
            }
        }

        /// <summary>
        /// The productive row gets a copy of each factor, and the NC row gets the source instance
        /// itself, re-pointed.
        /// </summary>
        private IEnumerable<CorrectionFactorEntity> addCorrectionFactorRows(
            IEnumerable<CorrectionFactorEntity> originalEntities, IDictionary<Guid, NewCellData> cellMap)
        {
            foreach (CorrectionFactorEntity cf in originalEntities)
            {
                // The indexer throws if a factor belongs to a unit that is not in the map.
                var cellData = cellMap[cf.TreatmentUnitGuid];
                if (cellData.NewTreatmentUnitRow != null)
                {
                    var newCf = cf.CopyEntity();
                    newCf.TreatmentUnitGuid = cellData.NewTreatmentUnitRow.TreatmentUnitGuid;
                    yield return newCf;
                }

                if (cellData.NewNCUnitRow != null)
                {
                    cf.TreatmentUnitGuid = cellData.NewNCUnitRow.TreatmentUnitGuid;
                    yield return cf;
                }
            }
        }

        /// <summary>
        /// Splits each distinct stand object into a productive copy and, for split units, an NC
        /// version. Both take their areas from the matching unit row, and the new stand objects are
        /// written back onto the units, where fixEntries renumbers them.
        /// </summary>
        private IEnumerable<StandObjectEntity> addStandObjectData(
            IEnumerable<StandObjectEntity> sourceTable, IDictionary<Guid, NewCellData> cellMap)
        {
            // ToDictionary throws ArgumentException if two source units name the same stand
            // object.
            var standObjectGuidToCellMap = cellMap.Where(kvp => kvp.Value.NewTreatmentUnitRow is { StandObjectGuid: { } })
                .ToDictionary(c => c.Value.NewTreatmentUnitRow.StandObjectGuid!.Value);

            // DistinctBy ensures a stand object shared by the loaded units is handled once.
            foreach (var standObject in sourceTable.OfType<StandObjectEntity>().DistinctBy(so => so.StandObjectGuid))
            {
                if (!standObjectGuidToCellMap.TryGetValue(standObject.StandObjectGuid, out var cellData))
                {
                    continue;
                }

                var value = cellData.Value;
                if (value.NewTreatmentUnitRow != null)
                {
                    // With a productive unit area of 8, TotalArea and ProductiveArea become 8 and
                    // NatureConservationArea becomes 0.
                    var newStandobject = standObject.CopyEntity();
                    newStandobject.TotalArea = value.NewTreatmentUnitRow.Area;
                    newStandobject.ProductiveArea = value.NewTreatmentUnitRow.Area;
                    newStandobject.NatureConservationArea = 0F;

                    newStandobject.NcAreaSplitDuringImport = true;

                    newStandobject.StandObjectGuid = Guid.NewGuid();

                    value.NewTreatmentUnitRow.StandObjectGuid = newStandobject.StandObjectGuid;
                    value.NewTreatmentUnitRow.StandObject = newStandobject;

                    yield return newStandobject;
                }

                if (value.NewNCUnitRow is not null)
                {
                    // The source stand object instance itself becomes the NC stand object, so its
                    // StandId and areas are changed in place.
                    var newStandobject = standObject;
                    newStandobject.TotalArea = value.NewNCUnitRow.Area;
                    newStandobject.ProductiveArea = value.NewNCUnitRow.Area;
                    newStandobject.NatureConservationArea = 0F;
                    newStandobject.IsNcUnitCreatedDuringImport = true;
                    // The "_NC" suffix marks the set-aside stand; ManagementClass 0 is applied
                    // only when the constructor flag asked for it.
                    newStandobject.StandId = newStandobject.StandId.Trim() + "_NC";
                    if (_changeManagementClassToNo)
                    {
                        newStandobject.ManagementClass = 0;
                    }

                    newStandobject.StandObjectGuid = Guid.NewGuid();

                    value.NewNCUnitRow.StandObjectGuid = newStandobject.StandObjectGuid;
                    value.NewNCUnitRow.StandObject = newStandobject;

                    yield return newStandobject;
                }
            }
        }

        /// <summary>
        /// Loads one area with its units, cells, reference units, trees, polygons, correction
        /// factors and stand objects, then recurses into the area's children depth-first.
        /// </summary>
        private void fillAllAreas(ForestDbContext context, Area area)
        {
            // The entities are untracked, so their keys can be rewritten and the rows inserted as
            // new; split queries keep the many includes from multiplying rows. A unit's area is the
            // area loaded here: its navigation back to it is a cycle, which no-tracking queries refuse.
            var areaEntities = context.Areas.Where(a => a.AreaGuid == area.AreaGuid)
                .Include(a => a.TreatmentUnits)
                .ThenInclude(tu => tu.Cells)
                .ThenInclude(cell => cell.ReferenceUnit)
                .ThenInclude(ru => ru.Trees).Include(a => a.TreatmentUnits).ThenInclude(tu => tu.GIS_Polygon)
                .Include(a => a.TreatmentUnits).ThenInclude(tu => tu.CorrectionFactors).Include(a => a.TreatmentUnits)
                .ThenInclude(tu => tu.StandObject)
                .AsSplitQuery()
                .AsNoTracking().ToList();

            _areas.AddRange(areaEntities);

            foreach (var childArea in area.Children)
            {
                fillAllAreas(context, childArea);
            }
        }

        #region ILongRunningOperation members

        /// <summary>
        /// Declares two big steps to the long-running-operation host.
        /// </summary>
        public int NumberOfBigSteps => 2;

        #endregion

        #region IBackgroundOperation members

        public event EventHandler<StatusEventArgs> StatusChanged;

        #endregion

        /// <summary>
        /// Raises StatusChanged with a label and the number of steps expected under it.
        /// </summary>
        private void onStatusChanged(string status, int steps)
        {
            StatusChanged?.Invoke(this, new StatusEventArgs(status, steps));
        }

        /// <summary>
        /// Returns true when a ProgressChanged handler set Cancel.
        /// </summary>
        private bool onProgressChanged()
        {
            var eventArgs = new CancelEventArgs();
            ProgressChanged?.Invoke(this, eventArgs);
            return eventArgs.Cancel;
        }

        /// <summary>
        /// Uses the register ids of the collected stand objects before fixEntries renumbers them,
        /// so it must be called first.
        /// </summary>
        private List<StandRegisterEntity> loadReferencedStandRegisters(ForestDbContext context) => context.StandRegisters.AsNoTracking()
            .Where(sr => _standObjects.Select(so => so.StandRegisterId).Distinct().Contains(sr.StandRegisterId)).ToList();

        /// <summary>
        /// Pairs the productive row and the optional set-aside row made from one source treatment
        /// unit; NewNCUnitRow is null when the unit was not split.
        /// </summary>
        private class NewCellData
        {
            public NewCellData(TreatmentUnitEntity newTreatmentUnitRow, TreatmentUnitEntity newNCUnitRow)
            {
                NewTreatmentUnitRow = newTreatmentUnitRow;
                NewNCUnitRow = newNCUnitRow;
            }

            public TreatmentUnitEntity NewTreatmentUnitRow { get; private set; }
            public TreatmentUnitEntity NewNCUnitRow { get; private set; }
        }
    }
}
