/*
 * Builds one JOIN clause of a SELECT statement as text of the form "<join type> JOIN <source> ON
 * <condition>". The public constructors only choose a private join strategy: a named table,
 * optionally aliased, or a nested SelectStatement under an alias. The condition is any
 * ISqlExpression, or a raw string wrapped as a StringSqlExpression. GenerateSql asks the strategy
 * and the condition for their SQL each time it is called, and TableName exposes the name other
 * clauses use to refer to the joined source.
 */
using System;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    /// <summary>
    /// Specification for joined table for use in SELECT statement
    /// </summary>
    public class JoinedTable : ISqlExpression
    {
        #region Private variables

        private SqlJoinType _joinType;
        private ISqlExpression _condition;
        private IJoinStrategy _joinStrategy;

        #endregion

        #region Constructor

        /// <summary>
        /// Every public constructor goes through here. A null strategy or condition throws, so
        /// GenerateSql never dereferences null.
        /// </summary>
        private JoinedTable(IJoinStrategy joinStrategy, SqlJoinType joinType, ISqlExpression condition)
        {
            if (joinStrategy == null)
                throw new ArgumentNullException("joinStrategy");

            if (condition == null)
                throw new ArgumentNullException("condition");

            _joinStrategy = joinStrategy;
            _joinType = joinType;
            _condition = condition;
        }

        /// <summary>
        /// Create new instance of JoinedTable
        /// </summary>
        /// <param name="joinedTable">Name of joined table</param>
        /// <param name="joinType">Type of join</param>
        /// <param name="condition">Condition of join</param>
        public JoinedTable(string joinedTable, SqlJoinType joinType, ISqlExpression condition) :
            this(new TableJoinStrategy(joinedTable), joinType, condition) { }

        /// <summary>
        /// Create new instance of JoinedTable
        /// </summary>
        /// <param name="joinedTable">Name of joined table</param>
        /// <param name="alias">Alias for joined table</param>
        /// <param name="joinType">Type of join</param>
        /// <param name="condition">Condition of join</param>
        public JoinedTable(string joinedTable, string alias, SqlJoinType joinType, ISqlExpression condition) :
            this(new TableJoinStrategy(joinedTable, alias), joinType, condition) { }

        /// <summary>
        /// Create new instance of JoinedTable
        /// </summary>
        /// <param name="joinedTable">Name of joined table</param>
        /// <param name="joinType">Type of join</param>
        /// <param name="condition">Raw sql fragment as condition</param>
        public JoinedTable(string joinedTable, SqlJoinType joinType, string condition) : 
            this(new TableJoinStrategy(joinedTable), joinType, new StringSqlExpression(condition)) { }

        /// <summary>
        /// Create new instance of JoinedTable
        /// </summary>
        /// <param name="selectStatement">Join against select statement</param>
        /// <param name="tableAlias">An alias for the select statement table</param>
        /// <param name="joinType">Type of join</param>
        /// <param name="condition">Condition of join</param>
        public JoinedTable(SelectStatement selectStatement, string tableAlias, SqlJoinType joinType, ISqlExpression condition) :
            this(new SelectJoinStrategy(selectStatement, tableAlias), joinType, condition) { }

        #endregion

        #region Join strategies

        /// <summary>
        /// Hides whether the joined source is a table or a subquery. TableName is what callers get
        /// back through the outer TableName property.
        /// </summary>
        private interface IJoinStrategy : ISqlExpression
        {
            string TableName { get; }
        }

        private class TableJoinStrategy : IJoinStrategy
        {
            public TableJoinStrategy(string joinedTable)
            {
                if (joinedTable == null)
                {
                    throw new ArgumentNullException("joinedTable");
                }
                _joinedTable = joinedTable;
            }
            /// <summary>
            /// A null alias throws, but an empty or whitespace alias is accepted, and GenerateSql
            /// then leaves out the AS part.
            /// </summary>
            public TableJoinStrategy(string joinedTable, string alias)
            {
                if (joinedTable == null)
                {
                    throw new ArgumentNullException("joinedTable");
                }
                if (alias == null)
                {
                    throw new ArgumentNullException("alias");
                }
                _joinedTable = joinedTable;
                _alias = alias;
            }

            #region IJoinStrategy Members

            public string GenerateSql()
            {
                // Example: table Stand with alias s gives [Stand] AS [s]; without an alias it
                // gives [Stand].
                if (!String.IsNullOrWhiteSpace(_alias))
                {
                    return String.Format("[{0}] AS [{1}]", _joinedTable, _alias);
                }
                return String.Format("[{0}]", _joinedTable);
            }

            public string TableName
            {
                get { return _joinedTable; }
            }

            #endregion

            private string _joinedTable;
            private string _alias;
        }

        private class SelectJoinStrategy : IJoinStrategy
        {
            public SelectJoinStrategy(SelectStatement selectStatement, string tableAlias)
            {
                if (selectStatement == null)
                {
                    throw new ArgumentNullException("selectStatement");
                }
                if (tableAlias == null)
                {
                    throw new ArgumentNullException("tableAlias");
                }
                _selectStatement = selectStatement;
                _tableAlias = tableAlias;
            }

            #region IJoinStrategy Members

            /// <summary>
            /// The subquery is rendered by its own GenerateSql and wrapped in parentheses. SQL
            /// Server requires an alias on a derived table, which is why the alias cannot be null.
            /// </summary>
            public string GenerateSql()
            {
                return String.Format("({0}) AS [{1}]", _selectStatement.GenerateSql(), _tableAlias);
            }

            /// <summary>
            /// A subquery has no table name of its own, so its alias is the name used for it.
            /// </summary>
            public string TableName
            {
                get { return _tableAlias; }
            }

            #endregion

            private string _tableAlias;
            private SelectStatement _selectStatement;
        }

        #endregion

        #region ISqlExpression Members

        public string GenerateSql()
        {
            var buf = new StringBuilder();

            // The join type is appended through the enum's ToString, so the enum member names
            // become the SQL join keyword text.
            buf.Append(_joinType).Append(" JOIN ").Append(_joinStrategy.GenerateSql()).Append(" ON ").Append(_condition.GenerateSql());
            return buf.ToString();
        }

        /// <summary>
        /// Gets the name of the joined table
        /// </summary>
        public string TableName
        {
            get { return _joinStrategy.TableName; }
        }

        #endregion

    }
}
