/*
 * Registers EvenAgedData against EvenAgedResultEntity as an IEntityMap pairing, with no property
 * pairings of its own.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase {
    using static Teldevex.Heureka.BaseLayer.Utilities.Extensions.ValueConversionExtensions;
    internal class EvenAgedDataResultEntityMap : IEntityMap<EvenAgedData, EvenAgedResultEntity>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<EvenAgedData, EvenAgedResultEntity> map)
        {
        }
    }
}
