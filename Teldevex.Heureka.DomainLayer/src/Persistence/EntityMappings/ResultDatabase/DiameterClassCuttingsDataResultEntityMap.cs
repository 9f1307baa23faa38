/*
 * Declares DiameterClassCuttingsData and DiameterClassCuttingsDataEntity as an IEntityMap pairing,
 * but the class body lists no property pairings of its own.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase {
    using static Teldevex.Heureka.BaseLayer.Utilities.Extensions.ValueConversionExtensions;
    internal class DiameterClassCuttingsDataResultEntityMap : IEntityMap<DiameterClassCuttingsData, DiameterClassCuttingsDataEntity>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<DiameterClassCuttingsData, DiameterClassCuttingsDataEntity> map)
        {
        }
    }
}
