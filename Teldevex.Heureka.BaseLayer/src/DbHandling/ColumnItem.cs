/*
 * Renders a table-qualified column reference as a bracketed SQL expression.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public class ColumnItem : ISqlExpression
    {
        #region Private Attributes

        private string _tableName;
        private string _columnName;

        #endregion

        /// <summary>
        /// Null names throw; empty strings are accepted.
        /// </summary>
        public ColumnItem(string tableName, string columnName)
        {
            if (tableName == null)
            {
                throw new ArgumentNullException(nameof(tableName));
            }

            if (columnName == null)
            {
                throw new ArgumentNullException(nameof(columnName));
            }

            _tableName = tableName;
            _columnName = columnName;
        }

        public string GenerateSql()
        {
            // E.g. ("Orders", "Id") yields [Orders].[Id]; the names are inserted exactly as given.
            return $"[{_tableName}].[{_columnName}]";
        }
    }
}
