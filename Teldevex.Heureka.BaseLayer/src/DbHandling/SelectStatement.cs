/*
 * Builds the text of a SQL SELECT from parts gathered by the Add methods, then GenerateSql writes
 * them in a fixed clause order: select list, FROM, joins, complex join text, WHERE, GROUP BY,
 * HAVING, ORDER BY. Search and global conditions are each kept as groups: items inside a group are
 * joined with AND, and the groups are joined with OR. The global block is joined to the search
 * block with AND. The shared helper addExpressions writes a clause keyword only when its list has
 * items, so unused clauses are left out. Table names are wrapped in square brackets, and
 * expression text is inserted as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.DbHandling {
	public class SelectStatement {
		private bool _distinct;
		private string _fromTableName;
		/// <summary>
		/// Keyed by JoinedTable.TableName; AddJoin keeps the first join for a name and ignores
		/// later ones with the same name.
		/// </summary>
		private Dictionary<string, JoinedTable> _joinedTables;
		private string _complexJoin;
		private List<ISqlExpression> _selectItems;
		private List<ISqlExpression> _groupByItems;
		/// <summary>
		/// Each inner list is one AND group, and GenerateSql joins the groups with OR; new
		/// conditions are always added to the last group.
		/// </summary>
		private IList<IList<ISqlExpression>> _searchConditions;
		/// <summary>
		/// Grouped the same way as the search conditions, written after them and joined to them
		/// with AND.
		/// </summary>
		private IList<IList<ISqlExpression>> _globalConditions;
		private List<ISqlExpression> _orderByItems;
		/// <summary>
		/// Written as the HAVING clause, with each item in parentheses and the items joined by AND.
		/// </summary>
		private List<ISqlExpression> _aggregateConditions;

		public SelectStatement(string tableName) : this(tableName, false) {
		}

		public SelectStatement(string tableName, bool distinct) {
			_fromTableName = tableName;
			_distinct = distinct;
			_joinedTables = new Dictionary<string, JoinedTable>();
			_selectItems = new List<ISqlExpression>();
			_groupByItems = new List<ISqlExpression>();
			_searchConditions = new List<IList<ISqlExpression>>();
			_globalConditions = new List<IList<ISqlExpression>>();
			_orderByItems = new List<ISqlExpression>();
			_aggregateConditions = new List<ISqlExpression>();
		}

		public string FromTable {
			get {
				return _fromTableName;
			}
			set {
				_fromTableName = value;
			}
		}

		public bool Distinct {
			get {
				return _distinct;
			}
			set {
				_distinct = value;
			}
		}

		/// <summary>
		/// Null or empty text clears any earlier complex join; otherwise the text replaces it and
		/// is written on its own line after the joined tables.
		/// </summary>
		public void AddComplexJoin(string complexJoin) {
			if (String.IsNullOrEmpty(complexJoin)) {
				_complexJoin = "";
				return;
			}

			_complexJoin = complexJoin;
		}

		public void AddSelectItem(ISqlExpression item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			_selectItems.Add(item);
		}

		public void AddSelectItem(string item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			_selectItems.Add(new StringSqlExpression(item));
		}

		public void AddGroupByItem(ISqlExpression item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			_groupByItems.Add(item);
		}

		public void AddHavingItem(ISqlExpression item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			_aggregateConditions.Add(item);
		}

		public void AddOrderByItem(ISqlExpression item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			_orderByItems.Add(item);
		}

		public void AddOrderByItem(string item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			_orderByItems.Add(new StringSqlExpression(item));
		}

		/// <summary>
		/// The first call creates the first group; after BreakSearchConditionWithOrSeparator, later
		/// conditions go into the new group.
		/// </summary>
		public void AddSearchCondition(ISqlExpression condition) {
			if (_searchConditions.Count == 0) {
				_searchConditions.Add(new List<ISqlExpression>());
			}

			if (condition == null) {
				throw new ArgumentNullException("condition");
			}

			_searchConditions[_searchConditions.Count - 1].Add(condition);
		}

		/// <summary>
		/// A new group is opened only when the last group has items, so repeated calls, or a call
		/// made before any condition, add no empty group.
		/// </summary>
		public void BreakSearchConditionWithOrSeparator() {
			if (_searchConditions.Count > 0) {
				if (_searchConditions[_searchConditions.Count - 1].Count > 0) {
					_searchConditions.Add(new List<ISqlExpression>());
				}
			}
		}

		/// <summary>
		/// Works the same way as AddSearchCondition, but on the global condition groups.
		/// </summary>
		public void AddGlobalCondition(ISqlExpression condition) {
			if (_globalConditions.Count == 0) {
				_globalConditions.Add(new List<ISqlExpression>());
			}

			if (condition == null) {
				throw new ArgumentNullException("condition");
			}

			_globalConditions[_globalConditions.Count - 1].Add(condition);
		}

		public void BreakGlobalConditionWithOrSeparator() {
			if (_globalConditions.Count > 0) {
				if (_globalConditions[_globalConditions.Count - 1].Count > 0) {
					_globalConditions.Add(new List<ISqlExpression>());
				}
			}
		}

		public void AddJoin(JoinedTable join) {
			if (join == null) {
				throw new ArgumentNullException("join");
			}

			if (!ContainsJoin(join.TableName)) {
				_joinedTables.Add(join.TableName, join);
			}
		}

		public bool ContainsJoin(string tableName) {
			return _joinedTables.ContainsKey(tableName);
		}

		public void ClearOrderBy() {
			_orderByItems.Clear();
		}

		/// <summary>
		/// Example: search groups [[a, b], [c]] produce WHERE ( ((a) AND (b)) OR ((c)) ), and one
		/// global condition g then adds AND (((g))).
		/// </summary>
		public string GenerateSql() {
			StringBuilder sqlBuilder = new StringBuilder();

			sqlBuilder.Append("SELECT ");

			if (_distinct) {
				sqlBuilder.Append("DISTINCT ");
			}
			sqlBuilder.AppendLine();
			//Select items
			if (!addExpressions(sqlBuilder, null, ",", false, _selectItems))
				sqlBuilder.Append("\t[").Append(_fromTableName).Append("].*").AppendLine();

			//From table
			sqlBuilder.Append("FROM [").Append(_fromTableName).Append("]");

			//Joined tables
			foreach (JoinedTable t in _joinedTables.Values) {
				sqlBuilder.Append("\t").Append(t.GenerateSql()).AppendLine();
			}
			sqlBuilder.AppendLine();
			if (!String.IsNullOrEmpty(_complexJoin)) {
				sqlBuilder.AppendLine(_complexJoin);
			}
			sqlBuilder.AppendLine();
			// Search conditions
			bool firstSearchConditionList = true;
			foreach (IList<ISqlExpression> conditions in _searchConditions) {
				// OR is written only before a group that has items, so an empty last group leaves
				// no OR hanging at the end.
				if (!firstSearchConditionList && conditions.Count > 0) {
					sqlBuilder.AppendLine(" OR ");
				}

				// Only the first group gets the "WHERE (" prefix; the matching closing parenthesis
				// is added after the loop.
				addExpressions(sqlBuilder, firstSearchConditionList ? "WHERE (" : string.Empty, "AND", true, conditions);
				firstSearchConditionList = false;
			}

			if (!firstSearchConditionList)
				sqlBuilder.Append(")");



			// Global condition

			bool firstSearchConditionToUse = firstSearchConditionList;
			bool firstGlobalConditionList = true;
			if (_globalConditions.Count > 0) {
				if (_globalConditions.Any(list => list.Count > 0)) {
					// When search conditions were already written, the global block is wrapped in
					// "AND ( ... )"; otherwise the first global group opens the WHERE itself.
					if (!firstSearchConditionList) {
						sqlBuilder.Append(" AND (");
					}
					foreach (IList<ISqlExpression> conditions in _globalConditions) {
						if (!firstGlobalConditionList && conditions.Count > 0) {
							sqlBuilder.AppendLine(" OR ");
						}

						addExpressions(sqlBuilder, (firstGlobalConditionList && firstSearchConditionToUse) ? "WHERE (" : string.Empty, "AND", true, conditions);
						firstSearchConditionToUse = false;
						firstGlobalConditionList = false;
					}

					if (!firstGlobalConditionList)
						sqlBuilder.Append(")");
				}
			}



			//Group bys
			addExpressions(sqlBuilder, "GROUP BY", ",", false, _groupByItems);

			//Aggregates
			addExpressions(sqlBuilder, "HAVING", "AND", true, _aggregateConditions);

			//Order bys
			addExpressions(sqlBuilder, "ORDER BY", ",", false, _orderByItems);

			return sqlBuilder.ToString();
		}

		/// <summary>
		/// Writes the leading keyword only when the list has items, then the items with the
		/// separator between them; with useParenthesis, each item and the whole list are put in
		/// parentheses. Returns whether anything was written, which GenerateSql uses to fall back
		/// to [table].* when the select list is empty.
		/// </summary>
		private static bool addExpressions(StringBuilder sb, string sqlForFirstExpression,
			string separator, bool useParenthesis, IList<ISqlExpression> expressions) {
			bool first = true;
			foreach (ISqlExpression expression in expressions) {
				if (first) {
					if (!String.IsNullOrEmpty(sqlForFirstExpression)) {
						sb.Append(sqlForFirstExpression).AppendLine();
					}
					if (useParenthesis) {
						sb.Append("(");
					}
					first = false;
				} else {
					sb.Append(" " + separator + " ").AppendLine();
				}

				if (useParenthesis) sb.Append("(");
				sb.Append(expression.GenerateSql());
				if (useParenthesis) sb.Append(")");
			}

			if (!first) {
				if (useParenthesis) {
					sb.Append(")");
				}
				sb.AppendLine();
			}

			return !first;
		}

		public override string ToString() {
			return GenerateSql();
		}

		/// <summary>
		/// Builds a new list of the joined table names on each call, so changing that list does not
		/// change the statement.
		/// </summary>
		public List<string> JoinedTables {
			get {
				List<string> list = new List<string>();
				foreach (string key in _joinedTables.Keys) {
					list.Add(key);
				}
				return list;
			}
		}
	}
}
