/*
 * The display name of a database engine, as DBInfo shows it before the server and database.
 */
namespace Teldevex.Heureka.BaseLayer.Database.Common;

public static class DbProviderExtensions
{
    public static string ToFullString(this DbProvider provider)
    {
        return provider switch
        {
            DbProvider.MsSql => "Microsoft SQL Server",
            DbProvider.SQLite => "SQLite",
            DbProvider.PostgreSQL => "PostgreSQL",
            _ => "Unknown",
        };
    }
}
