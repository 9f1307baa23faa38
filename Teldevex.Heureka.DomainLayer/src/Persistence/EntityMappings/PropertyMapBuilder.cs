/*
 * Collects, for one pair of domain and entity type, which entity column holds each domain
 * property, and for species-keyed properties which column holds each species group's slot.
 * GetEntityExpression gives back the column selector, boxed to object, for a domain property
 * found by reflection; a property that the map does not pair is read from the entity's column named
 * as the result writer names it, where there is one: the property's name, then the species group,
 * then Before for a state result (Volume in VolumeBefore, VolumeCut of pine in VolumeCutPine).
 * The species group is a SpeciesGroupCode, held as its Enum.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;

public class PropertyMapBuilder<TDomain, TEntity>
{
    private readonly Dictionary<(string, Enum?), Expression<Func<TEntity, object>>> _entityExpressions = [];

    /// <summary>
    /// Pairs a domain property with the entity column that stores it.
    /// </summary>
    public PropertyMapBuilder<TDomain, TEntity> Property<TValue>(Expression<Func<TDomain, TValue>> domainProperty, Expression<Func<TEntity, TValue>> entityProperty)
    {
        _entityExpressions[(GetMemberName(domainProperty), null)] = ToObjectExpression(entityProperty);
        return this;
    }

    /// <summary>
    /// Pairs one species group's slot of a species-keyed domain property with the entity column
    /// that stores it.
    /// </summary>
    public PropertyMapBuilder<TDomain, TEntity> SpeciesProperty<TValue, TColumn>(Expression<Func<TDomain, TValue>> domainProperty, Enum species, Expression<Func<TEntity, TColumn>> entityProperty)
    {
        _entityExpressions[(GetMemberName(domainProperty), species)] = ToObjectExpression(entityProperty);
        return this;
    }

    /// <summary>
    /// The column selector for a domain property and species group: the paired one, else the
    /// entity's column named after them (with Before for a state result); null when there is neither.
    /// </summary>
    public Expression<Func<TEntity, object>>? GetEntityExpression(PropertyInfo property, Enum? species)
    {
        if (_entityExpressions.TryGetValue((property.Name, species), out var expression))
        {
            return expression;
        }
        var column = typeof(TEntity).GetProperty(property.Name + species) ?? typeof(TEntity).GetProperty(property.Name + species + "Before");
        if (column == null)
        {
            return null;
        }
        var entity = Expression.Parameter(typeof(TEntity), "e");
        return Expression.Lambda<Func<TEntity, object>>(Expression.Convert(Expression.Property(entity, column), typeof(object)), entity);
    }

    private static string GetMemberName(LambdaExpression expression)
    {
        var body = expression.Body is UnaryExpression { NodeType: ExpressionType.Convert } unary ? unary.Operand : expression.Body;
        return body is MemberExpression member ? member.Member.Name : throw new ArgumentException("Not a property selector", nameof(expression));
    }

    private static Expression<Func<TEntity, object>> ToObjectExpression<TColumn>(Expression<Func<TEntity, TColumn>> entityProperty)
    {
        return Expression.Lambda<Func<TEntity, object>>(Expression.Convert(entityProperty.Body, typeof(object)), entityProperty.Parameters);
    }
}
