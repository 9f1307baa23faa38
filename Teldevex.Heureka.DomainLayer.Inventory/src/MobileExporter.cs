/*
 * Exports an inventory to a SQL Server Compact database file as a long-running operation that
 * reports progress and can be cancelled. DoWork first creates the database and its column
 * descriptions from ten template tables. It then builds one insert statement per stand and one per
 * plot, and hands the whole list to a command executor. Progress is reported in three stages
 * through OnStatusChanged, matching NumberOfBigSteps. Whenever OnProgressChanged returns true,
 * command building stops or the executor is asked to cancel. Both stages use the file name and
 * inventory given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile;
using Teldevex.Heureka.BaseLayer;


namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class MobileExporter : LongRunningOperationBase
    {
       
        /// <summary>
        /// Passed to every database call in both stages, so all writes go to the same file.
        /// </summary>
        private string _dbFileName;
        private Inventory _inventory;

       
        public MobileExporter(string dbFileName, Inventory inventory)
        {
            _dbFileName = dbFileName;
            _inventory = inventory;
        }
        /// <summary>
        /// Creates the database structure, then fills ColumnDescription with one set of rows per
        /// table. Each of the ten InsertColumnDesc calls opens its own connection and restarts
        /// ColumnOrder at 1, so each table's columns are numbered independently.
        /// </summary>
        public void CreateDatabase()
        {
            // The first big step counts as a single unit of progress.
            base.OnStatusChanged("Creating Database...", 1);
            DBSqlCeCreate db = new DBSqlCeCreate(
                _inventory.TemplateTable(InventoryTableType.TreatmentUnit), 
                _inventory.TemplateTable(InventoryTableType.ReferenceUnit), 
                _inventory.TemplateTable(InventoryTableType.ReferenceUnitSiteData),
                _inventory.TemplateTable(InventoryTableType.TreeDead), 
                _inventory.TemplateTable(InventoryTableType.ReferenceUnitPlant),
                _inventory.TemplateTable(InventoryTableType.PlantMain), 
                _inventory.TemplateTable(InventoryTableType.PlantBi), 
                _inventory.TemplateTable(InventoryTableType.ReferenceUnitTree), 
                _inventory.TemplateTable(InventoryTableType.Tree), 
                _inventory.TemplateTable(InventoryTableType.TreeSample));

            db.Create(_dbFileName);
            DbSqlInsert insertStatement = new DbSqlInsert();
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.TreatmentUnit), "TreatmentUnit");
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.TreeDead), "TreeDead");
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.ReferenceUnit), "ReferenceUnit");
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.ReferenceUnitSiteData), "ReferenceUnitSiteData");
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.Tree), "Tree");
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.ReferenceUnitPlant), "ReferenceUnitPlant");
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.PlantMain), "PlantMain");
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.PlantBi), "PlantBi");
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.ReferenceUnitTree), "ReferenceUnitTree");
            insertStatement.InsertColumnDesc(_dbFileName, _inventory.TemplateTable(InventoryTableType.TreeSample), "TreeSample");        
        }

        /// <summary>
        /// Builds every insert statement in memory before executing any of them. A stand without
        /// plots therefore throws before this method writes anything, while the structure from
        /// CreateDatabase remains. The second step counts Stands.Count * 2 units because each of
        /// the two loops reports progress once per stand; with 5 stands it expects 10 ticks.
        /// </summary>
        public void LoadDatabase()
        {
            base.OnStatusChanged("Building SQL Commands...", _inventory.Stands.Count * 2);
            // Taken once, so all rows share the same Created time and InventoryYear.
            DateTime createDate = DateTime.Now;
            List<string> Commands = new List<string>();
            
            foreach (InventoryStandObject sc in _inventory.Stands)
            {
                int noOfPlots = sc.Plots.Count;
                if(noOfPlots == 0)
                {
                    throw new HeurekaModelErrorException("Stand without assigned plots detected");
                }
                StringBuilder innerSB = new StringBuilder();
                innerSB.Append("INSERT INTO Treatmentunit (");
                innerSB.Append(" InventoryGUID,");
                innerSB.Append(" SampleDesign,");
                innerSB.Append(" AreaGUID,");
                innerSB.Append(" TreatmentUnitGUID,");
                innerSB.Append(" Description,");
                innerSB.Append(" Area,");
                innerSB.Append(" Spacing,");
                innerSB.Append(" SurveyorCode,");
                innerSB.Append(" P1,");
                innerSB.Append(" P2,");
                innerSB.Append(" P3,");
                innerSB.Append(" Mixed,");
                innerSB.Append(" PlotRadiusPlant,");
                innerSB.Append(" PlotRadiusTree,");
                innerSB.Append(" InventoryYear,");
                innerSB.Append(" ManagementCode,");
                innerSB.Append(" MaturityClassCode,");
                innerSB.Append(" Created)");
                innerSB.Append("VALUES (");
                // GUIDs are written as quoted text in braces. AreaGUID is a fresh GUID for each
                // stand and is not taken from the inventory.
                innerSB.Append("'{" + _inventory.InventoryGuid.ToString() + "}', ");
                // The statement is built by concatenation, so text goes through EscapeSqlText; an
                // unescaped quote inside the text would end the literal early.
                innerSB.Append("'" + EscapeSqlText(_inventory.SampleDesign.Description) + "', ");
                innerSB.Append("'{" + System.Guid.NewGuid().ToString() + "}', ");
                innerSB.Append("'{" + sc.InventoryStandObjectGuid.ToString() + "}', ");
                innerSB.Append("'" + EscapeSqlText(sc.StratumStandObject.Stand.StandId.ToString()) + "', ");
                // Numbers are formatted with the current culture, and a decimal comma is then
                // replaced by the dot SQL expects: 12,5 becomes 12.5.
                innerSB.Append(sc.StratumStandObject.Stand.TotalArea.ToString().Replace(",", ".") + ", ");
                innerSB.Append(sc.GetPlotSpacing().ToString() + ", ");
                // SurveyorCode, Mixed, ManagementCode and MaturityClassCode are always written as
                // 0.
                innerSB.Append("0, ");
                innerSB.Append(_inventory.SampleDesign.P1.ToString().Replace(",", ".") + ", ");
                innerSB.Append(sc.StratumStandObject.P2.ToString().Replace(",", ".") + ", ");
                innerSB.Append(_inventory.SampleDesign.P3.ToString().Replace(",", ".") + ", ");
                innerSB.Append("0,");
                innerSB.Append(sc.StratumStandObject.PlantPlotRadius.ToString().Replace(",", ".") + ", ");
                innerSB.Append(sc.StratumStandObject.TreePlotRadius.ToString().Replace(",", ".") + ", ");
                innerSB.Append(createDate.Year.ToString() + ",");
                innerSB.Append("0,");
                // Created uses a fixed year-month-day hour:minute:second pattern with the
                // invariant culture, so the text does not depend on the machine's culture.
                innerSB.Append("0, '" + createDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'");
                innerSB.Append(")");
                Commands.Add(innerSB.ToString());
                // Returning here leaves Commands unexecuted, so nothing is loaded into the
                // database.
                if (this.OnProgressChanged())
                {
                    return;
                }               
            }
                        
            // Second pass: one ReferenceUnit row per plot, linked to its stand through the stand's
            // GUID, which matches the TreatmentUnitGUID written in the first pass.
            foreach (InventoryStandObject sc in _inventory.Stands)
            {
                foreach (InventoryPlot ip in sc.Plots)
                {
                    StringBuilder innerSB = new StringBuilder();
                	innerSB.Append("INSERT INTO ReferenceUnit ");
                	innerSB.Append("(TreatmentUnitGUID,");
                	innerSB.Append(" ReferenceUnitGUID,");
                	innerSB.Append(" PlotNr,");
                	innerSB.Append(" InventoryYear,");
                	innerSB.Append(" TCordNorth,");
                	innerSB.Append(" TCordEast,");
                	innerSB.Append(" PlotType,");
                	innerSB.Append(" IgnorePlot)");
                	innerSB.Append(" VALUES (");
                	innerSB.Append("'{" + sc.InventoryStandObjectGuid.ToString() + "}', ");
                	innerSB.Append("'{" + ip.InventoryPlotGuid.ToString() + "}', ");
                    innerSB.Append(ip.PlotId.ToString() + ",");
                    innerSB.Append(createDate.Year.ToString() + ", ");
                    // A missing GPS coordinate becomes SQL NULL. A present one gets the same
                    // comma-to-dot conversion as the other numbers.
                    if(ip.GpsNorth != null)
                    {
                        innerSB.Append(ip.GpsNorth.Value.ToString().Replace(",",".") + ",");
                    }
                    else
                    {
                        innerSB.Append("NULL, ");
                    }
                    if(ip.GpsEast != null)
                    {
                        innerSB.Append(ip.GpsEast.Value.ToString().Replace(",", ".") + ",");
                    }
                    else
                    {
                        innerSB.Append("NULL, ");
                    }
                    // PlotType is always 1 and IgnorePlot always 0 for exported plots.
                    innerSB.Append("1, ");
                    innerSB.Append("0");
                    innerSB.Append(")");
                    Commands.Add(innerSB.ToString());
                }

                // Progress is reported per stand rather than per plot, keeping this pass at
                // Stands.Count ticks.
                if (this.OnProgressChanged())
                {
                    return;
                }

            }
            // The third step counts one unit per statement, and dbCompact_CommandExecuted advances
            // progress.
            base.OnStatusChanged("Loading Database...", Commands.Count);
            using (DBBaseCompact dbCompact = new DBBaseCompact())
            {
                dbCompact.CommandExecuted += new System.ComponentModel.CancelEventHandler(dbCompact_CommandExecuted);
                dbCompact.ExecuteSqlCommand(Commands, _dbFileName);
                dbCompact.DisconnectDb();
            }
                       
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal: a'b becomes
        /// a''b. Null comes back as null, which string concatenation turns into an empty literal
        /// ''.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Advances progress for each executed command. When OnProgressChanged returns true, it
        /// sets Cancel to pass a cancellation request back to the executor through the event
        /// arguments.
        /// </summary>
        void dbCompact_CommandExecuted(object sender, CancelEventArgs e)
        {
            if (this.OnProgressChanged())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Three stages, one per OnStatusChanged call: creating the database, building the commands
        /// and loading them.
        /// </summary>
        public override int NumberOfBigSteps
        {
            get { return 3; }
        }
        
        /// <summary>
        /// The order matters: LoadDatabase inserts into tables that CreateDatabase creates in the
        /// same file.
        /// </summary>
        public override void DoWork()
        {
	        CreateDatabase();
	        LoadDatabase();        
        }
    }
}
