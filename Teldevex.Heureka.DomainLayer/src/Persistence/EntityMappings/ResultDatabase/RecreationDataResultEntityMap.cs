/*
 * Pairs the recreation values on the domain object with the result entity's Before columns, so a
 * stored row holds the recreation index and the berry and heather cover.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.EcosystemServices;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase;

class RecreationDataResultEntityMap : IEntityMap<RecreationData, RecreationDataEntity>
{
    public void Configure(PropertyMapBuilder<RecreationData, RecreationDataEntity> map)
    {
        // Each domain value goes only to its Before-suffixed column and passes through
        // ToNullableDouble.
        map.Property(d => d.RecreationIndex, e => e.RecreationIndexBefore.ToNullableDouble());
        map.Property(d => d.BilBerryCover, e => e.BilBerryCoverBefore.ToNullableDouble());
        map.Property(d => d.CowberryCover, e => e.CowberryCoverBefore.ToNullableDouble());
        map.Property(d => d.HeatherCover, e => e.HeatherCoverBefore.ToNullableDouble());
    }
}
