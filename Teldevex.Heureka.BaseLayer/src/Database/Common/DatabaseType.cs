/*
 * Which of the program's two databases a connection is for: the forest database (the input) or
 * the result database (the simulation output). Saved settings store the value as an int.
 */
namespace Teldevex.Heureka.BaseLayer.Database.Common;

public enum DatabaseType
{
    Unknown = 0,
    ForestDb = 1,
    ResultDb = 2,
}
