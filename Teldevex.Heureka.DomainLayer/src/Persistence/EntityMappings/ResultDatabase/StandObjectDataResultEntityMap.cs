/*
 * Pairs the forest-side StandObjectData type with the result-database StandObjectResultEntity
 * record through IEntityMap.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    class StandObjectDataResultEntityMap : IEntityMap<StandObjectData, StandObjectResultEntity>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<StandObjectData, StandObjectResultEntity> map)
        {
        }

        /// <summary>
        /// Takes no arguments and sets no state.
        /// </summary>
        public StandObjectDataResultEntityMap()
        {
        }
    }
}
