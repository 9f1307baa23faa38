/*
 * Translates one filter condition into a SQL WHERE fragment over the result tables. The
 * constructor hands itself to the condition, which calls back the visit methods. The left-hand
 * visit stores the column expression and its result properties. The operator and value visits then
 * append text that reads them, so the left-hand visit must come first. Every column reference is
 * written as [table].[column], and the columns of one property are summed. GenerateSql returns the
 * text gathered once construction has finished.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling;

internal class ResultReaderConditionVisitor : IConditionVisitor, ISqlExpression
{
    private readonly ResultReader _resultReader;
    private readonly StringBuilder _sb = new();
    private readonly bool _aggregateRows;

    /// <summary>
    /// Set by VisitLHSExpression and reused by the operator and value visits wherever the left side
    /// is repeated, as in range and multi-value tests.
    /// </summary>
    private string _columnExpression;
    private IList<ResultProperty> _resultProperties;

    internal ResultReaderConditionVisitor(ResultReader resultReader, ConditionProperty property)
    {
        _resultReader = resultReader ?? throw new ArgumentNullException(nameof(resultReader));
        _aggregateRows = false;
        property.Accept(this);
        // SQL comparisons with NULL are never true, so without this clause rows where the column
        // is NULL would drop out of a not-equal or not-in filter; a not-equal 3 condition becomes
        // col <> 3 OR col is NULL.
        if (property.Operator == OperatorType.NotEqual || property.Operator == OperatorType.NotIn)
        {
            _sb.Append(string.Format(" OR {0} is NULL", _columnExpression));
        }
    }

    public void VisitLHSExpression(ConditionLHSExpression expression)
    {
        var aggregateFormula = new StringBuilder();
        if (_aggregateRows)
        {
            aggregateFormula.Append("(SELECT SUM(");
        }

        var tableNames = new HashSet<string>();
        var columnNames = new string[expression.ResultProperties.Count];
        // Each property becomes one bracketed sum of its columns, and the sums fill the
        // placeholders of the expression's format in order, so {0} gets the first property.
        for (var i = 0; i < expression.ResultProperties.Count; i++)
        {
            var resultProperty = expression.ResultProperties[i];
            // A property without columns cannot be expressed in SQL, so it is rejected here
            // instead of leaving an empty placeholder.
            var legalCombinations = _resultReader.GetColumnNames(resultProperty, null, null);
            if (legalCombinations.Count == 0)
                throw new ArgumentException("No columns specified for given property " + resultProperty,
                    nameof(resultProperty));

            var tableName = _resultReader.GetTableName(resultProperty.Property.DeclaringType);
            tableNames.Add(tableName);
            var columnName = buildAdditativeColumnStatement(legalCombinations, tableName);
            columnNames[i] = columnName;
        }

        aggregateFormula.Append(string.Format(expression.SQLFormatExpression, columnNames));
        if (_aggregateRows)
        {
            aggregateFormula.AppendFormat(") FROM ");
            aggregateFormula.Append(string.Join(", ", tableNames));
            aggregateFormula.AppendFormat(" WHERE [{0}].[{2}] = [{1}].[{2}])", _resultReader.MainTable, _resultReader.MainKeyColumn);
        }

        _resultProperties = expression.ResultProperties;
        _columnExpression = aggregateFormula.ToString();
    }

    public void VisitOperator(OperatorType operatorType)
    {
        // In and NotIn fall to the default and append nothing, because VisitDoubleNumericValue and
        // VisitMultipleEnum write the whole comparison, column included. The percentage operators
        // use the plain comparison, and VisitPercentageOf supplies their right-hand side.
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

            default:
                return;
        }
    }

    public void VisitExpressionType(ExpressionType type)
    {
    }

    public void VisitVariableExpression(ResultProperty resultProperty, MathOperator op, object modifier)
    {
        var tableName = _resultReader.GetTableName(resultProperty.Property.DeclaringType);
        var columnNames = _resultReader.GetColumnNames(resultProperty, null, null);
        if (columnNames.Count == 0)
            throw new ArgumentException("No columns specified for given property " + resultProperty, " resultProperty");
        var columnStatement = buildAdditativeColumnStatement(columnNames, tableName);
        _sb.Append(columnStatement);
        // The modifier is appended only with a real operator. Commas become dots, so a value
        // written with a decimal comma, such as 1,5, is written as 1.5 in SQL.
        if (op != MathOperator.Unknown && modifier != null)
        {
            _sb.Append(MathOperatorHelper.ToString(op));
            var modifierVal = modifier.ToString();
            modifierVal = modifierVal.Replace(",", ".");
            _sb.Append(modifierVal);
        }
    }

    public void VisitSingleNumericValue(double value)
    {
        // Invariant culture keeps the decimal point whatever the user's locale, so 0.5 is never
        // written as 0,5.
        _sb.Append(value.ToString(CultureInfo.InvariantCulture));
    }

    public void VisitDoubleNumericValue(OperatorType operatorType, double minValue, double maxValue)
    {
        // Bounds are inclusive for In: min 10 and max 20 give (col >= 10 AND col <= 20). Any other
        // operator gives the exclusion (col < 10 OR col > 20).
        if (operatorType == OperatorType.In)
            _sb
                .Append("(")
                .Append(_columnExpression)
                .Append(" >= ")
                .Append(minValue.ToString(CultureInfo.InvariantCulture))
                .Append(" AND ")
                .Append(_columnExpression)
                .Append(" <= ")
                .Append(maxValue.ToString(CultureInfo.InvariantCulture))
                .Append(")");
        else
            _sb
                .Append("(")
                .Append(_columnExpression)
                .Append(" < ")
                .Append(minValue.ToString(CultureInfo.InvariantCulture))
                .Append(" OR ")
                .Append(_columnExpression)
                .Append(" > ")
                .Append(maxValue.ToString(CultureInfo.InvariantCulture))
                .Append(")");
    }

    public void VisitSingleEnum(object value, bool flagEnum)
    {
        _sb.Append((int)value);
    }

    public void VisitMultipleEnum(OperatorType operatorType, IList<object> values, bool flagEnum)
    {
        // For flag enums the values are added into one bit mask, so values 1 and 4 give 5.
        var sum = values.Sum(v => (int)v);

        if (flagEnum)
        {
            // In matches rows with any selected flag, as in col & 5 > 0. Otherwise the test
            // matches rows with none of those flags, as in col & 5 = 0.
            var op = operatorType == OperatorType.In ? ">" : "=";
            _sb
                .Append(_columnExpression)
                .Append(" & ")
                .Append(sum)
                .Append(op + " 0");
        }
        else
        {
            // Plain enums expand to one test per value: In with 2 and 3 gives col = 2 OR col = 3,
            // and NotIn gives col <> 2 AND col <> 3. An empty list appends nothing.
            if (operatorType == OperatorType.In)
            {
                var first = true;
                foreach (int value in values)
                {
                    if (!first)
                        _sb.Append(" OR ");
                    _sb
                        .Append(_columnExpression)
                        .Append(" = ")
                        .Append(value);

                    first = false;
                }
            }
            else if (operatorType == OperatorType.NotIn)
            {
                var first = true;
                foreach (int value in values)
                {
                    if (!first)
                        _sb.Append(" AND ");
                    _sb
                        .Append(_columnExpression)
                        .Append(" <> ")
                        .Append(value);

                    first = false;
                }
            }
        }
    }

    public void VisitBool(bool value)
    {
        // Booleans are written as integers: true as 1, false as 0.
        _sb.Append(Convert.ToInt32(value));
    }

    public void VisitString(string value)
    {
        // Quotes are doubled so the value stays one SQL string literal, so O'Brien becomes
        // 'O''Brien'. Null gives ''.
        _sb.Append("'").Append(value?.Replace("'", "''")).Append("'");
    }

    public void VisitPercentageOf(OperatorType operatorType, double percentage, IList<object> values)
    {
        // The values must be species group codes, or the cast throws. The new property keeps the
        // first left-hand property and its result type but swaps in these species, so the
        // comparison is against a share of the same variable for that species subset.
        var speciesGroupCollection = values.Cast<SpeciesGroupCode>().ToList();
        var rp = new ResultProperty(_resultProperties[0].Property, _resultProperties[0].TreatmentUnitResultType, speciesGroupCollection);
        var columnNames = _resultReader.GetColumnNames(rp, null, null);
        var tableName = _resultReader.GetTableName(rp.Property.DeclaringType);

        var columnStatement = buildAdditativeColumnStatement(columnNames, tableName);

        // 25 percent becomes 0.25, giving (0.25 * ([T].[a] + [T].[b])).
        _sb.Append(" (").Append((percentage / 100d).ToString(CultureInfo.InvariantCulture).Replace(",", ".")).Append(" * ").Append(columnStatement).Append(")");
    }

    /// <summary>
    /// Joins the columns of one property into a sum: columns a and b of table T give ([T].[a] +
    /// [T].[b]). No columns give an empty string.
    /// </summary>
    private static string buildAdditativeColumnStatement(IList<string> columnNames, string tableName)
    {
        if (columnNames.Count == 0) return string.Empty;

        var columnStatement = new StringBuilder();
        var first = true;
        foreach (var c in columnNames)
        {
            if (first)
            {
                columnStatement.Append("(");
                first = false;
            }
            else
            {
                columnStatement.Append(" + ");
            }

            columnStatement.AppendFormat("[{0}].[{1}]", tableName, c);
        }

        columnStatement.Append(")");
        return columnStatement.ToString();
    }

    public string GenerateSql()
    {
        return _sb.ToString();
    }
}
