/*
 * Compares two values whose types are known only at run time, under an operator that is also
 * chosen at run time. Evaluate handles nulls and In/NotIn lists first, unwraps a one-element
 * collection on the right and turns an enum on one side into its underlying number.
 * compileAndRunComparison then builds and compiles an expression that converts both sides to a
 * shared type before applying the operator.
 */
using System.Collections;
using System.Linq.Expressions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.ConditionEvaluation;

public static class DynamicComparator {
    public static bool Evaluate(object left, object right, OperatorType op) {
        // Any null decides the result directly, so ordered comparisons against a missing value are
        // always false.
        if(left == null || right == null)
            return handleNulls(left, right, op);

        // In and NotIn are checked before the unwrapping below so their right side stays a full
        // list; for other operators a one-element collection such as [42.0] becomes 42.0, while an
        // empty one is left as it is.
        if(op is OperatorType.In or OperatorType.NotIn)
            return handleInOperator(left, right, op);

        // Get the single value out of an Enumerable for matching
        if(right is IEnumerable rl && right is not string)
            right = rl.Cast<object>().SingleOrDefault() ?? right;

        var leftType = left.GetType();
        var rightType = right.GetType();

        // unbox enums to underlying enum type
        if(leftType.IsEnum && !rightType.IsEnum)
            left = Convert.ChangeType(left, Enum.GetUnderlyingType(leftType));
        // Only a one-sided enum is converted, so an enum compared with a number is compared
        // numerically, while two enums keep their own types.
        if(rightType.IsEnum && !leftType.IsEnum)
            right = Convert.ChangeType(right, Enum.GetUnderlyingType(rightType));

        // Compile lambda expression
        return compileAndRunComparison(left, right, op);
    }

    private static bool compileAndRunComparison(object left, object right, OperatorType op) {
        // Every exception below, including the NotSupportedException for an unlisted operator or a
        // conversion the types don't support, is replaced by an Equals(left, right) result for
        // Equal, its negation for NotEqual, and false for any other operator.
        try {
            var leftConst = Expression.Constant(left);
            var rightConst = Expression.Constant(right);

            // Expression comparison nodes require both operands to have the same type, so for an
            // int and a double both sides become double.
            Type commonType = getCommonType(left.GetType(), right.GetType());

            var leftConv = Expression.Convert(leftConst, commonType);
            var rightConv = Expression.Convert(rightConst, commonType);

            Expression comparison = op switch {
                OperatorType.Equal => Expression.Equal(leftConv, rightConv),
                OperatorType.NotEqual => Expression.NotEqual(leftConv, rightConv),
                OperatorType.GreaterThan or OperatorType.GreaterThanPercentage =>
                    Expression.GreaterThan(leftConv, rightConv),
                OperatorType.GreaterThanOrEqual => Expression.GreaterThanOrEqual(leftConv, rightConv),
                OperatorType.LessThan or OperatorType.LessThanPercentage => Expression.LessThan(leftConv, rightConv),
                OperatorType.LessThanOrEqual => Expression.LessThanOrEqual(leftConv, rightConv),
                OperatorType.Like => Expression.Constant(left.ToString()?.Contains(right.ToString()!) ?? false),
                _ => throw new NotSupportedException($"Operator {op} not implemented."),
            };

            return Expression.Lambda<Func<bool>>(comparison).Compile()();
        }
        catch {
            // Fallback if expression building fails
            return op switch {
                OperatorType.Equal => Equals(left, right),
                OperatorType.NotEqual => !Equals(left, right),
                _ => false
            };
        }
    }

    /// <summary>
    /// Identical types are kept. Otherwise double, float and long take precedence in that order,
    /// and any other mix, such as int with decimal or int with short, becomes decimal.
    /// </summary>
    private static Type getCommonType(Type a, Type b) {
        if(a == b)
            return a;
        if(a == typeof(double) || b == typeof(double))
            return typeof(double);
        if(a == typeof(float) || b == typeof(float))
            return typeof(float);
        if(a == typeof(long) || b == typeof(long))
            return typeof(long);
        return typeof(decimal); // fallback
    }

    /// <summary>
    /// Membership reuses Evaluate with Equal on each item, so enum and numeric conversions also
    /// apply to list elements, and 3 is found in [1.0, 3.0]. A right side that is not a collection
    /// gives false for both In and NotIn.
    /// </summary>
    private static bool handleInOperator(object left, object right, OperatorType op) {
        if(right is not IEnumerable inEnumerable)
            return false;

        bool found = false;
        foreach(var item in inEnumerable)
            if(Evaluate(left, item, OperatorType.Equal)) {
                found = true;
                break;
            }

        return op == OperatorType.In ? found : !found;
    }

    private static bool handleNulls(object left, object right, OperatorType op) {
        bool isLeftNull = left == null;
        bool isRightNull = right == null;

        // Two nulls are equal, and NotEqual holds when exactly one side is null; every other
        // operator fails.
        return op switch {
            OperatorType.Equal => isLeftNull && isRightNull,
            OperatorType.NotEqual => !(isLeftNull && isRightNull),
            _ => false
        };
    }
}
