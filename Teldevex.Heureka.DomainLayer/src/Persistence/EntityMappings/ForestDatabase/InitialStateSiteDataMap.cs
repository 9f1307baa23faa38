/*
 * Declares the entity map that pairs domain site data with the stored start-state site record.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Model = Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase
{
    class InitialStateSiteDataMap : IEntityMap<SiteData, Model.InitialState_SiteData>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<SiteData, Model.InitialState_SiteData> map)
        {
        }
    }
}
