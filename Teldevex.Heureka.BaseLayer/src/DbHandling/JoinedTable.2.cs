/*
 * Builds the SQL text of one JOIN clause from a join type, a joined source and an ON condition.
 * The source is either a bracketed table name with an optional alias or a parenthesized subselect
 * with a required alias; which one is used depends on the constructor called. Both kinds expose
 * TableName, the name by which the joined source is referred to elsewhere in the query. The
 * private constructor rejects a null source or condition, so GenerateSql can rely on both being
 * set.
 */
using System;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
	public class JoinedTable : ISqlExpression
	{
		#region Private variables
		private SqlJoinType _joinType;
		private ISqlExpression _condition;
		private IJoinStrategy _joinStrategy;
		#endregion

		#region Nested classes
		/// <summary>
		/// Lets JoinedTable render and name its source without knowing which kind of source it
		/// holds.
		/// </summary>
		private interface IJoinStrategy : ISqlExpression
		{
			string TableName { get; }
		}

		private class TableJoinStrategy : IJoinStrategy
		{
			#region Private variables
			private string _joinedTable;
			private string _alias;
			#endregion

			public TableJoinStrategy(string joinedTable)
			{
				if (joinedTable == null) throw new ArgumentNullException("joinedTable");
				_joinedTable = joinedTable;
			}

			public TableJoinStrategy(string joinedTable, string alias)
			{
				if (joinedTable == null) throw new ArgumentNullException("joinedTable");
				if (alias == null) throw new ArgumentNullException("alias");
				_joinedTable = joinedTable;
				_alias = alias;
			}

			#region ISqlExpression Members
			public string GenerateSql()
			{
				// Skip AS clause if no alias has been set
				if (!String.IsNullOrWhiteSpace(_alias))
				{
					return String.Format("[{0}] AS [{1}]", _joinedTable, _alias);
				}
				return String.Format("[{0}]", _joinedTable);
			}
			#endregion

			#region IJoinStrategy Members
			public string TableName
			{
				get { return _joinedTable; }
			}
			#endregion
		}

		private class SelectJoinStrategy : IJoinStrategy
		{
			#region Private variables
			private string _tableAlias;
			private SelectStatement _selectStatement; 
			#endregion

			public SelectJoinStrategy(SelectStatement selectStatement, string tableAlias)
			{
				if (selectStatement == null) throw new ArgumentNullException("selectStatement");
				if (tableAlias == null) throw new ArgumentNullException("tableAlias");
				_selectStatement = selectStatement;
				_tableAlias = tableAlias;
			}

			#region ISqlExpression Members
			public string GenerateSql()
			{
				// The subselect's SQL is generated on each call, so later changes to that
				// SelectStatement appear in this join's text.
				return String.Format("({0}) AS [{1}]", _selectStatement.GenerateSql(), _tableAlias);
			}
			#endregion

			#region IJoinStrategy Members
			public string TableName
			{
				// For a subselect the alias is the only name by which the enclosing query can
				// refer to it.
				get { return _tableAlias; }
			}
			#endregion
		} 
		#endregion


		private JoinedTable(IJoinStrategy joinStrategy, SqlJoinType joinType, ISqlExpression condition)
		{
			if (joinStrategy == null) throw new ArgumentNullException("joinStrategy");
			if (condition == null) throw new ArgumentNullException("condition");
			_joinStrategy = joinStrategy;
			_joinType = joinType;
			_condition = condition;
		}

		public JoinedTable(string joinedTable, SqlJoinType joinType, ISqlExpression condition)
			: this(new TableJoinStrategy(joinedTable), joinType, condition)
		{
		}

		public JoinedTable(string joinedTable, string alias, SqlJoinType joinType, ISqlExpression condition) :
			this(new TableJoinStrategy(joinedTable, alias), joinType, condition)
		{
		}

		/// <summary>
		/// The ON condition is given as raw SQL text and wrapped in a StringSqlExpression.
		/// </summary>
		public JoinedTable(string joinedTable, SqlJoinType joinType, string condition)
			: this(new TableJoinStrategy(joinedTable), joinType, new StringSqlExpression(condition))
		{
		}

		public JoinedTable(SelectStatement selectStatement, string tableAlias, SqlJoinType joinType, ISqlExpression condition) :
			this(new SelectJoinStrategy(selectStatement, tableAlias), joinType, condition)
		{
		}

		public string TableName
		{
			get
			{
				return _joinStrategy.TableName;
			}
		}

		#region ISqlExpression Members
		public string GenerateSql()
		{
			StringBuilder sb = new StringBuilder();
			// Appending the enum writes its member name, via ToString, as the join keyword. For
			// example, table Stand with alias s gives "<name> JOIN [Stand] AS [s] ON " followed by
			// the condition's SQL.
			sb.Append(_joinType).Append(" JOIN ").Append(_joinStrategy.GenerateSql()).Append(" ON ").Append(_condition.GenerateSql());
			return sb.ToString();
		} 
		#endregion
	}
}
