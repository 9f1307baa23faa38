/*
 * The contract of one map between a domain data class and the database entity it is stored as:
 * Configure registers the property pairs on the builder that MapperRegistry hands it.
 */
namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;

public interface IEntityMap<TDomain, TEntity>
    where TDomain : class
    where TEntity : class
{
    void Configure(PropertyMapBuilder<TDomain, TEntity> map);
}
