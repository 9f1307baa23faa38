/*
 * Pairs user-defined UserResultData with its UserResultDataEntity record in the result database.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.UserDefined;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    class UserResultDataResultEntityMap : IEntityMap<UserResultData, UserResultDataEntity>
    {
        /// <summary>
        /// Registers no property pairs on map and has no other effect.
        /// </summary>
        public void Configure(PropertyMapBuilder<UserResultData, UserResultDataEntity> map)
        {
        }
    }
}
