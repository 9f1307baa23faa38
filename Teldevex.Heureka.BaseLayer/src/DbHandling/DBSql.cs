/*
 * Implements the DBBase operations for SQL Server. The constructor decrypts the stored password
 * once into _decryptedConnectionString, and every method below that opens its own short-lived
 * SqlConnection uses that string. Administrative operations first call Exists, which calls
 * IsConnectionValid against master and caches a successful result, so a missing database or
 * unreachable server turns most of them into silent no-ops. The static BuildConnectionString
 * helpers encrypt the password they are given; the constructor and ParseConnectionString decrypt
 * it again. Adapter and command builders bind to the base connectionObject, which createConnection
 * builds together with the identity query used by GetIdentity.
 */
using Microsoft.Data.SqlClient;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.DBBuilders;
using Teldevex.Heureka.BaseLayer.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    /// <summary>
    /// SQL Server implementation of DBBase, created through its internal constructor from a
    /// connection string whose password, unless integrated security is used, is expected in
    /// CryptoProvider-encrypted form.
    /// </summary>
    public class DBSql : DBBase
    {
        /// <summary>
        /// Set by the constructor when password decryption throws a CryptographicException;
        /// IsConnectionValid then fails without trying to connect.
        /// </summary>
        bool _invalidPassword;
        /// <summary>
        /// Connect timeout in seconds that getTimeout returns for any server that is not LocalDB.
        /// </summary>
        const int ConnectionTimeout = 10;
        /// <summary>
        /// Null until the first check; true only after a test connection actually opened.
        /// </summary>
        bool? _connectionValid;
        // The check that set _connectionValid: the server alone (master) or the named database.
        bool _connectionValidEmptyDatabaseName;
        /// <summary>
        /// Created lazily by DbBuilder and reused for the object's lifetime.
        /// </summary>
        private DbBuilderSqlServer _builder;
        /// <summary>
        /// Connection string with the plain-text password and any constructor timeout applied;
        /// createConnection uses it instead of its own argument.
        /// </summary>
        private string _decryptedConnectionString;

        public override DbProvider DbProvider
        {
            get { return DbProvider.MsSql; }
        }

        public override DbBuilderBase DbBuilder
        {
            // The builder is created on first access and then reused.
            get { return _builder ?? (_builder = new DbBuilderSqlServer(this)); }
        }

        /// <summary>
        /// Checks in order: the base check, the password flag, then a real connection opened with a
        /// 5-second timeout and closed at once. For example, a success with true is cached, so
        /// Exists can call again cheaply, but a later call with false runs the test again against
        /// the named database.
        /// </summary>
        public override bool IsConnectionValid(bool emptyDatabaseName)
        {
            // Only a connection made by the same check is reused; a failed one is tried again.
            if (_connectionValid == true && _connectionValidEmptyDatabaseName == emptyDatabaseName)
            {
                return true;
            }
            // Recorded before the checks so a failed result is also tagged with the mode it was
            // tested in.
            _connectionValidEmptyDatabaseName = emptyDatabaseName;
            if (!base.IsConnectionValid(emptyDatabaseName))
            {
                _connectionValid = false;
                return false;
            }
            // The password was blanked in the constructor, so connecting would only produce a
            // login error; a clearer message is stored instead.
            if (_invalidPassword)
            {
                LastException = new HeurekaDBErrorException("The supplied password is invalid");
                _connectionValid = false;
                return false;
            }
            SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
            // Overrides the timeout in the stored string so an unreachable server fails within 5
            // seconds.
            stringBuilder.ConnectTimeout = 5;
            // Connecting to master lets the check pass before the target database exists, which
            // CreateDatabase relies on through Exists.
            if (emptyDatabaseName)
            {
                stringBuilder.InitialCatalog = "master";
            }

            using (SqlConnection connection = new SqlConnection(stringBuilder.ConnectionString))
            {
                try
                {
                    connection.Open();
                }
                catch (Exception e)
                {
                    // Any exception type is turned into LastException and a false result rather
                    // than being thrown.
                    LastException = new HeurekaDBErrorException("Connection failed: " + e.Message);
                    _connectionValid = false;
                    return false;
                }
            }

            _connectionValid = true;
            return true;
        }

        /// <summary>
        /// Returns true only when the server is reachable and sysdatabases has a row with the
        /// connection string's catalog name; query errors also yield false.
        /// </summary>
        public override bool Exists()
        {
            if (!IsConnectionValid(true))
            {
                return false;
            }

            SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
            string databaseName = stringBuilder.InitialCatalog;
            // The query runs in master because opening the target database itself would fail when
            // it does not exist.
            stringBuilder.InitialCatalog = "master";

            using (SqlConnection connection = new SqlConnection(stringBuilder.ConnectionString))

            {
                try
                {
                    connection.Open();

                    // The name is sent as a parameter, so it is never spliced into the SQL text.
                    var command = new SqlCommand("SELECT COUNT([name]) FROM master.dbo.sysdatabases WHERE name = @databaseName", connection);
                    // A null catalog is sent as an empty string, which matches no database.
                    command.Parameters.AddWithValue("@databaseName", databaseName ?? "");
                    int count = (int)command.ExecuteScalar();
                    connection.Close();
                    return count > 0;
                }
                catch (DbException)
                {
                    // Only DbException is mapped to false; any other exception propagates to the
                    // caller.
                    return false;
                }
            }
        }

        /// <summary>
        /// Does nothing when the database already exists; otherwise creates it from master,
        /// wrapping any DbException, including an unreachable server, in HeurekaDBErrorException.
        /// </summary>
        public override void CreateDatabase()
        {
            if (Exists())
            {
                return;
            }

            SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
            string databaseName = stringBuilder.InitialCatalog;
            stringBuilder.InitialCatalog = "master";

            using (SqlConnection connection = new SqlConnection(stringBuilder.ConnectionString))

            {
                try
                {
                    connection.Open();

                    // The server's default data and log folders come from its registry; either may
                    // be null, and then the matching ON or LOG ON clause is left out so the
                    // server's own defaults apply.
                    string datafilePath = getDatafilePath(connection, false);
                    string logfilePath = getDatafilePath(connection, true);
                    // quoteName brackets the identifier and quoteString doubles quotes inside the
                    // N'...' literals.
                    var sb = new StringBuilder("CREATE DATABASE " + quoteName(databaseName));
                    if (datafilePath != null)
                    {
                        // With database Sales and data folder D:\Data this adds NAME N'Sales_dat'
                        // and FILENAME N'D:\Data\Sales.mdf'.
                        sb.Append(" ON (NAME = N'" + quoteString(databaseName + "_dat") + "'");
                        sb.Append(", FILENAME = N'" + quoteString(Path.Combine(datafilePath, databaseName + ".mdf")) + "'");
                        sb.Append(", FILEGROWTH = 10%)");
                    }
                    if (logfilePath != null)
                    {
                        sb.Append(" LOG ON (NAME = N'" + quoteString(databaseName + "_log") + "', ");
                        // The log file for Sales becomes Sales_log.log in the log folder.
                        sb.Append("FILENAME = N'" + quoteString(Path.Combine(logfilePath, databaseName + "_log.log")) + "'");
                        // SIZE without a unit is read by SQL Server as megabytes.
                        sb.Append(", SIZE = 100, FILEGROWTH = 10%)");
                    }

                    // Every database created here gets this collation whatever the server default
                    // is.
                    sb.Append(" COLLATE Finnish_Swedish_CI_AS");

                    var command = new SqlCommand()
                    {
                        Connection = connection,
                        CommandText = sb.ToString()
                    };

                    command.ExecuteNonQuery();

                    // Runs as a second statement on the same command once the database exists.
                    command.CommandText = $"ALTER DATABASE {quoteName(databaseName)} SET RECOVERY SIMPLE";
                    command.ExecuteNonQuery();
                    connection.Close();
                }
                catch (DbException e)
                {
                    throw new HeurekaDBErrorException("Error while creating database.", e);
                }
            }
        }

        /// <summary>
        /// Brackets an identifier and doubles closing brackets, so "a]b" becomes "[a]]b]"; null
        /// becomes "[]".
        /// </summary>
        private static string quoteName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles single quotes, so "O'Neil" becomes "O''Neil"; callers supply the surrounding
        /// quotes.
        /// </summary>
        private static string quoteString(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Tries the instance's DefaultData or DefaultLog value first, then falls back to
        /// SQLDataRoot plus "Data", so data and log may share one folder. Null means neither value
        /// was found.
        /// </summary>
        private string getDatafilePath(SqlConnection conn, bool logFile)
        {
            string registerValue = logFile ? "DefaultLog" : "DefaultData";
            string path = getPathFromRegisterValue(conn, @"SOFTWARE\Microsoft\MSSQLServer\MSSQLServer", registerValue);
            if (path != null)
            {
                return path;
            }

            registerValue = "SQLDataRoot";
            path = getPathFromRegisterValue(conn, @"SOFTWARE\Microsoft\MSSQLServer\Setup", registerValue);
            if (path != null)
            {
                return Path.Combine(path, "Data");
            }

            return null;
        }

        /// <summary>
        /// Reads one HKEY_LOCAL_MACHINE registry value on the server through xp_instance_regread on
        /// the caller's open connection and returns it as a string; both callers pass constant key
        /// and value names, which are formatted directly into the batch.
        /// </summary>
        private string getPathFromRegisterValue(SqlConnection conn, string registerVariable, string registerValue)
        {
            var command = new SqlCommand()
            {
                Connection = conn,
                CommandText = string.Format("DECLARE @retvalue int, @data_dir varchar(500)" +
                                            "EXECUTE @retvalue = master.dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', '{0}'," +
                                            "'{1}', @param = @data_dir OUTPUT " +
                                            " SELECT @data_dir", registerVariable, registerValue)
            };

            object o = command.ExecuteScalar();
            // A NULL result arrives as DBNull rather than a string, so an absent value gives null.
            if (o is string)
            {
                return Convert.ToString(o);
            }
            return null;
        }

        /// <summary>
        /// Only runs when Exists is true. SET OFFLINE WITH ROLLBACK IMMEDIATE ends other sessions
        /// and rolls back their open transactions; the database is then brought ONLINE again so
        /// DROP also removes its files from disk.
        /// </summary>
        public override void DropDatabase()
        {
            if (Exists())
            {
                SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
                // master is used because a database cannot be dropped while it is the connection's
                // current database.
                stringBuilder.InitialCatalog = "master";
                using (SqlConnection connection = new SqlConnection(stringBuilder.ConnectionString))
                {
                    try
                    {
                        connection.Open();

                        DbCommand command = connection.CreateCommand();

                        command.CommandText =
                            "ALTER DATABASE " + quoteName(DatabaseName) + " SET OFFLINE WITH ROLLBACK IMMEDIATE";
                        command.ExecuteNonQuery();

                        command.CommandText = "ALTER DATABASE " + quoteName(DatabaseName) + " SET ONLINE";
                        command.ExecuteNonQuery();

                        command.CommandText =
                            "DROP DATABASE " + quoteName(DatabaseName);
                        command.ExecuteNonQuery();

                        connection.Close();
                    }
                    catch (DbException e)
                    {
                        throw new HeurekaDBErrorException("Error while dropping database.", e);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the whole script as one batch on the target database, so it cannot contain
        /// client-side separators such as GO; nothing happens when the database does not exist.
        /// </summary>
        public override void CreateDatabaseStructure(string script)
        {
            if (!Exists())
            {
                return;
            }
            using (SqlConnection connection = new SqlConnection(_decryptedConnectionString))
            {
                try
                {
                    connection.Open();
                    DbCommand command = new SqlCommand(script, connection);
                    command.CommandType = CommandType.Text;
                    command.ExecuteNonQuery();
                    connection.Close();
                }
                catch (DbException e)
                {
                    throw new HeurekaDBErrorException("Error while executing script.", e);
                }
            }
        }

        /// <summary>
        /// Bulk copies each DataTable into the server table of the same name, one table after
        /// another over a single table-locked connection; nothing happens when the database does
        /// not exist.
        /// </summary>
        public override void InsertData(DataSet dataSet)
        {
            if (Exists())
            {
                using (SqlConnection connection = new SqlConnection(_decryptedConnectionString))
                {
                    // Holds the last column whose mapping was added, which the error message
                    // reports.
                    string columnName = "";

                    try
                    {
                        connection.Open();
                        using (SqlBulkCopy sqlCopy =
                            new SqlBulkCopy(connection,
                                            SqlBulkCopyOptions.TableLock, null))
                        {
                            sqlCopy.BatchSize = 10000;
                            // The timeout applies to each WriteToServer call, so each table gets
                            // up to 30 minutes.
                            sqlCopy.BulkCopyTimeout = 1800;// 30min timeout 

                            foreach (DataTable table in dataSet.Tables)
                            {
                                // Cleared for each table so mappings from the previous table do
                                // not carry over.
                                sqlCopy.ColumnMappings.Clear();
                                foreach (DataColumn col in table.Columns)
                                {
                                    columnName = col.ColumnName;
                                    string colname = col.ColumnName;
                                    // Columns are matched by identical names, so order need not
                                    // match, but every DataTable column must exist in the
                                    // destination table.
                                    sqlCopy.ColumnMappings.Add(colname, colname);
                                }
                                sqlCopy.DestinationTableName = table.TableName;

                                sqlCopy.WriteToServer(table);
                            }
                        }
                        connection.Close();
                    }
                    catch (Exception e)
                    {
                        // Every exception type is wrapped here, not only DbException.
                        throw new HeurekaDBErrorException("Error while inserting data to database. Column: " + columnName, e);
                    }
                }
            }
        }

        /// <summary>
        /// With only a name and value, sp_addextendedproperty attaches the property to the current
        /// database, which is the one in the connection string; adding a name that already exists
        /// raises a server error, which is wrapped.
        /// </summary>
        public override void AddExtendedPropertyToDatabase(string name, string value)
        {
            if (Exists())
            {
                SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(_decryptedConnectionString);
                using (SqlConnection connection = new SqlConnection(stringBuilder.ConnectionString))
                {
                    try
                    {
                        connection.Open();

                        // BuildCommandTextNoParameter binds the command to connectionObject, so it
                        // is rebound to the local connection before it runs.
                        var cmd = (SqlCommand)BuildCommandTextNoParameter(
                            "exec sp_addextendedproperty @name = @propertyName, @value = @propertyValue"
                            );
                        cmd.Parameters.AddWithValue("@propertyName", name ?? "");
                        // The value is sent as varchar; null name or value becomes an empty
                        // string.
                        cmd.Parameters.Add("@propertyValue", SqlDbType.VarChar).Value = value ?? "";
                        cmd.Connection = connection;

                        cmd.ExecuteNonQuery();
                        connection.Close();
                    }
                    catch (DbException e)
                    {
                        throw new HeurekaDBErrorException("Extended property could not be added to database.", e);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the string, applies the optional timeout to _decryptedConnectionString only, and
        /// builds the display name: Data Source=.;Initial Catalog=Sales gives \\localhost\Sales.
        /// </summary>
        internal DBSql(string connectionString, int? timeout = null)
            : base(connectionString)
        {
            _invalidPassword = false;
            SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(connectionString);

            if (timeout != null)
            {
                stringBuilder.ConnectTimeout = timeout.Value;
            }

            string server = stringBuilder.DataSource;
            string database = stringBuilder.InitialCatalog;
            if (server == ".")
            {
                server = "localhost";
            }
            SetDatabaseName(database);
            SetName(@"\\" + server + @"\" + database);

            // Get the correct password
            if (!stringBuilder.IntegratedSecurity)
            {
                try
                {
                    // The provider name MsSql is passed as the second argument, matching the
                    // BuildConnectionString overloads that encrypt.
                    string decryptedPassword = CryptoProvider.DecryptString(stringBuilder.Password, DbProvider.MsSql.ToString());
                    stringBuilder.Password = decryptedPassword;
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    _invalidPassword = true;
                    // The password is blanked so the connection string can still be built;
                    // IsConnectionValid reports the failure through _invalidPassword.
                    stringBuilder.Password = "";
                }
            }
            _decryptedConnectionString = stringBuilder.ConnectionString;
        }

        /// <summary>
        /// Splits a connection string into its parts with the password decrypted. Null or empty
        /// input returns empty strings and trusted true; integrated security returns empty user and
        /// password; a decryption failure gives an empty password instead of an exception. Unlike
        /// the constructor, "." is not mapped to localhost.
        /// </summary>
        internal static void ParseConnectionString(string connectionString,
          out string server, out string database,
          out string user, out string decryptedPassword, out bool trusted)
        {
            database = "";
            server = "";
            user = "";
            decryptedPassword = "";
            trusted = true;

            if (connectionString == null ||
                connectionString.Length == 0)
            {
                return;
            }

            SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(connectionString);
            database = stringBuilder.InitialCatalog;
            server = stringBuilder.DataSource;
            trusted = stringBuilder.IntegratedSecurity;
            if (trusted)
            {
                user = "";
                decryptedPassword = "";
                return;
            }
            user = stringBuilder.UserID;
            string encryptedPassword = stringBuilder.Password;
            try
            {
                decryptedPassword = CryptoProvider.DecryptString(encryptedPassword, DbProvider.MsSql.ToString());
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                decryptedPassword = "";
            }
        }

        /// <summary>
        /// Case-insensitive test: "(localdb)\MSSQLLocalDB" gives 45 and "db01" gives
        /// ConnectionTimeout. A null server throws NullReferenceException.
        /// </summary>
        private static int getTimeout(string server)
        {
            if(!server.ToUpper().Contains("(LOCALDB)"))
            {
                return ConnectionTimeout;
            }

            return 45; // This needs to be a bit longer in the LocalDB-case, since it creates files on the fly. 
        }

        /// <summary>
        /// Server-only integrated-security string, used by BuildConnectionStringLocalDb to reach
        /// the server before the database file exists.
        /// </summary>
        public static string BuildConnectionString(string server)
        {
            return new SqlConnectionStringBuilder
            {
                DataSource = server,
                IntegratedSecurity = true,
                ConnectTimeout = getTimeout(server)
            }.ConnectionString;
        }

        public static string BuildConnectionString(string server, string database)
        {
            return new SqlConnectionStringBuilder
            {
                DataSource = server,
                InitialCatalog = database,
                IntegratedSecurity = true,
                ConnectTimeout = getTimeout(server)
            }.ConnectionString;
        }


        /// <summary>
        /// Builds an integrated-security string for LocalDB. When localDbFile is given but absent
        /// on disk, a database is first created with its data at that path and its log beside it,
        /// so C:\x\app.mdf gets C:\x\app.ldf; any SqlException during creation is ignored and the
        /// string is returned anyway.
        /// </summary>
        public static string BuildConnectionStringLocalDb(string server, string database, string localDbFile)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            sb.DataSource = server;
            // A blank database name leaves InitialCatalog unset.
            if (!string.IsNullOrWhiteSpace(database))
            {
                sb.InitialCatalog = database;
            }
            sb.IntegratedSecurity = true;
            sb.ConnectTimeout = getTimeout(server);
            if (!string.IsNullOrEmpty(localDbFile))
            {
                // Create a new database if it doesn't exist
                if (!File.Exists(localDbFile))
                {
                    try
                    {
                        string ldfFile = Path.ChangeExtension(localDbFile, ".ldf");
                        using (var conn = new SqlConnection(BuildConnectionString(server)))
                        {
                            conn.Open();
                            new SqlCommand(
                                string.Format(@"
                        CREATE DATABASE
                        {0}
                        ON PRIMARY (
                           NAME={1},
                           FILENAME = '{2}'
                        )
                        LOG ON (
                            NAME={3},
                            FILENAME = '{4}'
                        )", quoteName(database), quoteName(database + "_data"), quoteString(localDbFile),
                                quoteName(database + "_log"), quoteString(ldfFile))
                            , conn).ExecuteNonQuery();
                        }
                    }
                    catch (SqlException)
                    {
                        // Means the db already exists...
                    }
                }
                // Set whether the file already existed or was just created.
                sb.AttachDBFilename = localDbFile;
            }
            return sb.ConnectionString;
        }

        /// <summary>
        /// The password is encrypted with the MsSql provider name, the counterpart of the
        /// constructor's decryption, so the result is meant for the DBSql constructor rather than a
        /// plain SqlConnection.
        /// </summary>
        public static string BuildConnectionString(string server, string user, string password)
        {
            return new SqlConnectionStringBuilder
            {
                DataSource = server,
                UserID = user,
                Password = CryptoProvider.EncryptString(password, DbProvider.MsSql.ToString()),
                IntegratedSecurity = false,
                ConnectTimeout = getTimeout(server)
            }.ConnectionString;
        }

        /// <summary>
        /// With encryptPassword false the password is stored verbatim; the DBSql constructor still
        /// runs it through DecryptString unless integrated security is set.
        /// </summary>
        public static string BuildConnectionString(string server, string database, string user, string password, bool encryptPassword = true)
        {
            return new SqlConnectionStringBuilder
            {
                DataSource = server,
                InitialCatalog = database,
                UserID = user,
                Password = encryptPassword ? CryptoProvider.EncryptString(password, DbProvider.MsSql.ToString()) : password,
                IntegratedSecurity = false,
                ConnectTimeout = getTimeout(server)
            }.ConnectionString;
        }

        /// <summary>
        /// Binds the query to the shared connectionObject with a 180-second command timeout and
        /// passes selectOnly as false.
        /// </summary>
        public override DbDataAdapter BuildDbAdapter(IDbTransaction tx, string selectCommand)
        {
            SqlCommand command = new SqlCommand(selectCommand, (SqlConnection)connectionObject);
            command.CommandTimeout = 180;
            return BuildDbAdapter(tx, command, false);
        }

        /// <summary>
        /// Returns a bare adapter only when selectOnly is true and columnToTables is null.
        /// Otherwise DbBuilder generates commands and a table mapping; with selectOnly the write
        /// commands are discarded and only the mapping is added.
        /// </summary>
        public override DbDataAdapter BuildDbAdapter(IDbTransaction tx, IDbCommand selectCommand, bool selectOnly, IDictionary<string, string> columnToTables)
        {
            var sel = (SqlCommand)selectCommand;
            SqlDataAdapter adapter = new SqlDataAdapter(sel);
            if (tx != null)
            {
                // SqlClient requires the command's Transaction to match any pending transaction on
                // its connection, so it is set before the adapter runs.
                sel.Transaction = (SqlTransaction)tx;
            }

            if (selectOnly && columnToTables == null)
            {
                return adapter;
            }

            DbCommand del;
            DbCommand ins;
            DbCommand upd;
            DataTableMapping mp;
            DbBuilder.GenerateCommands(sel, out ins, out upd, out del, out mp, (DbTransaction)tx, columnToTables);

            if (!selectOnly)
            {
                adapter.InsertCommand = (SqlCommand)ins;
                adapter.UpdateCommand = (SqlCommand)upd;
                adapter.DeleteCommand = (SqlCommand)del;
            }

            adapter.TableMappings.Add(mp);
            return adapter;
        }

        public override IDbCommand BuildCommand(IDbTransaction tx, string commandText, params string[] parameters)
        {
            SqlCommand command = new SqlCommand()
            {
                Connection = (SqlConnection)connectionObject,
                CommandText = string.Format(commandText, parameters)
            };

            for (int i = 0; i < parameters.Length; i++)
            {
                command.Parameters.Add(new SqlParameter(parameters[i], SqlDbType.Variant));
            }
            if (tx != null)
            {
                command.Transaction = (SqlTransaction)tx;
            }
            return command;
        }

        /// <summary>
        /// Text command on the shared connection, with no parameters or transaction attached.
        /// </summary>
        public override IDbCommand BuildCommandTextNoParameter(string commandText)
        {
            return new SqlCommand()
            {
                CommandText = commandText,
                CommandType = CommandType.Text,
                Connection = (SqlConnection)connectionObject
            };
        }

        /// <summary>
        /// Same as BuildCommandTextNoParameter but run as a stored procedure, so commandText is the
        /// procedure name.
        /// </summary>
        public override IDbCommand BuildSPCommandNoParameter(string commandText)
        {
            return new SqlCommand()
            {
                CommandText = commandText,
                CommandType = CommandType.StoredProcedure,
                Connection = (SqlConnection)connectionObject
            };
        }

        public override int GetIdentity()
        {
            return Decimal.ToInt32((decimal)CmdGetIdentity.ExecuteScalar());
        }

        /// <summary>
        /// Maps the enum to fn_my_permissions names: SELECT is looked up in the database-scope set,
        /// while ALTER_SETTINGS and CREATE_DATABASE use the server-scope set. DROP always gives
        /// false, and an unknown value throws before any database access. A missing database gives
        /// false.
        /// </summary>
        public override bool UserHasPermission(DBPermission permission)
        {
            string permString;

            switch (permission)
            {
                case DBPermission.SELECT:
                    // nameof yields the member name, which equals the SQL permission name for
                    // these four cases.
                    permString = nameof(DBPermission.SELECT);
                    break;

                case DBPermission.UPDATE:
                    permString = nameof(DBPermission.UPDATE);
                    break;

                case DBPermission.INSERT:
                    permString = nameof(DBPermission.INSERT);
                    break;

                case DBPermission.DELETE:
                    permString = nameof(DBPermission.DELETE);
                    break;

                case DBPermission.ALTER:
                    permString = "ALTER";
                    break;

                case DBPermission.ALTER_SETTINGS:
                    permString = "ALTER SETTINGS";
                    break;
                case DBPermission.CREATE_DATABASE:
                    permString = "CREATE ANY DATABASE";
                    break;

                case DBPermission.DROP:
                    return false;
                default:
                    throw new ArgumentException("Operation not implemented");
            }

            if (!Exists())
            {
                return false;
            }

            if (permission == DBPermission.ALTER_SETTINGS || permission == DBPermission.CREATE_DATABASE)
            {
                return getPermissions().Contains(permString);
            }
            else
            {
                return getPermissions(DatabaseName).Contains(permString);
            }
        }

        /// <summary>
        /// Connects to master and returns the names of all databases on the server in alphabetical
        /// order, leaving out master, model, tempdb and msdb. The password is encrypted by
        /// BuildConnectionString and decrypted again by the DBSql constructor.
        /// </summary>
        public static async Task<IList<string>> GetInstances(string server, bool windowsAuthentication, string username = null, string password = null)
        {
            string connectionString;
            if (windowsAuthentication)
            {
                connectionString = BuildConnectionString(server, database: "master");
            }
            else
            {
                connectionString = BuildConnectionString(server, database: "master", username, password);
            }
            using (DBSql db = new DBSql(connectionString))
            {
                List<string> databases = new List<string>();
                db.Open();
                SqlConnection conn = (SqlConnection)db.Connection;
                var command = new SqlCommand();
                command.Connection = conn;
                // set up a command with the given query and associate
                // this with the current connection
                command.CommandText = "SELECT name FROM sys.databases ORDER BY name";
                using (SqlDataReader dr = await command.ExecuteReaderAsync())
                {
                    // Rows are read synchronously after the asynchronous execute.
                    while (dr.Read())
                    {
                        var databaseName = dr["name"].ToString();
                        if (databaseName != "master" && databaseName != "model" && databaseName != "tempdb" && databaseName != "msdb")
                        {
                            databases.Add(databaseName);
                        }
                    }
                    dr.Close();
                }

                db.Close();
                return databases;
            }
        }

        /// <summary>
        /// Each attach has a matching detach; removal works with a new delegate because delegates
        /// compare by target and method.
        /// </summary>
        protected override void AttachRowUpdatedEventHandler(IDbDataAdapter adapter)
        {
            ((SqlDataAdapter)adapter).RowUpdated += new SqlRowUpdatedEventHandler(DBSql_RowUpdated);
        }

        protected override void AttachRowUpdatingEventHandler(IDbDataAdapter adapter)
        {
            ((SqlDataAdapter)adapter).RowUpdating += new SqlRowUpdatingEventHandler(DBSql_RowUpdating);
        }

        /// <summary>
        /// Removes the handler added by AttachRowUpdatedEventHandler.
        /// </summary>
        protected override void DetachRowUpdatedEventHandler(IDbDataAdapter adapter)
        {
            ((SqlDataAdapter)adapter).RowUpdated -= new SqlRowUpdatedEventHandler(DBSql_RowUpdated);
        }

        protected override void DetachRowUpdatingEventHandler(IDbDataAdapter adapter)
        {
            ((SqlDataAdapter)adapter).RowUpdating -= new SqlRowUpdatingEventHandler(DBSql_RowUpdating);
        }

        /// <summary>
        /// Ignores its argument and uses the decrypted string, and rebuilds CmdGetIdentity on the
        /// new connection so GetIdentity queries the same session.
        /// </summary>
        protected override DbConnection createConnection(string connectionString)
        {
            SqlConnection connection = new SqlConnection(_decryptedConnectionString);
            CmdGetIdentity = new SqlCommand("SELECT @@Identity", connection);
            return connection;
        }

        /// <summary>
        /// Queries the server on every access; null means the database does not exist.
        /// </summary>
        public override IEnumerable<DbFileInfo> FileInfos
        {
            get
            {
                return getFileInfos();
            }
        }

        /// <summary>
        /// Reads sys.database_files by ordinal position: 0 is file_id, 2 type, 5 name, 6
        /// physical_name and 9 size in 8 KB pages. Returns null, not an empty list, when Exists is
        /// false.
        /// </summary>
        private IEnumerable<DbFileInfo> getFileInfos()
        {
            if (Exists())
            {
                List<DbFileInfo> files = new List<DbFileInfo>();
                using (SqlConnection connection = new SqlConnection(_decryptedConnectionString))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "SELECT * FROM sys.database_files";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int id = reader.GetInt32(0);
                            string name = reader.GetString(5);
                            string physicalName = reader.GetString(6);
                            int size = reader.GetInt32(9);
                            DbFileType type = (DbFileType)reader.GetByte(2);

                            files.Add(new DbFileInfo(id, name, physicalName, size, type));
                        }
                    }
                }
                return files;
            }
            return null;
        }

        /// <summary>
        /// Runs only when the database exists and the user holds ALTER; otherwise it returns
        /// silently. It switches to simple recovery, shrinks the file with info.Id and size under
        /// TRUNCATEONLY, then sets the file's MAXSIZE to UNLIMITED. Exceptions are not wrapped.
        /// </summary>
        public override void ShrinkFile(DbFileInfo info, int size)
        {
            if (Exists() && UserHasPermission(DBPermission.ALTER))
            {
                using (SqlConnection connection = new SqlConnection(_decryptedConnectionString))
                {
                    connection.Open();
                    DbCommand command = connection.CreateCommand();
                    command.CommandText = string.Format("ALTER DATABASE {0} SET RECOVERY SIMPLE", quoteName(DatabaseName));
                    command.ExecuteNonQuery();

                    DbCommand command2 = connection.CreateCommand();
                    command2.CommandText = string.Format("DBCC SHRINKFILE({0}, {1}, TRUNCATEONLY)", info.Id, size);
                    command2.ExecuteNonQuery();

                    DbCommand command3 = connection.CreateCommand();
                    command3.CommandText = string.Format("ALTER DATABASE {0} MODIFY FILE(NAME = {1}, MAXSIZE = {2})", quoteName(DatabaseName), quoteName(info.Name), "UNLIMITED");
                    command3.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Needs server-scope ALTER SETTINGS; 'remote query timeout' is a server-wide sp_configure
        /// option, and RECONFIGURE applies the change. Nothing happens when the check fails.
        /// </summary>
        public override void SetQueryTimeout(int seconds)
        {
            if (Exists() && UserHasPermission(DBPermission.ALTER_SETTINGS))
            {
                using (SqlConnection connection = new SqlConnection(_decryptedConnectionString))
                {
                    connection.Open();
                    DbCommand command = connection.CreateCommand();
                    command.CommandText = $"USE {quoteName(DatabaseName)} ; \r\n" +
                    $"EXEC sp_configure 'remote query timeout', {seconds};  \r\n" +
                    "RECONFIGURE ;";
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Assigns values by position up to the shorter of the two lists, then replaces the Variant
        /// type from BuildCommand for common CLR types, so ("abc", 5) gives VarChar and Int. Other
        /// values, such as decimal, bool or null, keep their current type.
        /// </summary>
        public override void SetParams(IDbCommand command, params object[] values)
        {
            for (int i = 0; i < Math.Min(command.Parameters.Count, values.Length); i++)
            {
                var value = values[i];
                ((IDbDataParameter)command.Parameters[i]).Value = value;

                if (command.Parameters[i] is SqlParameter param)
                {
                    if (value is string)
                    {
                        param.SqlDbType = SqlDbType.VarChar;
                    }
                    else if (value is int)
                    {
                        param.SqlDbType = SqlDbType.Int;
                    }
                    else if (value is double)
                    {
                        param.SqlDbType = SqlDbType.Float;
                    }
                    else if (value is float)
                    {
                        param.SqlDbType = SqlDbType.Real;
                    }
                    else if (value is DateTime)
                    {
                        param.SqlDbType = SqlDbType.DateTime;
                    }
                    else if (value is Guid)
                    {
                        param.SqlDbType = SqlDbType.UniqueIdentifier;
                    }
                }
            }
        }

        /// <summary>
        /// With no database, reads SERVER-scope permissions; otherwise switches to that database
        /// with USE in the same batch and reads DATABASE-scope ones. The set collapses duplicate
        /// permission names.
        /// </summary>
        private ISet<string> getPermissions(string database = null)
        {
            // To retrieve instance-level permissions, call the fn_my_permissions function 
            // with a scope of 'SERVER'. If the login to an instance of SQL Server has been granted ALTER ANY LOGIN permission, 
            // all the permissions granted to all logins in SQL Server will be returned.
            //
            // To retrieve the permissions for a database, for example, the current database, call the
            // fn_my_permissions function with a scope of 'DATABASE'. If the user in a database has been granted ALTER ANY USER permission, the permissions granted to all database users will be returned.
            using (SqlConnection connection = new SqlConnection(_decryptedConnectionString))
            {
                connection.Open();
                var command = connection.CreateCommand();
                if (database != null)
                {
                    command.CommandText = "USE " + quoteName(database) + "; ";
                }
                // Appends to the USE prefix when one was set; otherwise the command text starts
                // here.
                command.CommandText += "SELECT permission_name FROM fn_my_permissions(NULL, '" + ((database == null) ? "SERVER" : "DATABASE") + "')";
                SqlDataReader reader = command.ExecuteReader();
                ISet<string> permissions = new HashSet<string>();
                while (reader.Read())
                {
                    permissions.Add((string)reader[0]);
                }
                return permissions;
            }
        }

        /// <summary>
        /// Returns a command with no connection or transaction attached.
        /// </summary>
        public override DbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        /// <summary>
        /// Forwards SqlClient's typed event to the base class handler.
        /// </summary>
        void DBSql_RowUpdated(Object sender, SqlRowUpdatedEventArgs e)
        {
            Adapter_Updated(sender, e);
        }

        /// <summary>
        /// Forwards SqlClient's typed event to the base class handler.
        /// </summary>
        void DBSql_RowUpdating(Object sender, SqlRowUpdatingEventArgs e)
        {
            Adapter_Updating(sender, e);
        }
    }
}
