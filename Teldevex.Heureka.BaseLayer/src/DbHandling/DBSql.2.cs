/*
 * Implements SQL Server access on top of DBBase. The constructor decrypts the password stored in
 * the connection string with CryptoProvider and keeps the result in _decryptedConnectionString,
 * which every connection opened here uses. Server-level work (existence check, create, drop)
 * reconnects to master with the same credentials. Structure, data, file and permission work
 * connects to the named database, and most of it first calls Exists, which goes through the cached
 * IsConnectionValid check. The static builders write connection strings with an encrypted password
 * that the constructor reads back, and quoteIdentifier and quoteLiteral escape names and paths
 * that are spliced into DDL text.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.IO;
using System.Data.Common;
using Teldevex.Heureka.BaseLayer.Security;
using Teldevex.Heureka.BaseLayer.DebugTools;
using System.Threading.Tasks;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    /// <summary>
    /// Implementation of DB Access and Information Gathering for MS SQL Server 2005
    /// </summary>
    public class DBSql : DBBase
    {
        #region Private Fields
        /// <summary>
        /// Set by the constructor when the stored password cannot be decrypted; IsConnectionValid
        /// then fails without contacting the server.
        /// </summary>
        private bool _invalidPassword = false;
        /// <summary>
        /// Connect timeout in seconds that getTimeout returns for any server that is not LocalDB.
        /// </summary>
        private const int ConnectionTimeout = 10;
        /// <summary>
        /// Cached result of the last IsConnectionValid call; null until the first check has run.
        /// </summary>
        private bool? _connectionValid;
        // The check that set _connectionValid: the server alone (master) or the named database.
        private bool _connectionValidEmptyDatabaseName;
        /// <summary>
        /// Connection string holding the clear-text password, or an empty password when decryption
        /// failed. It is built once in the constructor and used for every connection this class
        /// opens, including the shared one from createConnection.
        /// </summary>
        private string _decryptedConnectionString;

        #endregion Private Fields

        #region Abstract Members

        /// <summary>
        /// Returns the type of DB
        /// </summary>
        public override DBType DBType
        {
            get { return DBType.SqlServer; }
        }

        /// <summary>
        /// Created lazily by the DbBuilder getter and reused for the lifetime of this instance.
        /// </summary>
        DbBuilderSqlServer _builder;

        public override DbBuilderBase DbBuilder
        {
            // The ??-assignment creates the builder on first access only, so later calls return
            // the same instance.
            get { return _builder ?? (_builder = new DbBuilderSqlServer(this)); }

        }

        /// <summary>
        /// Check the validity of the connection. Will try to connect to the database.
        /// </summary>
        /// <returns>True = valid connection, False = not valid connection</returns>
        public override bool IsConnectionValid(bool emptyDatabaseName)
        {
            // Only a connection made by the same check is reused; a failed one is tried again.
            if (_connectionValid == true && _connectionValidEmptyDatabaseName == emptyDatabaseName)
                return true;
            // The flag is stored before any exit path, so the cached result checked above always
            // belongs to the check it was computed for.
            _connectionValidEmptyDatabaseName = emptyDatabaseName;

            // The base check runs first. Its failure is cached as false and no connection is
            // attempted.
            if (!base.IsConnectionValid(emptyDatabaseName))
            {
                _connectionValid = false;
                return false;
            }

            // The constructor replaced an undecryptable password with an empty string, so this
            // reports the real cause instead of a login failure from the server.
            if (_invalidPassword)
            {
                LastException = new HeurekaDBErrorException("The supplied password is invalid");
                _connectionValid = false;
                return false;
            }

            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
            // The probe uses a 5-second connect timeout regardless of the timeout in the stored
            // string, so an unreachable server fails quickly.
            connectionStringBuilder.ConnectTimeout = 5;

            if (emptyDatabaseName)
            {
                // Pointing at master tests server reachability and credentials without requiring
                // the target database to exist yet.
                connectionStringBuilder.InitialCatalog = "master";
            }

            // The using disposes the probe connection on the success path and also on the early
            // return from the catch block.
            using (SqlConnection conn = new SqlConnection(connectionStringBuilder.ConnectionString))
                try
                {
                    conn.Open();
                }
                catch (Exception ex)
                {
                    // Any exception, not only a database error, becomes a false result, and its
                    // message is kept in LastException for the caller.
                    LastException = new HeurekaDBErrorException("Connection failed: " + ex.Message);
                    _connectionValid = false;
                    return false;
                }

            _connectionValid = true;
            return true;
        }

        /// <summary>
        /// Check if the database exists.
        /// </summary>
        /// <returns>true if exists</returns>
        public override bool Exists()
        {
            // We connect to master to check if we can connect to the server
            if (!IsConnectionValid(true))
                return false;

            int count = 0;
            // We removed the database name from the connection string to re-connect to master
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
            // The database to look for is read from the stored string before the builder is
            // repointed at master.
            string databaseName = connectionStringBuilder.InitialCatalog;
            connectionStringBuilder.InitialCatalog = "master";
            using (SqlConnection conn = new SqlConnection(connectionStringBuilder.ConnectionString))
                try
                {
                    conn.Open();
                    // The name goes in as a parameter rather than being spliced into the query. A
                    // null catalog is sent as an empty string.
                    SqlCommand countCmd = new SqlCommand("SELECT COUNT([name]) FROM master.dbo.sysdatabases WHERE name = @name", conn);
                    countCmd.Parameters.AddWithValue("@name", databaseName ?? "");
                    // COUNT returns int, so the scalar unboxes directly to int.
                    count = (int)countCmd.ExecuteScalar();
                    conn.Close();
                }
                catch (DbException)
                {
                    // Database errors during the lookup report the database as missing instead of
                    // throwing. Other exception types propagate.
                    return false;
                }
            // Example: with Initial Catalog=Sales and a row named Sales in sysdatabases, count is
            // 1 and the method returns true.
            return count > 0;
        }

        /// <summary>
        /// Creates a SQL database. The name of the database is entered in the openDB function.
        /// </summary>
        public override void CreateDatabase()
        {
            // Exists also returns false for an unreachable server. In that case the Open below
            // throws, and the catch wraps the error.
            if (Exists()) return;

            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
            string databaseName = connectionStringBuilder.InitialCatalog;
            connectionStringBuilder.InitialCatalog = "master";
            using (SqlConnection conn = new SqlConnection(connectionStringBuilder.ConnectionString))
                try
                {
                    conn.Open();

                    // Both paths are read from the server machine's registry through the open
                    // master connection. A null means no location was found, so that file clause
                    // is omitted and the server picks its default location.
                    string pathData = getDatafilePath(conn);
                    string pathLog = getDatafilePath(conn, true);

                    // The database name is bracket-quoted. Logical names and file paths are
                    // wrapped in N'...' literals by quoteLiteral.
                    StringBuilder query = new StringBuilder("CREATE DATABASE " + quoteIdentifier(databaseName));
                    if (pathData != null)
                    {
                        // Example: database Sales with data path D:\Data gives ON (NAME =
                        // N'Sales_dat', FILENAME = N'D:\Data\Sales.mdf', FILEGROWTH = 10%).
                        query.Append(" ON (NAME = " + quoteLiteral(databaseName + "_dat"));
                        query.Append(", FILENAME = " + quoteLiteral(Path.Combine(pathData, databaseName + ".mdf")));
                        query.Append(", FILEGROWTH = 10%)");
                    }

                    if (pathLog != null)
                    {
                        // The log clause follows the same pattern with a _log.log file. SIZE = 100
                        // has no unit, so T-SQL reads it as megabytes.
                        query.Append(" LOG ON (NAME = " + quoteLiteral(databaseName + "_log") + ", ");
                        query.Append("FILENAME = " + quoteLiteral(Path.Combine(pathLog, databaseName + "_log.log")));
                        query.Append(", SIZE = 100, FILEGROWTH = 10%)");
                    }

                    // Every database created by this method gets this fixed collation.
                    query.Append(" COLLATE Finnish_Swedish_CI_AS");

                    SqlCommand cmd = new SqlCommand { Connection = conn, CommandText = query.ToString() };
                    cmd.ExecuteNonQuery();

                    // The recovery model is switched to simple right after creation, on the same
                    // connection and command object.
                    cmd.CommandText = String.Format("ALTER DATABASE {0} SET RECOVERY SIMPLE", quoteIdentifier(databaseName));
                    cmd.ExecuteNonQuery();

                    conn.Close();
                }
                catch (DbException e)
                {
                    // Only DbException is wrapped here. Other exception types leave the method
                    // unchanged.
                    throw new HeurekaDBErrorException("Error while creating database.", e);
                }
        }

        /// <summary>
        /// Gets the file path for data or log files on the current sql-server.
        /// Will read from register, exceution will try from bottom of list.
        /// This is necessary to handle SQL-Server 2012 (which can lose ref in setup).
        /// 1)  \HKEY_LOCAL_MACHINE\Software\Microsoft\MSSQLServer\MSSQLServer\[DefaultData] or [DefaultLog]
        /// 2)  \HKEY_LOCAL_MACHINE\Software\Microsoft\MSSQLServer\Setup\[SQLDataRoot] + \Data
        /// </summary>
        /// <param name="conn">Open connection to the server</param>
        /// <param name="logFile">True to get the path for log files</param>
        /// <returns>Returns a path or null.</returns>
        private string getDatafilePath(SqlConnection conn, bool logFile = false)
        {
            //// Variable settings
            string registerVariable = "SOFTWARE\\Microsoft\\MSSQLServer\\MSSQLServer";
            // Example: logFile true reads DefaultLog and false reads DefaultData, both under the
            // MSSQLServer key.
            string registerValue = logFile ? "DefaultLog" : "DefaultData";

            // Get path for log files from register
            string path = getPathFromRegisterValue(conn, registerVariable, registerValue);
            // A value under the first key wins. The Setup key is read only when that value is
            // absent.
            if (path != null)
                return path;

            //// Variable settings
            registerVariable = "SOFTWARE\\Microsoft\\MSSQLServer\\Setup";
            // Fallback: the setup data root, to which a Data folder is appended below. Example: a
            // root of C:\SQL gives C:\SQL\Data for both data and log files.
            registerValue = "SQLDataRoot";

            // Get path for log files from register
            path = getPathFromRegisterValue(conn, registerVariable, registerValue);

            // If path was found return it else return null
            return path != null ? Path.Combine(path, @"Data") : null;
        }

        /// <summary>
        /// Get the file path of data or log files for the current SQL-Server 2005, 2008 R2 or 2012: x64.
        /// Register: HKEY_LOCAL_MACHINE\\" + registerVariable + @"\" + registerValue
        /// </summary>
        /// <param name="conn">SqlConnection</param>
        /// <param name="registerValue">Value in register</param>
        /// <param name="registerVariable">Variable in register</param>
        /// <returns>Returns a path or null</returns>
        private string getPathFromRegisterValue(SqlConnection conn, string registerVariable, string registerValue)
        {
            // xp_instance_regread runs on the server, so the paths are those of the server machine
            // and not of the client. The key and value names are formatted into the T-SQL text,
            // and @data_dir receives the value.
            object val = new SqlCommand
            {
                Connection = conn,
                CommandText = String.Format(
                    "DECLARE @retvalue int, @data_dir varchar(500)" +
                    "EXECUTE @retvalue = master.dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', '{0}'," +
                        "'{1}', @param = @data_dir OUTPUT " +
                    "SELECT @data_dir",
                    registerVariable, registerValue)
            }.ExecuteScalar();

            // A missing registry value leaves @data_dir NULL, which arrives as DBNull, so any
            // non-string result maps to null.
            return val is string ? Convert.ToString(val) : null;
        }

        /// <summary>
        /// Drops a database. The name of the database is entered in the openDB function.
        /// Set the connection strings initial catalog to 'master' if you are connecting to another server.
        /// </summary>
        public override void DropDatabase()
        {
            // Nothing happens if the database is not found or the server cannot be reached.
            if (!Exists())
                return;

            // The connection goes to master because a database in use by the current session
            // cannot be dropped. The name used below comes from DatabaseName, which the
            // constructor set from the same initial catalog.
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
            connectionStringBuilder.InitialCatalog = "master";
            using (SqlConnection conn = new SqlConnection(connectionStringBuilder.ConnectionString))
                try
                {
                    conn.Open();
                    SqlCommand cmd = conn.CreateCommand();
                    // Taking the database offline with ROLLBACK IMMEDIATE ends other sessions and
                    // rolls back their open transactions, so none of them can block the drop.
                    cmd.CommandText = "ALTER DATABASE " + quoteIdentifier(DatabaseName) + " SET OFFLINE WITH ROLLBACK IMMEDIATE";
                    cmd.ExecuteNonQuery();
                    // It is brought back online before the drop because dropping an offline
                    // database does not delete its files from disk.
                    cmd.CommandText = "ALTER DATABASE " + quoteIdentifier(DatabaseName) + " SET ONLINE";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "DROP DATABASE " + quoteIdentifier(DatabaseName);
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
                catch (DbException ex)
                {
                    throw new HeurekaDBErrorException("Error while dropping database.", ex);
                }
        }

        /// <summary>
        /// Executes all create statements in query
        /// </summary>
        public override void CreateDatabaseStructure(string script)
        {
            // Returns silently when the database does not exist, so the script is not run against
            // another database.
            if (!Exists())
                return;

            using (SqlConnection conn = new SqlConnection(_decryptedConnectionString))
                try
                {
                    SqlCommand cmd;
                    conn.Open();
                    // The whole script goes to the server as a single command text and is executed
                    // as one batch.
                    cmd = new SqlCommand(script, conn) { CommandType = CommandType.Text };
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
                catch (DbException ex)
                {
                    throw new HeurekaDBErrorException("Error while executing script.", ex);
                }
        }

        /// <summary>
        /// Runs inserts as bulk inserts.
        /// </summary>
        /// <param name="dataSet"></param>
        public override void InsertData(DataSet dataSet)
        {
            if (!Exists())
                return;

            using (SqlConnection conn = new SqlConnection(_decryptedConnectionString))
            {
                // Holds the name of the last column mapped, which the error message reports if
                // anything in the copy fails.
                string column = "";
                try
                {
                    conn.Open();
                    // KeepIdentity writes the identity values from the DataSet instead of letting
                    // the server generate new ones. The null argument means no external
                    // transaction.
                    using (SqlBulkCopy copy = new SqlBulkCopy(conn, SqlBulkCopyOptions.KeepIdentity, null))
                    {
                        // Rows are sent in batches of 10,000. The timeout of 1800 seconds (30
                        // minutes) applies to each WriteToServer call.
                        copy.BatchSize = 10000;
                        copy.BulkCopyTimeout = 1800;

                        foreach (DataTable table in dataSet.Tables)
                        {
                            // The mappings are cleared for each table so that columns of the
                            // previous table do not carry over.
                            copy.ColumnMappings.Clear();
                            foreach (DataColumn col in table.Columns)
                            {
                                column = col.ColumnName;
                                string column1 = col.ColumnName;
                                // Source and destination columns are matched by the same name, so
                                // each DataTable column must exist under that name in the
                                // destination table.
                                copy.ColumnMappings.Add(column1, column1);
                            }

                            // The DataTable's TableName is used directly as the destination table
                            // name, and tables are copied in DataSet order.
                            copy.DestinationTableName = table.TableName;
                            copy.WriteToServer(table);
                        }
                    }

                    conn.Close();
                }
                catch (Exception e)
                {
                    // Any exception is wrapped here, including exceptions that do not come from
                    // the server.
                    throw new HeurekaDBErrorException("Error while inserting data to database. Column: " + column, e);
                }
            }
        }

        /// <summary>
        /// Adds extended property to the database.
        /// </summary>
        /// <param name="name">The name of the property</param>
        /// <param name="value">The value of the property</param>
        public override void AddExtendedPropertyToDatabase(string name, string value)
        {
            if (!Exists())
                return;

            // Connects to the named database. Without level arguments, sp_addextendedproperty
            // attaches the property to the current database itself.
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
            using (SqlConnection conn = new SqlConnection(connectionStringBuilder.ConnectionString))
                try
                {
                    conn.Open();
                    // The command is created on the shared connection by
                    // BuildCommandTextNoParameter and is moved to the local connection below
                    // before it executes.
                    var cmd = (SqlCommand)BuildCommandTextNoParameter(
                        "exec sp_addextendedproperty @name = @propertyName, @value = @propertyValue");
                    // A null name or value is sent as an empty string. The name is NVarChar while
                    // the value is VarChar.
                    cmd.Parameters.Add("@propertyName", SqlDbType.NVarChar).Value = name ?? "";
                    cmd.Parameters.Add("@propertyValue", SqlDbType.VarChar).Value = value ?? "";
                    cmd.Connection = conn;

                    // A property name that already exists on the database raises a server error,
                    // which the catch turns into HeurekaDBErrorException.
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
                catch (DbException e)
                {
                    throw new HeurekaDBErrorException("Extended property could not be added to database.", e);
                }
        }

        #endregion Abstract Members

        #region DBSql members

        /// <summary>
        /// The optional timeout changes only the connect timeout in the stored decrypted string,
        /// not the string passed to the base class.
        /// </summary>
        internal DBSql(string connectionString, int? timeout = null)
            : base(connectionString)
        {

            _invalidPassword = false;

            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);

            // Override connection timeout if provided
            if (timeout.HasValue)
                connectionStringBuilder.ConnectTimeout = timeout.Value;

            string server = connectionStringBuilder.DataSource;
            string database = connectionStringBuilder.InitialCatalog;

            // "." for the local default instance is shown as localhost in Name.
            if (server == ".")
                server = "localhost";

            SetDatabaseName(database);
            // Example: Data Source=. and Initial Catalog=Sales give the name \\localhost\Sales.
            SetName(@"\\" + server + @"\" + database);

            //Microsoft Windows (NT) authentication is performed;
            // User ID and Password are ignored if this is true
            if (!connectionStringBuilder.IntegratedSecurity)
                try
                {
                    // The password is expected in the encrypted form the BuildConnectionString
                    // overloads produce with the key "DBSql", and it is replaced by its decrypted
                    // value.
                    string decrypted = CryptoProvider.DecryptString(connectionStringBuilder.Password, "DBSql");
                    connectionStringBuilder.Password = decrypted;
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // On failure the flag is set and the password is emptied, and
                    // IsConnectionValid later reports the invalid password.
                    _invalidPassword = true;
                    connectionStringBuilder.Password = "";
                }

            // The base constructor received the original string, but every connection here is
            // built from this decrypted copy (see createConnection).
            _decryptedConnectionString = connectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Parses all the available variables from the supplied connection string
        /// </summary>
        /// <param name="connectionString">the connection string that is to be parsed</param>
        /// <param name="server">the server name parsed from the connection string</param>
        /// <param name="database">the database name parsed from the connection string</param>
        /// <param name="user">the user parsed from the connection string</param>
        /// <param name="decryptedPassword">If the connection string had a valid, encrypted password, returns the decrypted version of the password and false to <code>trusted</code>; 
        /// otherwise returns an empty string.</param>
        /// <param name="trusted">If connection string had a valid, encrypted password, returns false; otherwise returns true</param>
        internal static void ParseConnectionString(string connectionString, out string server, out string database, out string user, out string decryptedPassword, out bool trusted)
        {
            // Every out value gets a default first, so a null or empty input returns empty strings
            // with trusted = true.
            database = "";
            server = "";
            user = "";
            decryptedPassword = "";
            trusted = true;

            if (connectionString == null || connectionString.Length == 0)
                return;

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            database = builder.InitialCatalog;
            server = builder.DataSource;
            // With integrated security, user and password are returned empty whatever the string
            // contains.
            trusted = builder.IntegratedSecurity;
            if (trusted)
            {
                user = "";
                decryptedPassword = "";
            }
            else
            {
                user = builder.UserID;
                string password = builder.Password;
                try
                {
                    // A password that fails decryption yields an empty string while trusted stays
                    // false.
                    decryptedPassword = CryptoProvider.DecryptString(password, "DBSql");
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    decryptedPassword = "";
                }
            }
        }

        private static int getTimeout(string server)
        {
            // The match ignores case through ToUpper. Example: (LocalDB)\Dev gets 45 seconds, and
            // any other server gets 10.
            if (server.ToUpper().Contains("(LOCALDB)"))
                return 45;
            else
                return ConnectionTimeout;
        }

        /// <summary>
        /// Builds a connection string for easy usage of a connection string builder
        /// </summary>
        public static string BuildConnectionString(string server)
        {
            // Uses Windows authentication and sets no initial catalog, so a connection made with
            // this string opens in the login's default database.
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder
            {
                DataSource = server,
                IntegratedSecurity = true,
                ConnectTimeout = getTimeout(server)
            };

            return connectionStringBuilder.ConnectionString;
        }

        public static string BuildConnectionString(string server, string database)
        {
            // Same as the overload above, with the initial catalog set to the given database.
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder
            {
                DataSource = server,
                InitialCatalog = database,
                IntegratedSecurity = true,
                ConnectTimeout = getTimeout(server)
            };

            return connectionStringBuilder.ConnectionString;
        }

        public static string BuildConnectionStringLocalDb(string server, string database, string localDbFile)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = server;
            // A blank or whitespace database name leaves the initial catalog unset.
            if (!String.IsNullOrWhiteSpace(database))
                builder.InitialCatalog = database;
            builder.IntegratedSecurity = true;
            builder.ConnectTimeout = getTimeout(server);
            // With a file path, the database file is created first if it is missing, and the file
            // is then attached through AttachDBFilename.
            if (!String.IsNullOrEmpty(localDbFile))
            {
                if (!System.IO.File.Exists(localDbFile))
                {
                    try
                    {
                        // The log file sits beside the data file with the .ldf extension. Example:
                        // C:\db\app.mdf gives C:\db\app.ldf.
                        string ldfFile = Path.ChangeExtension(localDbFile, ".ldf");
                        // Connects with no catalog, through the Windows-authentication overload,
                        // to run CREATE DATABASE on that server.
                        using (SqlConnection conn = new SqlConnection(BuildConnectionString(server)))
                        {
                            conn.Open();
                            // The logical names become database_data and database_log, and both
                            // file paths go in as N'...' literals.
                            string query = string.Format(
                            @"
                            CREATE DATABASE
                            {0}
                            ON PRIMARY (
                               NAME={1},
                               FILENAME = {2}
                            )
                            LOG ON (
                                NAME={3},
                                FILENAME = {4}
                            )", quoteIdentifier(database), quoteIdentifier(database + "_data"), quoteLiteral(localDbFile),
                                quoteIdentifier(database + "_log"), quoteLiteral(ldfFile));
                            new SqlCommand(query, conn).ExecuteNonQuery();
                        }
                    }
                    catch (SqlException) { }
                }
                // Set whether or not the create above succeeded, because a SqlException from it is
                // caught and ignored.
                builder.AttachDBFilename = localDbFile;
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Builds a connection string for easy usage of a connection string builder
        /// </summary>
        public static string BuildConnectionString(string server, string user, string password)
        {
            // The password is stored encrypted with the key "DBSql", the form that the constructor
            // and ParseConnectionString decrypt.
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder
            {
                DataSource = server,
                UserID = user,
                Password = CryptoProvider.EncryptString(password, "DBSql"),
                IntegratedSecurity = false,
                ConnectTimeout = getTimeout(server)
            };

            return connectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Builds a connection string for easy usage of a connection string builder
        /// </summary>
        public static string BuildConnectionString(string server, string database, string user, string password, bool encryptPassword = true)
        {
            // With encryptPassword false, the password is stored as given. The constructor still
            // tries to decrypt it, and if that throws CryptographicException, the password is
            // treated as invalid.
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder
            {
                DataSource = server,
                InitialCatalog = database,
                UserID = user,
                Password = encryptPassword ? CryptoProvider.EncryptString(password, "DBSql") : password,
                IntegratedSecurity = false,
                ConnectTimeout = getTimeout(server)
            };

            return connectionStringBuilder.ConnectionString;
        }

        public override DbDataAdapter BuildDbAdapter(IDbTransaction tx, string selectCommand)
        {
            // The select runs on the shared connection with a 180-second command timeout, and is
            // forwarded with selectOnly false.
            SqlCommand command = new SqlCommand(selectCommand, connectionObject as SqlConnection);
            command.CommandTimeout = 180;
            return BuildDbAdapter(tx, command, false);
        }

        public override DbDataAdapter BuildDbAdapter(IDbTransaction tx, IDbCommand selectCommand, bool selectOnly, IDictionary<string, string> columnToTables)
        {
            SqlCommand s = selectCommand as SqlCommand;
            SqlDataAdapter a = new SqlDataAdapter(s);

            if (tx != null)
                s.Transaction = tx as SqlTransaction;

            // A select-only adapter with no column-to-table map skips command generation entirely.
            if (selectOnly && columnToTables == null)
                return a;

            DataTableMapping m;
            DbCommand i, d, u;
            // DbBuilder derives insert, update and delete commands plus a table mapping from the
            // select. With selectOnly true and a map given, only the mapping is used.
            DbBuilder.GenerateCommands(s, out i, out u, out d, out m, tx as DbTransaction, columnToTables);
            if (!selectOnly)
            {
                a.InsertCommand = i as SqlCommand;
                a.UpdateCommand = u as SqlCommand;
                a.DeleteCommand = d as SqlCommand;
            }
            // The generated mapping is added in both the select-only and the full case.
            a.TableMappings.Add(m);
            return a;
        }

        public override IDbCommand BuildCommand(IDbTransaction tx, string commandText, params string[] parameters)
        {
            // Each parameter name is substituted into the text by String.Format and is also added
            // as a Variant parameter of that name. Example: "SELECT * FROM T WHERE a = {0}" with
            // "@a" gives "... a = @a" and one parameter @a.
            SqlCommand cmd = new SqlCommand
            {
                Connection = connectionObject as SqlConnection,
                CommandText = String.Format(commandText, parameters)
            };

            // Values are not set here. SetParams later fills them by position, in the same order
            // as the names.
            for (int i = 0; i < parameters.Length; ++i)
                cmd.Parameters.Add(new SqlParameter(parameters[i], System.Data.SqlDbType.Variant));

            if (tx != null)
                cmd.Transaction = tx as SqlTransaction;

            return cmd;
        }

        /// <summary>
        /// Creates a DB command with set commandtext and no parameters. Takes a parameter which may be table name or complete query.
        /// DO NOT pass it untained user data.
        /// <param name="commandText">query</param>
        /// <remarks>SQL-SERVER ONLY</remarks>
        /// </summary>
        public override IDbCommand BuildCommandTextNoParameter(string commandText)
        {
            return new SqlCommand
            {
                CommandText = commandText,
                CommandType = CommandType.Text,
                Connection = connectionObject as SqlConnection
            } as IDbCommand;
        }

        /// <summary>
        /// Creates a DB command for executing a SQL Stored Procedure with set procedure name and no parameters. 
        /// DO NOT pass it untained user data.
        /// <param name="commandText">stored procedure to execute</param>
        /// <seealso cref="BuildCommandTextNoParameter"/>
        /// <remarks>SQL-SERVER ONLY</remarks>
        /// </summary>
        public override IDbCommand BuildSPCommandNoParameter(string commandText)
        {
            return new SqlCommand
            {
                CommandText = commandText,
                CommandType = CommandType.StoredProcedure,
                Connection = connectionObject as SqlConnection
            } as IDbCommand;
        }

        /// <summary>
        /// Gets the identity of the last inserted row
        /// </summary>
        /// <returns>Identity</returns>
        public override int GetIdentity()
        {
            // @@Identity comes back as numeric, so it is unboxed to Decimal before narrowing to
            // int, and a value beyond int range throws OverflowException. It reads the last
            // identity generated on the shared connection by any table or trigger.
            return (int)(Decimal)CmdGetIdentity.ExecuteScalar();
        }

        public override bool UserHasPermission(DBPermission permission)
        {
            string realPermission = null;
            // Maps each supported enum value to the permission name as fn_my_permissions reports
            // it.
            switch (permission)
            {
                case DBPermission.Select:
                    realPermission = "SELECT";
                    break;
                case DBPermission.Update:
                    realPermission = "UPDATE";
                    break;
                case DBPermission.Insert:
                    realPermission = "INSERT";
                    break;
                case DBPermission.Delete:
                    realPermission = "DELETE";
                    break;
                case DBPermission.Alter:
                    realPermission = "ALTER";
                    break;
                case DBPermission.ServerSettings:
                    realPermission = "ALTER SETTINGS";
                    break;
                case DBPermission.CreateDatabase:
                    realPermission = "CREATE ANY DATABASE";
                    break;
                case DBPermission.Execute:
                    // Execute returns false without querying the server.
                    return false;
                default:
                    // Unlisted values throw before any server access is made.
                    throw new ArgumentException("Operation not implemented");
            }

            // A missing database gives false, including for the server-level permissions.
            if (!Exists())
                return false;

            // Server-level names are looked up in server scope and all others in database scope.
            // Example: Update checks for "UPDATE" among the permissions on DatabaseName.
            if (permission == DBPermission.ServerSettings || permission == DBPermission.CreateDatabase)
                return getPermissions().Contains(realPermission);

            return getPermissions(DatabaseName).Contains(realPermission);
        }

        public static async Task<IList<string>> GetInstances(string server, bool windowsAuthentication, string username = null, string password = null)
        {
            // Lists the user database names on the server, read through master with Windows or SQL
            // authentication.
            string connectionString;
            if (windowsAuthentication)
                connectionString = BuildConnectionString(server, "master");
            else
                connectionString = BuildConnectionString(server, "master", username, password, true);

            // The connection string passes through the constructor, which decrypts the password
            // encrypted just above.
            using (DBSql dBSQL = new DBSql(connectionString))
            {
                List<string> databases = new List<string>();
                // Open goes through the base class and createConnection, so Connection is a
                // SqlConnection built from the decrypted string.
                dBSQL.Open();
                var connection = (SqlConnection)dBSQL.Connection;

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = connection;
                cmd.CommandText = "SELECT name FROM sys.databases ORDER BY name";

                // execute the command and read the results
                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (reader.Read())
                    {
                        // retrieve the string value of the 1st column
                        string databaseName = reader["name"].ToString();
                        // The four system databases are filtered out, and the remaining names keep
                        // the ORDER BY name order.
                        if (databaseName != "master" && databaseName != "model" && databaseName != "tempdb" && databaseName != "msdb")
                            databases.Add(databaseName);
                    }
                    // call Close when finished reading
                    reader.Close();
                }
                dBSQL.Close();
                return databases;
            }
        }

        /// <summary>
        /// These four methods forward SqlClient's adapter events to the base class's
        /// Adapter_Updated and Adapter_Updating. Detaching works with a new delegate because
        /// delegates compare equal by target and method.
        /// </summary>
        protected override void AttachRowUpdatedEventHandler(IDbDataAdapter adapter)
        {
            (adapter as SqlDataAdapter).RowUpdated += new SqlRowUpdatedEventHandler(this.DBSql_RowUpdated);
        }

        protected override void AttachRowUpdatingEventHandler(IDbDataAdapter adapter)
        {
            (adapter as SqlDataAdapter).RowUpdating += new SqlRowUpdatingEventHandler(this.DBSql_RowUpdating);
        }

        protected override void DetachRowUpdatedEventHandler(IDbDataAdapter adapter)
        {
            (adapter as SqlDataAdapter).RowUpdated -= new SqlRowUpdatedEventHandler(this.DBSql_RowUpdated);
        }

        protected override void DetachRowUpdatingEventHandler(IDbDataAdapter adapter)
        {
            (adapter as SqlDataAdapter).RowUpdating -= new SqlRowUpdatingEventHandler(this.DBSql_RowUpdating);
        }

        /// <summary>
        /// The connectionString argument is ignored in favour of the decrypted copy. CmdGetIdentity
        /// is bound to this same connection so that GetIdentity reads the identity from the session
        /// that did the insert.
        /// </summary>
        protected override DbConnection createConnection(string connectionString)
        {
            SqlConnection conn = new SqlConnection(_decryptedConnectionString);
            CmdGetIdentity = new SqlCommand("SELECT @@Identity", conn);
            return conn;
        }

        /// <summary>
        /// Method for fetching all database files for the corresponding database
        /// </summary>
        public override IEnumerable<DbFileInfo> FileInfos
        {
            get { return getFileInfos(); }
        }

        private IEnumerable<DbFileInfo> getFileInfos()
        {
            // Returns null, not an empty list, when the database does not exist.
            if (Exists())
            {
                List<DbFileInfo> result = new List<DbFileInfo>();
                using (SqlConnection conn = new SqlConnection(_decryptedConnectionString))
                {
                    conn.Open();
                    SqlCommand cmd = conn.CreateCommand();
                    // The SELECT * columns are read by ordinal: 0 file_id, 2 type, 5 name, 6
                    // physical_name and 9 size, which counts 8-KB pages.
                    cmd.CommandText = "SELECT * FROM sys.database_files";
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            var id = rdr.GetInt32(0);
                            var name = rdr.GetString(5);
                            var path = rdr.GetString(6);
                            var size = rdr.GetInt32(9);
                            // The tinyint type code, such as 0 for rows data or 1 for log, is cast
                            // straight to DbFileType.
                            var type = (DbFileType)rdr.GetByte(2);

                            result.Add(new DbFileInfo(id, name, path, size, type));
                        }
                    }
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Method for shrinking database files
        /// </summary>
        /// <param name="info">Requires DbFileInfo set with the corresponding identity (DbFileInfo.Id)</param>
        /// <param name="size">The target size of the file</param>
        public override void ShrinkFile(DbFileInfo info, int size)
        {
            if (Exists())
            {
                // Without ALTER permission the method does nothing and reports nothing.
                if (UserHasPermission(DBPermission.Alter))
                {
                    using (SqlConnection conn = new SqlConnection(_decryptedConnectionString))
                    {
                        conn.Open();

                        SqlCommand simpleCmd = conn.CreateCommand();
                        // Switches the database to simple recovery before the shrink, on the same
                        // connection.
                        simpleCmd.CommandText = String.Format("ALTER DATABASE {0} SET RECOVERY SIMPLE", quoteIdentifier(DatabaseName));
                        simpleCmd.ExecuteNonQuery();

                        SqlCommand shrinkCmd = conn.CreateCommand();
                        // With TRUNCATEONLY, DBCC SHRINKFILE only releases unused space at the end
                        // of the file and ignores the target size. The file is addressed by its
                        // numeric id.
                        shrinkCmd.CommandText = String.Format("DBCC SHRINKFILE({0}, {1}, TRUNCATEONLY)", info.Id, size);
                        shrinkCmd.ExecuteNonQuery();

                        SqlCommand maxSizeCmd = conn.CreateCommand();
                        // The file's maximum size is then set to UNLIMITED, addressing the file by
                        // its bracket-quoted logical name.
                        maxSizeCmd.CommandText = String.Format("ALTER DATABASE {0} MODIFY FILE(NAME = {1}, MAXSIZE = {2})",
                            quoteIdentifier(DatabaseName),
                            quoteIdentifier(info.Name),
                            "UNLIMITED"
                            );
                        maxSizeCmd.ExecuteNonQuery();
                    }
                }
            }
        }

        public override void SetQueryTimeout(int seconds)
        {
            if (Exists())
            {
                // Requires the server-level ALTER SETTINGS permission and otherwise does nothing.
                if (UserHasPermission(DBPermission.ServerSettings))
                {
                    using (SqlConnection conn = new SqlConnection(_decryptedConnectionString))
                    {
                        conn.Open();

                        var cmd = conn.CreateCommand();
                        // 'remote query timeout' is a server-wide option, so USE only sets the
                        // session database and RECONFIGURE applies the value. Example: seconds 600
                        // produces EXEC sp_configure 'remote query timeout', 600.
                        cmd.CommandText =
                            String.Format(
                                "USE {0} ; \r\n" +
                                "EXEC sp_configure 'remote query timeout', {1};  \r\n" +
                                "RECONFIGURE ;", quoteIdentifier(DatabaseName), seconds);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        public override void SetParams(IDbCommand command, params object[] values)
        {
            // Parameters and values are paired by position up to the shorter count. Example: three
            // parameters and two values leave the third parameter untouched.
            for (int i = 0; i < Math.Min(command.Parameters.Count, values.Length); i++)
            {
                object tmp = values[i];
                (command.Parameters[i] as IDbDataParameter).Value = tmp;
                SqlParameter parameter = command.Parameters[i] as SqlParameter;
                if (parameter != null)
                {
                    // The SqlDbType is set after the value. Types not listed, such as decimal,
                    // bool or null, keep the type the parameter already had, for example Variant
                    // from BuildCommand.
                    if (tmp is string)
                        parameter.SqlDbType = SqlDbType.VarChar;
                    else if (tmp is int)
                        parameter.SqlDbType = SqlDbType.Int;
                    else if (tmp is double)
                        parameter.SqlDbType = SqlDbType.Float;
                    else if (tmp is float)
                        parameter.SqlDbType = SqlDbType.Real;
                    else if (tmp is System.DateTime)
                        parameter.SqlDbType = SqlDbType.DateTime;
                    else if (tmp is Guid)
                        parameter.SqlDbType = SqlDbType.UniqueIdentifier;
                }
            }
        }

        #endregion

        #region Private Methods

        private ISet<string> getPermissions(string database = null)
        {
            using (SqlConnection conn = new SqlConnection(_decryptedConnectionString))
            {
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                // With a database, USE switches the batch to it so that fn_my_permissions reports
                // the permissions held in that database.
                if (database != null)
                    cmd.CommandText = "USE " + quoteIdentifier(database) + "; ";

                cmd.CommandText += "SELECT permission_name FROM fn_my_permissions(NULL, '" + (database == null ? "SERVER" : "DATABASE") + "')";
                SqlDataReader rdr = cmd.ExecuteReader();

                // Duplicate names collapse in the set, and the default comparer makes Contains in
                // UserHasPermission case-sensitive.
                ISet<string> result = new HashSet<string>();
                while (rdr.Read())
                    result.Add((string)rdr[0]);

                return result;
            }
        }

        private static string quoteIdentifier(string name)
        {
            // Closing brackets are doubled so a name cannot end the identifier early. Example: a]b
            // becomes [a]]b], and null becomes [].
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        private static string quoteLiteral(string value)
        {
            // Single quotes are doubled inside an N-prefixed Unicode literal. Example: O'Neil
            // becomes N'O''Neil', and null becomes N''.
            return "N'" + (value ?? "").Replace("'", "''") + "'";
        }

        public override DbCommand CreateCommand()
        {
            // The command is bound to no connection or transaction; the caller must set them
            // before executing it.
            return new SqlCommand();
        }

        private void DBSql_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
        {
            Adapter_Updated(sender, e);
        }

        private void DBSql_RowUpdating(object sender, SqlRowUpdatingEventArgs e)
        {
            Adapter_Updating(sender, e);
        }
        #endregion
    }
}
