/*
 * Visitor contract for walking a condition, with one call per part: the left-hand expression, the
 * operator, the expression type, and a value in its shape (a single number or a range, one or
 * several enums, a bool, a string, a percentage). With no access modifier, the interface is
 * internal to its assembly.
 */
using System.Collections.Generic;
using System.Data.SqlTypes;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	interface IConditionVisitor
	{
    void VisitLHSExpression(ConditionLHSExpression expression);
    void VisitOperator(OperatorType operatorType);
    void VisitSingleNumericValue(double value);
    void VisitDoubleNumericValue(OperatorType operatorType, double minValue, double maxValue);
    void VisitSingleEnum(object value, bool flagEnum);
    void VisitMultipleEnum(OperatorType operatorType, IList<object> values, bool flagEnum);
    void VisitBool(bool value);
    void VisitString(string value);
    void VisitPercentageOf(OperatorType operatorType, double percentage, IList<object> values);
    void VisitExpressionType(ExpressionType type);
    void VisitVariableExpression(ResultProperty property, MathOperator op, object modifier);
	}
}
