/*
 * Translates one ConditionProperty into an SQL condition string for the results tables. The
 * constructor hands itself to property.Accept, whose callbacks append text to one StringBuilder,
 * and GenerateSql returns that text. VisitLHSExpression must run before the operator and value
 * visits, because it stores the column expression and result properties they read. Each result
 * property maps to a sum of its bracket-quoted columns, and values are written as SQL literals
 * with a dot as the decimal separator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Collection;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Reflection;

using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    class ResultReaderConditionVisitor : IConditionVisitor, ISqlExpression {
        private readonly ResultReader _resultReader;
        private readonly StringBuilder _sb;
        private readonly bool _aggregateRows;
        /// <summary>
        /// SQL for the left-hand side, set by VisitLHSExpression and repeated by the operator,
        /// range and list visitors.
        /// </summary>
        private string _columnExpression;
        /// <summary>
        /// Left-hand side properties kept for VisitPercentageOf, which uses only the first one.
        /// </summary>
        private IList<ResultProperty> _resultProperties;

        internal ResultReaderConditionVisitor(ResultReader resultReader, ConditionProperty property)
        {
            if (resultReader == null)
            {
                throw new ArgumentNullException("resultReader");
            }

            _resultReader = resultReader;
            _sb = new StringBuilder();

            Type elementType = HGeneric.ConvertNullableToUnderlyingType(property.PropertyType);
            bool aggregateDefault = elementType == typeof(int) ||
                                    elementType == typeof(double) ||
                                    elementType == typeof(float) ||
                                    elementType == typeof(SpeciesCollection);

            _aggregateRows = false;
            property.Accept(this);
            // SQL comparisons against NULL do not match any row, so negated conditions add an
            // explicit NULL test to keep rows where the value is missing. Example: NotEqual 5 on
            // columns a and b of table T, with a format of {0}, gives ([T].[a] + [T].[b]) <> 5 OR
            // ([T].[a] + [T].[b]) is NULL.
            if (property.Operator == OperatorType.NotEqual || property.Operator == OperatorType.NotIn)
            {
                _sb.Append(string.Format(" OR {0} is NULL", _columnExpression));
            }
        }

        #region IConditionVisitor Members

        public void VisitLHSExpression(ConditionLHSExpression expression)
        {

            StringBuilder tmpSB = new StringBuilder();
            if (_aggregateRows)
            {
                tmpSB.Append("(SELECT SUM(");
            }
            HashSet<string> tables = new HashSet<string>();
            // Builds one column sum per property, and a property with no columns throws
            // ArgumentException. string.Format receives this string array as its argument list, so
            // SQLFormatExpression places the sums by position, e.g. {0} / {1} for two properties.
            string[] tmp = new string[expression.ResultProperties.Count];
            for (int no = 0; no < expression.ResultProperties.Count; no++)
            {
                ResultProperty rp = expression.ResultProperties[no];
                IList<string> columnNames = _resultReader.GetColumnNames(rp, null, null);
                if (columnNames.Count == 0)
                {
                    throw new ArgumentException("No columns specified for given property " + rp, "resultProperty");
                }
                string tableName = _resultReader.GetTableName(rp.Property.DeclaringType);
                tables.Add(tableName);
                string columnName = buildAdditativeColumnStatement(columnNames, tableName);
                tmp[no] = columnName;
            }

            tmpSB.Append(string.Format(expression.SQLFormatExpression, tmp));
            if (_aggregateRows)
            {
                tmpSB.AppendFormat(") FROM ");
                tmpSB.Append(string.Join(", ", tables));
                tmpSB.AppendFormat(" WHERE [{0}].[{2}] = [{1}].[{2}])", _resultReader.MainTable, _resultReader.MainKeyColumn);
            }
            _resultProperties = expression.ResultProperties;
            _columnExpression = tmpSB.ToString();
            
        }

        public void VisitOperator(OperatorType operatorType)
        {
            switch (operatorType)
            {
                case OperatorType.Equal:
                    _sb.Append(_columnExpression).Append(" = ");
                    break;
                case OperatorType.GreaterThan:
                case OperatorType.GreaterThanPercentage:
                    _sb.Append(_columnExpression).Append(" > ");
                    break;
                case OperatorType.GreaterThanOrEqual:
                    _sb.Append(_columnExpression).Append(" >= ");
                    break;
                case OperatorType.LessThan:
                case OperatorType.LessThanPercentage:
                    _sb.Append(_columnExpression).Append(" < ");
                    break;
                case OperatorType.LessThanOrEqual:
                    _sb.Append(_columnExpression).Append(" <= ");
                    break;
                case OperatorType.NotEqual:
                    _sb.Append(_columnExpression).Append(" <> ");
                    break;
                case OperatorType.Like:
                    _sb.Append(_columnExpression).Append(" LIKE ");
                    break;
                case OperatorType.In:
                case OperatorType.NotIn:
                    // In and NotIn write nothing here because their value visitors write complete
                    // comparisons and repeat the column expression themselves.
                    break;
            }
        }

        public void VisitExpressionType(ExpressionType type)
        {

        }

        public void VisitVariableExpression(ResultProperty resultProperty, MathOperator op, object modifier)
        {
            string tableName = _resultReader.GetTableName(resultProperty.Property.DeclaringType);
            IList<string> columnNames = _resultReader.GetColumnNames(resultProperty, null, null);
            if (columnNames.Count == 0)
            {
                throw new ArgumentException("No columns specified for given property " + resultProperty, " resultProperty");
            }

            string columnName = buildAdditativeColumnStatement(columnNames, tableName);
            _sb.Append(columnName);

            // The operator and modifier are appended only when both are given. A modifier whose
            // text uses a comma as decimal separator has it changed to a dot, e.g. 1,5 becomes
            // 1.5.
            if (op != MathOperator.Unknown && modifier != null)
            {
                _sb.Append(MathOperatorHelper.ToString(op));
                string modString = modifier.ToString();

                modString = modString.Replace(",", ".");
                _sb.Append(modString);
            }

        }

        #region Value Visitors
        public void VisitSingleNumericValue(double value)
        {
            // Invariant culture keeps the decimal point a dot whatever the current culture.
            _sb.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        public void VisitDoubleNumericValue(OperatorType operatorType, double minValue, double maxValue)
        {
            // In is an inclusive range, and any other operator selects the outside of the range
            // with the bounds excluded. Example with 10 and 20: (col >= 10 AND col <= 20) for In,
            // and (col < 10 OR col > 20) otherwise.
            if (operatorType == OperatorType.In)
            {
                _sb.Append("(")
                    .Append(_columnExpression)
                    .Append(" >= ")
                    .Append(minValue.ToString(CultureInfo.InvariantCulture))
                    .Append(" AND ")
                    .Append(_columnExpression)
                    .Append(" <= ")
                    .Append(maxValue.ToString(CultureInfo.InvariantCulture))
                    .Append(")");
            }
            else
            {
                _sb.Append("(")
                    .Append(_columnExpression)
                    .Append(" < ")
                    .Append(minValue.ToString(CultureInfo.InvariantCulture))
                    .Append(" OR ")
                    .Append(_columnExpression)
                    .Append(" > ")
                    .Append(maxValue.ToString(CultureInfo.InvariantCulture))
                    .Append(")");
            }
        }

        public void VisitSingleEnum(object value, bool flagEnum)
        {
            // The boxed enum is unboxed to int, so the enum's underlying type has to be int.
            _sb.Append((int)value);
        }

        public void VisitMultipleEnum(OperatorType operatorType, IList<Object> values, bool flagEnum)
        {
            // For flag enums the sum serves as a bit mask, which equals the combined flags only
            // when each value is a distinct single bit. Example with 2 and 4: the mask is 6, so In
            // gives col & 6> 0 (any of the flags set) and NotIn gives col & 6= 0 (none set).
            int sumOfValues = values.Sum(v => (int)v);

            if (flagEnum)
            {
                string op = (operatorType == OperatorType.In) ? ">" : "=";
                _sb.Append(_columnExpression).Append(" & ").Append(sumOfValues).Append(op + " 0");

                return;
            }

            // Plain enums get one comparison per value, joined by OR for In and by AND for NotIn.
            // An empty list appends nothing.
            if (operatorType == OperatorType.In)
            {
                bool first = true;
                foreach (object o in values)
                {
                    if (!first)
                    {
                        _sb.Append(" OR ");
                    }
                    _sb.Append(_columnExpression)
                        .Append(" = ")
                        .Append((int)o);
                    first = false;
                }
            }
            else if (operatorType == OperatorType.NotIn)
            {
                bool first = true;
                foreach (object o in values)
                {
                    if (!first)
                    {
                        _sb.Append(" AND ");
                    }
                    _sb.Append(_columnExpression)
                        .Append(" <> ")
                        .Append((int)o);
                    first = false;
                }

            }
        }

        public void VisitBool(bool value)
        {
            // Booleans are written as 1 or 0.
            _sb.Append(Convert.ToInt32(value));
        }

        public void VisitString(string value)
        {
            // Single quotes are doubled so the value stays a single SQL string literal, and a null
            // value becomes the empty literal ''.
            _sb.Append("'").Append(value == null ? null : value.Replace("'", "''")).Append("'");
        }
        #endregion

        #region ExpressionVisitors

        public void VisitPercentageOf(OperatorType operatorType, double percentage, IList<Object> values)
        {
            // Builds a property like the first left-hand one but limited to the given species
            // groups, and writes the percentage as a fraction times that property's column sum.
            // Example: 25 gives (0.25 * ([T].[x])), so with GreaterThanPercentage the condition
            // means the left side exceeds a quarter of the sum for those groups. Every value must
            // be a SpeciesGroupCode, or Cast throws when ToList enumerates it.
            List<SpeciesGroupCode> speciesGroups = values.Cast<SpeciesGroupCode>().ToList();

            ResultProperty tmpRp = new ResultProperty(_resultProperties[0].Property, _resultProperties[0].TreatmentUnitResultType, speciesGroups);

            IList<string> columnNames = _resultReader.GetColumnNames(tmpRp, null, null);

            string tableName = _resultReader.GetTableName(tmpRp.Property.DeclaringType);
            string columnName = buildAdditativeColumnStatement(columnNames, tableName);


            _sb.Append(" (").Append((percentage / 100.0).ToString(CultureInfo.InvariantCulture).Replace(",", ".")).Append(" * ").Append(columnName).Append(")");
        }

        #endregion

        /// <summary>
        /// Joins each column as [table].[column] with + inside one pair of parentheses, e.g.
        /// columns a and b of T give ([T].[a] + [T].[b]). An empty list gives an empty string.
        /// </summary>
        private static string buildAdditativeColumnStatement(IList<string> columnNames, string tableName) {
            if (columnNames.Count == 0) {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (string columnName in columnNames) {
                if (first) {
                    sb.Append("(");
                    first = false;
                } else {
                    sb.Append(" + ");
                }
                sb.AppendFormat("[{0}].[{1}]", tableName, columnName);
            }
            sb.Append(")");
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// The text is complete once the constructor returns, so this can be called any number of
        /// times.
        /// </summary>
        public string GenerateSql()
        {
            return _sb.ToString();
        }
    }
}
