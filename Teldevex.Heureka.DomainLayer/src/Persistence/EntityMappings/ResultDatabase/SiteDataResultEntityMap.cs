/*
 * Pairs SiteData with SiteDataResultEntity as an IEntityMap, with no property mappings set up in
 * its body.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase;

class SiteDataResultEntityMap : IEntityMap<SiteData, SiteDataResultEntity>
{
    /// <summary>
    /// Pairs no property explicitly: each is read from the entity's column of the same name
    /// (see PropertyMapBuilder).
    /// </summary>
    public void Configure(PropertyMapBuilder<SiteData, SiteDataResultEntity> map)
    {
    }


}
