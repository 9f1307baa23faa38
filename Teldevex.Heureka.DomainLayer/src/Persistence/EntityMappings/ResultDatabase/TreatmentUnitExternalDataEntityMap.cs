/*
 * Pairs TreatmentUnitExternalData with its TreatmentUnitExternalDataEntity record in the result
 * database through IEntityMap.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    class TreatmentUnitExternalDataEntityMap : IEntityMap<TreatmentUnitExternalData, TreatmentUnitExternalDataEntity>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<TreatmentUnitExternalData, TreatmentUnitExternalDataEntity> map)
        {
        }

        /// <summary>
        /// Creates the map without arguments; the empty body sets no fields, so every instance
        /// behaves alike.
        /// </summary>
        public TreatmentUnitExternalDataEntityMap()
        {
        }
    }
}
