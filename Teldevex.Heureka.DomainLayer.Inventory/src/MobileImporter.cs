/*
 * Imports field data from a SQL Server Compact file into an inventory and saves it. Import reads
 * and checks the file's version, then readMobileDatabase checks that the file belongs to the
 * inventory by GUID, loads ten tables into the fields, and renames or fills columns depending on
 * the version. manageSplitTreatmentUnits then adds stands for treatment units split in the field.
 * Each mobile table is paired by list position with an inventory table and a template column list:
 * missing columns are added to the database, and rows are inserted or updated by primary key.
 * Column renames recorded in _renamedColumnsMapping let renamed columns still match the template
 * under their old name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Implements the functionality for importing data from an SDF compact db file, to
    /// an inventory db.
    /// </summary>
    public class MobileImporter : LongRunningOperationBase
    {
        /// <summary>
        /// Gets the number of big steps in this operation
        /// 3 big steps are used, reading, updating and saving data
        /// </summary>
        public override int NumberOfBigSteps { get { return 3; } }


        /// <summary>
        /// Path of the compact database file; every connection in this class opens it.
        /// </summary>
        private string _dbFullName;

        /// <summary>
        /// Mobile tables filled by readMobileDatabase and null until it runs; Import and the fix-up
        /// methods read and change them in place.
        /// </summary>
        private DataTable _TableTreatmentUnitMobile;
        private DataTable _TableReferenceUnitMobile;
        private DataTable _TableReferenceUnitSiteDataMobile;
        private DataTable _TableTreeDeadMobile;
        private DataTable _TableReferenceUnitPlantMobile;
        private DataTable _TablePlantMainMobile;
        private DataTable _TablePlantBiMobile;
        private DataTable _TableReferenceUnitTreeMobile;
        private DataTable _TableTreeMobile;
        private DataTable _TableTreeSampleMobile;

        /// <summary>
        /// Target inventory; it supplies the GUIDs checked against the file, the stands and plots
        /// that split units change, and the tables rows are copied into.
        /// </summary>
        private Inventory _inventory;

        /// <summary>
        /// Parsed by Import from the version string, so Import must set them before
        /// readMobileDatabase reads them; "1.21" gives 1 and 21, and "1.01" gives 1 and 1.
        /// </summary>
        private int _dbVersionMain, _dbVersionSub;

        /// <summary>
        /// Keyed by mobile table name, each inner map goes from old column name to new column name;
        /// renameColumn fills it and synchronizeTablesInsertAndUpdate searches it by new name.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _renamedColumnsMapping =
            new Dictionary<string, Dictionary<string, string>>();


        /// <summary>
        /// Creates a new instance of the <code>MobileImporter</code> class.
        /// </summary>
        /// <param name="dbFullName">Path+filename to the sqlCE db to import data from.</param>
        /// <param name="inventory">The inventory to import data to.</param>
        public MobileImporter(string dbFullName, Inventory inventory)
        {
            _dbFullName = dbFullName;
            _inventory = inventory;

        }

        /// <summary>
        /// Runs the import.
        /// </summary>
        public override void DoWork()
        {
            Import();
        }

        #region DoWork methods

        /// <summary>
        /// Imports data from a compact db file.
        /// </summary>
        public void Import()
        {
            // A file labelled "1.00" can come back as "1.01" here, depending on its
            // ColumnDescription table.
            string sdfVersion = getMobileDbVersion();

            List<string> supportedVersions = new List<string> { "1.00", "1.01", "1.10", "1.20", "1.21" };

            // The parts must be exactly two integers: "1.20" gives main 1 and sub 20, while
            // "1.2.0" or "1.x" throws. The sub part is compared as a number later, so "1.10"
            // counts as 10 and not 1.
            string[] split = sdfVersion.Split('.');
            if (split.Length != 2 || !int.TryParse(split[0], out _dbVersionMain) || !int.TryParse(split[1], out _dbVersionSub))
            {
                throw new HeurekaIOErrorException("The version definition of the database (" + sdfVersion + ") is illegal.");
            }

            // The check is on the exact string, so "1.1" parses but is still rejected because only
            // the listed spellings pass.
            if (!supportedVersions.Contains(sdfVersion))
            {
                throw new HeurekaIOErrorException("The chosen database version (" + sdfVersion + ") is not supported.");
            }
            // A true result means the user cancelled or no checked rows were found; nothing has
            // been written to the inventory at that point.
            bool terminated = readMobileDatabase();
            
            if (terminated)
            {
                return;
            }

            // Must follow readMobileDatabase because it selects from the TreatmentUnit and
            // ReferenceUnit tables that were read and renamed there.
            manageSplitTreatmentUnits();

            // The three lists are parallel: position i in each names the same kind of data, so an
            // entry added to one must go in at the same position in the other two.
            List<DataTable> mobileTablesToSync = new List<DataTable>();
            mobileTablesToSync.Add(_TableTreatmentUnitMobile);
            mobileTablesToSync.Add(_TableReferenceUnitMobile);
            mobileTablesToSync.Add(_TableReferenceUnitSiteDataMobile);
            mobileTablesToSync.Add(_TableReferenceUnitTreeMobile);
            mobileTablesToSync.Add(_TableReferenceUnitPlantMobile);
            mobileTablesToSync.Add(_TablePlantBiMobile);
            mobileTablesToSync.Add(_TablePlantMainMobile);
            mobileTablesToSync.Add(_TableTreeMobile);
            mobileTablesToSync.Add(_TableTreeDeadMobile);
            mobileTablesToSync.Add(_TableTreeSampleMobile);

            List<DataTable> invTablesToSync = new List<DataTable>();
            invTablesToSync.Add(_inventory.DataSet.InvTreatmentUnit);
            invTablesToSync.Add(_inventory.DataSet.InvReferenceUnit);
            invTablesToSync.Add(_inventory.DataSet.InvReferenceUnitSiteData);
            invTablesToSync.Add(_inventory.DataSet.InvReferenceUnitTree);
            invTablesToSync.Add(_inventory.DataSet.InvReferenceUnitPlant);
            invTablesToSync.Add(_inventory.DataSet.InvPlantBi);
            invTablesToSync.Add(_inventory.DataSet.InvPlantMain);
            invTablesToSync.Add(_inventory.DataSet.InvTree);
            invTablesToSync.Add(_inventory.DataSet.InvTreeDead);
            invTablesToSync.Add(_inventory.DataSet.InvTreeSample);

            // Template tables hold column names only and no rows; they serve as the list of
            // columns allowed to be copied from the mobile tables.
            List<DataTable> templateTablesToSync = new List<DataTable>();
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.TreatmentUnit)));
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.ReferenceUnit)));
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.ReferenceUnitSiteData)));
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.ReferenceUnitTree)));
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.ReferenceUnitPlant)));
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.PlantBi)));
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.PlantMain)));
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.Tree)));
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.TreeDead)));
            templateTablesToSync.Add(createTableFromTemplate(_inventory.TemplateTable(InventoryTableType.TreeSample)));

            // The step count equals the number of table pairs, and the loop reports one progress
            // tick per pair.
            OnStatusChanged("Updating inventoried data...", mobileTablesToSync.Count);

            // Runs before the loop, which looks up existing inventory rows by primary key to
            // decide between update and insert.
            _inventory.FillInventoryData();
            for (int i = 0; i < mobileTablesToSync.Count; i++)
            {
                // Columns are added to the inventory table before rows are copied, because copying
                // writes to inventory columns by the mobile column name.
                createTableStructure(mobileTablesToSync[i], invTablesToSync[i], templateTablesToSync[i]);
                synchronizeTablesInsertAndUpdate(mobileTablesToSync[i], invTablesToSync[i], templateTablesToSync[i]);
                // A true result stops the import, leaving earlier tables changed in memory but not
                // saved.
                if (OnProgressChanged())
                {
                    return;
                }
            }
            
            // The refresh comes before convertSpeciesCodes, which walks the object tree of
            // treatment units, reference units, trees and plants instead of the DataTables.
            _inventory.RefreshInventoryData();
            convertSpeciesCodes();
            OnStatusChanged("Saving inventoried data...", 1);
            _inventory.Save();

        }


        /// <summary>
        /// Creates a DataTable based on DBSqlCeColumns.
        /// </summary>
        /// <param name="templateColumns">The DBSqlCeColumns to use as a template. Set member variable ColumnName is what's used to construct the DataTable.</param>
        /// <returns></returns>
        private DataTable createTableFromTemplate(IList<DBSqlCeColumn> templateColumns)
        {
            // Columns get the default DataColumn type because callers only test whether a name is
            // present.
            DataTable results = new DataTable();
            foreach (DBSqlCeColumn column in templateColumns)
            {
                DataColumn temp = new DataColumn(column.ColumnName);
                results.Columns.Add(temp);
            }
            return results;
        }



        /// <summary>
        /// Adds to the inventory table, and to its database table, each column that the mobile
        /// table has and the template allows but the inventory table lacks.
        /// </summary>
        private void createTableStructure(DataTable mobileTable, DataTable invTable, DataTable templateTable)
        {
            // Columns are collected first so that the inventory table's column collection is not
            // changed while the mobile columns are being checked.
            List<DataColumn> createColumns = new List<DataColumn>();
            foreach (DataColumn column in mobileTable.Columns)
            {
                if (!invTable.Columns.Contains(column.ColumnName) && templateTable.Columns.Contains(column.ColumnName))
                {
                    createColumns.Add(column);
                }
            }

            // Returns early so that no connection is opened when no column is missing.
            if (createColumns.Count == 0)
            {
                return;
            }
            foreach (DataColumn createColumn in createColumns)
            {
                // Each new column takes the data type the mobile column had after the adapter
                // filled it.
                invTable.Columns.Add(createColumn.ColumnName, createColumn.DataType);
            }

            using (DBBase db = DBFactory.GetDB(_inventory.Db.DB))
            {
                // The builder produces DDL from the table's current columns, and the command runs
                // only when that text is not empty.
                string ddl = db.DbBuilder.CreateOrExtendTable(invTable);
                if (ddl.Length > 0)
                {
                    db.Open();
                    IDbCommand command = db.BuildCommandTextNoParameter(ddl);
                    command.ExecuteNonQuery();
                    db.Close();
                }
            }

        }

        /// <summary>
        /// Copies each mobile row into the inventory table, matching rows on the inventory table's
        /// primary key. A match is updated in place and a missing row is appended, so no inventory
        /// row is removed here.
        /// </summary>
        private void synchronizeTablesInsertAndUpdate(DataTable mobileTable, DataTable invTable, DataTable templateTable)
        {
            // ReferenceUnit tables from versions without IgnorePlot get a computed column whose
            // expression is "0", so every row reads 0 for it.
            if (mobileTable.TableName == "ReferenceUnit" && mobileTable.Columns["IgnorePlot"] == null)
            {
                DataColumn ignorePlot = new DataColumn("IgnorePlot", typeof(int), "0");
                mobileTable.Columns.Add(ignorePlot);
            }
            foreach (DataRow mobileRow in mobileTable.Rows)
            {
                // Key values are read from the mobile row using the inventory key column names, so
                // the mobile table must carry columns with those names.
                object[] primaryKeys = new object[invTable.PrimaryKey.Length];
                for (int i = 0; i < primaryKeys.Length; i++)
                {
                    primaryKeys[i] = mobileRow[invTable.PrimaryKey[i].ColumnName];
                }
                DataRow invTableRow = invTable.Rows.Find(primaryKeys);
                bool rowNotFound = (invTableRow == null);
                if (rowNotFound)
                {
                    // The new row is attached only after its values are filled, so it is added
                    // once, fully populated.
                    invTableRow = invTable.NewRow();
                }

                Dictionary<string, string> renamedColumns;
                // renamedColumns stays null when no column of this table was renamed.
                _renamedColumnsMapping.TryGetValue(mobileTable.TableName, out renamedColumns);
                
                foreach (DataColumn mobileColumn in mobileTable.Columns)
                {
                    string oldName = null;
                    if (renamedColumns != null)
                    {
                        // This is a reverse lookup from new name to old name. For example, a
                        // mobile column VegetationTypeCode in ReferenceUnitSiteData finds the old
                        // name VegitationTypeCode, and the value is copied if the template has
                        // either spelling.
                        foreach (var entry in renamedColumns)
                        {
                            if (entry.Value == mobileColumn.ColumnName)
                            {
                                oldName = entry.Key;
                                break;
                            }
                        }
                    }
                    bool hasOldName = false;
                    if (oldName != null)
                    {
                        hasOldName = templateTable.Columns.Contains(oldName);
                    }
                    if (templateTable.Columns.Contains(mobileColumn.ColumnName) || hasOldName)

                    {
                        // The value is always written under the mobile, possibly renamed, column
                        // name.
                        invTableRow[mobileColumn.ColumnName] = mobileRow[mobileColumn];
                    }
                }
                if (rowNotFound)
                {
                    invTable.Rows.Add(invTableRow);
                }
            }
        }


        /// <summary>
        /// Marks for deletion every inventory row whose primary key values have no matching mobile
        /// row. It first gives the mobile table a primary key made of the columns with the
        /// inventory key names.
        /// </summary>
        private void synchronizeTablesDelete(DataTable mobileTable, DataTable invTable)
        {
            DataColumn[] primaryKeys = new DataColumn[invTable.PrimaryKey.Length];

            for (int i = 0; i < primaryKeys.Length; i++)
            {
                primaryKeys[i] = mobileTable.Columns[invTable.PrimaryKey[i].ColumnName];
            }
            mobileTable.PrimaryKey = primaryKeys;

            // Rows are collected first and deleted after the loop, so the row collection is not
            // changed while it is being enumerated.
            List<DataRow> deleteRows = new List<DataRow>();

            foreach (DataRow invTableRow in invTable.Rows)
            {
                object[] primaryKeys2 = new object[invTable.PrimaryKey.Length];
                for (int i = 0; i < primaryKeys2.Length; i++)
                {
                    primaryKeys2[i] = invTableRow[invTable.PrimaryKey[i]];
                }
                DataRow mobileRow = mobileTable.Rows.Find(primaryKeys2);
                bool rowNotFound = (mobileRow == null);
                if (rowNotFound)
                {
                    deleteRows.Add(invTableRow);
                }
            }
            foreach (DataRow row in deleteRows)
            {
                row.Delete();
            }
        }

        // Creates stands for treatment units that were split in the field, and moves
        // the plots of the split part from the parent stand to the new stand.
        private void manageSplitTreatmentUnits()
        {
            // The rows selected are those whose parent GUID is set, meaning units split from
            // another treatment unit.
            DataRow[] splitRows = _TableTreatmentUnitMobile.Select("TreatmentunitParentGUID IS NOT NULL");
            foreach (DataRow splitRow in splitRows)
            {
                Guid standGuid = (Guid)splitRow["InventoryStandObjectGuid"];
                InventoryStandObject stand = _inventory.GetStand(standGuid);
                // Only split units without a stand in the inventory are handled; a row whose stand
                // already exists is skipped entirely, including its plots.
                if (stand == null)
                {
                    Guid parentGuid = (Guid)splitRow["TreatmentUnitParentGUID"];
                    InventoryStandObject parentStand = _inventory.GetStand(parentGuid);
                    if (parentStand == null)
                    {
                        throw new HeurekaIOErrorException("Parent stand not found for a split treatment unit");
                    }
                    // The new stand keeps the GUID from the mobile row and is created from the
                    // parent stand.
                    stand = InventoryStandObject.NewInventoryStandObject(_inventory, parentStand, standGuid);
                    _inventory.AddStand(stand);

                    // Reference units of the new stand; their plot numbers come from
                    // getPlotNumber, so PlotNrOriginal is used when set.
                    DataRow[] referenceRows = _TableReferenceUnitMobile.Select(string.Format("InventoryStandObjectGuid = '{0}'", standGuid));
                    foreach (DataRow referenceRow in referenceRows)
                    {
                        int plotNumber = getPlotNumber(referenceRow);
                        // The plot is looked up in the parent because, before the split, it
                        // belonged to the parent stand.
                        InventoryPlot plot = parentStand.GetPlot(plotNumber);
                        if (plot == null)
                        {
                            double? north = null;
                            double? east = null;
                            if (!referenceRow.IsNull("GPSCordEast"))
                            {
                                // Real columns arrive as float, so the value is unboxed as float
                                // and then widened to double.
                                east = (double)(float)referenceRow["GPSCordEast"];
                            }
                            if (!referenceRow.IsNull("GPSCordNorth"))
                            {
                                north = (double)(float)referenceRow["GPSCordNorth"];
                            }
                            stand.AddPlot(InventoryPlot.NewInventoryPlot(stand, plotNumber, north, east));
                        }
                        else
                        {
                            // An existing plot is moved: its Stand reference is changed, it is
                            // removed from the parent, and it is added to the new stand.
                            plot.Stand = stand;
                            parentStand.RemovePlot(plot);
                            stand.AddPlot(plot);
                        }
                    }

                    // Plots recorded for the parent that the parent stand does not yet have are
                    // created there. This loop reads PlotNr directly, without the PlotNrOriginal
                    // preference.
                    DataRow[] parentReferenceRows = _TableReferenceUnitMobile.Select(string.Format("InventoryStandObjectGuid = '{0}'", parentGuid));
                    foreach (DataRow parentReferenceRow in parentReferenceRows)
                    {
                        int plotNumber = (int)parentReferenceRow["PlotNr"];
                        InventoryPlot plot = parentStand.GetPlot(plotNumber);
                        if (plot == null)
                        {
                            double? north = null;
                            double? east = null;
                            if (!parentReferenceRow.IsNull("GPSCordEast"))
                            {
                                east = (double)(float)parentReferenceRow["GPSCordEast"];
                            }
                            if (!parentReferenceRow.IsNull("GPSCordNorth"))
                            {
                                north = (double)(float)parentReferenceRow["GPSCordNorth"];
                            }
                            parentStand.AddPlot(InventoryPlot.NewInventoryPlot(parentStand, plotNumber, north, east));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prefers PlotNrOriginal when that column exists and holds a value. For example,
        /// PlotNrOriginal 7 with PlotNr 3 gives 7, and a null PlotNrOriginal gives 3.
        /// </summary>
        private int getPlotNumber(DataRow dataRow)
        {
            string plotNrColumn = "PlotNr";
            string plotNrOriginalColumn = "PlotNrOriginal";
            if (dataRow.Table.Columns.Contains(plotNrOriginalColumn) && !dataRow.IsNull(plotNrOriginalColumn))
            {
                return (int)dataRow[plotNrOriginalColumn];
            }
            return (int)dataRow[plotNrColumn];
        }


        /// <summary>
        /// The inventoryEditor writes the 24 species code (SweCost) for Pinus Cembra or Tall, but the import
        /// fails as the DataTable union would want The code 23 for these. This method converts any such
        /// occurance to be valid and not causing import error.
        /// </summary>
        private void convertSpeciesCodes()
        {
            // Covers trees, sample trees, both plant kinds and dead trees under every reference
            // unit of every treatment unit.
            foreach (InventoryTreatmentUnit tu in _inventory.TreatmentUnits)
            {
                foreach (InventoryReferenceUnit ru in tu.ReferenceUnits)
                {
                    foreach (InventoryTree tree in ru.Trees)
                    {
                        convertSpeciesCodeForObject(tree);
                    }
                    foreach (InventorySampleTree tree in ru.SampleTrees)
                    {
                        convertSpeciesCodeForObject(tree);
                    }
                    foreach (InventoryPlantBi plant in ru.PlantsBi)
                    {
                        convertSpeciesCodeForObject(plant);
                    }
                    foreach (InventoryPlantMain plant in ru.PlantsMain)
                    {
                        convertSpeciesCodeForObject(plant);
                    }
                    foreach (InventoryDeadTree tree in ru.DeadTrees)
                    {
                        convertSpeciesCodeForObject(tree);
                    }
                }
            }
        }

        /// <summary>
        /// Reflection lets one method handle every object type that has a SpeciesCode property; an
        /// object without such a property is left unchanged.
        /// </summary>
        private void convertSpeciesCodeForObject(object o)
        {
            Type t = o.GetType();
            PropertyInfo propertyInfo = null;
            // Only the first property of type SpeciesCode is found and converted.
            foreach (PropertyInfo prop in t.GetProperties())
            {
                if (prop.PropertyType == typeof(SpeciesCode))
                {
                    propertyInfo = prop;
                    break;
                }
            }
            
            if (propertyInfo != null)
            {
                int code = (int)propertyInfo.GetValue(o, null);
                // The else-if means each object is shifted once per call: 24 becomes 23 and does
                // not then go on to 22, and 23 becomes 22.
                if (code == 23)
                {
                    propertyInfo.SetValue(o, 22, null);
                }
                else if (code == 24)
                {
                    propertyInfo.SetValue(o, 23, null);
                }
            }
        }

        /// <summary>
        /// Replaces nulls with 0 in the listed columns of the mobile tables, for example a null
        /// SurveyorCode in TreatmentUnit becomes 0; values already recorded are kept.
        /// </summary>
        private void fixNonNullColumns()
        {
            Dictionary<DataTable, string[]> tablesAndFields = new Dictionary<DataTable, string[]>();
            tablesAndFields.Add(_TableTreatmentUnitMobile, new string[] { "SurveyorCode" });
            tablesAndFields.Add(_TableReferenceUnitTreeMobile, new string[] { "EvenAgedCode" });
            // Runs for every version, so both tables must already have been read.
            foreach (DataTable table in tablesAndFields.Keys)
            {
                foreach (DataRow row in table.Rows)
                {
                    foreach (string column in tablesAndFields[table])
                    {
                        if (row.IsNull(column))
                        {
                            row[column] = 0;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills defaults only where the value is null; recorded positions and decay classes are
        /// kept. It is called only for versions 1.00 and 1.01.
        /// </summary>
        private void fixDeadWood()
        {
            foreach (DataRow deadWoodRow in _TableTreeDeadMobile.Rows)
            {
                if (deadWoodRow.IsNull("Position"))
                {
                    deadWoodRow["Position"] = 2; // 10...100m are used in Heureka
                }
                if (deadWoodRow.IsNull("Decayclass"))
                {
                    deadWoodRow["Decayclass"] = 3; // 1-5 is used in Heureka
                }
            }
        }

        private void setInventoryGuid()
        {
            // The rename is recorded in _renamedColumnsMapping, so the template can match
            // InventoryGuid under either name. Every row then gets the current inventory's GUID.
            renameColumn("StratificationGuid", "InventoryGuid", _TableTreatmentUnitMobile);
            foreach (DataRow row in _TableTreatmentUnitMobile.Rows)
            {
                row["InventoryGuid"] = _inventory.InventoryGuid;
            }
        }

        // In version 1.01 and earlier, we have the problem that the InventoryStandObject GUID's are
        // not consistent. This method fixes this issue.
        // It assumes that the first found stand is the correct one.
        private void updateInventoryStandObjectGuid()
        {
            // First, we build a list of redundant TU's (south TU's) that need to be removed
            Dictionary<Guid, Guid> mapMobileGUIDAgainstInvGUID = new Dictionary<Guid, Guid>();
            // Collects the GUIDs of split units (units with a parent) that already appear among
            // the stands of their parent's stand object.
            List<Guid> southTUs = new List<Guid>();
            foreach (DataRow row in _TableTreatmentUnitMobile.Rows)
            {
                if (!row.IsNull("TreatmentUnitParentGUID"))
                {
                    Guid southTU = (Guid) row["InventoryStandObjectGuid"];
                    Guid parentTu = (Guid)row["TreatmentUnitParentGUID"];
                    // A split unit whose parent has no stands stops the import with an exception.
                    IList<InventoryStandObject> stands = _inventory.GetStandsForStandObject(parentTu);
                    if (stands.Count == 0)
                    {
                        throw new HeurekaIOErrorException("Stands not found");
                    }

                    foreach (InventoryStandObject stand in stands)
                    {
                        if (stand.InventoryStandObjectGuid.Equals(southTU))
                        {
                            southTUs.Add(southTU);
                        }
                    }
                }
            }

            // After this, we go through the TU list for the parent ones, and substitute the GUIDs
            foreach (DataRow row in _TableTreatmentUnitMobile.Rows)
            {
                // Unsplit rows look up stands by their own GUID, and split rows look them up by
                // their parent's GUID.
                Guid guid = row.IsNull("TreatmentUnitParentGUID")
                                        ? (Guid)row["InventoryStandObjectGuid"]
                                        : (Guid)row["TreatmentUnitParentGUID"];
                IList<InventoryStandObject> stands = _inventory.GetStandsForStandObject(guid);
                if (stands.Count == 0)
                {
                    throw new HeurekaIOErrorException("Stand not found");
                }
                // Removal runs backwards so that each removal leaves the indices still to be
                // visited unchanged.
                for (int i = stands.Count - 1; i >= 0; i--)
                {
                    if (southTUs.Contains(stands[i].InventoryStandObjectGuid))
                    {
                        stands.RemoveAt(i);
                    }
                }
                // At least one stand must remain after split units are excluded; the first
                // remaining one is used.
                if (stands.Count == 0)
                {
                    throw new HeurekaIOErrorException("Stand not found");
                }
                if (row.IsNull("TreatmentUnitParentGUID"))
                {
                    // An unsplit row takes the GUID of the first remaining stand, and the
                    // old-to-new mapping is kept for the reference units; two unsplit rows with
                    // the same GUID make the Add throw.
                    row["InventoryStandObjectGuid"] = stands[0].InventoryStandObjectGuid;
                    mapMobileGUIDAgainstInvGUID.Add(guid, stands[0].InventoryStandObjectGuid);
                    // Writes stand GUID, parent GUID (or "null") and description as one
                    // semicolon-separated console line for each treatment unit.
                    Console.WriteLine("{0};{1};{2}", row["InventoryStandObjectGuid"], "null", row["Description"]);
                }
                else
                {
                    // A split row keeps its own GUID; only its parent reference is replaced.
                    row["TreatmentUnitParentGUID"] = stands[0].InventoryStandObjectGuid;
                    Console.WriteLine("{0};{1};{2}", row["InventoryStandObjectGuid"], row["TreatmentUnitParentGUID"], row["Description"]);
                }
            }

            // Then, we need to map it to the reference units
            foreach (DataRow row in _TableReferenceUnitMobile.Rows)
            {
                // Reference units of unsplit units follow their stand's new GUID, and those of
                // split units keep theirs. This relies on the earlier rename to
                // InventoryStandObjectGuid in ReferenceUnit.
                Guid guid = (Guid)row["InventoryStandObjectGuid"];
                if (mapMobileGUIDAgainstInvGUID.ContainsKey(guid))
                {
                    row["InventoryStandObjectGuid"] = mapMobileGUIDAgainstInvGUID[guid];
                }
            }
            
            
        }

        #endregion

        #region Reading mobile database

        /// <summary>
        /// Builds an empty table whose columns come from the reader's schema rows. The table then
        /// gets an "Inv" name, a key column chosen by table name, and an InventoryGUID column; no
        /// data rows are read.
        /// </summary>
        private DataTable GetTable(string tableName)
        {
            using (DBBaseCompact conn = new DBBaseCompact())
            {
                SqlCeCommand cmd = new SqlCeCommand("SELECT * FROM " + tableName, conn.Connection(_dbFullName));
                SqlCeDataReader reader = cmd.ExecuteReader();
                DataTable schemaTable = reader.GetSchemaTable();
                DataTable table = new DataTable(tableName);
                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    // The value at position 7 of each schema row becomes the column name, position
                    // 11 gives the type name for the switch, and position 10 gives nullability.
                    string columnName = schemaTable.Rows[i].ItemArray[7].ToString();
                    // NVarChar maps to string, Real to float, Int and SmallInt to int,
                    // UniqueIdentifier to Guid and DateTime to DateTime; any other type becomes
                    // string.
                    switch (schemaTable.Rows[i].ItemArray[11].ToString())
                    {
                        case "NVarChar":
                            table.Columns.Add(columnName, typeof(string));
                            break;
                        case "Real":
                            table.Columns.Add(columnName, typeof(float));
                            break;
                        case "Int":
                            table.Columns.Add(columnName, typeof(int));
                            break;
                        case "SmallInt":
                            table.Columns.Add(columnName, typeof(int));
                            break;
                        case "UniqueIdentifier":
                            table.Columns.Add(columnName, typeof(Guid));
                            break;
                        case "DateTime":
                            table.Columns.Add(columnName, typeof(DateTime));
                            break;
                        default:
                            table.Columns.Add(columnName, typeof(string));
                            break;
                    }
                    table.Columns[i].AllowDBNull = (bool)schemaTable.Rows[i].ItemArray[10];
                }
                // For example "Tree" becomes "InvTree". The key switch below still uses the
                // argument, so it is unaffected by the new name.
                table.TableName = "Inv" + table.TableName;

                // The name is upper-cased so the match ignores case; tables not listed get no
                // primary key.
                switch (tableName.ToUpper())
                {
                    case "TREATMENTUNIT":
                        table.PrimaryKey = new DataColumn[] { table.Columns["TreatmentUnitGuid"] };
                        break;
                    case "REFERENCEUNIT":
                        table.PrimaryKey = new DataColumn[] { table.Columns["ReferenceUnitGUID"] };
                        break;
                    case "REFERENCEUNITSITEDATA":
                        table.PrimaryKey = new DataColumn[] { table.Columns["ReferenceUnitSiteDataGUID"] };
                        break;
                    case "REFERENCEUNITPLANT":
                        table.PrimaryKey = new DataColumn[] { table.Columns["ReferenceUnitPlantGUID"] };
                        break;
                    case "REFERENCEUNITTREE":
                        table.PrimaryKey = new DataColumn[] { table.Columns["ReferenceUnitTreeGUID"] };
                        break;
                    case "TREATMENTUNITHISTORY":
                        table.PrimaryKey = new DataColumn[] { table.Columns["TreatmentHistoryGUID"] };
                        break;
                    case "TREESAMPLE":
                        table.PrimaryKey = new DataColumn[] { table.Columns["TreeSampleGUID"] };
                        break;
                    case "TREE":
                        table.PrimaryKey = new DataColumn[] { table.Columns["TreeGUID"] };
                        break;
                    case "TREEDEAD":
                        table.PrimaryKey = new DataColumn[] { table.Columns["TreeDeadGUID"] };
                        break;
                    case "SITEPOSITION":
                        table.PrimaryKey = new DataColumn[] { table.Columns["SitePositionGUID"] };
                        break;
                    case "PLANTMAIN":
                        table.PrimaryKey = new DataColumn[] { table.Columns["PlantGUID"] };
                        break;
                    case "PLANTBI":
                        table.PrimaryKey = new DataColumn[] { table.Columns["PlantGUID"] };
                        break;
                }

                // This exact-case check adds a non-nullable InventoryGUID column to ReferenceUnit
                // when it is missing. The call below then finds the column and adds nothing.
                if (tableName == "ReferenceUnit")
                {
                    bool hasInventoryGuid = false;
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        if (table.Columns[i].ColumnName.ToUpper() == "INVENTORYGUID")
                        {
                            hasInventoryGuid = true;
                        }
                    }
                    if (!hasInventoryGuid)
                    {
                        DataColumn inventoryGuidColumn = new DataColumn();
                        inventoryGuidColumn.ColumnName = "InventoryGUID";
                        inventoryGuidColumn.DataType = Type.GetType("System.Guid");
                        inventoryGuidColumn.AllowDBNull = false;
                        table.Columns.Add(inventoryGuidColumn);
                    }
                }
                insertInventoryGUIDColumn(table);
                return table;
            }
        }

        private void insertInventoryGUIDColumn(DataTable table)
        {
            // Column names are compared upper-cased, so any casing of InventoryGUID counts as
            // present; when none exists, a nullable Guid column is added with no values.
            bool hasInventoryGuid = false;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (table.Columns[i].ColumnName.ToUpper() == "INVENTORYGUID")
                {
                    hasInventoryGuid = true;
                }
            }
            if (!hasInventoryGuid)
            {
                DataColumn inventoryGuidColumn = new DataColumn("InventoryGUID", Type.GetType("System.Guid"));
                table.Columns.Add(inventoryGuidColumn);
            }
        }

        private void insertInventoryGUID(DataTable table)
        {
            // DataColumnCollection.Contains ignores case, so an existing InventoryGUID column is
            // found. Only when the column is new is every row filled with the current inventory's
            // GUID.
            if (!table.Columns.Contains("INVENTORYGUID"))
            {
                DataColumn inventoryGuidColumn = new DataColumn("InventoryGUID", Type.GetType("System.Guid"));
                table.Columns.Add(inventoryGuidColumn);
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i]["InventoryGUID"] = _inventory.InventoryGuid;
                }
            }
        }

        private DataTable getMobileTable(string tableName)
        {
            return getMobileTable(tableName, false, false);
        }

        private DataTable getMobileTable(string tableName, bool withCheckedClause)
        {
            return getMobileTable(tableName, withCheckedClause, false);
        }

        /// <summary>
        /// Builds the query from the flags. For example, ("ReferenceUnit", true, true) gives
        /// "SELECT * FROM ReferenceUnit WHERE Checked = 1 AND IgnorePlot = 0". The second clause
        /// starts with AND, so it is meant to follow the Checked clause.
        /// </summary>
        private DataTable getMobileTable(string tableName, bool withCheckedClause, bool withIgnorePlotClause)
        {
            using (DBBaseCompact conn = new DBBaseCompact())
            {
                DataTable dBTable = new DataTable();
                // The table name is set to the unprefixed argument, and renameColumn and the
                // IgnorePlot check key on that name.
                dBTable.TableName = tableName;
                string command = "SELECT * FROM " + tableName;
                if (withCheckedClause)
                {
                    command += " WHERE Checked = 1";
                }
                if (withIgnorePlotClause)
                {
                    command += " AND IgnorePlot = 0";
                }

                SqlCeDataAdapter adapter = new SqlCeDataAdapter(command, conn.Connection(_dbFullName));
                // Fill infers column types from the provider and sets no primary key here.
                adapter.Fill(dBTable);
                conn.DisconnectDb();
                return dBTable;
            }
        }

        private static void removeColumn(string nameOfColumn, DataTable dataTable)
        {
            // Does nothing when the column is absent, so it can be called on files of any version.
            if (dataTable.Columns.Contains(nameOfColumn))
            {
                dataTable.Columns.Remove(nameOfColumn);
            }
        }

        // One quickfix for adding compatibility with older mobile inventory db's
        private void renameColumn(string nameOfColumn, string newNameOfColumn, DataTable dataTable)
        {
            // The column is renamed in place, so its data is kept; nothing happens if the old name
            // is absent.
            if (dataTable.Columns.Contains(nameOfColumn))
            {
                Dictionary<string, string> renamedInTable;
                if (!_renamedColumnsMapping.TryGetValue(dataTable.TableName, out renamedInTable))
                {
                    renamedInTable = new Dictionary<string, string>();
                    _renamedColumnsMapping.Add(dataTable.TableName, renamedInTable);
                }

                dataTable.Columns[nameOfColumn].ColumnName = newNameOfColumn;
                // Renaming the same old name twice in one table makes this Add throw, because the
                // inner map accepts each old name once.
                renamedInTable.Add(nameOfColumn, newNameOfColumn);
            }
        }

        private Guid getMobileInventoryGuid()
        {
            using (DBBaseCompact conn = new DBBaseCompact())
            {
                // ExecuteScalar returns the value from the first row only, so the first treatment
                // unit's InventoryGUID represents the whole file.
                SqlCeCommand cmd = new SqlCeCommand("SELECT InventoryGUID FROM TreatmentUnit", conn.Connection(_dbFullName));
                Guid stratificationGuid = (Guid)cmd.ExecuteScalar();
                conn.DisconnectDb();
                return stratificationGuid;
            }
        }

        private string getMobileDbVersion()
        {
            using (DBBaseCompact conn = new DBBaseCompact())
            {
                SqlCeCommand cmd = new SqlCeCommand("SELECT DatabaseVersion FROM Version", conn.Connection(_dbFullName));
                string sdfVersion = (string)cmd.ExecuteScalar();
                // A "1.00" file with no StratificationGUID entry in ColumnDescription is reported
                // as "1.01", which routes it to the InventoryGUID check and the newer column
                // names.
                if (sdfVersion == "1.00")
                {
                    cmd = new SqlCeCommand("SELECT COUNT(*) FROM ColumnDescription WHERE ColumnName = 'StratificationGUID'", conn.Connection(_dbFullName));
                    int count = (int)cmd.ExecuteScalar();
                    if (count < 1)
                    {
                        sdfVersion = "1.01";
                    }
                }
                conn.DisconnectDb();
                return sdfVersion;
            }
        }

        private bool readMobileDatabase()
        {
            // Checking if sdf is of current inventory
            if (_dbVersionMain == 1 && _dbVersionSub == 0)
            {
                // Version 1.00 files are matched on StratificationGUID against the inventory's
                // StratificationGuid, and all other versions on InventoryGUID; a mismatch stops
                // the import with an exception.
                Guid stratificationGuid = Guid.Empty;
                using (DBBaseCompact conn = new DBBaseCompact())
                {
                    SqlCeCommand cmd =
                        new SqlCeCommand("SELECT StratificationGUID FROM TreatmentUnit", conn.Connection(_dbFullName));
                    stratificationGuid = (Guid)cmd.ExecuteScalar();
                    conn.DisconnectDb();
                }
                if (!_inventory.StratificationGuid.Equals(stratificationGuid))
                {
                    throw new HeurekaIOErrorException("Mobile database does not belong to current inventory");
                }
            }
            else
            {
                Guid inventoryGuid = getMobileInventoryGuid();
                if (!_inventory.InventoryGuid.Equals(inventoryGuid))
                {
                    throw new HeurekaIOErrorException("Mobile database does not belong to current inventory");
                }
            }

            // Ten steps, one per table read below, each followed by a progress check.
            OnStatusChanged("Reading Mobile Database...", 10);

            // Only treatment units marked Checked = 1 are read.
            _TableTreatmentUnitMobile = getMobileTable("TreatmentUnit", true);
            if (_TableTreatmentUnitMobile.Rows.Count == 0)
            {
                // With no checked rows, the user is told and true is returned, which Import treats
                // the same as a cancel.
                MessageBox.Show("No treatment units found/selected in mobile database (the sdf-file). Forgot to set column Checked to 1?");
                return true;
            }
            renameColumn("TreatmentUnitGuid", "InventoryStandObjectGuid", _TableTreatmentUnitMobile);  // Hack to get around thing before mobile version 1.10
            if (OnProgressChanged())
            {
                return true;
            }


            // True from 1.21 on: "1.21" gives sub 21 and includes the IgnorePlot = 0 filter, while
            // "1.20" does not.
            bool withExtraSort = (_dbVersionMain > 1 || _dbVersionSub >= 21);

            _TableReferenceUnitMobile = getMobileTable("ReferenceUnit", true, withExtraSort);
            if (_TableReferenceUnitMobile.Rows.Count == 0)
            {
                MessageBox.Show("No treatment units found/selected in mobile database (the sdf-file). Forgot to set column Checked to 1?");
                return true;
            }
            renameColumn("TreatmentUnitGuid", "InventoryStandObjectGuid", _TableReferenceUnitMobile);  // Hack to get around thing before mobile version 1.10
            if (OnProgressChanged())
            {
                return true;
            }

            // This table and the ones after it are read whole, without the Checked filter.
            _TableReferenceUnitSiteDataMobile = getMobileTable("ReferenceUnitSiteData");
            renameColumn("VegitationTypeCode", "VegetationTypeCode", _TableReferenceUnitSiteDataMobile);  // Fix a three-year old typo before mobileversion 1.10
            if (OnProgressChanged())
            {
                return true;
            }

            _TableTreeDeadMobile = getMobileTable("TreeDead");
            if (OnProgressChanged())
            {
                return true;
            }

            _TableReferenceUnitPlantMobile = getMobileTable("ReferenceUnitPlant");
            if (OnProgressChanged())
            {
                return true;
            }
            _TablePlantMainMobile = getMobileTable("PlantMain");
            if (OnProgressChanged())
            {
                return true;
            }
            _TablePlantBiMobile = getMobileTable("PlantBi");
            if (OnProgressChanged())
            {
                return true;
            }
            _TableReferenceUnitTreeMobile = getMobileTable("ReferenceUnitTree");
            if (OnProgressChanged())
            {
                return true;
            }
            _TableTreeMobile = getMobileTable("Tree");
            if (OnProgressChanged())
            {
                return true;
            }
            _TableTreeSampleMobile = getMobileTable("TreeSample");
            if (OnProgressChanged())
            {
                return true;
            }


            removeColumn("AreaGUID", _TableTreatmentUnitMobile); // Temporary hack to correct inventories made before 2011-06-03 to be synchronousable.
            // Applies only to 1.00 and 1.01. setInventoryGuid and updateInventoryStandObjectGuid
            // rely on the InventoryStandObjectGuid rename done earlier in this method.
            if (_dbVersionMain == 1 && _dbVersionSub <= 1)
            {
                setInventoryGuid(); // Temporary hack to correct inventories made before 2011-04-19 to be synchronousable.
                updateInventoryStandObjectGuid(); // Temporary hack to correct inventories from older mobile versions to be synchronousable.
                fixDeadWood();
            }
            // Runs for every version and after the version fixes.
            fixNonNullColumns();
            // False tells Import that reading finished and the sync can go ahead.
            return false;
        }

        #endregion

    }
}
