/*
 * Picks a concrete DBBase through three chained overloads: the DBInfo overload forwards its
 * provider and connection string, SQLite and PostgreSQL go to DBCommon, and MsSql is mapped to the
 * DBType overload, which builds a DBSql.
 */
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;



namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    /// <summary>
    /// Creates database access objects for a configured database type: SQL Server, SQLite and
    /// PostgreSQL; an undefined type throws.
    /// </summary>
    public class DBFactory
    {
        public static DBBase GetDB(DBInfo dbInfo, int? timeout = null)
        {
            return GetDB(dbInfo.Provider, dbInfo.ConnectionString, timeout);
        }

        public static DBBase GetDB(DbProvider provider, string connectionString, int? timeout = null)
        {
            // The timeout is not passed on for these two providers.
            if (provider == DbProvider.SQLite || provider == DbProvider.PostgreSQL)
                return new DBCommon(provider, connectionString);
            // Any other provider than MsSql becomes DBType.Undefined here and so ends in the
            // exception below.
            return GetDB(provider == DbProvider.MsSql ? DBType.SqlServer : DBType.Undefined, connectionString, timeout);
        }

        public static DBBase GetDB(DBType connectionType, string connectionString, int? timeout = null)
        {
            if (connectionType == DBType.SqlServer)
                return new DBSql(connectionString, timeout);
            throw new ArgumentOutOfRangeException("Cannot create new database connection for an undefined type");
        }
    }
}
