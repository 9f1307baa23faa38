using Teldevex.Heureka.DomainLayer.LandUse;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase
{
    /// <summary>
    /// Mappning mellan databastabellen InitialState_LandUseData och klassen LandUse.LandUseData
    /// </summary>
    class InitialStateLandUseDataMap : IEntityMap<LandUseData, InitialState_LandUseData>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<LandUseData, InitialState_LandUseData> map)
        {
        }
    }
}
