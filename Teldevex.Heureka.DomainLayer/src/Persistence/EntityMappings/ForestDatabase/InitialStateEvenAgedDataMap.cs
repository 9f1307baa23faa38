using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase
{
    /// <summary>
    /// Mappning mellan databastabellen InitialState_EvenAgedData och klassen ProductionModel.EvenAgedData
    /// </summary>
    class InitialStateEvenAgedDataMap : IEntityMap<EvenAgedData, InitialState_EvenAgedData>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<EvenAgedData, InitialState_EvenAgedData> map)
        {
        }
    }
}
