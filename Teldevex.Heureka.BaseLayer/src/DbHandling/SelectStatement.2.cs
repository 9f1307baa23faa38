using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
	/// <summary>
	/// Represents an SQL select statement.
	/// </summary>
	public class SelectStatement
	{
		/// <summary>
		/// Statement state is only collected here; nothing is turned into SQL until GenerateSql is
		/// called.
		/// </summary>
		private bool					_distinct;
		private string					_fromTableName;
		private Dictionary<string, JoinedTable>		_joinedTables;
		private string _complexJoin;
		private List<ISqlExpression>			_selectItems;
		private List<ISqlExpression>			_groupByItems;
		private IList<IList<ISqlExpression>>				_searchConditions;
		private IList<IList<ISqlExpression>> _globalConditions;
		private List<ISqlExpression>			_orderByItems;
		private List<ISqlExpression>			_aggregateConditions;

		/// <summary>
		/// Creates a new <see cref="SelectStatement"/>.
		/// </summary>
		/// <param name="tableName"></param>
		public SelectStatement( string tableName ) : this( tableName, false )
		{
		}

		/// <summary>
		/// Creates a new <see cref="SelectStatement"/>.
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="distinct"></param>
		public SelectStatement( string tableName, bool distinct )
		{
			_fromTableName		= tableName;
			_distinct			= distinct;
			_joinedTables		= new Dictionary<string, JoinedTable>();
			_selectItems		= new List<ISqlExpression>();
			_groupByItems		= new List<ISqlExpression>();
			_searchConditions	= new List<IList<ISqlExpression>>();
			_globalConditions = new List<IList<ISqlExpression>>();
			_orderByItems		= new List<ISqlExpression>();
			_aggregateConditions= new List<ISqlExpression>();
		}

		/// <summary>
		/// Gets the table name of the SELECT statement.
		/// </summary>
		public string FromTable
		{
			get { return _fromTableName; }
			set { _fromTableName = value; }
		}

		/// <summary>
		/// Indicates is the generated SELECT statement is decorated with DISTINCT.
		/// </summary>
		public bool Distinct
		{
			get { return _distinct; } 
			set { _distinct = value; }
		}

		/// <summary>
		/// Adds a complex join.
		/// </summary>
		/// <param name="complexJoin"></param>
		public void AddComplexJoin(string complexJoin) {
			// Only one complex join is kept. A later call replaces it, and null or empty removes
			// it.
			if (string.IsNullOrEmpty(complexJoin)) {
				_complexJoin = "";
				return;
			}
			_complexJoin = complexJoin;
		}
		/// <summary>
		/// Adds an item to be selected in this SELECT statement.
		/// </summary>
		/// <param name="item"></param>
		public void AddSelectItem(ISqlExpression item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			_selectItems.Add(item);
		}

		/// <summary>
		/// Adds an item to be selected in this SELECT statement.
		/// </summary>
		/// <param name="item"></param>
		public void AddSelectItem(string item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			_selectItems.Add( new StringSqlExpression( item ) );
		}

		/// <summary>
		/// Adds a group by statement to this SELECT statement.
		/// </summary>
		/// <param name="item"></param>
		public void AddGroupByItem(ISqlExpression item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			_groupByItems.Add(item);
		}

		/// <summary>
		/// Adds a having statement to this SELECT statement.
		/// </summary>
		/// <param name="item"></param>
		public void AddHavingItem(ISqlExpression item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			_aggregateConditions.Add(item);
		}

		/// <summary>
		/// Adds an order by item to this SELECT statement.
		/// </summary>
		/// <param name="item"></param>
		public void AddOrderByItem(ISqlExpression item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			_orderByItems.Add(item);
		}

		/// <summary>
		/// Adds an order by item to this SELECT statement.
		/// </summary>
		/// <param name="item"></param>
		public void AddOrderByItem(string item) {
			if (item == null)
				throw new ArgumentNullException("item");

			_orderByItems.Add(new StringSqlExpression(item));
		}

		/// <summary>
		/// Adds a search condition to this SELECT statement.
		/// </summary>
		/// <param name="condition"></param>
		public void AddSearchCondition(ISqlExpression condition)
		{
			// The first OR branch is created on demand, and conditions always go into the last
			// branch.
			if (_searchConditions.Count == 0)
				_searchConditions.Add(new List<ISqlExpression>());
			if (condition == null)
				throw new ArgumentNullException("condition");

			_searchConditions[_searchConditions.Count - 1].Add(condition);
		}

		/// <summary>
		/// Puts the next SearchCondition in parenthesis with an OR operator
		/// </summary>
		public void BreakSearchConditionWithOrSeparator() {
			// Starts a new OR branch only when the current one holds conditions, so repeated
			// breaks, or a break before any condition, add no empty branch.
			if (_searchConditions.Count > 0 && _searchConditions[_searchConditions.Count - 1].Count > 0)
				_searchConditions.Add(new List<ISqlExpression>());
		}

		/// <summary>
		/// Puts the next GlobalCondition in parenthesis with an OR operator
		/// </summary>
		public void BreakGlobalConditionWithOrSeparator() {
			if (_globalConditions.Count > 0 && _globalConditions[_globalConditions.Count - 1].Count > 0)
				_globalConditions.Add(new List<ISqlExpression>());
		}

		/// <summary>
		/// Adds a global search condition to this SELECT statement. NOTE. Must only be used for conditions that refers to 
		/// tables used in the query directly - otherwise the wrong results will be provided.
		/// </summary>
		/// <param name="condition"></param>
		public void AddGlobalCondition(ISqlExpression condition)
		{
			if (_globalConditions.Count == 0)
				_globalConditions.Add(new List<ISqlExpression>());
			if (condition == null)
				throw new ArgumentNullException("condition");

			_globalConditions[_globalConditions.Count - 1].Add(condition);
		}

		/// <summary>
		/// Adds a join to map a resultset from this SELECT.
		/// </summary>
		/// <param name="join"></param>
		public void AddJoin(JoinedTable join)
		{
			if (join == null)
				throw new ArgumentNullException("join");

			// A second join to the same table name is ignored, so the first one added wins. The
			// lookup uses the dictionary's default case-sensitive comparer.
			if (!ContainsJoin(join.TableName))
				_joinedTables.Add(join.TableName, join);
		}

		/// <summary>
		/// Returns true if this statement has a join added to the table specified in the
		/// parameter.
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public bool ContainsJoin(string tableName)
		{
			return _joinedTables.ContainsKey(tableName);
		}

		/// <summary>
		/// Clears all order by items so we can use a List as input to the sql generator.
		/// </summary>
		public void ClearOrderBy()
		{
			_orderByItems.Clear();
		}

		/// <summary>
		/// Generates the sql for this select statement.
		/// </summary>
		/// <returns></returns>
		public string GenerateSql()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("SELECT ");
			if (_distinct)
				sb.Append("DISTINCT ");
			sb.AppendLine();

			// Without select items every column of the FROM table is selected, e.g. "[T].*".
			if (!addExpressions(sb, null, ",", false, _selectItems))
				sb.Append("\t[").Append(_fromTableName).Append("].*").AppendLine();

			// Joins are appended after a tab with no keyword of their own, so each JoinedTable's
			// SQL has to carry its JOIN keyword.
			sb.Append("FROM [").Append(_fromTableName).Append("]");
			foreach (JoinedTable join in _joinedTables.Values)
				sb.Append("\t").Append(join.GenerateSql()).AppendLine();

			sb.AppendLine();
			// The complex join text is copied verbatim after the regular joins and before the
			// WHERE clause.
			if (!string.IsNullOrEmpty(_complexJoin))
				sb.AppendLine(_complexJoin);
			sb.AppendLine();
			bool first = true;
			// Each inner list is one OR branch whose items are joined with AND. Branches [a, b]
			// and [c] give: WHERE ( ((a) AND (b)) OR ((c)) ). An empty branch writes neither text
			// nor OR.
			foreach (IList<ISqlExpression> conditions in _searchConditions) {
				if (!first && conditions.Count > 0)
					sb.AppendLine(" OR ");
				addExpressions(sb, first ? "WHERE (" : string.Empty, "AND", true, conditions);
				first = false;
			}

			if (!first)
				sb.Append(")");

			bool globalFirst = true;
			// Global branches are ORed among themselves, and the whole block is ANDed with the
			// search block: WHERE (...) AND ( ((g1)) OR ((g2)) ). With no search branches, the
			// first global branch opens the WHERE itself.
			if (_globalConditions.Count > 0 && _globalConditions.Any(list => list.Count > 0)) {
				if (!first)
					sb.Append(" AND (");
				foreach (IList<ISqlExpression> conditions in _globalConditions) {
					if (!globalFirst && conditions.Count > 0)
						sb.AppendLine(" OR ");
					addExpressions(sb, globalFirst && first ? "WHERE (" : string.Empty, "AND", true, conditions);
					first = false;
					globalFirst = false;
				}
				if (!globalFirst)
					sb.Append(")");
			}

			// The order follows SQL grammar: GROUP BY, then HAVING, then ORDER BY. Each clause is
			// left out when its list is empty.
			addExpressions(sb, "GROUP BY", ",", false, _groupByItems);
			addExpressions(sb, "HAVING", "AND", true, _aggregateConditions);
			addExpressions(sb, "ORDER BY", ",", false, _orderByItems);
			return sb.ToString();
		}

		/// <summary>
		/// Writes the keyword only before the first expression, so an empty list writes nothing and
		/// returns false. With useParenthesis each item and the whole list are wrapped, e.g. (a)
		/// AND (b) becomes ((a) AND (b)), so an OR inside one item cannot bind to its neighbours.
		/// </summary>
		private static bool addExpressions(StringBuilder sb, string sqlForFirstExpression,
			string separator, bool useParenthesis, IList<ISqlExpression> expressions)
		{
			bool first = true;
			foreach (ISqlExpression expression in expressions)
			{
				if (first)
				{
					if (!string.IsNullOrEmpty(sqlForFirstExpression))
						sb.Append(sqlForFirstExpression).AppendLine();
					if (useParenthesis)
						sb.Append("(");
					first = false;
				}
				else
				{
					sb.Append(" " + separator + " ").AppendLine();
				}

				if (useParenthesis)
					sb.Append("(");

				sb.Append(expression.GenerateSql());

				if (useParenthesis)
					sb.Append(")");
			}
			if (!first)
			{
				if (useParenthesis)
					sb.Append(")");
				sb.AppendLine();
			}
			return !first;
		}

		/// <summary>
		/// Generates the sql for this select statement.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return GenerateSql();
		}

		/// <summary>
		/// Gets a list of the tables joined into this SELECT statement.
		/// </summary>
		public List<string> JoinedTables {
			// Returns a new list, so changing it does not change the statement's joins.
			get {
				List<string> ret = new List<string>();
				foreach (string key in _joinedTables.Keys)
					ret.Add(key);
				return ret;
			}
		}
	}
}
