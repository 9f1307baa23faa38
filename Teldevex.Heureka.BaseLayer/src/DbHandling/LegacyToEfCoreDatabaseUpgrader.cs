/*
 * Moves an existing SQL Server forest or result database onto the Entity Framework Core migration
 * baseline. The constructor picks the initial migration id and the compressed baseline script for
 * the database type, and loads the script as an ordered list of named SQL statements. DoWork runs
 * all of them inside one transaction, reporting status and polling for cancellation after each
 * one. It then records the initial migration in the EF history table so later migrations start
 * from it. A database that already lists that migration is left untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.BaseLayer.DbHandling;

public class LegacyToEfCoreDatabaseUpgrader : ILongRunningOperation, IBackgroundOperation
{
    public LegacyToEfCoreDatabaseUpgrader(DBInfo dbInfo)
    {
        // Only created SQL Server databases of a known type are accepted; anything else throws
        // before any file is read.
        if (dbInfo.DbType == DatabaseType.Unknown || dbInfo.IsDatabaseCreated == false || dbInfo.Provider != DbProvider.MsSql)
        {
            throw new System.ArgumentException();
        }

        _dbInfo = dbInfo;
        _migration = _dbInfo.DbType == DatabaseType.ForestDb ? INITIAL_FORESTDB_MIGRATION_ID : INITIAL_RESULTDB_MIGRATION_ID;
        string scriptFilename = _dbInfo.DbType == DatabaseType.ForestDb ? BASELINE_FORESTDB_SCRIPT_PATH : BASELINE_RESULTDB_SCRIPT_PATH;

        // getScriptFolder reads _dbInfo.DbType, so it must run after _dbInfo is assigned.
        string scriptPath = Path.Combine(getScriptFolder(), scriptFilename);

        if (!File.Exists(scriptPath))
        {
            throw new FileNotFoundException($"Could not find upgrade script, expected path was " + $"{scriptPath}.");
        }

        _upgradeScripts = ScriptCompressionHelper.LoadFromFile(scriptPath);
        // One big step per script statement, matching the single step reported in each status
        // update in DoWork.
        this.NumberOfBigSteps = _upgradeScripts.Count;
    }
    
    private const string INITIAL_FORESTDB_MIGRATION_ID = "20260413134738_InitialCreate";
    private const string BASELINE_FORESTDB_SCRIPT_PATH = "ForestDbBaselineScript.gzip";
    private const string INITIAL_RESULTDB_MIGRATION_ID = "20260416113706_InitialCreate";
    private const string BASELINE_RESULTDB_SCRIPT_PATH = "ResultDbBaselineScript.gzip";
    
    private readonly DBInfo _dbInfo;
    private readonly string _migration;
    private readonly List<KeyValuePair<string, string>> _upgradeScripts;
    /// <summary>
    /// Holds the last Cancel value returned through a ProgressChanged handler.
    /// </summary>
    private bool _cancelled;
    
    
    public event EventHandler<StatusEventArgs>? StatusChanged;
    public event System.ComponentModel.CancelEventHandler? ProgressChanged;
    public event System.ComponentModel.CancelEventHandler? WorkChanged;

    public int NumberOfBigSteps { get; }
    
    public void DoWork()
    {
        using DbContext context = _dbInfo.CreateContext();

        // Makes DoWork repeatable: once the baseline migration is recorded, another run does
        // nothing.
        if (context.Database.GetAppliedMigrations().Contains(_migration))
        {
            return;
        }

        using IDbContextTransaction transaction = context.Database.BeginTransaction();
        try
        {
            // Run the upgrade script.
            SqlConnection connection = (SqlConnection)context.Database.GetDbConnection();

            // Ensure the connection is open (safe to call if already open)
            if (connection.State != System.Data.ConnectionState.Open)
                connection.Open();
            
            // SqlClient requires a command on a connection with a pending local transaction to
            // carry that transaction, so the command is bound to the EF transaction. The timeout
            // gives each statement up to 120 seconds.
            using SqlCommand command = connection.CreateCommand();
            command.Transaction = (SqlTransaction)context.Database.CurrentTransaction!.GetDbTransaction();
            command.CommandTimeout = (int)TimeSpan.FromMinutes(2.0).TotalSeconds;
            
            // Execute each individual statement
            for (int i = 0; i < _upgradeScripts.Count; i++)
            {
                (string filename, string sql) = _upgradeScripts.ElementAt(i);
                onStatusChanged($"Updating table '{filename}'", 1);
                
                command.CommandText = sql;
                command.ExecuteNonQuery();

                // Cancellation is checked only between statements, so a running statement always
                // finishes before the rollback.
                if (onProgressChanged())
                {
                    throw new OperationCanceledException();
                }
                
            }
            
            // Insert the baseline migration into __EFMigrationsHistory.
            string addBaselineMigrationScript =
$@"IF OBJECT_ID('{HistoryRepository.DefaultTableName}') IS NULL
BEGIN
    CREATE TABLE [{HistoryRepository.DefaultTableName}] (
        [MigrationId] nvarchar(150) NOT NULL,
        [ProductVersion] nvarchar(32) NOT NULL,
        CONSTRAINT [PK_{HistoryRepository.DefaultTableName}] PRIMARY KEY ([MigrationId])
    );
END

IF NOT EXISTS (SELECT 1 FROM [{HistoryRepository.DefaultTableName}] WHERE [MigrationId] = '{_migration}')
BEGIN
    INSERT INTO [{HistoryRepository.DefaultTableName}] ([MigrationId], [ProductVersion])
    VALUES ('{_migration}', '8.0.22');
END";

            // Runs through the context, which uses the transaction opened above, so the history
            // row commits or rolls back together with the baseline statements. The IF guards skip
            // creating the table or inserting the row when they already exist.
            context.Database.ExecuteSqlRaw(addBaselineMigrationScript);
            transaction.Commit();
        }
        catch (OperationCanceledException)
        {
            // A user cancel undoes every statement and returns normally, leaving the database as
            // it was. Any other failure also rolls back but rethrows to the caller.
            transaction.Rollback();
        }
        catch
        {
            transaction.Rollback();
            throw;
        }
    }
    
    /// <summary>
    /// Fire ProgressChanged event from the background thread doing the upgrade,
    /// and return Cancel flag as set from handler.
    /// </summary>
    private bool onProgressChanged()
    {
        // Handlers run on the thread doing the upgrade. They share one CancelEventArgs, so the
        // Cancel value left after all handlers have run decides whether to stop.
        CancelEventArgs ea = new CancelEventArgs();
        ProgressChanged?.Invoke(this, ea);
        return (_cancelled = ea.Cancel);
    }
    
    /// <summary>
    /// Fire StatusChanged event to update user of status of currently running step of upgrade
    /// </summary>
    private void onStatusChanged(string status, int steps)
    {
        StatusChanged?.Invoke(this, new StatusEventArgs(status, steps));
    }

    /// <summary>
    /// Looks for the Script Folders in the base directory. Returns the Path if found, otherwise throws a 
    /// Configuration Error
    /// </summary>
    /// <returns>The path of the ScriptFolder if it exists</returns>
    private string getScriptFolder()
    {
        string databaseName;

        try
        {
            // ForestDb maps to a ForestDB folder and ResultDb to a ResultDB folder under the
            // startup path; any other type throws UnreachableException.
            switch (_dbInfo.DbType)
            {
                case DatabaseType.ForestDb:
                    databaseName = "ForestDB";
                    break;
                case DatabaseType.ResultDb:
                    databaseName = "ResultDB";
                    break;
                default:
                    throw new UnreachableException();
            }

            return System.IO.Path.Combine(Application.StartupPath, databaseName);
        }
        catch (InvalidOperationException)
        {
            // Only an InvalidOperationException is turned into a configuration error; other
            // exceptions pass through unchanged.
            throw new HeurekaConfigurationErrorException("Information of path to script files not found. Database cannot be upgraded from this application.");
        }
    }
}
