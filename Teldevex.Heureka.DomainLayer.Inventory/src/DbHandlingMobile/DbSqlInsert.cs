/*
 * Writes one row per table column into a ColumnDescription table of a SQL Server Compact database
 * file, so a table's column layout can be read back from the database itself. InsertColumnDesc
 * reuses one parameterized command for all rows of a table. It refills the command's fifteen
 * parameters for each column and clears them after each execution. Null texts, empty valid-value
 * lists, and zero or negative lengths and decimal counts are stored as NULL. A private helper
 * appends text lines to a log file.
 */
namespace Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.IO;
    using System.Text;

    public class DbSqlInsert
    {
        /// <summary>
        /// Inserts one ColumnDescription row per entry of tableColumns, each tagged with tableName,
        /// into the database file named by databaseName. Each call opens and closes its own
        /// connection. The finally block disposes the command and closes the connection even when
        /// an insert throws. No transaction wraps the inserts, so rows written before a failure
        /// stay. An empty list opens and closes the connection without inserting anything.
        /// </summary>
        public void InsertColumnDesc(string databaseName, IList<DBSqlCeColumn> tableColumns, string tableName)
        {
            // The SQL does not refer to the parameter names added below, so the parameters bind
            // only by position. The order of the Add calls for each row must therefore match this
            // column list exactly.
            string insertStatement = "INSERT INTO ColumnDescription (TableName, ColumnName, ColumnOrder, DescShort, DescLong, " +
                                        "DefaultValue, DataType, DataLength, NumberOfDecimals, ValidValues, ValidValuesDesc, Mandatory, AllowNull, Visible,IsEditable) VALUES " +
                                        "(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

            SqlCeConnection con = new SqlCeConnection("Data Source=" + databaseName);
            con.Open();

            SqlCeCommand cmd = new SqlCeCommand();
            cmd.Connection = con;
            cmd.CommandText = insertStatement;
            try
            {

            // Gives each row its one-based position in the list. The counter is incremented before
            // use, so three columns get ColumnOrder 1, 2 and 3. It restarts at 1 on every call,
            // which means once per table.
            int columnOrder = 0;
            foreach (DBSqlCeColumn column in tableColumns)
            {
                columnOrder++;
                cmd.Parameters.Add( "TableName", SqlDbType.NVarChar ).Value = tableName;
                cmd.Parameters.Add( "ColumnName", SqlDbType.NVarChar ).Value = column.ColumnName;
                cmd.Parameters.Add( "ColumnOrder", SqlDbType.Int ).Value = columnOrder;
                // A null short description, long description or default value is written as SQL
                // NULL. An empty string is kept as an empty string.
                if(column.DescShort != null)
                {
                    cmd.Parameters.Add("DescShort", SqlDbType.NVarChar).Value = column.DescShort;
                }
                else
                {
                    cmd.Parameters.Add("DescShort", SqlDbType.NVarChar).Value = DBNull.Value;   
                }
                if(column.Description != null)
                {
                    cmd.Parameters.Add("DescLong", SqlDbType.NVarChar).Value = column.Description;                
                }
                else
                {
                    cmd.Parameters.Add("DescLong", SqlDbType.NVarChar).Value = DBNull.Value;
                }
                if(column.DefaultValue != null)
                {
                    cmd.Parameters.Add("DefaultValue", SqlDbType.NVarChar).Value = column.DefaultValue;
                }
                else
                {
                    cmd.Parameters.Add("DefaultValue", SqlDbType.NVarChar).Value = DBNull.Value;
                }

                // Maps the column's enum type to the plain SQL type name stored as text; for
                // example, nvarcharCE is stored as "nvarchar".
                switch (column.DataType)
                {
                    case SqlCeDataType.bitCE:
                        cmd.Parameters.Add("DataType", SqlDbType.NVarChar).Value = "bit";
                        break;

                    case SqlCeDataType.datetimeCE:
                        cmd.Parameters.Add("DataType", SqlDbType.NVarChar).Value = "datetime";
                        break;

                    case SqlCeDataType.floatCE:
                        cmd.Parameters.Add("DataType", SqlDbType.NVarChar).Value = "float";
                        break;
                    
                    case SqlCeDataType.intCE:
                        cmd.Parameters.Add("DataType", SqlDbType.NVarChar).Value = "int";
                        break;
                    
                    case SqlCeDataType.nvarcharCE:
                        cmd.Parameters.Add("DataType", SqlDbType.NVarChar).Value = "nvarchar";
                        break;
                    
                    case SqlCeDataType.realCE:
                        cmd.Parameters.Add("DataType", SqlDbType.NVarChar).Value = "real";
                        break;
                    
                    case SqlCeDataType.smallintCE:
                        cmd.Parameters.Add("DataType", SqlDbType.NVarChar).Value = "smallint";
                        break;
                    
                    case SqlCeDataType.uniqueidentifierCE:
                        cmd.Parameters.Add("DataType", SqlDbType.NVarChar).Value = "uniqueidentifier";
                        break;                    
                
                }
                // Only a length above zero is stored: a DataLength of 50 gives 50, while 0 or any
                // negative value gives NULL.
                if(column.DataLength > 0)
                {
                    cmd.Parameters.Add("DataLength", SqlDbType.Int).Value = column.DataLength;
                }
                else
                {
                    cmd.Parameters.Add("DataLength", SqlDbType.Int).Value = DBNull.Value;
                }
                // Decimals follow the same rule: a count of 2 is stored as 2, and 0 is stored as
                // NULL.
                if(column.NumberOfDecimals > 0)
                {
                    cmd.Parameters.Add("NumberOfDecimals", SqlDbType.Int).Value = column.NumberOfDecimals;
                }
                else
                {
                    cmd.Parameters.Add("NumberOfDecimals", SqlDbType.Int).Value = DBNull.Value;
                }
                // Valid values are stored only when they are neither null nor empty, so both null
                // and "" become NULL.
                if(column.ValidValues != null)
                {                    
                    if(column.ValidValues.Length > 0)
                    {
                        cmd.Parameters.Add("ValidValues", SqlDbType.NVarChar).Value = column.ValidValues;
                    }
                    else
                    {
                        cmd.Parameters.Add("ValidValues", SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                }
                else
                {
                    cmd.Parameters.Add("ValidValues", SqlDbType.NVarChar).Value = DBNull.Value;
                }
                // Same null-or-empty rule as the valid values above.
                if(column.ValidValuesDesc !=null)
                {
                    if(column.ValidValuesDesc.Length > 0)
                    {
                        cmd.Parameters.Add("ValidValuesDesc", SqlDbType.NVarChar).Value = column.ValidValuesDesc;
                    }
                    else
                    {
                        cmd.Parameters.Add("ValidValuesDesc", SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                }
                else
                {
                    cmd.Parameters.Add("ValidValuesDesc", SqlDbType.NVarChar).Value = DBNull.Value;
                }

                cmd.Parameters.Add("Mandatory", SqlDbType.Bit).Value = column.Mandatory;
                cmd.Parameters.Add("AllowNull", SqlDbType.Bit).Value = column.AllowNull;
                // Visible and IsEditable are stored as true only when the property equals true;
                // any other value stores false.
                if(column.Visible == true)
                {
                    cmd.Parameters.Add( "Visible", SqlDbType.Bit ).Value = true;
                }
                else
                {
                    cmd.Parameters.Add("Visible", SqlDbType.Bit).Value = false;
                }
                if(column.IsEditable == true)
                {
                    cmd.Parameters.Add("IsEditable", SqlDbType.Bit).Value = true;
                }
                else
                {
                    cmd.Parameters.Add("IsEditable", SqlDbType.Bit).Value = false;
                }
                
                // Executes the row, then clears the parameters so the next column starts with an
                // empty collection. Without the clear, each pass would append fifteen more
                // parameters to those already present.
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
            }
            }
            finally
            {
                cmd.Dispose();
                con.Close();
                con.Dispose();
            }
        }

        /// <summary>
        /// Appends one line to createDatabase.txt in a fixed folder, creating the folder first if
        /// it does not exist. The writer opens in append mode with ISO-8859-1 encoding. The using
        /// block closes it after each line, so every call reopens the file.
        /// </summary>
        private void appendToLoggFile(string value)
        {
            string fileDirectory = @"C:\temp\SqlCeCommand\";
            string fileName = "createDatabase.txt";
            
            if (!Directory.Exists(fileDirectory))
            {
                Directory.CreateDirectory(fileDirectory);
            }

            using (StreamWriter sw = new StreamWriter(fileDirectory + fileName, true, Encoding.GetEncoding("ISO-8859-1")))
            {
                sw.WriteLine(value);
            }


        }
    }
}
