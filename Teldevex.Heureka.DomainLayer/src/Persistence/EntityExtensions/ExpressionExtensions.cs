/*
 * Builds and inspects expression trees used in EF Core queries. And and Or merge two predicates
 * into one lambda, while GetPropertyPath and GetPropertyName read member names out of selectors.
 * ReplaceParameterVisitor lets both combinators rebind each operand's parameter to a single shared
 * one.
 */
using System.Linq.Expressions;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions;

/// <summary>
/// Extensions to make expressions easier to work with
/// </summary>
public static class ExpressionExtensions
{
    /// <summary>
    /// And operator for Linq expressions
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
    {
        // Both operands are rewritten onto this one new parameter. Keeping each body's own
        // parameter would leave the combined lambda referring to a parameter it does not declare,
        // and such a lambda cannot be compiled or translated.
        var param = Expression.Parameter(typeof(T));

        // AndAlso short-circuits, so the right predicate is evaluated only when the left one is
        // true.
        var body = Expression.AndAlso(
            new ReplaceParameterVisitor(left.Parameters[0], param).Visit(left.Body),
            new ReplaceParameterVisitor(right.Parameters[0], param).Visit(right.Body));

        return Expression.Lambda<Func<T, bool>>(body, param);
    }

    /// <summary>
    /// Or operator for Linq expressions
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
    {
        var param = Expression.Parameter(typeof(T));

        var body = Expression.OrElse(
            new ReplaceParameterVisitor(left.Parameters[0], param).Visit(left.Body),
            new ReplaceParameterVisitor(right.Parameters[0], param).Visit(right.Body));

        return Expression.Lambda<Func<T, bool>>(body, param);
    }

    /// <summary>
    /// Get the property path as a string. Used when building include/then include chains for navigational properties load.
    /// </summary>
    /// <param name="expr"></param>
    /// <returns></returns>
    public static string GetPropertyPath(this LambdaExpression expr)
    {
        Expression body = expr.Body;

        // unwrap implicit conversion from value types to object
        if (body is UnaryExpression unary &&
            unary.NodeType == ExpressionType.Convert)
        {
            body = unary.Operand;
        }

        var parts = new List<string>();

        // Walks from the outermost member inward. For x => x.A.B the loop collects B, then A, and
        // stops at the parameter, and the reverse gives "A.B". A body that is not a member access,
        // such as a method call, yields an empty string.
        for (var me = body as MemberExpression;
             me != null;
             me = me.Expression as MemberExpression)
        {
            parts.Add(me.Member.Name);
        }

        parts.Reverse();
        return string.Join(".", parts);
    }

    /// <summary>
    /// Get the property name from an expression, properly handles converts to object and navigational properties that map to the context.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    /// <param name="selector"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static string GetPropertyName<T, TResult>(this Expression<Func<T, TResult>> selector)
    {
        switch (selector.Body)
        {
            case MemberExpression member: return member.Member.Name;
            // Unlike GetPropertyPath, this returns only the last member, so x => x.A.B gives "B".
            // Any unary wrapper over a member is unwrapped, not only Convert.
            case UnaryExpression { Operand: MemberExpression nested } : return nested.Member.Name;
            default: throw new InvalidOperationException("Invalid selector");
        }
    }

    private class ReplaceParameterVisitor(ParameterExpression oldParam, ParameterExpression newParam) : ExpressionVisitor
    {
        /// <summary>
        /// Matches by reference, so parameters of nested lambdas inside the body are left
        /// untouched.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression node) => node == oldParam ? newParam : node;
    }
}
