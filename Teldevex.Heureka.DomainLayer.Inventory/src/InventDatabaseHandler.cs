/*
 * Writes a parsed inventory file into the Heureka database as new rows, all inside one
 * transaction. WriteData opens the connection and transaction and records the inventory GUID in
 * fields. writeRows then loads the table schemas into one InventoryDataSet and walks each
 * treatment unit down through its reference units, trees, dead trees and plants, adding a row per
 * item. Finally it pushes every table back through its adapter. Child rows link to their parents
 * by freshly generated GUIDs, and TreeId and PlantId numbers come from row counts in the shared
 * dataset, so all inserts of one write must go into the same dataset. Many input values are stored
 * scaled by 0.1 or 0.01.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Inventory.Models;
using System.Resources;
using System.Data;
using System.Data.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;
using MultiLang;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.DomainLayer.GIS;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventDatabaseHandler
    {
        private DBInfo _dbInfo;
        private DBBase _db;
        /// <summary>
        /// Transaction of the write in progress; WriteData sets it and passes it to every adapter,
        /// so all reads and inserts share it.
        /// </summary>
        private IDbTransaction _tx;

        /// <summary>
        /// GUID of the inventory being written, stamped on every treatment unit and stand object
        /// row. It is set only while WriteData runs and is reset to Guid.Empty afterwards, so the
        /// insert methods must only run from within WriteData. Calls on one instance must not
        /// overlap, because they share this field, _db and _tx.
        /// </summary>
        private Guid _currentInventory;

        private const char ColumnSplitChar = '_';
        #region Inner classes

        private class ColumnData
        {
            public string Name { get; set; }
            public Type ColumnType { get; set; }

            public bool PrimaryKey { get; set; }
            public string ForeignKey { get; set; }
            public int Depth { get; set; }

            public ColumnData(string name, Type columnType)
            {
                this.Name = name;
                this.ColumnType = columnType;
            }
        }

        private struct TUData
        {
            public InventTreatmentUnit RawData;
            public InventoryDataSet.InvTreatmentUnitRow DbData;

            public TUData(InventTreatmentUnit raw, InventoryDataSet.InvTreatmentUnitRow row)
            {
                this.RawData = raw; this.DbData = row;
            }
        }
        #endregion

        /// <summary>
        /// Only stores the connection info; no connection is opened until WriteData.
        /// </summary>
        public InventDatabaseHandler(DBInfo dbInfo)
        {
            this._dbInfo = dbInfo;
        }

        /// <summary>
        /// write inventoryfile to heureka database
        /// </summary>
        /// <param name="inventRows"></param>
        /// <param name="inventoryGuid">guid of the inserted report, may not be sent by "random callers"</param>
        public void WriteData(ICollection<IInventItem> inventRows, Guid inventoryGuid)
        {
            // The using block disposes the connection on every exit. The commit comes only after
            // writeRows has pushed all tables, so a failure anywhere leaves the database
            // unchanged.
            using (_db = DBFactory.GetDB(_dbInfo))
            {
                try
                {
                    _currentInventory = inventoryGuid;
                    _db.Open();
                    _tx = _db.BeginTransaction(IsolationLevel.ReadCommitted);
                    writeRows(inventRows, inventoryGuid);
                    _tx.Commit();
                    
                }
                catch (Exception)
                {
                    // _tx is null when Open or BeginTransaction threw, and then there is nothing
                    // to roll back. After a rollback the same exception is rethrown.
                    if (_tx != null)
                    {
                        _tx.Rollback();
                    }
                    throw;
                }
                finally
                {
                    // Clearing both fields in finally means a later call never reuses a finished
                    // transaction or stamps rows with the previous inventory GUID.
                    _tx = null;
                    _currentInventory = Guid.Empty;
                }
            }
        }



        /// <summary>
        /// Works in three phases in a fixed order: fill the dataset so each table has its schema,
        /// add new rows for every treatment unit, then call Update on each adapter so the added
        /// rows are inserted. Items in inventRows that are not InventTreatmentUnit are ignored, and
        /// an empty collection inserts nothing.
        /// </summary>
        private void writeRows(ICollection<IInventItem> inventRows, Guid invGuid)
        {
            //INPUT: ICollection<IInventItem> Raw Data
            //OUTPUT db InventoryDataSet Data

            //Create an empty heureka dataset
            InventoryDataSet ds = new InventoryDataSet();

            //Connect to the database and create adapters for all tables
            List<DbDataAdapter> da = new List<DbDataAdapter>();
            // Only this adapter loads existing rows. The others use an always-false filter to load
            // just the table schema, so the dataset holds nothing but new rows to insert.
            // The guid is written as the databases store it (upper case; SQLite compares text by case).
            DbDataAdapter adptInvReport = _db.BuildDbAdapter(_tx, @"SELECT * FROM Inventory WHERE InventoryGuid = '" + invGuid.ToString().ToUpperInvariant() + "'");
            DbDataAdapter adptInventoryStandObject = _db.BuildDbAdapter(_tx, @"SELECT * FROM InventoryStandObject WHERE 1 = 0");
            DbDataAdapter adptInventoryPlot = _db.BuildDbAdapter(_tx, @"SELECT * FROM InventoryPlot WHERE 1 = 0");
            DbDataAdapter adptTreatmentUnit = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvTreatmentUnit WHERE 1 = 0");
            DbDataAdapter adptReferenceUnit = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvReferenceUnit WHERE 1 = 0");
            DbDataAdapter adptReferenceUnitSiteData = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvReferenceUnitSiteData WHERE 1 = 0");
            DbDataAdapter adptReferenceUnitTree = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvReferenceUnitTree WHERE 1 = 0");
            DbDataAdapter adptInvTree = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvTree WHERE 1 = 0");
            DbDataAdapter adptInvTreeSample = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvTreeSample WHERE 1 = 0");
            DbDataAdapter adptInvReferenceUnitPlant = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvReferenceUnitPlant WHERE 1 = 0");
            DbDataAdapter adptInvPlantMain = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvPlantMain WHERE 1 = 0");
            DbDataAdapter adptInvPlantBi = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvPlantBi WHERE 1 = 0");
            DbDataAdapter adptInvTreeDead = _db.BuildDbAdapter(_tx, @"SELECT * FROM InvTreeDead WHERE 1 = 0");
            // This list sets the order of both Fill and Update. New rows are inserted table by
            // table in this order, so a table must stay after the tables whose GUIDs its rows
            // refer to.
            da.Add(adptInvReport);
            da.Add(adptInventoryStandObject);
            da.Add(adptInventoryPlot);
            da.Add(adptTreatmentUnit);
            da.Add(adptReferenceUnit);
            da.Add(adptReferenceUnitSiteData);
            da.Add(adptReferenceUnitTree);
            da.Add(adptInvTree);
            da.Add(adptInvTreeSample);
            da.Add(adptInvReferenceUnitPlant);
            da.Add(adptInvPlantMain);
            da.Add(adptInvPlantBi);
            da.Add(adptInvTreeDead);

            //Load all data from the dataadapters into the dataset
            foreach (DbDataAdapter adapter in da)
            {
                // The tree tables load no rows, so their Count values later equal the number of
                // rows added in this write; the TreeId numbering depends on this.
                adapter.Fill(ds);
            }

            //Process raw tu data
            foreach (InventTreatmentUnit rawTuData in inventRows.OfType<InventTreatmentUnit>())
            {
                insertTreatmentUnit(rawTuData, ds);
            }

            //Update the heureka data with the new data
            foreach (DbDataAdapter adapter in da)
            {
                // Update inserts each table's added rows within _tx.
                adapter.Update(ds);
            }
        }

        /// <summary>
        /// One new InventoryStandObjectGUID keys the treatment unit row, its stand object row, and
        /// every reference unit and plot row of this unit. Area, AreaFactor and RepresentativeArea
        /// are stored at one tenth of the input; for example, an input Area of 125 gives 12.5 in
        /// both Area and AreaFactor. Only the year of InventoryDate is kept.
        /// </summary>
        private void insertTreatmentUnit(InventTreatmentUnit tu, InventoryDataSet dsTarget)
        {
            // ManagementCode is always written as this constant, never taken from the input.
            const int defaultManagementCode = 0;

            InventoryDataSet.InvTreatmentUnitRow rowTreatmentUnit = dsTarget.InvTreatmentUnit.NewInvTreatmentUnitRow();
            
            rowTreatmentUnit.InventoryStandObjectGUID = Guid.NewGuid();
            rowTreatmentUnit.InventoryGUID = this._currentInventory;

            rowTreatmentUnit.Area = tu.Area * 0.1f;
            rowTreatmentUnit.AreaFactor = tu.Area * 0.1f;
            rowTreatmentUnit.Created = DateTime.Now;
            rowTreatmentUnit.Description = tu.TreatmentUnitIdString;

            rowTreatmentUnit.InventoryYear = tu.InventoryDate.Year;
            rowTreatmentUnit.SurveyorCode = tu.SurveyorCode;
            rowTreatmentUnit.Spacing = tu.Spacing;
            rowTreatmentUnit.P1 = tu.P1;
            rowTreatmentUnit.P2 = tu.P2;
            rowTreatmentUnit.P3 = tu.P3;

            //ManagementCode is deprecated
            rowTreatmentUnit.ManagementCode = defaultManagementCode;
            
            rowTreatmentUnit.PlotRadiusPlant = tu.PlotRadiusPlant;
            rowTreatmentUnit.PlotRadiusTree = tu.PlotRadiusTree;
            // Mixed and Checked start at 0 for every imported unit.
            rowTreatmentUnit.Mixed = 0;
            rowTreatmentUnit.Checked = 0;
            rowTreatmentUnit.MapId = tu.MapId;
            rowTreatmentUnit.DeptId = tu.DeptId;
            rowTreatmentUnit.RepresentativeArea = tu.RepresentativeArea * 0.1f;
            dsTarget.InvTreatmentUnit.AddInvTreatmentUnitRow(rowTreatmentUnit);

            insertInventoryStandObject(tu, dsTarget, rowTreatmentUnit.InventoryStandObjectGUID);

            // All reference units are inserted first, and their plot rows follow in a second pass
            // over the same list. Each reference unit therefore yields exactly one plot row with
            // the same PlotId.
            foreach (InventReferenceUnit ru in tu.ReferenceUnits)
            {
                insertReferenceUnit(ru, dsTarget, tu, rowTreatmentUnit.InventoryStandObjectGUID, rowTreatmentUnit.InventoryYear);
            }

            foreach (InventReferenceUnit ru in tu.ReferenceUnits)
            {
                insertPlot(tu, ru, dsTarget, rowTreatmentUnit.InventoryStandObjectGUID);
            }
        }

        private void insertInventoryStandObject(InventTreatmentUnit tu, InventoryDataSet dsTarget, Guid rowInventoryStandObjectGUID)
        {
            InventoryDataSet.InventoryStandObjectRow row = dsTarget.InventoryStandObject.NewInventoryStandObjectRow();
            row.InventoryGUID = this._currentInventory;
            row.InventoryStandObjectGUID = rowInventoryStandObjectGUID;
            // Guid.Empty means there is no stratum stand object, and StandObjectGuid is then left
            // unset on the row.
            if (tu.StratumStandObjectGuid != Guid.Empty)
            {
                row.StandObjectGuid = tu.StratumStandObjectGuid;
            }
            dsTarget.InventoryStandObject.AddInventoryStandObjectRow(row);
        }

        /// <summary>
        /// Builds the plot row from the reference unit's position and the treatment unit's region,
        /// county, latitude and altitude. Latitude is stored at one tenth, so 6512 becomes 651.2.
        /// </summary>
        private void insertPlot(InventTreatmentUnit tu, InventReferenceUnit ru, InventoryDataSet dsTarget, Guid rowInventoryStandObjectGUID)
        {
            InventoryDataSet.InventoryPlotRow row = dsTarget.InventoryPlot.NewInventoryPlotRow();
            row.InventoryPlotGUID = Guid.NewGuid();
            row.InventoryStandObjectGUID = rowInventoryStandObjectGUID;
            row.PlotId = ru.PlotId;
            // GPS is copied only when both coordinates are positive, scaled by 0.1. Otherwise both
            // stay unset and the county and climate lookup below is skipped.
            if (ru.GPSNorth > 0 && ru.GPSEast > 0)
            {
                row.GpsNorth = 0.1 * ru.GPSNorth;
                row.GpsEast = 0.1 * ru.GPSEast;
            }
            row.Region = tu.Region;
            row.County = tu.County;
            row.Latitude = tu.Latitude * 0.1f;

            row.Altitude = tu.Altitude;

            // lookup county and climate in heureka, if possible
            if (!row.IsGpsNorthNull() && row.GpsNorth > 0 && !row.IsGpsEastNull() && row.GpsEast > 0)
            {
                PointF pt = new PointF((float)row.GpsEast, (float)row.GpsNorth);
                // The lookups take SWEREF 99 coordinates, so the scaled point (X east, Y north) is
                // transformed first.
                PointF sweref99 = CoordinateTransformer.ToSweref99(pt);

                CoordinateConverter cc = new CoordinateConverter(_dbInfo);

                // Only a missing or zero county is replaced, so a county given in the file wins.
                // When the lookup finds nothing, the default CountyCode value is written.
                if (row.IsCountyNull() || row.County == 0)
                {
                    CountyCode? cco = cc.GetCountyCode(sweref99.X, sweref99.Y);
                    row.County = (int)(cco == null ? new CountyCode() : (cco.Value));
                }

                // Climate is filled only when it is still unset on the new row; a failed lookup
                // writes the default ClimateCode value.
                if (row.IsClimateNull())
                {
                    ClimateCode? cco = cc.GetClimateCode(sweref99.X, sweref99.Y);
                    row.Climate = (int)(cco == null ? new ClimateCode() : (cco.Value));
                }
            }


            dsTarget.InventoryPlot.AddInventoryPlotRow(row);
        }

        /// <summary>
        /// Creates the reference unit row under the treatment unit, then its site data, living-tree
        /// group, sample-tree group, dead trees and, when present, plant data, all keyed by the new
        /// ReferenceUnitGUID. Altitude and inventory year come from the treatment unit. TCordEast
        /// and TCordNorth are the GPS values at one tenth, scaled even when zero.
        /// </summary>
        private void insertReferenceUnit(InventReferenceUnit ru, InventoryDataSet dsTarget, InventTreatmentUnit parent, Guid parentGuid, int inventoryYear)
        {
            InventoryDataSet.InvReferenceUnitRow row = dsTarget.InvReferenceUnit.NewInvReferenceUnitRow();
            row.ReferenceUnitGUID = Guid.NewGuid();
            row.InventoryStandObjectGUID = parentGuid;

            row.PlotNr = ru.PlotId;
            row.InventoryYear = inventoryYear;
            row.Altitude = parent.Altitude;
            // ClimateCode is always 0 here; the climate lookup happens only on the plot row.
            row.ClimateCode = 0;
            row.ImpedimentPercentage = ru.ImpedimentPercent;
            row.TCordEast = ru.GPSEast * 0.1f;
            row.TCordNorth = ru.GPSNorth * 0.1f;
            row.SiteIndex = ru.SiteIndex;
            // Sapling plots get PlotType 2, all others 1.
            row.PlotType = ru.SaplingPlot ? 2 : 1;


            dsTarget.InvReferenceUnit.AddInvReferenceUnitRow(row);

            insertSiteData(ru, dsTarget, row.ReferenceUnitGUID);

            //Stems
            foreach (InventStems stem in ru.Stems)
            {
                // Each InventStems group gets its own tree-group row, and insertStems adds only
                // the stems whose status does not convert to Dead.
                insertStems(stem, dsTarget, ru, row.ReferenceUnitGUID, parent.PlotRadiusTree);
            }

            //Sampletrees
            insertSampleTrees(dsTarget, ru, row.ReferenceUnitGUID, parent.PlotRadiusTree);

            //Deadtrees
            foreach (var stemRow in ru.Stems)
            {
                // The same stem groups are walked again so that dead stems go to InvTreeDead.
                // Together the two loops route every stem to exactly one table.
                insertDeadTrees(stemRow, dsTarget, row.ReferenceUnitGUID);
            }

            //Plants
            if (ru.PlantData != null)
            {
                // Without PlantData no plant rows are written, even if MainPlants or BiPlants hold
                // entries; those entries still count toward the site data small-tree totals.
                insertPlants(ru.PlantData, dsTarget, ru, row.ReferenceUnitGUID, parent.PlotRadiusPlant);
            }
        }

        /// <summary>
        /// Writes one site data row per reference unit. An input code below zero means missing, and
        /// the matching column is left unset; for example, SoilDepth -1 leaves SoilDepth empty
        /// while 0 is stored.
        /// </summary>
        private void insertSiteData(InventReferenceUnit ru, InventoryDataSet dsTarget, Guid parentGuid)
        {
            InventoryDataSet.InvReferenceUnitSiteDataRow Row = dsTarget.InvReferenceUnitSiteData.NewInvReferenceUnitSiteDataRow();

            Row.ReferenceUnitSiteDataGUID = Guid.NewGuid();
            Row.ReferenceUnitGUID = parentGuid;
            Row.Peat = ru.Peat;
            if (ru.SoilMoistureCode >= 0) { Row.SoilMoistCode = ru.SoilMoistureCode; }
            if (ru.SoilWater >= 0) { Row.LaterW = ru.SoilWater; }
            if (ru.Texture >= 0) { Row.TextureCode = ru.Texture; }
            if (ru.SoilDepth >= 0) { Row.SoilDepth = ru.SoilDepth; }
            if (ru.GroundLayer >= 0) { Row.GroundLayerCode = ru.GroundLayer; }
            if (ru.VegetationType >= 0) { Row.VegetationTypeCode = ru.VegetationType; }
            Row.Ditch = ru.Ditch;
            // Direction is always written as 0.
            Row.Direction = 0; // undefined
            if (ru.SiteIndexSpecies >= 0) { Row.DominantSpeciesCode = ru.SiteIndexSpecies; }
            Row.GroundCondition = ru.Damage;
            if (ru.Slope >= 0) { Row.Slope = ru.Slope; }

            // Small Trees
            int scb = 0;
            int scp = 0;
            int scs = 0;
            int sco = 0;
            // Small-tree totals per species group are computed from the raw input species codes.
            // Each main plant counts as one, each bi-plant group adds its NumberOfPlants, and
            // unmatched codes go to SmallTreesOther. For example, 3 main pine plants and a bi
            // group of 5 pine give SmallTreesP 8.
            foreach (var plantRow in ru.MainPlants)
            {
                foreach (MainPlant plant in plantRow.MainPlants)
                {
                    switch ((SpeciesGroupCode)plant.SpeciesCode)
                    {
                        case SpeciesGroupCode.Pine:
                            scp++;
                            break;
                        case SpeciesGroupCode.Spruce:
                            scs++;
                            break;
                        case SpeciesGroupCode.Birch:
                            scb++;
                            break;
                        default:
                            sco++;
                            break;
                    }
                }
            }
            foreach (var plantRow in ru.BiPlants)
            {
                foreach (BiPlantGroup plant in plantRow.BiPlants)
                {
                    switch ((SpeciesGroupCode)plant.SpeciesCode)
                    {
                        case SpeciesGroupCode.Pine:
                            scp += plant.NumberOfPlants;
                            break;
                        case SpeciesGroupCode.Spruce:
                            scs += plant.NumberOfPlants;
                            break;
                        case SpeciesGroupCode.Birch:
                            scb += plant.NumberOfPlants;
                            break;
                        default:
                            sco += plant.NumberOfPlants;
                            break;
                    }
                }
            }
            Row.SmallTreesB = scb; Row.SmallTreesP = scp; Row.SmallTreesS = scs; Row.SmallTreesOther = sco;

            dsTarget.InvReferenceUnitSiteData.AddInvReferenceUnitSiteDataRow(Row);
        }

        /// <summary>
        /// Adds one tree-group row with the reference unit's age, quality and plot radius, even
        /// when every stem in the group is dead. It then adds one InvTree row per living stem.
        /// </summary>
        private void insertStems(InventStems stems, InventoryDataSet dsTarget, InventReferenceUnit parent, Guid parentGuid, int plotRadius)
        {
            InventoryDataSet.InvReferenceUnitTreeRow Row = dsTarget.InvReferenceUnitTree.NewInvReferenceUnitTreeRow();
            Row.ReferenceUnitTreeGUID = Guid.NewGuid();
            Row.ReferenceUnitGUID = parentGuid;
            Row.EvenAgedCode = parent.EvenAgedCode;
            Row.MeanAgeBreastHeight = parent.MeanAge;
            Row.QualityPine = parent.QualityPine;
            Row.QualitySpruce = parent.QualitySpruce;
            Row.PlotRadiusTree = plotRadius;
            int? r = null;
            // ThinningHistory 2 stores LastThinning 2 and ThinningHistory 3 stores 10; any other
            // value leaves LastThinning unset.
            if (parent.ThinningHistory == 2)
            {
                r = 2;
            }
            if (parent.ThinningHistory == 3)
            {
                r = 10;
            }
            if (r != null)
            {
                Row.LastThinning = (int)r;
            }
            dsTarget.InvReferenceUnitTree.AddInvReferenceUnitTreeRow(Row);

            foreach (StemData stemRow in stems.StemDatas)
            {
                if (InventDataImporter.ConvertToHeurekaExternalTreeType(stemRow.Status) != ExternalTreeType.Dead)
                {
                    insertTree(stemRow, dsTarget, Row.ReferenceUnitTreeGUID);
                }
            }
        }

        /// <summary>
        /// The sample trees of a reference unit share one separate tree-group row with the same
        /// header values as in insertStems. With no sample trees, no group row is added.
        /// </summary>
        private void insertSampleTrees(InventoryDataSet dsTarget, InventReferenceUnit parent, Guid parentGuid, int plotRadius)
        {
            if (parent.SampleTrees.Count == 0)
            {
                return;
            }

            InventoryDataSet.InvReferenceUnitTreeRow Row = dsTarget.InvReferenceUnitTree.NewInvReferenceUnitTreeRow();
            Row.ReferenceUnitTreeGUID = Guid.NewGuid();
            Row.ReferenceUnitGUID = parentGuid;
            Row.EvenAgedCode = parent.EvenAgedCode;
            Row.MeanAgeBreastHeight = parent.MeanAge;
            Row.QualityPine = parent.QualityPine;
            Row.QualitySpruce = parent.QualitySpruce;
            Row.PlotRadiusTree = plotRadius;
            int? r = null;
            if (parent.ThinningHistory == 2)
            {
                r = 2;
            }
            if (parent.ThinningHistory == 3)
            {
                r = 10;
            }
            if (r != null)
            {
                Row.LastThinning = (int)r;
            }



            dsTarget.InvReferenceUnitTree.AddInvReferenceUnitTreeRow(Row);

            foreach (InventSampleTree sampleRow in parent.SampleTrees)
            {
                insertSampleTree(sampleRow, dsTarget, Row.ReferenceUnitTreeGUID);
            }

        }

        /// <summary>
        /// Keeps only the stems whose status converts to Dead and inserts each one into InvTreeDead
        /// directly under the reference unit.
        /// </summary>
        private void insertDeadTrees(InventStems stems, InventoryDataSet dsTarget, Guid referenceUnitGuid)
        {
            // Dead tree
            foreach (StemData tree in stems.StemDatas)
            {
                if (InventDataImporter.ConvertToHeurekaExternalTreeType(tree.Status) == ExternalTreeType.Dead)
                {
                    insertDeadTree(tree, dsTarget, referenceUnitGuid);
                }
            }
        }

        private void insertDeadTree(StemData tree, InventoryDataSet dsTarget, Guid parentGuid)
        {
            InventoryDataSet.InvTreeDeadRow row = dsTarget.InvTreeDead.NewInvTreeDeadRow();
            row.Stems = 1;
            row.TreeDeadGUID = Guid.NewGuid();
            row.ReferenceUnitGUID = parentGuid;
            row.SpeciesCode = (int)InventDataImporter.ConvertToHeurekaSpeciesCode(tree.SpeciesCode).Value;
            // Status 3 gives decay class 1 and position 0; status 4 gives decay 1 and position 1;
            // status 5 gives decay 2 and position 1. Any other status that converts to Dead
            // throws, which aborts WriteData and rolls back the whole write.
            switch (tree.Status)
            {
                case 3:
                    row.DecayClass = 1;
                    row.Position = 0;
                    break;
                case 4:
                    row.DecayClass = 1;
                    row.Position = 1;
                    break;
                case 5:
                    row.DecayClass = 2;
                    row.Position = 1;
                    break;
                default:
                    throw new InvalidOperationException("Error inserting tree data into deadTreeRow: Valid status code for dead trees is 3-5");
            }
            row.Diameter = tree.Diameter * 0.1f;
            row.DateInsert = DateTime.Now;
            // TreeId counts dead trees across the whole write, not per reference unit, so the
            // tenth dead tree added to this dataset gets 10.
            row.TreeId = dsTarget.InvTreeDead.Count + 1;
            dsTarget.InvTreeDead.AddInvTreeDeadRow(row);
        }

        /// <summary>
        /// Writes one living stem. Any SampleTree value other than false gives IsSampleTree 1, and
        /// the diameter is stored at one tenth, so 253 becomes 25.3.
        /// </summary>
        private void insertTree(StemData tree, InventoryDataSet dsTarget, Guid parentGuid)
        {
            InventoryDataSet.InvTreeRow Row = dsTarget.InvTree.NewInvTreeRow();
            Row.TreeGUID = Guid.NewGuid();
            Row.ReferenceUnitTreeGUID = parentGuid;
            Row.SpeciesCode = (int)InventDataImporter.ConvertToHeurekaSpeciesCode(tree.SpeciesCode).Value;
            Row.IsSampleTree = tree.SampleTree != false ? 1 : 0;
            Row.Diameter = tree.Diameter * .1f;
            Row.DateInsert = DateTime.Now;
            // InvTree starts empty, so TreeId numbers living trees 1, 2, 3 and so on across every
            // reference unit of this write.
            Row.TreeId = dsTarget.InvTree.Count + 1;
            Row.TypeCode = (int)InventDataImporter.ConvertToHeurekaExternalTreeType(tree.Status);
            dsTarget.InvTree.AddInvTreeRow(Row);
        }

        /// <summary>
        /// Unlike insertTree, this also stores height, age, quality, damage and sample type.
        /// IsSampleTree is always 1 and Checked starts at 0.
        /// </summary>
        private void insertSampleTree(InventSampleTree sampleTree, InventoryDataSet dsTarget, Guid parentGuid)
        {
            InventoryDataSet.InvTreeSampleRow row = dsTarget.InvTreeSample.NewInvTreeSampleRow();
            row.TreeSampleGUID = Guid.NewGuid();
            row.ReferenceUnitTreeGUID = parentGuid;
            row.IsSampleTree = 1;

            row.TypeCode = (int)InventDataImporter.ConvertToHeurekaExternalTreeType(sampleTree.Status);
            row.SpeciesCode = (int)InventDataImporter.ConvertToHeurekaSpeciesCode(sampleTree.SpeciesCode).Value;
            row.Diameter = sampleTree.Diameter * 0.1f;
            row.Height = sampleTree.Height;
            row.Age = sampleTree.AgeBH;
            row.Quality = sampleTree.Quality;
            row.Damage = sampleTree.Damage;
            row.SCode = sampleTree.SampleTreeType;
            
            row.DateInsert = DateTime.Now;
            // The id continues after the rows added so far: with 40 InvTree rows and 2 sample rows
            // already in the dataset, the next sample tree gets TreeId 43.
            row.TreeId = dsTarget.InvTree.Count + dsTarget.InvTreeSample.Count + 1;
            row.Checked = 0;    // not checked by default

            dsTarget.InvTreeSample.AddInvTreeSampleRow(row);
        }

        /// <summary>
        /// Adds the plant header row for a reference unit, then every bi-plant and main-plant row
        /// beneath it. ImpedimentPercentage is stored as a fraction, so 40 becomes 0.4.
        /// </summary>
        private void insertPlants(InventReferenceUnitPlant plants, InventoryDataSet dsTarget, InventReferenceUnit parent, Guid parentGuid, int plotRadius)
        {
            InventoryDataSet.InvReferenceUnitPlantRow row = dsTarget.InvReferenceUnitPlant.NewInvReferenceUnitPlantRow();
            row.ReferenceUnitPlantGUID = Guid.NewGuid();
            row.ReferenceUnitGUID = parentGuid;
            row.ImpedimentPercentage = plants.ImpedimentPercent * .01f;
            // CleaningProposal is written only for cleaning treatment 1 with a positive period.
            // Period 2 maps to 1, period 3 to 2, and any other positive period to 0.
            if (plants.CleaningTreatment == 1 && plants.CleaningPeriod > 0)
            {
                int cp = 0;
                if (plants.CleaningPeriod == 2) { cp = 1; }
                if (plants.CleaningPeriod == 3) { cp = 2; }
                row.CleaningProposal = cp;
            }
            row.PlotRadiusPlant = plotRadius;
            row.MeanAge = parent.MeanAge;
            // Regeneration treatments 1 to 4 map to proposals 4, 3, 9 and 1; other values leave
            // RegenerationProposal unset.
            if (plants.RegenerationTreatment > 0)
            {
                switch (plants.RegenerationTreatment)
                {
                    case 1: row.RegenerationProposal = 4; break;
                    case 2: row.RegenerationProposal = 3; break;
                    case 3: row.RegenerationProposal = 9; break;
                    case 4: row.RegenerationProposal = 1; break;
                    default: break;
                }
            }
            dsTarget.InvReferenceUnitPlant.AddInvReferenceUnitPlantRow(row);
            // idx is shared by both loops, with bi plants first, so the PlantId offsets keep
            // counting across both kinds within this reference unit.
            int idx = 0;
            foreach (InventBiPlants bplants in parent.BiPlants)
            {
                insertBiPlant(bplants, dsTarget, row.ReferenceUnitPlantGUID, ref idx);
            }
            foreach (InventMainPlants mplants in parent.MainPlants)
            {
                insertMainPlant(mplants, dsTarget, row.ReferenceUnitPlantGUID, ref idx);
            }
        }

        /// <summary>
        /// Writes one InvPlantMain row per plant, each with one stem; idx advances once per row.
        /// </summary>
        private void insertMainPlant(InventMainPlants plants, InventoryDataSet dsTarget, Guid parentGuid, ref int idx)
        {
            foreach (MainPlant plant in plants.MainPlants)
            {
                InventoryDataSet.InvPlantMainRow row = dsTarget.InvPlantMain.NewInvPlantMainRow();
                row.PlantGUID = Guid.NewGuid();
                row.ReferenceUnitPlantGUID = parentGuid;
                row.Stems = 1;
                row.DateInsert = DateTime.Now;
                row.Height = plant.Height;
                row.SpeciesCode = (int)InventDataImporter.ConvertToHeurekaSpeciesCode(plant.SpeciesCode).Value;
                // PlantId is the group's post id plus the running index. After two bi-plant rows,
                // the first main plant of a group with post id 10 gets 12.
                row.PlantId = plants.MainPlantsPostId + (idx++);
                dsTarget.InvPlantMain.AddInvPlantMainRow(row);
            }
        }

        /// <summary>
        /// Writes one InvPlantBi row per bi-plant group, with Stems set to the group's plant count
        /// and Height to its mean height; idx advances once per row.
        /// </summary>
        private void insertBiPlant(InventBiPlants plants, InventoryDataSet dsTarget, Guid parentGuid, ref int idx)
        {
            foreach (BiPlantGroup plant in plants.BiPlants)
            {
                InventoryDataSet.InvPlantBiRow row = dsTarget.InvPlantBi.NewInvPlantBiRow();
                row.PlantGUID = Guid.NewGuid();
                row.ReferenceUnitPlantGUID = parentGuid;
                row.Stems = plant.NumberOfPlants;
                row.DateInsert = DateTime.Now;
                row.Height = plant.MeanHeight;
                row.SpeciesCode = (int)InventDataImporter.ConvertToHeurekaSpeciesCode(plant.SpeciesCode).Value;
                row.PlantId = plants.BiPlantsPostId + (idx++);
                dsTarget.InvPlantBi.AddInvPlantBiRow(row);
            }
        }
    }
}
