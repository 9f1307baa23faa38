/*
 * Pairs StatisticsData with the result-database StatisticsDataEntity record; Configure receives
 * the property-map builder for that pair and registers nothing on it.
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Statistics;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.UserDefined;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    class StatisticsDataResultEntityMap : IEntityMap<StatisticsData, StatisticsDataEntity>
    {
        /// <summary>
        /// Adds no property pairs to map and returns with no other effect.
        /// </summary>
        public void Configure(PropertyMapBuilder<StatisticsData, StatisticsDataEntity> map)
        {
        }
    }
}
