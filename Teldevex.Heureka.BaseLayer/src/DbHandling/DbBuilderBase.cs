/*
 * Builds SQL Server style DDL and DML text from ADO.NET DataTable definitions, leaving type names,
 * defaults, parameter placeholders and metadata queries to derived classes. CreateOrExtendTable
 * compares a DataTable with the live schema. It returns either a full CREATE TABLE script or ALTER
 * statements for added, renamed and double-to-REAL columns, and it does not run them.
 * GenerateCommands reads a select command's key schema to derive insert, update and delete
 * commands plus a table mapping, while BuildInsertCommand and BuildUpdateCommand work from a
 * DataTable alone. The public methods that read metadata open Db first and close it in a finally
 * block.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{

    /// <summary>
    /// Derived classes supply the connection and the provider-specific pieces; the shared methods
    /// here assemble statement text from those pieces and decide which statements are needed.
    /// </summary>
    public abstract class DbBuilderBase
    {

        /// <summary>
        /// Used for Open, Close, CreateCommand and Connection. CreateOrExtendTable and
        /// AddForeignKeyRelation open it before calling the abstract metadata lookups and close it
        /// in a finally block.
        /// </summary>
        protected abstract DBBase Db
        {
            get;
        }

        #region abstract methods for down and upcasting datatypes
        /// <summary>
        /// Returns the placeholder text spliced into command text for a column name. It is kept
        /// apart from the parameter object names, which GenerateCommands forms as '@' plus the
        /// column name and BuildInsertCommand as the bare column name.
        /// </summary>
        protected abstract string ParameterName(string parameterName);
        /// <summary>
        /// Maps a CLR type to the provider's integer type code, the same kind of code
        /// GenerateCommands takes from the schema table's ProviderType column.
        /// </summary>
        protected abstract int nativeDbType(System.Type t);
        /// <summary>
        /// colType is the provider type code and columnName the source column the parameter binds
        /// to; GenerateCommands passes isNullable as false for every parameter it creates.
        /// </summary>
        protected abstract IDataParameter CreateParameter(string paramName, int colType, int size, string columnName, bool isNullable);
        #endregion

        #region table creation
        /// <summary>
        /// Appended directly after the optional NOT NULL in a column definition, so the text needs
        /// its own leading space, or must be empty when there is no default.
        /// </summary>
        protected abstract string CreateColumnDefault(DataColumn c);
        /// <summary>
        /// Placed right after the bracketed column name and before any UNIQUE or NOT NULL, so it
        /// carries the type and any auto-number clause.
        /// </summary>
        protected abstract string CreateColumnTypeAndAutoNumberDefinition(DataColumn c);
        #endregion

        #region metadata
        /// <summary>
        /// CreateOrExtendTable tests membership with the DataTable name in upper case, so a match
        /// depends on the returned names being upper case.
        /// </summary>
        public abstract List<string> GetTableNames();

        /// <summary>
        /// Checks if specific table exists in the database and returns a list with its name of it.
        /// </summary>
        /// <param name="tableName">Table name to search for (allows funny wildcarding like '%' etc.)</param>
        /// <returns></returns>
        public abstract List<string> GetTableNames(string tableName);

        /// <summary>
        /// Retrives and lists column data for supplied table
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public abstract Dictionary<string, DataColumn> GetColumns(string tableName);
        /// <summary>
        /// CreateOrExtendTable compares these names to the DataTable key columns without regard to
        /// case.
        /// </summary>
        protected abstract List<string> GetPrimaryKeys(string tableName);
        /// <summary>
        /// AddForeignKeyRelation matches these names exactly, with List.Contains, against each
        /// ForeignKeyConstraint.ConstraintName.
        /// </summary>
        protected abstract List<string> GetForeignKeyNames(DataTable table);

        /// <summary>
        /// Public pass-through to GetPrimaryKeys; it does not open or close Db itself.
        /// </summary>
        public List<string> GetPrimaryKey(string tableName)
        {
            return GetPrimaryKeys(tableName);
        }
        #endregion

        #region extendtable

        /// <summary>
        /// Extend or create table from .Net datatable definitions
        /// </summary>
        /// <remarks>
        /// Extends types and columns inside a datatable. Does NOT change name or, even more important, change uniqueness mode or primary keys.
        /// <para>
        /// Throws InvalidOperationException if a correct primary key cannot be determined since we do not allow for changes in those.
        /// </para>
        /// </remarks>
        /// <param name="table">Defines datatable and its type in .net C# code that we need to build a table for</param>
        /// <param name="changeDoubleToFloat">If true, existing database columns of type double are altered to REAL.</param>
        /// <returns></returns>
        public string CreateOrExtendTable(DataTable table, bool changeDoubleToFloat = true)
        {
            // The finally block closes Db on every exit: the empty early return, the CREATE path
            // and the key-mismatch exceptions.
            try
            {
                Db.Open();
                // An existing table is extended; otherwise the whole CREATE TABLE text is
                // returned. The table name is upper-cased before the lookup.
                if (GetTableNames().Contains(table.TableName.ToUpper()))
                {
                    // Primary keys are checked in both directions, so the script leaves key
                    // columns untouched. Each DataTable key must map to a database key, and each
                    // database key must be claimed by some DataTable key. Example: a DataTable key
                    // {Id} against database keys {ID, Version} matches Id to ID case-insensitively
                    // and leaves Version unmarked, so the second loop throws for Version.
                    List<string> dbPks = GetPrimaryKeys(table.TableName);
                    bool[] matchedDbPks = new bool[dbPks.Count];
                    foreach (DataColumn c in table.PrimaryKey)
                    {
                        int index = -1;
                        for (int i = 0; i < dbPks.Count; i++)
                        {
                            if (dbPks[i].ToLower().Equals(c.ColumnName.ToLower()))
                            {
                                index = i;
                                break;
                            }
                        }
                        if (index < 0)
                        {
                            throw new InvalidOperationException(c.ColumnName + " primary key not found in database");
                        }
                        matchedDbPks[index] = true;
                    }

                    for (int i = 0; i < matchedDbPks.Length; i++)
                    {
                        if (!matchedDbPks[i])
                        {
                            throw new InvalidOperationException(dbPks[i] + " primary key not found in data table");
                        }
                    }

                    // Existing columns are looked up by upper-cased DataTable column name, so the
                    // dictionary keys must be upper case to match. Database columns that the
                    // DataTable lacks are left alone.
                    Dictionary<string, DataColumn> columns = GetColumns(table.TableName);

                    // cols collects columns to add. renamedColumns maps a DataTable column name to
                    // the legacy database name it replaces. realCols collects existing double
                    // columns to retype.
                    List<DataColumn> cols = new List<DataColumn>();
                    Dictionary<string, string> renamedColumns = new Dictionary<string, string>();

                    List<DataColumn> realCols = new List<DataColumn>();

                    foreach (DataColumn col in table.Columns)
                    {
                        DataColumn dbColumn;
                        if (!columns.TryGetValue(col.ColumnName.ToUpper(), out dbColumn))
                        {
                            string oldColumnName = null;
                            // For a column not found under its current name, legacy names are
                            // requested and the first one present among the database columns is
                            // taken. Without a lookup object, or with no legacy match, the column
                            // is treated as new and added.
                            if (DbObjectLegacyNameLookupContainer.LookupObject != null)
                            {
                                oldColumnName = DbObjectLegacyNameLookupContainer.LookupObject.LookupLegacyColumnNames(table.TableName,
                                    col.ColumnName)
                                    .FirstOrDefault(s => columns.ContainsKey(s.ToUpper()));
                            }
                            if (oldColumnName != null)
                            {
                                renamedColumns.Add(col.ColumnName, oldColumnName);
                            }
                            else
                            {
                                cols.Add(col);
                            }

                        }
                        else
                        {
                            // A column found under its current name only matters when the database
                            // column is double and retyping is enabled; other type differences
                            // produce no statement.
                            if (changeDoubleToFloat && dbColumn.DataType == typeof(double))
                            {
                                realCols.Add(col);
                            }
                        }

                    }

                    // When there is nothing to add, rename or retype, the method returns an empty
                    // string rather than a script of blank lines.
                    if (cols.Count == 0 && renamedColumns.Count == 0 && realCols.Count == 0)
                    {
                        return string.Empty;
                    }

                    // Sections are emitted in the order add, rename, retype, one AppendLine each,
                    // so an empty section still leaves a blank line in the result.
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine(alterTableAddColumns(table, cols));
                    builder.AppendLine(alterTableRenameColumns(table, renamedColumns));
                    // realCols stays empty when the flag is false, so this check only spares the
                    // call.
                    if (changeDoubleToFloat)
                    {
                        builder.AppendLine(alterTableChangeColumnTypesToReal(table, realCols));
                    }


                    return builder.ToString();
                }
                else
                {
                    return CreateTable(table);

                }
            }
            finally
            {
                Db.Close();
            }
        }
        #endregion
        #region create table
        /// <summary>
        /// Produces one CREATE TABLE statement: the column definitions, then a named primary key,
        /// then one constraint per unique and foreign key constraint in collection order. Example:
        /// table Person with key column Id and column Name gives 'CREATE TABLE [Person] (' followed
        /// by '[Id] ... NOT NULL', '[Name] ...' and ', CONSTRAINT [Person_PK] PRIMARY KEY ([Id]))'.
        /// </summary>
        public string CreateTable(DataTable t)
        {
            StringBuilder tableDefinition = new StringBuilder();
            tableDefinition.AppendFormat("CREATE TABLE [{0}] ({1}", t.TableName, Environment.NewLine);

            if (t.Columns.Count > 0)
            {
                List<DataColumn> cols = t.Columns.Cast<DataColumn>().ToList();
                tableDefinition.Append(CreateTableColumns(cols));
            }

            // The key constraint name is built from the table name, so Orders gives Orders_PK, and
            // the key columns are listed in PrimaryKey order.
            if (t.PrimaryKey.Length > 0)
            {
                tableDefinition.AppendFormat(",\r\n   CONSTRAINT [{0}_PK] PRIMARY KEY (", t.TableName);
                for (int i = 0; i < t.PrimaryKey.Length; i++)
                {
                    tableDefinition.AppendFormat("[{0}]", t.PrimaryKey[i].ColumnName);
                    if (i != t.PrimaryKey.Length - 1)
                    {
                        tableDefinition.Append(", ");
                    }
                }
                tableDefinition.Append(")");
            }

            for (int i = 0; i < t.Constraints.Count; i++)
            {
                // The unique constraint behind the primary key is skipped here because the PK
                // clause above already covers it.
                if (t.Constraints[i] is UniqueConstraint &&
                    !((UniqueConstraint)t.Constraints[i]).IsPrimaryKey)
                {
                    // An unnamed constraint falls back to the table name. The _UNIQUE suffix is
                    // appended either way, so a constraint named Uq1 becomes Uq1_UNIQUE.
                    string ixName =
                        t.Constraints[i].ConstraintName.Length == 0 ?
                        t.TableName :
                        t.Constraints[i].ConstraintName;

                    tableDefinition.AppendFormat(",\r\n   CONSTRAINT [{0}_UNIQUE] UNIQUE (", ixName);
                    int nConst = ((UniqueConstraint)t.Constraints[i]).Columns.Length;
                    for (int n = 0; n < nConst; n++)
                    {
                        tableDefinition.AppendFormat("[{0}]", ((UniqueConstraint)t.Constraints[i]).Columns[n].ColumnName);
                        if (n != nConst - 1)
                        {
                            tableDefinition.Append(", ");
                        }
                    }
                    tableDefinition.Append(")");
                }

                if (t.Constraints[i] is ForeignKeyConstraint)
                {
                    ForeignKeyConstraint foreignKey = (ForeignKeyConstraint)t.Constraints[i];
                    // Unlike unique constraints, the foreign key name gets no suffix; it falls
                    // back to the bare table name when empty.
                    string ixName =
                        foreignKey.ConstraintName.Length == 0 ?
                        t.TableName :
                        foreignKey.ConstraintName;

                    tableDefinition.AppendFormat(",\r\n   CONSTRAINT [{0}] FOREIGN KEY (", ixName);
                    bool first = true;
                    foreach (DataColumn col in foreignKey.Columns)
                    {
                        if (!first)
                            tableDefinition.Append(", ");
                        tableDefinition.Append("[" + col.ColumnName + "]");
                        first = false;
                    }

                    tableDefinition.Append(") REFERENCES ");
                    tableDefinition.Append("[" + foreignKey.RelatedTable.TableName + "] (");
                    first = true;
                    foreach (DataColumn col in foreignKey.RelatedColumns)
                    {
                        if (!first)
                            tableDefinition.Append(", ");
                        tableDefinition.Append("[" + col.ColumnName + "]");
                        first = false;
                    }
                    tableDefinition.Append(") ");

                    // Only Rule.Cascade is written; SetNull, SetDefault and None add no clause.
                    if (foreignKey.DeleteRule == Rule.Cascade)
                        tableDefinition.Append(" ON DELETE CASCADE ");
                    if (foreignKey.UpdateRule == Rule.Cascade)
                        tableDefinition.Append(" ON UPDATE CASCADE ");
                }

            }

            // Closes the parenthesis opened after the table name.
            tableDefinition.Append(")\r\n");

            return tableDefinition.ToString();
        }

        /// <summary>
        /// Returns one ALTER TABLE ... ADD statement listing all new columns, comma-separated. An
        /// empty list returns an empty string, which also keeps CreateTableColumns from being
        /// called with no columns, where cols[cols.Count - 1] would throw.
        /// </summary>
        private string alterTableAddColumns(DataTable t, List<DataColumn> cols)
        {
            if (cols.Count < 1)
            {
                return "";
            }
            StringBuilder table = new StringBuilder();
            table.AppendFormat("ALTER TABLE [{0}] ADD ", t.TableName).AppendLine();
            table.Append(CreateTableColumns(cols));
            return table.ToString();
        }

        private static string alterTableRenameColumns(DataTable dataTable, Dictionary<string, string> renamedColumns)
        {
            StringBuilder command = new StringBuilder();
            foreach (KeyValuePair<string, string> kvp in renamedColumns)
            {
                command.AppendLine(string.Format("EXEC sp_rename @objname = '{0}.{1}', @newname = '{2}', @objtype = 'COLUMN'", dataTable.TableName, kvp.Value, kvp.Key));
            }
            return command.ToString();
        }

        /// <summary>
        /// Only the type and NOT NULL are carried over: ALTER COLUMN takes no UNIQUE, and the
        /// column's uniqueness is not changed. A default defined on the DataTable column is not
        /// written here.
        /// </summary>
        private static string alterTableChangeColumnTypesToReal(DataTable dataTable, IEnumerable<DataColumn> cols)
        {
            // Writes one statement per column, each on its own line; an empty sequence returns an
            // empty string.
            StringBuilder builder = new StringBuilder();
            foreach (DataColumn col in cols)
            {
                builder.Append(
                    string.Format(
                       "ALTER TABLE [{0}] ALTER COLUMN [{1}] REAL",
                       dataTable.TableName,
                       col.ColumnName)
                );

                if (!col.AllowDBNull)
                {
                    builder.Append(" NOT NULL");
                }

                builder.AppendLine();
            }

            return builder.ToString();

        }

        /// <summary>
        /// Creates table text body from columns collection passed. Applies proper comma signs (no commas at end!). This is to prepare and optimize
        /// programs that extend existing tables or build new ones. Intended for use within stored procedures e.g.
        /// </summary>
        /// <param name="cols">List of datacolumns to create table body from</param>
        /// <returns>Table creation clauses as string</returns>
        private string CreateTableColumns(List<DataColumn> cols)
        {
            StringBuilder output = new StringBuilder();

            // The last column is taken up front so that no comma follows it, compared by
            // DataColumn reference. An empty list would throw here, and both callers prevent that.
            DataColumn last = cols[cols.Count - 1];
            foreach (DataColumn c in cols)
            {
                // Each column gets its bracketed name, then the type and auto-number text, then
                // UNIQUE, NOT NULL and the provider default, in that order.
                output.AppendFormat("   [{0}] ", c.ColumnName);
                output.Append(CreateColumnTypeAndAutoNumberDefinition(c));
                if (c.Unique)
                {
                    output.Append(" UNIQUE");
                }
                if (!c.AllowDBNull)
                {
                    output.Append(" NOT NULL");
                }
                output.Append(CreateColumnDefault(c));
                if (!c.Equals(last))
                {
                    output.Append(",\r\n");
                }

            }

            return output.ToString();
        }
        #endregion
        #region AddIndexToColumn
        /// <summary>
        /// Add index to table
        /// </summary>
        /// <param name="t">Index affected table</param>
        /// <param name="columns">Column names to be indexed</param>
        /// <returns>Complete DDL for index creation</returns>
        public string AddIndexToColumn(DataTable t, string[] columns)
        {
            // There is one index name per table, so Orders gives ORDERS_IDX, used in both the
            // existence check and CREATE INDEX. Once it exists, the generated statement does
            // nothing for that table whatever columns are passed. The check searches sys.indexes
            // by name across all tables, and the column names are joined unbracketed.
            string indexName = t.TableName + "_idx";

            return string.Format("IF NOT EXISTS(SELECT * FROM sys.indexes WHERE Name = '{0}') BEGIN CREATE INDEX {0} ON {1} ({2}) END", indexName.ToUpper(), t.TableName, string.Join(", ", columns));
        }
        #endregion

        /// <summary>
        /// Generate ALTER TABLE commands for the foreign key constraints of t that do not yet exist in the database.
        /// </summary>
        /// <param name="t">The table to set a forieign key relation for</param>
        /// <returns>DDL for adding new constraints</returns>
        public string AddForeignKeyRelation(DataTable t)
        {
            // Db is open only while the existing foreign key names are read; the text is then
            // built from the DataTable alone.
            Db.Open();

            List<string> fkNames;
            try
            {
                fkNames = GetForeignKeyNames(t);
            }
            finally
            {
                Db.Close();
            }

            StringBuilder output = new StringBuilder();

            for (int i = 0; i < t.Constraints.Count; i++)
            {
                if (t.Constraints[i] is ForeignKeyConstraint)
                {
                    ForeignKeyConstraint fk = (ForeignKeyConstraint)t.Constraints[i];
                    // Only constraints whose exact name is absent from the database list get an
                    // ALTER TABLE ADD CONSTRAINT. The table name is upper-cased and the referenced
                    // table name is not, and no cascade clauses are written here.
                    if (!fkNames.Contains(fk.ConstraintName))
                    {
                        output.AppendFormat("ALTER TABLE [{0}] ADD CONSTRAINT [{1}] FOREIGN KEY (",
                            t.TableName.ToUpper(), fk.ConstraintName);
                        int nConst = fk.Columns.Length;
                        for (int n = 0; n < nConst; n++)
                        {
                            output.AppendFormat("[{0}]", fk.Columns[n].ColumnName);
                            if (n != nConst - 1)
                            {
                                output.Append(", ");
                            }
                        }

                        output.AppendFormat(") REFERENCES [{0}] (", fk.RelatedTable.TableName);
                        int nRel = fk.RelatedColumns.Length;
                        for (int n = 0; n < nRel; n++)
                        {
                            output.AppendFormat("[{0}]", fk.RelatedColumns[n].ColumnName);
                            if (n != nRel - 1)
                            {
                                output.Append(", ");
                            }
                        }
                        output.AppendLine(")");
                    }

                }
            }

            return output.ToString();
        }

        #region create command sets (insert, update, delete)
        /// <summary>
        /// Derives write commands from a select command's schema. Insert, update and delete are
        /// produced only for a single-table select, and update and delete only when a key column is
        /// present; in the other cases those out commands are null. The map and columnToTables are
        /// filled in every case.
        /// </summary>
        internal void GenerateCommands(DbCommand selCmd, out DbCommand insCmd, out DbCommand updCmd, out DbCommand delCmd,
            out DataTableMapping map, DbTransaction tx, IDictionary<string, string> columnToTables)
        {
            DataTable schema;
            // KeyInfo adds key and base table information to the schema table; the reader is
            // closed before new commands are created on the connection.
            using (IDataReader reader = selCmd.ExecuteReader(CommandBehavior.KeyInfo))
            {
                //create schematable
                schema = reader.GetSchemaTable();
                reader.Close();
            }

            //check schema table for columns to use and table to update

            int nCols = 0;
            bool hasKey = false;
            // When the schema table has isAliased, aliased and hidden rows are left out of every
            // array and statement; the check tests isAliased and then reads isHidden as well.
            // Without that column every row counts.
            bool hasSchemaAlias = schema.Columns.Contains("isAliased");

            string tableName = "";
            bool singleTable = true;
            // The first pass only counts usable columns and finds the target table. tableName
            // becomes the first non-null BaseTableName, and any usable row whose BaseTableName
            // differs from it, including a null one, clears singleTable. Example: rows from
            // Orders, Orders and Customers give tableName Orders and singleTable false.
            foreach (DataRow col in schema.Rows)
            {
                bool ignoreAlias = false;
                if (hasSchemaAlias)
                {
                    ignoreAlias = col["isAliased"].Equals(true) || col["isHidden"].Equals(true);
                }
                if (!ignoreAlias)
                {
                    nCols++;
                    if (col["IsKey"].Equals(true))
                    {
                        hasKey = true;
                    }
                    if (tableName.Length == 0 && !System.DBNull.Value.Equals(col["BaseTableName"]))
                    {
                        tableName = (string)col["BaseTableName"];
                    }

                    if (!col["BaseTableName"].Equals(tableName))
                    {
                        singleTable = false;
                    }
                }
            }

            // This throws only when singleTable stayed true with no table name, for instance when
            // every row was skipped as aliased or hidden.
            if (singleTable && tableName.Length == 0)
            {
                throw new ArgumentException("Select from no table not allowed", "selectCommand");
            }

            // Parallel arrays indexed by usable column. The second pass fills them in schema row
            // order and repeats the first pass's skip test, so the indexes line up with nCols.
            string[] realTableNames = new string[nCols];
            string[] baseTableNames = new string[nCols];
            string[] parameterNames = new string[nCols];
            string[] actualParamNames = new string[nCols];
            int[] colTypes = new int[nCols];
            int[] colSizes = new int[nCols];
            bool[] isKey = new bool[nCols];
            bool[] isAutoInc = new bool[nCols];


            int nameCount = 0;
            int i = 0;
            foreach (DataRow col in schema.Rows)
            {
                bool ignoreAlias = false;
                if (hasSchemaAlias)
                {
                    ignoreAlias = col["isAliased"].Equals(true) || col["isHidden"].Equals(true);
                }

                if (!ignoreAlias)
                {
                    if (!System.DBNull.Value.Equals(col["BaseTableName"]))
                    {
                        baseTableNames[i] = (string)col["BaseTableName"];
                    }
                    else
                    {
                        // A column without a base table, such as a computed expression, gets a
                        // running number ('1', '2', ...) instead. That number later serves as its
                        // mapping prefix and its columnToTables value.
                        baseTableNames[i] = (++nameCount).ToString();
                    }
                    // realTableNames holds the schema ColumnName, not a table name; it is the
                    // column text written into the SQL and the mappings.
                    realTableNames[i] = (string)col["ColumnName"];

                    colTypes[i] = (int)col["ProviderType"];
                    colSizes[i] = (int)col["ColumnSize"];
                    isKey[i] = (bool)col["IsKey"];
                    isAutoInc[i] = (bool)col["IsAutoIncrement"];

                    // Each column gets two names: the '@'-prefixed name for the parameter object,
                    // and the provider placeholder from ParameterName for the command text.
                    parameterNames[i] = "@" + (string)col["ColumnName"];
                    actualParamNames[i] = ParameterName(realTableNames[i]);

                    i++;
                }
            }

            if (singleTable)
            {
                string q = "INSERT INTO [" + tableName + "]( ";
                string v = "";
                bool firstCol = true;

                insCmd = Db.CreateCommand();

                // Auto-increment columns are left out of the INSERT so the database assigns them;
                // every other usable column adds a column name and a value placeholder. Example:
                // columns Id (auto), Name and Age give 'INSERT INTO [T]( [Name], [Age]) VALUES
                // (p1, p2)', where p1 and p2 are what ParameterName returns.
                for (i = 0; i < nCols; i++)
                {
                    if (!isAutoInc[i])
                    {
                        insCmd.Parameters.Add(CreateParameter(parameterNames[i], colTypes[i], colSizes[i], realTableNames[i], false));
                        if (!firstCol)
                        {
                            q += ", ";
                            v += ", ";
                        }

                        firstCol = false;
                        q = q + "[" + realTableNames[i] + "]";
                        v += actualParamNames[i];
                    }
                }

                q = q + ") VALUES (" + v + ")";


                insCmd.CommandText = q;
                insCmd.Connection = Db.Connection;
                if (tx != null)
                    insCmd.Transaction = tx;

                // Without a key no row can be addressed, so update and delete stay null.
                if (hasKey)
                {
                    ///build update
                    q = "UPDATE [" + tableName + "] SET ";
                    v = "";
                    firstCol = true;
                    bool firstKey = true;
                    updCmd = Db.CreateCommand();
                    // SET lists the non-key, non-auto-increment columns. Key columns go only in
                    // the WHERE clause built next, and their parameters are added after the SET
                    // parameters in that order.
                    for (i = 0; i < nCols; i++)
                    {
                        if (!isAutoInc[i] && !isKey[i])
                        {
                            updCmd.Parameters.Add(CreateParameter(parameterNames[i], colTypes[i], colSizes[i], realTableNames[i], false));
                            if (!firstCol)
                                q += ", ";

                            firstCol = false;
                            q = q + "[" + realTableNames[i] + "] = " + actualParamNames[i];
                        }
                    }

                    // These WHERE key parameters keep the default Current source version, unlike
                    // the delete parameters.
                    for (i = 0; i < nCols; i++)
                    {
                        if (isKey[i])
                        {
                            updCmd.Parameters.Add(CreateParameter(parameterNames[i], colTypes[i], colSizes[i], realTableNames[i], false));
                            if (!firstKey)
                                v += " AND ";
                            firstKey = false;
                            v = v + "([" + realTableNames[i] + "] = " + actualParamNames[i] + ")";
                        }
                    }

                    q = q + " WHERE (" + v + ")";


                    updCmd.CommandText = q;
                    updCmd.Connection = Db.Connection;



                    q = "DELETE FROM [" + tableName + "] WHERE ( ";
                    firstCol = true;

                    delCmd = Db.CreateCommand();
                    for (i = 0; i < nCols; i++)
                    {
                        if (isKey[i])
                        {
                            IDataParameter keyParameter = CreateParameter(parameterNames[i], colTypes[i], colSizes[i], realTableNames[i], false);
                            // Original makes the delete address the row by the key it had when
                            // loaded, not by an edited value.
                            keyParameter.SourceVersion = DataRowVersion.Original;
                            delCmd.Parameters.Add(keyParameter);
                            if (!firstCol)
                                q += " AND ";
                            firstCol = false;
                            q = q + "([" + realTableNames[i] + "] = " + actualParamNames[i] + ")";
                        }
                    }
                    q += ")";
                    delCmd.CommandText = q;
                    delCmd.Connection = Db.Connection;

                    // Update and delete get the transaction here and insert got it above; without
                    // tx none is set.
                    if (tx != null)
                    {
                        delCmd.Transaction = tx;
                        updCmd.Transaction = tx;
                    }

                }
                else
                {
                    delCmd = null;
                    updCmd = null;
                }

            }
            else
            {
                insCmd = null;
                delCmd = null;
                updCmd = null;
            }
            // The mapping is built even when the commands are null; 'Table' is the default source
            // table name a DataAdapter fills.
            map = new DataTableMapping("Table", tableName);
            for (i = 0; i < nCols; i++)
            {
                string sourceColumnName = realTableNames[i];
                // A name with no dot after its first character is prefixed with its base table or
                // running number. For example, Name from Customers maps as Customers.Name and an
                // expression column numbered 1 maps as 1.Expr; the source and dataset names are
                // the same.
                if (realTableNames[i].IndexOf(".") <= 0 && baseTableNames[i].Length > 0)
                {
                    sourceColumnName = baseTableNames[i] + "." + sourceColumnName;
                }
                map.ColumnMappings.Add(sourceColumnName, sourceColumnName);
            }
            // When supplied, the dictionary is cleared and refilled with one entry per usable
            // column, mapping its name to its base table, and repeated names get a numeric suffix
            // counting from 0. Example: Id from Orders, then Id from Customers, gives Id for
            // Orders and Id0 for Customers.
            if (columnToTables != null)
            {
                columnToTables.Clear();
                for (i = 0; i < nCols; i++)
                {
                    string orgName = realTableNames[i];
                    string colName = orgName;
                    int nameSuffix = 0;
                    while (columnToTables.ContainsKey(colName))
                    {
                        colName = orgName + (nameSuffix++);
                    }
                    columnToTables.Add(colName, baseTableNames[i]);
                }
            }
        }

        /// <summary>
        /// Builds an INSERT from DataTable metadata alone, skipping auto-increment columns. The
        /// parameters are named with the bare column name while the text uses ParameterName, and no
        /// connection or transaction is set on the command.
        /// </summary>
        public DbCommand BuildInsertCommand(DataTable table)
        {
            string q = "INSERT INTO [" + table.TableName + "]( ";
            string v = "";
            bool firstCol = true;

            DbCommand insertCommand = Db.CreateCommand();

            int i = 0;
            foreach (DataColumn c in table.Columns)
            {
                if (!c.AutoIncrement)
                {
                    // The Type overload of CreateParameter turns the CLR type into the provider
                    // code; the column's MaxLength and AllowDBNull are passed on.
                    IDataParameter param = CreateParameter(c.ColumnName, c.DataType, c.MaxLength, c.ColumnName, c.AllowDBNull);
                    insertCommand.Parameters.Add(param);
                    if (!firstCol)
                    {
                        q += ", ";
                        v += ", ";
                    }

                    firstCol = false;
                    q = q + "[" + c.ColumnName + "]";
                    v += ParameterName(c.ColumnName);
                    i++;
                }
            }

            q = q + ") VALUES (" + v + ")";

            insertCommand.CommandText = q;

            return insertCommand;
        }

        /// <summary>
        /// SET takes the columns of table, in table order, that appear in columnsToUpdate and are
        /// not auto-increment. WHERE takes the names in dictWhere, in list order, that exist in
        /// table and are not auto-increment, joined with AND. Example: columnsToUpdate [Name] with
        /// dictWhere [Id] gives 'UPDATE [T] SET [Name] = p1 WHERE [Id] = p2', where p1 and p2 are
        /// what ParameterName returns.
        /// </summary>
        public DbCommand BuildUpdateCommand(DataTable table, IList<string> columnsToUpdate, IList<string> dictWhere)
        {
            string q = "UPDATE [" + table.TableName + "] SET ";
            string v = string.Empty;
            bool firstCol = true;

            DbCommand updateCommand = Db.CreateCommand();

            foreach (DataColumn c in table.Columns)
            {

                if (columnsToUpdate.Contains(c.ColumnName) && !c.AutoIncrement)
                {
                    IDataParameter param = CreateParameter(c.ColumnName, c.DataType, c.MaxLength, c.ColumnName, c.AllowDBNull);
                    updateCommand.Parameters.Add(param);
                    if (!firstCol)
                    {
                        q += ", ";
                        v += ", ";
                    }

                    firstCol = false;
                    q = q + "[" + c.ColumnName + "] = " + ParameterName(c.ColumnName);
                }
            }

            q += " WHERE ";
            firstCol = true;
            foreach (string keyColumn in dictWhere)
            {
                // The DataColumnCollection indexer returns null for an unknown name, so names
                // absent from the table are skipped.
                DataColumn column = table.Columns[keyColumn];
                if (column != null && !column.AutoIncrement)
                {
                    IDataParameter param = CreateParameter(column.ColumnName, column.DataType, column.MaxLength,
                        column.ColumnName, column.AllowDBNull);
                    updateCommand.Parameters.Add(param);
                    if (!firstCol)
                    {
                        q += " AND ";
                        v += " AND ";
                    }
                    firstCol = false;
                    q = q + "[" + column.ColumnName + "] = " + ParameterName(column.ColumnName);
                }
            }


            // No connection or transaction is set on the returned command.
            updateCommand.CommandText = q;

            return updateCommand;
        }


        /// <summary>
        /// Lets the DataTable-based builders pass a CLR type; nativeDbType turns it into the code
        /// the abstract overload expects.
        /// </summary>
        protected IDataParameter CreateParameter(string paramName, Type colType, int size, string columnName, bool isNullable)
        {
            return CreateParameter(paramName, nativeDbType(colType), size, columnName, isNullable);
        }
        #endregion
        #region Update table descriptions

        /// <summary>
        /// Copies each base table name from a dictionary such as the one GenerateCommands fills
        /// into the matching column's TableName extended property. Columns without an entry keep
        /// whatever value they already had.
        /// </summary>
        public void AddExtendedProperties(DataTable table, IDictionary<string, string> columnToTable)
        {
            foreach (DataColumn dc in table.Columns)
            {
                if (columnToTable.ContainsKey(dc.ColumnName))
                {
                    dc.ExtendedProperties["TableName"] = columnToTable[dc.ColumnName];
                }
            }
        }

        #endregion
    }
}
