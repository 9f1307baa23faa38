using System.Linq.Expressions;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.LandUse;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    /// <summary>
    /// Class mapping between LandUseData and result database class LandUseDataEntity
    /// </summary>
    internal class LandUseDataResultEntityMap : IEntityMap<LandUseData, LandUseDataEntity>
    {
        /// <summary>
        /// Pairs no property explicitly: each is read from the entity's column of the same name
        /// (see PropertyMapBuilder).
        /// </summary>
        public void Configure(PropertyMapBuilder<LandUseData, LandUseDataEntity> map)
        {
        }
    }
}
