/*
 * Copies the area tree under a root area into a new area inside one database transaction, and
 * splits each treatment unit that forest-domain evaluation gives a nature-conservation share into
 * a productive unit and a conservation unit whose areas are scaled by that share. DoWork loads the
 * source rows into one typed dataset and copies or splits them into a second dataset that has the
 * schema but starts empty. It then writes table by table: each pass gives Guid keys new values,
 * records each old-to-new pair in a shared translation dictionary, and remaps references through
 * it. Split polygons are inserted last with raw SQL and read that dictionary, so they must come
 * after the table writes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.GIS.SpatialRelations;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.Properties;
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Runs as a background operation: the constructor only stores its inputs, and DoWork does all
    /// the work. Message is left null on success and is set only when DoWork returns early.
    /// </summary>
    public class CloneAndSplitAreaWorker : ILongRunningOperation, IBackgroundOperation
    {
        /// <summary>
        /// Raised only from onProgressChanged, whose handlers can ask for cancellation through
        /// CancelEventArgs.Cancel.
        /// </summary>
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;
        
        /// <summary>
        /// Connection info used to open a fresh connection in each DoWork call.
        /// </summary>
        private DBInfo _db;
        private Area _rootArea;
        private string _areaName;
        /// <summary>
        /// Source dataset that holds every row read from the database, rebuilt at the start of each
        /// DoWork call with constraints off.
        /// </summary>
        private dsForest _forest;
        /// <summary>
        /// Maps each replaced Guid key to its new value. updatePrimaryKeys fills it;
        /// updateKeysInTable, updateReferencedGuids and addShapeData read it.
        /// </summary>
        private IDictionary<Guid, Guid> _translationDictionary;
        /// <summary>
        /// When true, each conservation stand object created by the split gets ManagementClass 0.
        /// </summary>
        private bool _changeManagementClassToNo = false;

        public CloneAndSplitAreaWorker(DBInfo forestDb, Area rootAreaToCopy, string newAreaName, bool changeManagementClassToNo)
        {
            _db = forestDb;
            _rootArea = rootAreaToCopy;
            _areaName = newAreaName;
            _changeManagementClassToNo = changeManagementClassToNo;
        }

        /// <summary>
        /// Null after a completed run, otherwise the reason DoWork stopped early.
        /// </summary>
        public string Message { get; private set; }

        public void DoWork()
        {
            // Reset before validation so keys recorded by an earlier run cannot be used to remap
            // this run's rows.
            _translationDictionary = new Dictionary<Guid, Guid>();

            // A null or non-root area returns before any database access.
            if (_rootArea == null || !_rootArea.IsRoot())
            {
                Message = Resources.CloneAndSplitAreaWorker_No_root_selected;
                return;
            }
            
            using (var db = DBFactory.GetDB(_db))
            {
                db.Open();
                _forest = new dsForest();
                // Constraints are off because rows arrive table by table, and recursiveFill can
                // load parent rows after their children.
                _forest.EnforceConstraints = false;
                // One ReadCommitted transaction covers all reads and writes. The early returns
                // below leave the using block without calling Commit.
                var tx = db.BeginTransaction(IsolationLevel.ReadCommitted);

                // Treatment units of the root and all descendant areas are loaded first, because
                // fillAllData finds parents and dependent rows by the keys of these units.
                fillAllTreatmentUnits(db, tx, _rootArea);

                fillAllData(db, tx);

                // The order of this list is the order of writing. Area comes first, so new area
                // keys are in the translation dictionary before treatment units remap their area
                // references. Treatment units are written before cells and correction factors for
                // the same reason.
                var tableNames = new string[] { "Area", "StandRegister", "StandObject", "TreatmentUnit", "Cell", "CorrectionFactor", "GIS_Polygon_New" };
                var copyForest = new dsForest();
                var adapters = new Dictionary<string, DbDataAdapter>();
                foreach (var name in tableNames)
                {
                    // The query matches no rows, so Fill brings only the table schema into
                    // copyForest. The adapter is kept to write that table in the loop below.
                    var adapter = db.BuildDbAdapter((IDbTransaction)tx, "select * from " + name + " where 1 = 0");
                    adapter.Fill(copyForest);
                    adapters[name] = adapter;
                }

                // Copied rows still carry their original keys and references until the write loop
                // replaces them, so constraints stay off here too.
                copyForest.EnforceConstraints = false;

                IDictionary<Guid, float> ncPerTreatmentUnit;
                try
                {
                    // Any exception here ends the run with "Cancelled", including a missing active
                    // template. When no project is active the result is null, and reading Values
                    // throws inside this try, so that case also ends with "Cancelled".
                    ncPerTreatmentUnit = evaluateForestDomains();
                    // All returns true on an empty dictionary, so a run with no evaluated units
                    // also reports that there is no conservation area.
                    if (ncPerTreatmentUnit.Values.All(v => v < double.Epsilon))
                    {
                        Message = Resources.CloneAndSplitAreaWorker_No_NC_Area;
                        return;
                    }
                }
                catch (Exception)
                {
                    Message = "Cancelled";
                    return;
                }

                // Second of the two big steps reported through StatusChanged.
                onStatusChanged("Cloning Treatment Units", 1);

                // Area rows go first. addAreaRows also renames the root to the new area name.
                addAreaRows(_forest.Tables["Area"], copyForest.Tables["Area"]);
                // ToDictionary throws if two polygons share a treatment unit guid. This line is
                // outside the try, so that exception leaves DoWork without a commit.
                var polygonDictionary = readShapesFromDatabase(_rootArea).
                     ToDictionary(s => s.TreatmentUnitGuid, s => s);
                // The result is keyed by original treatment unit guid. It drives the copies of
                // cells, correction factors, stand objects and shapes that follow.
                IDictionary<Guid, NewCellData> cellData = addTreatmentUnitRows(_forest.Tables["TreatmentUnit"], copyForest.Tables["TreatmentUnit"],
                    ncPerTreatmentUnit, polygonDictionary);
                addCellRows(_forest.Tables["Cell"], copyForest.Tables["Cell"], cellData);
                addCorrectionFactorRows(_forest.Tables["CorrectionFactor"], copyForest.Tables["CorrectionFactor"], cellData);
                addStandRegisterRow(copyForest);
                addStandObjectData(_forest.Tables["StandObject"], copyForest.Tables["StandObject"], cellData);
                var sb = new System.Text.StringBuilder();
                foreach (DataRow row in copyForest.Tables["CorrectionFactor"].Rows)
                {
                    sb.AppendLine(string.Join(", ", row.ItemArray));
                }

                // Each pass first gives the table's keys new values, then remaps its references.
                // AcceptChanges on the whole dataset, followed by SetAdded on this table's rows
                // only, leaves just this table's rows pending as inserts. Rows written in earlier
                // passes are therefore not sent again.
                foreach (var name in tableNames)
                {
                    // Stand objects get the identity value SQL Server last generated for
                    // StandRegister, which is the register row written in the previous pass. In
                    // this branch, StandObject Guid keys are not given new values here;
                    // addStandObjectData already created new ones.
                    if (name == "StandObject" && copyForest.StandRegister.Rows.Count > 0)
                    {
                        var identCmd = db.BuildCommand(tx, "Select IDENT_CURRENT( 'StandRegister' )");
                        var scalar = identCmd.ExecuteScalar();
                        foreach (var row in copyForest.StandObject.Rows)
                        {
                            ((DataRow)row)["StandRegisterId"] = scalar;
                        }
                    }
                    else
                    {
                        // Each unique Guid column gets fresh values, and the old-to-new pairs are
                        // recorded for this and later tables.
                        updateKeysInTable(copyForest, name);
                    }
                    // References are remapped after the keys change, so a table's links to its own
                    // rows, such as parent areas, resolve in the same pass as links to tables
                    // written earlier.
                    updateReferencedGuids(copyForest, name);
                    copyForest.AcceptChanges();
                    foreach (var row in copyForest.Tables[name].Rows)
                    {
                        ((DataRow)row).SetAdded();
                    }
                    adapters[name].Update(copyForest);
                }
                
                // Shapes are inserted only after every table pass, because their treatment unit
                // guids are resolved through the translation dictionary that the passes build.
                addShapeData(db, tx, cellData);
                
                // Commit is reached only when every step above succeeded. An exception thrown
                // anywhere earlier leaves the transaction uncommitted.
                tx.Commit();
            }
        }

        /// <summary>
        /// Collects polygons depth first, for the given area and every descendant. Each lookup goes
        /// through the root area's ForestManager.
        /// </summary>
        private IList<TreatmentUnitPolygon> readShapesFromDatabase(Area area)
        {
            var polygons = new List<TreatmentUnitPolygon>();

            polygons.AddRange(_rootArea.ForestManager
                                       .GetPolygons(area.AreaGuid));

            foreach (var child in area.Children)
            {
                polygons.AddRange(readShapesFromDatabase(child));
            }

            return polygons;
        }

        /// <summary>
        /// Sends one INSERT per group of up to 100 cellData entries. Each entry adds at most two
        /// value rows, one productive shape and one conservation shape, so a statement holds at
        /// most 200 rows, within SQL Server's limit of 1000 rows per VALUES list.
        /// </summary>
        private void addShapeData(DBBase db, DbTransaction tx, IDictionary<Guid, NewCellData> cellData)
        {
            foreach (var splitData in cellData.Split(100))
            {
                var commandStr = new System.Text.StringBuilder();
                commandStr.AppendLine("INSERT INTO Gis_Polygon_New VALUES");
                var first = true;
                foreach (var kvp in splitData)
                {
                    if (kvp.Value.NewTreatmentUnitShape != null)
                    {
                        //First look at original Tunit guid
                        Guid tUnitGuid = (Guid)kvp.Value.NewTreatmentUnitRow["TreatmentUnitGuid"];
                        Guid newUnitGuid;
                        // The row's guid was set during splitting, or kept by import for an
                        // unsplit unit, and the TreatmentUnit pass then replaced it. The lookup
                        // finds the key that was actually written. For example, an unsplit unit A
                        // was mapped A to A2, so its polygon is stored under A2. Without a
                        // mapping, the guid is used as it is.
                        if (_translationDictionary.TryGetValue(tUnitGuid, out newUnitGuid))
                        {
                            tUnitGuid = newUnitGuid;
                        }

                        addShapeInsertLine(first, commandStr, tUnitGuid, kvp.Value.NewTreatmentUnitShape, kvp.Value.SRId);
                        first = false;
                    }
                    if (kvp.Value.NewNCUnitShape != null)
                    {
                        //First look at NEW TUnit guid                        
                        Guid tUnitGuid = (Guid)kvp.Value.NewNCUnitRow["TreatmentUnitGuid"];
                        Guid newUnitGuid;
                        // The conservation row's guid also got a new value in the TreatmentUnit
                        // pass, so the same lookup applies.
                        if (_translationDictionary.TryGetValue(tUnitGuid, out newUnitGuid))
                        {
                            tUnitGuid = newUnitGuid;
                        }

                        addShapeInsertLine(first, commandStr, tUnitGuid, kvp.Value.NewNCUnitShape, kvp.Value.SRId);
                        first = false;
                    }                                        
                }
                // If first is still true, no entry in this group had a shape, so no statement is
                // sent instead of an INSERT with an empty VALUES list.
                if (!first)
                {
                    var cmd = db.BuildCommand(tx, commandStr.ToString());
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Appends one value tuple, with a comma before every tuple except the first. The
        /// geometry's string form goes into STGeomFromText, so it must be well-known text. The
        /// values are positional: unit guid, geometry, then a literal NULL in the third column.
        /// </summary>
        private void addShapeInsertLine(bool first, System.Text.StringBuilder commandStr, Guid tUnitGuid, IFeature shape, int srid)
        {
            if (!first)
                commandStr.Append(",");
            var geomText = shape.Geometry.ToString();
            var wkt_8 = "NULL";
            commandStr.AppendLine($"('{tUnitGuid}',geometry::STGeomFromText('{geomText}', {srid}), {wkt_8})");
        }

        /// <summary>
        /// Copies all loaded register rows. Only the first one gets the description suffix.
        /// </summary>
        private void addStandRegisterRow(dsForest copyForest)
        {
            addRows(_forest.Tables["StandRegister"], copyForest.Tables["StandRegister"]);
            if (copyForest.StandRegister.Rows.Count > 0)
            {
                dsForest.StandRegisterRow row = copyForest.StandRegister.Rows[0] as dsForest.StandRegisterRow;
                if (row != null)
                {
                    row.Description += " Split Copy";
                }
            }
        }

        /// <summary>
        /// Uses the first active ForestDomainTemplate of the active project. It throws when there
        /// is none and returns null when no project is active. The unit count is reported as the
        /// number of steps.
        /// </summary>
        private IDictionary<Guid, float> evaluateForestDomains()
        {
            TreatmentUnitInfoCollection treatmentUnitInfos = _rootArea.AllTreatmentUnitInfos;
            onStatusChanged("Evaluating Forest Domains", treatmentUnitInfos.Count);
            IProject project = Service<IProjectService>.Get().ActiveProject;
            if (project != null)
            {
                ForestDomainTemplate template = project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>()
                    .FirstOrDefault(t => t.Active);
                if (template == null)
                {
                    throw new Exception("No forest domain template selected");
                }
                IDictionary<ForestDomain, IList<TreatmentUnitInfo>> domainAssignment =
                    template.EvaluateForestDomains(project, treatmentUnitInfos, false, null);
                return getNCPerTreatmentUnit(domainAssignment);
            }
            return null;
        }

        /// <summary>
        /// Domains without a nature conservation control table add no entries, and units missing
        /// from the result are later copied without splitting. A unit in a domain with
        /// AreaProportion 0.2 gets 0.2. A unit listed under several domains keeps the value from
        /// the last one visited.
        /// </summary>
        private IDictionary<Guid, float> getNCPerTreatmentUnit(IDictionary<ForestDomain, IList<TreatmentUnitInfo>> domainAssignment)
        {
            var ncPerTreatmentUnit = new Dictionary<Guid, float>();
            foreach (var kvp in domainAssignment)
            {
                var ncControlTable = (NatureConservationControlTable)kvp.Key.DomainSettingsCategory.GetControlTable(typeof(NatureConservationControlTable), true);
                if (ncControlTable != null)
                {
                    double proportion = ncControlTable.AreaProportion;
                    foreach (var tUnitInfo in kvp.Value)
                    {
                        // && binds tighter than ||. A unit gets 0, and is never split, if it has a
                        // non-empty parent guid or is already a WithinStand or EdgeZone set-aside.
                        if (tUnitInfo.ParentGuid.HasValue && tUnitInfo.ParentGuid.Value != Guid.Empty ||
                            (tUnitInfo.SetAsideType.HasValue && (tUnitInfo.SetAsideType.Value == SetAsideType.WithinStand ||
                            tUnitInfo.SetAsideType.Value == SetAsideType.EdgeZone)))
                        {
                            ncPerTreatmentUnit[tUnitInfo.Guid] = 0f;
                        }
                        else
                        {
                            ncPerTreatmentUnit[tUnitInfo.Guid] = (float)proportion;
                        }
                    }
                }
            }
            return ncPerTreatmentUnit;
        }

        #region Table Filling

        /// <summary>
        /// ImportRow keeps the row's values, including its original keys, which the write loop
        /// replaces later.
        /// </summary>
        private static void addRows(DataTable sourceTable, DataTable targetTable)
        {
            foreach (DataRow row in sourceTable.Rows)
            {
                targetTable.ImportRow(row);
            }
        }

        /// <summary>
        /// For a unit with a share above zero, it creates two new rows with scaled areas. For
        /// example, Area 10 with share 0.25 becomes a productive row of 7.5 marked MaintenanceZone
        /// and a conservation row of 2.5 marked WithinStand that points at the productive row.
        /// AreaFactor is scaled the same way, and null values stay null. Any other unit is imported
        /// unchanged.
        /// </summary>
        private IDictionary<Guid, NewCellData> addTreatmentUnitRows(DataTable sourceTable, DataTable targetTable, 
            IDictionary<Guid, float> ncPerTUnit, IDictionary<Guid, TreatmentUnitPolygon> polygonDictionary)
        {
            if (sourceTable.TableName != "TreatmentUnit")
            {
                throw new ArgumentException("Method addTreatmentUnitRows must be called with table 'TreatmentUnit' as sourceTable", "sourceTable");
            }
            //Old unit guid -> new units
            Dictionary<Guid, NewCellData> cellData = new Dictionary<Guid, NewCellData>();
            foreach (dsForest.TreatmentUnitRow row in sourceTable.Rows)
            {
                float ncFactor;
                Guid originalTUnitGuid = (Guid)row["TreatmentUnitGuid"];
                TreatmentUnitPolygon polygon;
                // A unit without a polygon gets null shapes and srid 0.
                polygonDictionary.TryGetValue(originalTUnitGuid, out polygon);
                if (ncPerTUnit.TryGetValue(originalTUnitGuid, out ncFactor) && ncFactor > double.Epsilon)
                {
                    float productiveFactor = 1 - ncFactor;

                    dsForest.TreatmentUnitRow newProductiveRow = (dsForest.TreatmentUnitRow)copyRow(row, targetTable);
                    dsForest.TreatmentUnitRow newNCRow = (dsForest.TreatmentUnitRow)copyRow(row, targetTable);

                    // copyRow copied the original guid, so this is still the source key. It is
                    // used as the cellData key, so later lookups by original unit find the split
                    // rows.
                    Guid copiedTUnitGuid = newProductiveRow.TreatmentUnitGUID;
                    newProductiveRow.TreatmentUnitGUID = Guid.NewGuid();
                    if (!newProductiveRow.IsAreaNull())
                    {
                        newProductiveRow.Area *= productiveFactor;
                    }
                    if (!newProductiveRow.IsAreaFactorNull())
                    {
                        newProductiveRow.AreaFactor *= productiveFactor;
                    }
                    newProductiveRow.SetAsideType = (int)SetAsideType.MaintenanceZone;

                    newNCRow.TreatmentUnitGUID = Guid.NewGuid();
                    if (!newNCRow.IsAreaNull())
                    {
                        newNCRow.Area *= ncFactor;
                    }
                    if (!newNCRow.IsAreaFactorNull())
                    {
                        newNCRow.AreaFactor *= ncFactor;
                    }
                    newNCRow.Description = newNCRow.Description.Trim() + "_NC";
                    newNCRow.SetAsideType = (int)SetAsideType.WithinStand;
                    // This link holds the productive row's guid before the write loop gives it a
                    // new value. updateKeysInTable later translates it through the dictionary.
                    newNCRow.SetAsideWithinTreatmentUnit = newProductiveRow.TreatmentUnitGUID;

                    targetTable.Rows.Add(newProductiveRow);
                    targetTable.Rows.Add(newNCRow);

                    IFeature newUnitShape = null;
                    IFeature newNcUnitShape = null;

                    int srid = 0;
                    if (polygon != null)
                    {                        
                        // A one-feature set carries the unit polygon, its projection and the
                        // share. The column is added as NCproportion and written as NCProportion;
                        // DataRow lookup by name falls back to a case-insensitive match, so both
                        // names reach the same column.
                        var fSet = new FeatureSet(new System.Collections.Generic.List<IFeature> {polygon.Polygon});
                        
                        fSet.Projection = polygon.Polygon.ParentFeatureSet.Projection;
                        fSet.DataTable.Columns.AddRange(new System.Data.DataColumn[] { new System.Data.DataColumn("NCproportion", typeof(double)) });
                        fSet.Features[0].DataRow["NCProportion"] = ncFactor;

                        var ncPatch = new NcPatchesCalculator(fSet);
                        var patches = ncPatch.CreateNewFeatureSet();
                        // Feature 0 is taken as the conservation patch and feature 1 as the
                        // remainder. Fewer than two features throws. That exception is outside the
                        // try in DoWork, so it ends the run without a commit.
                        if (patches.Features.Count < 2)
                        {
                            throw new Exception("Could not create features for treatment unit ");
                        }

                        newUnitShape = patches.Features[1]; //Non NC
                        newNcUnitShape = patches.Features[0]; //NC
                        srid = polygon.Srid;
                    }
                    cellData.Add(copiedTUnitGuid, new NewCellData(newProductiveRow, newNCRow, newUnitShape, newNcUnitShape, srid));
                }
                else
                {
                    // The imported row keeps the original guid until the TreatmentUnit pass gives
                    // it a new value.
                    targetTable.ImportRow(row);
                    var importedRow = (dsForest.TreatmentUnitRow)targetTable.Rows[targetTable.Rows.Count - 1];
                    // Unsplit units keep the imported copy of their row and their polygon, and
                    // their conservation row and shape stay null.
                    cellData.Add(row.TreatmentUnitGUID, new NewCellData(importedRow, null, polygon != null ? polygon.Polygon : null, null, polygon?.Srid ?? 0));
                }
            }
            return cellData;
        }

        /// <summary>
        /// One entry per original treatment unit. It holds the unit's row or rows in copyForest and
        /// their shapes. The conservation row and shape are null for an unsplit unit, and SRId is 0
        /// when no polygon was found.
        /// </summary>
        private class NewCellData
        {
            public dsForest.TreatmentUnitRow NewTreatmentUnitRow { get;  private set; }
            public dsForest.TreatmentUnitRow NewNCUnitRow { get; private set; }
            public IFeature NewTreatmentUnitShape { get; private set; }
            public IFeature NewNCUnitShape { get; private set; }
            public int SRId { get; private set; }

            public NewCellData(dsForest.TreatmentUnitRow newTreatmentUnitRow, dsForest.TreatmentUnitRow newNCUnitRow, 
                IFeature newTUnitShape, IFeature newNcUnitShape, int srid)
            {
                NewTreatmentUnitRow = newTreatmentUnitRow;
                NewNCUnitRow = newNCUnitRow;
                NewTreatmentUnitShape = newTUnitShape;
                NewNCUnitShape = newNcUnitShape;
                SRId = srid;
            }
        }

        /// <summary>
        /// Every cell of an original unit is cloned for the productive or unsplit row. When the
        /// unit was split, it is also cloned for the conservation row with an "NC" suffix. A split
        /// unit with 3 cells yields 6 cells. ReferenceUnit is never copied, so the cloned cells
        /// keep their original reference unit guids.
        /// </summary>
        private void addCellRows(DataTable sourceCellTable, DataTable targetCellTable, IDictionary<Guid, NewCellData> cellData)
        {
            foreach (var kvp in cellData)
            {
                var oldCells = sourceCellTable.Select($"TreatmentUnitGuid = '{kvp.Key}'");
                foreach (DataRow row in oldCells)
                {
                    dsForest.CellRow newProductiveRow = (dsForest.CellRow)copyRow(row, targetCellTable);
                    dsForest.CellRow newNCRow = (dsForest.CellRow)copyRow(row, targetCellTable);
                    if (kvp.Value.NewTreatmentUnitRow != null)
                    {                        
                        newProductiveRow.CellGUID = Guid.NewGuid();
                        newProductiveRow.TreatmentUnitGUID = kvp.Value.NewTreatmentUnitRow.TreatmentUnitGUID;
                        targetCellTable.Rows.Add(newProductiveRow);
                    }
                    if (kvp.Value.NewNCUnitRow != null)
                    {
                        newNCRow.CellGUID = Guid.NewGuid();
                        newNCRow.TreatmentUnitGUID = kvp.Value.NewNCUnitRow.TreatmentUnitGUID;
                        newNCRow.Description += " NC";
                        targetCellTable.Rows.Add(newNCRow);
                    }                    
                }
            }
        }

        /// <summary>
        /// Correction factors are duplicated for each new unit with their values unchanged; only
        /// the treatment unit link differs.
        /// </summary>
        private void addCorrectionFactorRows(DataTable cfSourceTable, DataTable cfTargetTable, IDictionary<Guid, NewCellData> cellData)
        {
            foreach (var kvp in cellData)
            {
                var oldFactors = cfSourceTable.Select($"TreatmentUnitGuid = '{kvp.Key}'");
                foreach (DataRow row in oldFactors)
                {
                    if (kvp.Value.NewTreatmentUnitRow != null)
                    {
                        dsForest.CorrectionFactorRow newProductiveCorRow = (dsForest.CorrectionFactorRow)copyRow(row, cfTargetTable);
                        newProductiveCorRow.TreatmentUnitGuid = kvp.Value.NewTreatmentUnitRow.TreatmentUnitGUID;
                        cfTargetTable.Rows.Add(newProductiveCorRow);
                    }
                    if (kvp.Value.NewNCUnitRow != null)
                    {
                        dsForest.CorrectionFactorRow newNCCorRow = (dsForest.CorrectionFactorRow)copyRow(row, cfTargetTable);
                        newNCCorRow.TreatmentUnitGuid = kvp.Value.NewNCUnitRow.TreatmentUnitGUID;
                        cfTargetTable.Rows.Add(newNCCorRow);
                    }
                }
            }
        }
                
        /// <summary>
        /// For each unit with a loaded stand object, it clones the first matching stand object once
        /// for the productive or unsplit row and once for the conservation row. The clone's total
        /// and productive area are set to that unit's already scaled Area, and the unit row is
        /// pointed at the new stand object. For example, productive Area 7.5 gives TotalArea 7.5.
        /// </summary>
        private void addStandObjectData(DataTable sourceTable, DataTable targetTable, IDictionary<Guid, NewCellData> cellData)
        {
            foreach (var kvp in cellData)
            {
                if (!kvp.Value.NewTreatmentUnitRow.IsStandObjectGuidNull())
                {
                    var standObjRows = sourceTable.Select($"StandObjectGuid = '{kvp.Value.NewTreatmentUnitRow.StandObjectGuid}'");
                    // When the stand object was not loaded, nothing is cloned and the unit keeps
                    // its original StandObjectGuid.
                    if (standObjRows.Length == 0)
                        continue;

                    if (kvp.Value.NewTreatmentUnitRow != null)
                    {
                        dsForest.StandObjectRow newProductiveStandObject =
                            (dsForest.StandObjectRow)copyRow(standObjRows[0], targetTable);
                        newProductiveStandObject.TotalArea = kvp.Value.NewTreatmentUnitRow.Area;
                        newProductiveStandObject.ProductiveArea = kvp.Value.NewTreatmentUnitRow.Area;
                        newProductiveStandObject.NatureConservationArea = 0;
                        newProductiveStandObject.NcAreaSplitDuringImport = true;
                        newProductiveStandObject.StandObjectGuid = Guid.NewGuid();
                        kvp.Value.NewTreatmentUnitRow.StandObjectGuid = newProductiveStandObject.StandObjectGuid;
                        targetTable.Rows.Add(newProductiveStandObject);
                    }
                    if (kvp.Value.NewNCUnitRow != null)
                    {
                        dsForest.StandObjectRow newNCStandObject = (dsForest.StandObjectRow)copyRow(standObjRows[0], targetTable);
                        newNCStandObject.TotalArea = kvp.Value.NewNCUnitRow.Area;
                        newNCStandObject.ProductiveArea = kvp.Value.NewNCUnitRow.Area;
                        newNCStandObject.NatureConservationArea = 0;
                        newNCStandObject.IsNcUnitCreatedDuringImport = true;
                        newNCStandObject.StandId = newNCStandObject.StandId.Trim() + "_NC";
                        if (_changeManagementClassToNo)
                        {
                            newNCStandObject.ManagementClass = 0;
                        }
                        newNCStandObject.StandObjectGuid = Guid.NewGuid();
                        kvp.Value.NewNCUnitRow.StandObjectGuid = newNCStandObject.StandObjectGuid;                        
                        targetTable.Rows.Add(newNCStandObject);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns a detached row that the caller must add. It loops as many times as the source
        /// row has values, takes each target column's name at that index and reads the source
        /// column with the same name, so both tables must share those column names.
        /// </summary>
        private DataRow copyRow(DataRow row, DataTable table)
        {
            DataRow newRow = table.NewRow();
            for (int i=0; i<row.ItemArray.Length; i++)
            {
                var column = table.Columns[i];
                newRow[column.ColumnName] = row[column.ColumnName];
            }
            return newRow;
        }

        /// <summary>
        /// Imports areas parent first. Each pass adds rows whose parent is already added or that
        /// have no parent, and passes repeat until every row is in or a pass adds nothing. If child
        /// C is listed before root R, the first pass adds R and the second adds C. A row whose
        /// parent was never loaded is never imported.
        /// </summary>
        private void addAreaRows(DataTable sourceTable, DataTable targetTable)
        {
            if (sourceTable.TableName != "Area")
            {
                throw new ArgumentException("Method addAreaRows must be called with table 'Area' as sourceTable", "sourceTable");
            }
            int rowsAdded = 0;
            bool progress;
            var alreadyAdded = new HashSet<Guid>();
            do
            {
                progress = false;
                foreach (dsForest.AreaRow row in sourceTable.Rows)
                {
                    var guid = (Guid)row["AreaGUID"];
                    if (alreadyAdded.Contains(guid))
                        continue;
                    if (row["ParentAreaGUID"] == DBNull.Value)
                    {
                        // This changes the source row in the loaded dataset before import, so
                        // every parentless area in the copy gets the new name.
                        row["Description"] = _areaName;
                    }

                    if (row["ParentAreaGUID"] == DBNull.Value || alreadyAdded.Contains((Guid)row["ParentAreaGUID"]))
                    {
                        alreadyAdded.Add(guid);
                        targetTable.ImportRow(row);
                        rowsAdded++;
                        progress = true;
                    }
                }
            }
            while (rowsAdded < sourceTable.Rows.Count && progress);
        }
        #endregion

        /// <summary>
        /// Gives the table's unique Guid columns new values, then translates set-aside links that
        /// point at units whose keys have already been recorded in the dictionary.
        /// </summary>
        private void updateKeysInTable(dsForest copyForest, string tableName)
        {
            DataTable table = copyForest.Tables[tableName];
            foreach (DataColumn column in table.Columns)
            {
                if (column.Unique)
                {
                    updatePrimaryKeys(copyForest, tableName, column);
                }
                if (column.ColumnName == "SetAsideWithinTreatmentUnit")
                {
                    foreach (DataRow row in table.Rows)
                    {
                        if (!row.IsNull("SetAsideWithinTreatmentUnit"))
                        {
                            var setAsideGuid = (Guid)row["SetAsideWithinTreatmentUnit"];
                            Guid actualGuid;
                            if (_translationDictionary.TryGetValue(setAsideGuid, out actualGuid))
                            {
                                row["SetAsideWithinTreatmentUnit"] = actualGuid;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Only Guid columns get new values; unique columns of other types keep their values. Each
        /// row receives a fresh guid, and the old-to-new pair is recorded.
        /// </summary>
        private void updatePrimaryKeys(dsForest copyForest, string tableName, DataColumn keyColumn)
        {
            var table = copyForest.Tables[tableName];
            if (keyColumn.DataType != typeof(Guid))
            {
                return;
            }
            foreach (DataRow row in table.Rows)
            {
                var oldKey = (Guid)row[keyColumn];
                var newKey = Guid.NewGuid();
                row[keyColumn] = newKey;
                _translationDictionary[oldKey] = newKey;
            }
        }
        
        /// <summary>
        /// For every parent relation on Guid columns, a child value is replaced when it has a
        /// recorded mapping. A value whose parent was never given a new key, such as a reference
        /// unit, stays as it is.
        /// </summary>
        private void updateReferencedGuids(dsForest copyForest, string tableName)
        {
            var table = copyForest.Tables[tableName];
            foreach (DataRelation relation in table.ParentRelations)
            {
                for (var i = 0; i < relation.ParentColumns.Length; ++i)
                {
                    if (relation.ParentColumns[i].DataType == typeof(Guid))
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            var childValue = row[relation.ChildColumns[i]];
                            Guid parentValue;
                            if (childValue is Guid && _translationDictionary.TryGetValue((Guid) childValue, out parentValue))
                            {
                                row[relation.ChildColumns[i]] = parentValue;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Issues one query per area, recursing through Area.Children, and adds the results to the
        /// same TreatmentUnit table.
        /// </summary>
        private void fillAllTreatmentUnits(DBBase db, DbTransaction tx, Area area)
        {
            var adapter = db.BuildDbAdapter((IDbTransaction)tx,
                                   @"SELECT * FROM TreatmentUnit WHERE TreatmentUnit.AreaGuid = '" + area.AreaGuid +
                                   "'");
            adapter.Fill(_forest);
            foreach (var child in area.Children)
            {
                fillAllTreatmentUnits(db, tx, child);
            }
        }

        /// <summary>
        /// recursiveFill first loads every parent row the units reference. Then dependent tables
        /// are loaded in chains, with cells before reference units and reference units before
        /// trees, because each query reads keys from the table filled before it.
        /// </summary>
        private void fillAllData(DBBase db, DbTransaction tx)
        {
            recursiveFill(db, tx, "TreatmentUnit");
            fillDataset(db, tx, "TreatmentUnit", "TreatmentUnitGuid", "Cell", "TreatmentUnitGuid");
            fillDataset(db, tx, "Cell", "ReferenceUnitGuid", "ReferenceUnit", "ReferenceUnitGuid");
            fillDataset(db, tx, "ReferenceUnit", "ReferenceUnitGuid", "Tree", "ReferenceUnitGuid");
            fillDataset(db, tx, "TreatmentUnit", "TreatmentUnitGuid", "CorrectionFactor", "TreatmentUnitGuid");
            fillDataset(db, tx, "TreatmentUnit", "TreatmentUnitGuid", "Gis_Polygon_New", "TreatmentUnitGuid");
        }

        /// <summary>
        /// Builds IN lists from the source table's key values in groups of 200. Each value is
        /// quoted, and single quotes inside it are doubled.
        /// </summary>
        private void fillDataset(DBBase db, DbTransaction tx, string fromTable, string fromColumn, string toTable, string toColumn)
        {
            foreach (var splitRows in _forest.Tables[fromTable].Select().Split(200))
            {
                var valuesString = "(" + string.Join(",", splitRows.Select(r => "'" + r[fromColumn]?.ToString().Replace("'", "''") + "'")) + ")";
                var adapter = db.BuildDbAdapter((IDbTransaction)tx,
                    "SELECT * FROM " + toTable + " WHERE " + toColumn + " IN " + valuesString);
                adapter.Fill(_forest);
            }
        }

        /// <summary>
        /// Numeric boxed values are placed in SQL unquoted; recursiveFill quotes everything else.
        /// </summary>
        private bool isNumber(object value)
        {
            return (value is sbyte || value is byte || value is short || value is ushort ||
                    value is int || value is uint || value is long || value is ulong ||
                    value is float || value is double || value is decimal);
        }

        /// <summary>
        /// For each single-column parent relation, it gathers foreign-key values whose parent row
        /// is not loaded yet and fetches those parents in groups of 100. It recurses into the
        /// parent table only if rows were added, which ends the climb. For example, AreaGuid values
        /// G1, G1 and G2 with G2 already loaded give one query for 'G1'. Compound keys throw.
        /// </summary>
        private void recursiveFill(DBBase db, DbTransaction tx, string tableName)
        {
            DataTable table = _forest.Tables[tableName];
            foreach (DataRelation relation in table.ParentRelations)
            {
                if (relation.ParentColumns.Length > 1 || relation.ChildColumns.Length > 1)
                {
                    throw new Exception("Compound keys not yet handled");
                }
                DataColumn childColumn = relation.ChildColumns[0];
                DataColumn parentColumn = relation.ParentColumns[0];
                var parents = new HashSet<object>();
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    object fkey = table.Rows[i][childColumn.ColumnName];
                    if (fkey != null && DBNull.Value != fkey)
                    {
                        if (!isNumber(fkey))
                        {
                            fkey = "'" + (fkey != null ? fkey.ToString().Replace("'", "''") : null) + "'";
                        }
                        if (relation.ParentTable.Select(String.Format("{0} = {1}", parentColumn.ColumnName, fkey)).Length == 0)
                        {
                            parents.Add(fkey);
                        }
                    }
                }
                int addedRows = 0;
                foreach (var splittedParents in parents.Split(100))
                {
                    string valuesString = "(" + string.Join<object>(",", splittedParents) + ")";
                    string query = "SELECT * FROM " + relation.ParentTable.TableName + " WHERE ";
                    string whereStatement = parentColumn.ColumnName + " IN " + valuesString;
                    var adapter = db.BuildDbAdapter(tx, query + whereStatement);
                    addedRows += adapter.Fill(_forest);
                }
                if (addedRows > 0)
                {
                    recursiveFill(db, tx, relation.ParentTable.TableName);
                }
            }
        }

        #region ILongRunningOperation Members

        /// <summary>
        /// Matches the two status reports in DoWork: domain evaluation and cloning.
        /// </summary>
        public int NumberOfBigSteps
        {
            get { return 2; }
        }

        public event EventHandler<StatusEventArgs> StatusChanged;
        /// <summary>
        /// Forwards the step count to StatusChanged subscribers; nothing happens without a
        /// subscriber.
        /// </summary>
        private void onStatusChanged(string status, int steps)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, new StatusEventArgs(status, steps));
            }
        }
        
        /// <summary>
        /// Returns true when any handler set Cancel on the shared event arguments.
        /// </summary>
        private bool onProgressChanged()
        {
            var e = new CancelEventArgs();
            ProgressChanged?.Invoke(this, e);
            return e.Cancel;
        }
        #endregion

    }
}
