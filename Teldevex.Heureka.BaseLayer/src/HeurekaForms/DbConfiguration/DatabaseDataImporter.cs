/*
 * Copies the contents of a bundled SQLite file, either the sample set or the default set, into the
 * database described by a DBInfo, after bringing both schemas up to date. Any exception during the
 * import deletes the target database and comes back as a failure result rather than being thrown.
 * On success the result wraps the target context. The bundled files are looked up in a ForestDB
 * folder beside the application's startup path.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Teldevex.Heureka.BaseLayer.Utilities;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
namespace Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
public static class DatabaseDataImporter
{
    #region *** Constants ***
    private const string STRUCTURE_FILE_NAME = "ForestDBStructure.sql";
    private const string DEFAULT_DATA_FILE_NAME = "ForestDBDefaultData.gzip";
    private const string SAMPLE_DATA_FILE_NAME = "ForestDBSampleData.gzip";
    private const string DEFAULT_DATA_FILE_NAME_SQLITE = "ForestDbDefaultData.db";
    private const string SAMPLE_DATA_FILE_NAME_SQLITE = "ForestDbSampleData.db";
    #endregion

    #region *** Methods ***
    public static async Task<Result<ForestDbContext, Exception>> ImportData(DBInfo dbInfo, bool includeDemoData)
    {
        // The folder is resolved before the try block, so a configuration error from
        // getScriptFolder reaches the caller as an exception instead of as a failure result.
        string path = getScriptFolder();

        string dataFile = includeDemoData ? SAMPLE_DATA_FILE_NAME_SQLITE : DEFAULT_DATA_FILE_NAME_SQLITE;

        string inputFile = Path.Combine(path, dataFile);

        try
        {
            // This check sits inside the try, so a missing bundle also leads to the target
            // database being deleted.
            if(File.Exists(inputFile) == false)
                throw new FileNotFoundException("Could not find import data.");

            await using (var dataSourceDb = ForestDbContextFactory.CreateSqliteContext(inputFile))
            {
                var db = dbInfo.CreateForestContext();
                try
                {
                    // Both the source file and the target are updated first, so the copy runs
                    // between matching schemas.
                    DatabaseMaintenance.UpdateIfNecessary(dataSourceDb);
                    DatabaseMaintenance.UpdateIfNecessary(db);
                    Stopwatch sw = Stopwatch.StartNew();
                    await dataSourceDb.CopyDataTo(db);

                    var success = Result<ForestDbContext, Exception>.Success(db);
            
                    return success;
                }
                catch
                {
                    await db.DisposeAsync();
                    throw;
                }
            }
        }
        catch(Exception importException)
        {
            // Clean up after us - delete the database we may
            // have partially created if anything goes wrong.

            await using (var db = dbInfo.CreateForestContext())
            {
                // A fresh context is opened for the cleanup because the one used for the import
                // has already been disposed by the time the catch runs.
                await db.Database.EnsureDeletedAsync();
            }

            var failureDuringImport = Result<ForestDbContext, Exception>.Failure(importException);
            return failureDuringImport;
        }
    }

    private static string getScriptFolder()
    {
        string? result;
        try
        {
            result = Path.Combine(System.Windows.Forms.Application.StartupPath, "ForestDB");
        }
        catch(InvalidOperationException)
        {
            // The InvalidOperationException is rethrown as a configuration error, so callers see
            // one exception type for a missing startup path.
            throw new HeurekaConfigurationErrorException("Information of path to script files not found. Database cannot be created from this application.");
        }
        return result;
    }
    #endregion
}
