/*
 * Declares ForestData and ForestDataResultEntity as an IEntityMap pairing, and its class body adds
 * no property pairings.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    using static Teldevex.Heureka.BaseLayer.Utilities.Extensions.ValueConversionExtensions;
    internal class ForestDataResultEntityMap : IEntityMap<ForestData, ForestDataResultEntity>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<ForestData, ForestDataResultEntity> map)
        {
        }
    }
}
