using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase
{
    /// <summary>
    /// Mappning mellan databastabellen InitialState_ForestData och klassen Forest.ForestData
    /// </summary>
    class InitialStateForestDataMap : IEntityMap<ForestData, InitialState_ForestData>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<ForestData, InitialState_ForestData> map)
        {
        }
    }
}
