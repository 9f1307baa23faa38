/*
 * ConnectionValidator for a SQLite file: the "server" is the folder that holds the file, and the
 * databases are the SQLite files in that folder.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;

public class SqliteConnectionValidator : ConnectionValidator
{
    private static readonly string[] _fileExtensions = [".db", ".sqlite", ".sqlite3"];

    public SqliteConnectionValidator(string connectionString) : base(connectionString)
    {
    }

    public override string DatabaseName => new SqliteConnectionStringBuilder(ConnectionString).DataSource;

    private string folder => Path.GetDirectoryName(Path.GetFullPath(DatabaseName)) ?? string.Empty;

    public override bool Exists() => File.Exists(DatabaseName);

    public override Task<IEnumerable<string>> GetDatabases()
    {
        IEnumerable<string> files = Directory.Exists(folder)
            ? Directory.GetFiles(folder).Where(f => _fileExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase)).ToList()
            : [];
        return Task.FromResult(files);
    }

    /// <summary>
    /// A SQLite file can be created and changed wherever its folder can be written to.
    /// </summary>
    public override bool UserHasPermission(DBPermission permission)
    {
        try
        {
            var probe = Path.Combine(folder, Path.GetRandomFileName());
            File.WriteAllBytes(probe, []);
            File.Delete(probe);
            LastException = null;
            return true;
        }
        catch (Exception exception)
        {
            LastException = exception;
            return false;
        }
    }

    /// <summary>
    /// Opens the file without creating it, so a missing file fails.
    /// </summary>
    protected override DbConnection CreateConnection()
    {
        return new SqliteConnection(new SqliteConnectionStringBuilder(ConnectionString) { Mode = SqliteOpenMode.ReadWrite }.ConnectionString);
    }

    /// <summary>
    /// An in-memory database that succeeds only when the file's folder exists.
    /// </summary>
    protected override DbConnection CreateServerConnection()
    {
        if (!Directory.Exists(folder))
        {
            throw new DirectoryNotFoundException(folder);
        }
        return new SqliteConnection("Data Source=:memory:");
    }

    protected override string TableCountSql => "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name";

    protected override string AllTablesCountSql => "SELECT count(*) FROM sqlite_master WHERE type = 'table'";
}
