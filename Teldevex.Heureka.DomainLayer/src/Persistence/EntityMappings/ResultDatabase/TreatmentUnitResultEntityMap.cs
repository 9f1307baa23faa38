/*
 * Pairs the forest TreatmentUnit type with the TreatmentUnitResultEntity record stored in the
 * result database.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    class TreatmentUnitResultEntityMap : IEntityMap<TreatmentUnit, TreatmentUnitResultEntity>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<TreatmentUnit, TreatmentUnitResultEntity> map)
        {
        }

        /// <summary>
        /// Sets no state; the body is empty.
        /// </summary>
        public TreatmentUnitResultEntityMap()
        {
        }
    }
}
