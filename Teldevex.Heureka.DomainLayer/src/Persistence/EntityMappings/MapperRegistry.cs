/*
 * Keeps one configured property-map builder per pair of domain and entity type, filled fluently
 * through Register and read back by GetMap with the same type pair.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;

public class MapperRegistry
{
    private readonly Dictionary<(Type, Type), object> _maps = [];

    public MapperRegistry Register<TDomain, TEntity>(IEntityMap<TDomain, TEntity> map)
        where TDomain : class
        where TEntity : class
    {
        var builder = new PropertyMapBuilder<TDomain, TEntity>();
        map.Configure(builder);
        // Assigning through the indexer means that registering a pair again replaces the earlier
        // builder instead of throwing.
        _maps[(typeof(TDomain), typeof(TEntity))] = builder;
        return this;
    }

    public PropertyMapBuilder<TDomain, TEntity> GetMap<TDomain, TEntity>()
    {
        // An unregistered pair throws KeyNotFoundException from the dictionary. The cast holds
        // because Register stores only a builder of exactly this generic type under this key.
        return (PropertyMapBuilder<TDomain, TEntity>)_maps[(typeof(TDomain), typeof(TEntity))];
    }
}
