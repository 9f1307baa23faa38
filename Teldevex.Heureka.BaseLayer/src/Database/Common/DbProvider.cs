/*
 * The database engines the program connects to. Saved settings store the value as an int (see
 * DBInfo), so the order of the members stays.
 */
namespace Teldevex.Heureka.BaseLayer.Database.Common;

public enum DbProvider
{
    Unknown = 0,
    MsSql = 1,
    SQLite = 2,
    PostgreSQL = 3,
}
