/*
 * Pairs DamageRiskData with DamageRiskDataEntity for the result database, covering storm, spruce
 * bark beetle and root rot values. The entity has a Before column and an After column for each
 * value, while the domain class has one property per value. Every entity side is wrapped in
 * ToNullableDouble.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    internal class DamageRiskEntityMap : IEntityMap<DamageRiskData, DamageRiskDataEntity>
    {
        public void Configure(PropertyMapBuilder<DamageRiskData, DamageRiskDataEntity> map)
        {
            // Each domain property is registered twice in a row, first with its Before column and
            // then with its After column, so both columns of a pair name the same domain value.
            map.Property(d => d.StormIndexNoExposure, e => e.StormIndexNoExposureBefore.ToNullableDouble());
            map.Property(d => d.StormIndexNoExposure, e => e.StormIndexNoExposureAfter.ToNullableDouble());
            map.Property(d => d.StormIndex2, e => e.StormIndex2Before.ToNullableDouble());
            map.Property(d => d.StormIndex2, e => e.StormIndex2After.ToNullableDouble());
            map.Property(d => d.SpruceBarkBeetle, e => e.SpruceBarkBeetleBefore.ToNullableDouble());
            map.Property(d => d.SpruceBarkBeetle, e => e.SpruceBarkBeetleAfter.ToNullableDouble());
            map.Property(d => d.RootRotStems, e => e.RootRotStemsBefore.ToNullableDouble());
            map.Property(d => d.RootRotStems, e => e.RootRotStemsAfter.ToNullableDouble());
            map.Property(d => d.RootRotBasalArea, e => e.RootRotBasalAreaBefore.ToNullableDouble());
            map.Property(d => d.RootRotBasalArea, e => e.RootRotBasalAreaAfter.ToNullableDouble());
            map.Property(d => d.RootRotPotentialVolume, e => e.RootRotPotentialVolumeBefore.ToNullableDouble());
            map.Property(d => d.RootRotPotentialVolume, e => e.RootRotPotentialVolumeAfter.ToNullableDouble());

        }
    }
}
