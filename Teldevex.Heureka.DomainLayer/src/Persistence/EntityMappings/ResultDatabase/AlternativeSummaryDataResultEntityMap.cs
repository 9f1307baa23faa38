/*
 * Pairs the AlternativeSummaryData value model with the AlternativeSummaryDataEntity result record
 * through the IEntityMap interface.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    class AlternativeSummaryDataResultEntityMap : IEntityMap<AlternativeSummaryData, AlternativeSummaryDataEntity>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<AlternativeSummaryData, AlternativeSummaryDataEntity> map)
        {
        }
        /// <summary>
        /// Takes no arguments and sets no state.
        /// </summary>
        public AlternativeSummaryDataResultEntityMap()
        {

        }
    }
}
