/*
 * Builds a new SQL Server Compact database file from scratch. Any existing file at the path is
 * deleted, ten data tables are created from caller-supplied column lists, and then come a fixed
 * ColumnDescription table, primary keys, cascading foreign keys and finally a Version table with
 * one row. Create is the only public entry and runs these steps in a fixed order; each private
 * step opens its own connection by file path and closes it when done. The column lists are handed
 * to the constructor and read only by createTable, and each executed statement is first passed to
 * appendToLoggFile.
 */
using Teldevex.Heureka.DomainLayer.Inventory.StratificationPackageCompact;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlServerCe;
using System.IO;

namespace Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile
{
    public class DBSqlCeCreate
    {
        #region Fields (10) 

        /// <summary>
        /// Each list holds the column definitions for the like-named table. The constructor stores
        /// the caller's list references, so changes made to a list before Create is called show up
        /// in the generated table.
        /// </summary>
        private IList<DBSqlCeColumn> _tableColumnsPlantBi = null;
        private IList<DBSqlCeColumn> _tableColumnsPlantMain = null;
        private IList<DBSqlCeColumn> _tableColumnsReferenceUnit = null;
        private IList<DBSqlCeColumn> _tableColumnsReferenceUnitPlant = null;
        private IList<DBSqlCeColumn> _tableColumnsReferenceUnitSiteData = null;
        private IList<DBSqlCeColumn> _tableColumnsReferenceUnitTree = null;
        private IList<DBSqlCeColumn> _tableColumnsTreatmentUnit = null;
        private IList<DBSqlCeColumn> _tableColumnsTree = null;
        private IList<DBSqlCeColumn> _tableColumnsTreeDead = null;
        private IList<DBSqlCeColumn> _tableColumnsTreeSample = null;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Parameters follow a different order from the fields, and each goes to its like-named
        /// field. No null check is made, so a null list surfaces as a NullReferenceException in
        /// createTable's loop during Create.
        /// </summary>
        public DBSqlCeCreate(IList<DBSqlCeColumn> tableColumnsTreatmentUnit,
            IList<DBSqlCeColumn> tableColumnsReferenceUnit,
            IList<DBSqlCeColumn> tableColumnsReferenceUnitSiteData,
            IList<DBSqlCeColumn> tableColumnsTreeDead,
            IList<DBSqlCeColumn> tableColumnsReferenceUnitPlant,
            IList<DBSqlCeColumn> tableColumnsPlantMain,
            IList<DBSqlCeColumn> tableColumnsPlantBi,
            IList<DBSqlCeColumn> tableColumnsReferenceUnitTree,
            IList<DBSqlCeColumn> tableColumnsTree,
            IList<DBSqlCeColumn> tableColumnsTreeSample)
        {
            _tableColumnsTreatmentUnit = tableColumnsTreatmentUnit;
            _tableColumnsReferenceUnit = tableColumnsReferenceUnit;
            _tableColumnsReferenceUnitSiteData = tableColumnsReferenceUnitSiteData;
            _tableColumnsTreeDead = tableColumnsTreeDead;
            _tableColumnsReferenceUnitPlant = tableColumnsReferenceUnitPlant;
            _tableColumnsPlantMain = tableColumnsPlantMain;
            _tableColumnsPlantBi = tableColumnsPlantBi;
            _tableColumnsReferenceUnitTree = tableColumnsReferenceUnitTree;
            _tableColumnsTree = tableColumnsTree;
            _tableColumnsTreeSample = tableColumnsTreeSample;
        }

        #endregion Constructors 

        #region Methods (9) 

        // Public Methods (1) 
        public void Create(string nameOfDatabase)
        {
            // Order matters: tables must exist before keys are added, and primary keys must come
            // before foreign keys because each foreign key references a primary key column. If any
            // step throws, later steps don't run and the file keeps only the parts made so far.
            deleteLoggFile();

            createDatabase(nameOfDatabase);
            // The ten data tables can be created in any order, as no constraints exist yet. Each
            // call opens and closes a separate connection.
            createTable(nameOfDatabase, "TreatmentUnit", _tableColumnsTreatmentUnit);
            createTable(nameOfDatabase, "ReferenceUnit", _tableColumnsReferenceUnit);
            createTable(nameOfDatabase, "ReferenceUnitSiteData", _tableColumnsReferenceUnitSiteData);
            createTable(nameOfDatabase, "TreeDead", _tableColumnsTreeDead);
            createTable(nameOfDatabase, "ReferenceUnitPlant", _tableColumnsReferenceUnitPlant);
            createTable(nameOfDatabase, "PlantMain", _tableColumnsPlantMain);
            createTable(nameOfDatabase, "PlantBi", _tableColumnsPlantBi);
            createTable(nameOfDatabase, "ReferenceUnitTree", _tableColumnsReferenceUnitTree);
            createTable(nameOfDatabase, "Tree", _tableColumnsTree);
            createTable(nameOfDatabase, "TreeSample", _tableColumnsTreeSample);

            createTableColumnDescription(nameOfDatabase);
            // Must follow createTableColumnDescription, because it also adds the key on
            // ColumnDescription.
            createPK(nameOfDatabase);
            createFK(nameOfDatabase);
            createVersion(nameOfDatabase);
            
        }
        /// <summary>
        /// Runs last, so the version row is written only after every earlier step succeeded. The
        /// table has no key, and each Create writes exactly one row into the freshly created file.
        /// </summary>
        private void createVersion(string nameOfDatabase)
        {
            SqlCeConnection conn = new SqlCeConnection("Data Source=" + nameOfDatabase);
            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;

            //TABLE Version
            StringBuilder versionSB = new StringBuilder();
            // The inserted version text must fit in nvarchar(25).
            versionSB.Append(" CREATE TABLE Version ( ");
            versionSB.Append(" DatabaseVersion nvarchar(25) NULL");
            versionSB.Append(" ) ");
            cmd.CommandText = versionSB.ToString();

            appendToLoggFile(versionSB.ToString());
            cmd.ExecuteNonQuery();

            //Insert value
            string sqlInsert = "INSERT INTO Version (DatabaseVersion) "
                            + "VALUES ('" + InventoryTemplate.VersionString + "')";

            // The version value is placed directly in the SQL text between single quotes rather
            // than passed as a parameter.
            cmd.CommandText = sqlInsert;
            appendToLoggFile(sqlInsert);
            cmd.ExecuteNonQuery();
            conn.Close();
        }

        // Private Methods (8) 

        private void createDatabase(string nameOfDatabase)
        {
            try
            {
                // Deleting first means Create discards any data in an existing file at this path.
                // An IO exception from File.Delete passes straight out, since the catch below
                // handles only SqlCeException.
                if (File.Exists(nameOfDatabase))
                {
                    File.Delete(nameOfDatabase);
                }

                string connString = "Data Source=" + nameOfDatabase;
                SqlCeEngine engine = new SqlCeEngine(connString);
                // Creates an empty database file at the path named in the connection string;
                // tables are added by the later steps.
                engine.CreateDatabase();

            }
            catch (SqlCeException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds and runs one CREATE TABLE with one column per list entry, in list order. For
        /// example, a column A with intCE and AllowNull false, then B with nvarcharCE, DataLength
        /// 20 and AllowNull true, gives CREATE TABLE T ( A int NOT NULL , B nvarchar(20) NULL ),
        /// apart from extra spaces and line breaks.
        /// </summary>
        private void createTable(string nameOfDatabase, string tableName, IList<DBSqlCeColumn> listOfColumns)
        {
            SqlCeConnection conn = new SqlCeConnection("Data Source=" + nameOfDatabase);
            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;

            // Commas go before every column except the first, so no trailing comma needs removing.
            // An empty list yields a statement with no columns.
            bool first = true;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" CREATE TABLE " + tableName + " ( ");
            foreach (DBSqlCeColumn column in listOfColumns)
            {
                if (!first)
                {
                    sb.AppendLine(", ");
                }
                sb.Append(column.ColumnName + " ");

                // Maps each enum value to its SQL type; only nvarcharCE reads DataLength.
                switch (column.DataType)
                {
                    case SqlCeDataType.bitCE:
                        sb.AppendLine(" bit ");
                        break;
                    case SqlCeDataType.datetimeCE:
                        sb.AppendLine(" datetime ");
                        break;
                    case SqlCeDataType.floatCE:
                        sb.AppendLine(" float ");
                        break;
                    case SqlCeDataType.intCE:
                        sb.AppendLine(" int ");
                        break;
                    case SqlCeDataType.nvarcharCE:
                        sb.AppendLine(" nvarchar(" + column.DataLength.ToString() + ") ");
                        break;
                    case SqlCeDataType.realCE:
                        sb.AppendLine(" real ");
                        break;
                    case SqlCeDataType.smallintCE:
                        sb.AppendLine(" smallint ");
                        break;
                    case SqlCeDataType.uniqueidentifierCE:
                        sb.AppendLine(" uniqueidentifier ");
                        break;
                    // An unmapped type appends nothing, leaving just the column name and the NULL
                    // clause.
                    default:
                        break;
                }

                // NOT NULL columns must be given a value on every insert, because DefaultValue is
                // not turned into a DEFAULT clause.
                if (column.AllowNull)
                {
                    sb.AppendLine(" NULL ");
                }
                else
                {
                    sb.AppendLine(" NOT NULL ");
                }
                first = false;
            }
            sb.AppendLine(" ) ");

            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            conn.Close();
        }

        /// <summary>
        /// Creates a fixed-layout table for per-column metadata whose shape does not depend on the
        /// constructor's lists. No rows are written to it in this class, and its key on TableName
        /// and ColumnName is added later in createPK.
        /// </summary>
        private void createTableColumnDescription(string nameOfDatabase)
        {
            SqlCeConnection conn = new SqlCeConnection("Data Source=" + nameOfDatabase);
            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" CREATE TABLE ColumnDescription ( ");
            // TableName and ColumnName are NOT NULL because they form the primary key added in
            // createPK.
            sb.AppendLine(" TableName nvarchar(50) NOT NULL, ");
            sb.AppendLine(" ColumnName nvarchar(50) NOT NULL, ");
            sb.AppendLine(" ColumnOrder int NOT NULL, ");
            sb.AppendLine(" DescShort nvarchar(50) NULL, ");
            sb.AppendLine(" DescShortSwe nvarchar(50) NULL, ");
            sb.AppendLine(" DescLong nvarchar(100) NULL, ");
            sb.AppendLine(" DescLongSwe nvarchar(100) NULL, ");
            sb.AppendLine(" DataType nvarchar(20) NOT NULL, ");
            sb.AppendLine(" DataLength int NULL, ");
            sb.AppendLine(" NumberOfDecimals int NULL, ");
            sb.AppendLine(" ValidValues nvarchar(500) NULL, ");
            sb.AppendLine(" ValidValuesSwe nvarchar(500) NULL, ");
            sb.AppendLine(" ValidValuesDesc nvarchar(2500) NULL, ");
            sb.AppendLine(" ValidValuesDescSwe nvarchar(2500) NULL, ");
            sb.AppendLine(" Mandatory bit NOT NULL, ");
            sb.AppendLine(" AllowNull bit NOT NULL, ");
            sb.AppendLine(" IsEditable bit NOT NULL, ");
            sb.AppendLine(" Visible bit NOT NULL, ");
            sb.AppendLine(" DefaultValue nvarchar(500) NULL ");
            sb.AppendLine(" ) ");

            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            conn.Close();

        }

        /// <summary>
        /// Adds one primary key to each data table and to ColumnDescription, reusing one command
        /// and connection. The key column named in each statement must exist in that table's column
        /// list; if it doesn't, ExecuteNonQuery throws and the keys after it are not added.
        /// </summary>
        private void createPK(string nameOfDatabase)
        {
            SqlCeConnection conn = new SqlCeConnection("Data Source=" + nameOfDatabase);
            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;
            StringBuilder sb;

            //TreatmentUnit
            sb = new StringBuilder();
            sb.AppendLine(" ALTER TABLE TreatmentUnit ADD CONSTRAINT PK_TreatmentUnit PRIMARY KEY ");
            sb.AppendLine(" (TreatmentUnitGuid) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();


            //ReferenceUnit
            sb = new StringBuilder();
            sb.AppendLine(" ALTER TABLE ReferenceUnit ADD CONSTRAINT PK_ReferenceUnit PRIMARY KEY ");
            sb.AppendLine(" (ReferenceUnitGUID) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //ReferenceUnitSiteData
            sb = new StringBuilder();
            sb.AppendLine(" ALTER TABLE ReferenceUnitSiteData ADD CONSTRAINT PK_ReferenceUnitSiteData PRIMARY KEY ");
            sb.AppendLine(" (ReferenceUnitSiteDataGUID) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //ReferenceUnitTree
            sb = new StringBuilder();
            sb.AppendLine(" ALTER TABLE ReferenceUnitTree ADD CONSTRAINT PK_ReferenceUnitTree PRIMARY KEY ");
            sb.AppendLine(" (ReferenceUnitTreeGUID) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            
            //TreeDead
            sb = new StringBuilder();
            sb.AppendLine(" ALTER TABLE TreeDead ADD CONSTRAINT PK_TreeDead PRIMARY KEY ");
            sb.AppendLine(" (TreeDeadGUID) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //ReferenceUnitPlant
            sb = new StringBuilder();
            sb.AppendLine(" ALTER TABLE ReferenceUnitPlant ADD CONSTRAINT PK_ReferenceUnitPlant PRIMARY KEY ");
            sb.AppendLine(" (ReferenceUnitPlantGUID) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            //Tree
            sb = new StringBuilder();
            sb.AppendLine(" ALTER TABLE Tree ADD CONSTRAINT PK_Tree PRIMARY KEY ");
            sb.AppendLine(" (TreeGUID) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            //TreeSample
            sb = new StringBuilder();
            sb.AppendLine(" ALTER TABLE TreeSample ADD CONSTRAINT PK_TreeSample PRIMARY KEY ");
            sb.AppendLine(" (TreeSampleGUID) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //PlantMain
            sb = new StringBuilder();
            // PlantMain and PlantBi each key on PlantGUID in separate tables, so one GUID value
            // may appear once in each.
            sb.AppendLine(" ALTER TABLE PlantMain ADD CONSTRAINT PK_PlantMain PRIMARY KEY ");
            sb.AppendLine(" (PlantGUID) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            
            //PlantBi
            sb = new StringBuilder();
            sb.AppendLine(" ALTER TABLE PlantBi ADD CONSTRAINT PK_PlantBi PRIMARY KEY ");
            sb.AppendLine(" (PlantGUID) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //Colmn description
            sb = new StringBuilder();
            // Composite key: each pair of TableName and ColumnName may occur only once, while one
            // ColumnName may repeat across tables.
            sb.AppendLine(" ALTER TABLE ColumnDescription ADD CONSTRAINT PK_ColumnDescription PRIMARY KEY ");
            sb.AppendLine(" (TableName, ColumnName) ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            

            conn.Close();

        }

        /// <summary>
        /// Links the tables in a tree. ReferenceUnit points to TreatmentUnit;
        /// ReferenceUnitSiteData, TreeDead, ReferenceUnitPlant and ReferenceUnitTree point to
        /// ReferenceUnit; PlantMain and PlantBi point to ReferenceUnitPlant; Tree and TreeSample
        /// point to ReferenceUnitTree. Every link cascades, so deleting one TreatmentUnit row
        /// removes its ReferenceUnit rows, then the rows in the four tables under ReferenceUnit,
        /// and then the PlantMain, PlantBi, Tree and TreeSample rows under those.
        /// </summary>
        private void createFK(string nameOfDatabase)
        {

            SqlCeConnection conn = new SqlCeConnection("Data Source=" + nameOfDatabase);
            // Runs after createPK, since each referenced column must already be a primary key.
            conn.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = conn;
            StringBuilder sb;

            //TreeSample
            sb = new StringBuilder();
            sb.Append(" ALTER TABLE TreeSample ");
            // The child column must exist in the TreeSample list with a type compatible with the
            // referenced key. Otherwise this statement throws and the later foreign keys are
            // skipped.
            sb.Append(" ADD CONSTRAINT FK_TreeSample_ReferenceUnitTree FOREIGN KEY (ReferenceUnitTreeGUID) ");
            sb.Append(" REFERENCES ReferenceUnitTree");
            sb.Append(" (ReferenceUnitTreeGUID) ");
            sb.Append(" ON DELETE CASCADE ");
            // ON UPDATE CASCADE copies a changed parent key value into each matching child row.
            sb.Append(" ON UPDATE CASCADE ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            //Tree
            sb = new StringBuilder();
            sb.Append(" ALTER TABLE Tree ");
            sb.Append(" ADD CONSTRAINT FK_TreeSample_ReferenceUnitSampleTree FOREIGN KEY (ReferenceUnitTreeGUID) ");
            sb.Append(" REFERENCES ReferenceUnitTree");
            sb.Append(" (ReferenceUnitTreeGUID) ");
            sb.Append(" ON DELETE CASCADE ");
            sb.Append(" ON UPDATE CASCADE ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //PlantMain
            sb = new StringBuilder();
            // The parent column ReferenceUnitPlantGUID is the key added to ReferenceUnitPlant in
            // createPK, and PlantMain needs a column of that same name.
            sb.Append(" ALTER TABLE PlantMain ");
            sb.Append(" ADD CONSTRAINT FK_PlantMain_ReferenceUnitPlan FOREIGN KEY (ReferenceUnitPlantGUID) ");
            sb.Append(" REFERENCES ReferenceUnitPlant");
            sb.Append(" (ReferenceUnitPlantGUID) ");
            sb.Append(" ON DELETE CASCADE ");
            sb.Append(" ON UPDATE CASCADE ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //PlantBi
            sb = new StringBuilder();
            sb.Append(" ALTER TABLE PlantBi ");
            sb.Append(" ADD CONSTRAINT FK_PlantBi_ReferenceUnitPlan FOREIGN KEY (ReferenceUnitPlantGUID) ");
            sb.Append(" REFERENCES ReferenceUnitPlant");
            sb.Append(" (ReferenceUnitPlantGUID) ");
            sb.Append(" ON DELETE CASCADE ");
            sb.Append(" ON UPDATE CASCADE ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            
            //ReferenceUnitPlant
            sb = new StringBuilder();
            sb.Append(" ALTER TABLE ReferenceUnitPlant ");
            sb.Append(" ADD CONSTRAINT FK_ReferenceUnitPlant_ReferenceUnit FOREIGN KEY (ReferenceUnitGUID) ");
            sb.Append(" REFERENCES ReferenceUnit");
            sb.Append(" (ReferenceUnitGUID) ");
            sb.Append(" ON DELETE CASCADE ");
            sb.Append(" ON UPDATE CASCADE ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //ReferenceUnitTree
            sb = new StringBuilder();
            sb.Append(" ALTER TABLE ReferenceUnitTree ");
            sb.Append(" ADD CONSTRAINT FK_ReferenceUnitTree_ReferenceUnit FOREIGN KEY (ReferenceUnitGUID) ");
            sb.Append(" REFERENCES ReferenceUnit");
            sb.Append(" (ReferenceUnitGUID) ");
            sb.Append(" ON DELETE CASCADE ");
            sb.Append(" ON UPDATE CASCADE ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //TreeDead
            sb = new StringBuilder();
            sb.Append(" ALTER TABLE TreeDead ");
            sb.Append(" ADD CONSTRAINT FK_TreeDead_ReferenceUnit FOREIGN KEY (ReferenceUnitGUID) ");
            sb.Append(" REFERENCES ReferenceUnit");
            sb.Append(" (ReferenceUnitGUID) ");
            sb.Append(" ON DELETE CASCADE ");
            sb.Append(" ON UPDATE CASCADE ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();
            
            //ReferenceUnit
            sb = new StringBuilder();
            // These statements can run in any order, because every referenced primary key already
            // exists from createPK.
            sb.Append(" ALTER TABLE ReferenceUnit ");
            sb.Append(" ADD CONSTRAINT FK_ReferenceUnit_TreatmentUnit FOREIGN KEY (TreatmentUnitGUID) ");
            sb.Append(" REFERENCES TreatmentUnit " );
            sb.Append(" (TreatmentUnitGUID) ");
            sb.Append(" ON DELETE CASCADE ");
            sb.Append(" ON UPDATE CASCADE ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            //ReferenceUnitSiteData
            sb = new StringBuilder();
            sb.Append(" ALTER TABLE ReferenceUnitSiteData ");
            sb.Append(" ADD CONSTRAINT FK_ReferenceUnitSiteData_ReferenceUnit FOREIGN KEY (ReferenceUnitGUID) ");
            sb.Append(" REFERENCES ReferenceUnit");
            sb.Append(" (ReferenceUnitGUID) ");
            sb.Append(" ON DELETE CASCADE ");
            sb.Append(" ON UPDATE CASCADE ");
            cmd.CommandText = sb.ToString();
            appendToLoggFile(sb.ToString());
            cmd.ExecuteNonQuery();

            conn.Close();
        }

        /// <summary>
        /// Receives the text of each statement just before every ExecuteNonQuery in this class.
        /// </summary>
        private void appendToLoggFile(string value)
        {
        }
        /// <summary>
        /// Called once, as the first step of Create, before the database file is replaced.
        /// </summary>
        private void deleteLoggFile()
        {
        }
        #endregion Methods 
    }
}
