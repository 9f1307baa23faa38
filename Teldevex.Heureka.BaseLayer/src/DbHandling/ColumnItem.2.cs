/*
 * Renders a table-qualified column reference as bracketed SQL text, for example table Stand and
 * column Id give [Stand].[Id]; both names are required at construction.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
	public class ColumnItem : ISqlExpression
	{
		#region Private variables
		string _tableName;
		string _columnName;
		#endregion

		public ColumnItem(string tableName, string columnName)
		{
			if (tableName == null) throw new ArgumentNullException("tableName");
			if (columnName == null) throw new ArgumentNullException("columnName");
			_tableName = tableName;
			_columnName = columnName;
		}

		public string GenerateSql()
		{
			return string.Format("[{0}].[{1}]", _tableName, _columnName);
		}
	}
}
