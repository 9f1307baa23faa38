/*
 * Declares a lookup that returns earlier column names for a table's current column name.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public interface IDbObjectLegacyNameLookup
    {
        List<string> LookupLegacyColumnNames(string tableName, string currentColumnName);
    }
}
