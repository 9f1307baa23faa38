/*
 * Maps a table name and current column name to a list of legacy column names.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public interface IDbObjectLegacyNameLookup
    {
        List<string> LookupLegacyColumnNames(string tableName, string currentColumnName);
    }
}
