/*
 * Pairs the treatment-model TreatmentData type with its TreatmentDataEntity record in the result
 * database through IEntityMap.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    class TreatmentDataResultEntityMap : IEntityMap<TreatmentData, TreatmentDataEntity>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<TreatmentData, TreatmentDataEntity> map)
        {
        }

        /// <summary>
        /// The body is empty, so an instance holds no state of its own.
        /// </summary>
        public TreatmentDataResultEntityMap()
        {
        }
    }
}
