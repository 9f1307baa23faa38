/*
 * Pairs each dead wood result property of DeadWoodData with its column on DeadwoodDataEntity
 * through the PropertyMapBuilder given to Configure. Every entity-side expression is passed
 * through ToNullableDouble, which comes from the statically imported ValueConversionExtensions.
 * The class holds no state of its own, and all pairings are registered in the one Configure call.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase {
    using static Teldevex.Heureka.BaseLayer.Utilities.Extensions.ValueConversionExtensions;
    internal class DeadWoodDataResultEntityMap : IEntityMap<DeadWoodData, DeadwoodDataEntity> {
        /// <summary>
        /// Each map.Property call adds one pairing: the first lambda picks the domain property and
        /// the second builds the matching value from the entity.
        /// </summary>
        public void Configure(PropertyMapBuilder<DeadWoodData, DeadwoodDataEntity> map) {
            // The first nine pairings cover standing and lying volume, their 20Plus subsets, the
            // coniferous and deciduous split and the overall total. Each is its own column, and
            // nothing here derives the total from the parts.
            map.Property(d => d.VolumeStanding20Plus, e => e.VolumeStanding20Plus.ToNullableDouble());
            map.Property(d => d.VolumeLying20Plus, e => e.VolumeLying20Plus.ToNullableDouble() );
            map.Property(d => d.VolumeStanding, e => e.VolumeStanding.ToNullableDouble() );
            map.Property(d => d.VolumeLying, e => e.VolumeLying.ToNullableDouble());
            map.Property(d => d.VolumeStandingConiferous, e=> e.VolumeStandingConiferous.ToNullableDouble());
            map.Property(d => d.VolumeStandingDeciduous, e => e.VolumeStandingDeciduous.ToNullableDouble());
            map.Property(d=>d.VolumeLyingConiferous, e=> e.VolumeLyingConiferous.ToNullableDouble());
            map.Property(d=> d.VolumeLyingDeciduous, e => e.VolumeLyingDeciduous.ToNullableDouble());
            map.Property(d=> d.VolumeDeadWoodTotal, e => e.VolumeDeadWoodTotal.ToNullableDouble());

            // Decay classes run from 0 to 4: first five columns for all species together, then the
            // same five for each species group below, so adding a class means adding one line to
            // every group.
            map.Property(d => d.VolumeDecayClass0, e => e.VolumeDecayClass0.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass1, e => e.VolumeDecayClass1.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass2, e => e.VolumeDecayClass2.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass3, e => e.VolumeDecayClass3.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass4, e => e.VolumeDecayClass4.ToNullableDouble());

            // Pine, Spruce, Birch and Other repeat the five-class pattern, which gives twenty
            // species-specific columns. Because every pair has the same shape, the compiler will
            // not catch a species or class name swapped in one lambda.
            map.Property(d => d.VolumeDecayClass0Pine, e => e.VolumeDecayClass0Pine.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass1Pine, e => e.VolumeDecayClass1Pine.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass2Pine, e => e.VolumeDecayClass2Pine.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass3Pine, e => e.VolumeDecayClass3Pine.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass4Pine, e => e.VolumeDecayClass4Pine.ToNullableDouble());

            map.Property(d => d.VolumeDecayClass0Spruce, e => e.VolumeDecayClass0Spruce.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass1Spruce, e => e.VolumeDecayClass1Spruce.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass2Spruce, e => e.VolumeDecayClass2Spruce.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass3Spruce, e => e.VolumeDecayClass3Spruce.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass4Spruce, e => e.VolumeDecayClass4Spruce.ToNullableDouble());

            map.Property(d => d.VolumeDecayClass0Birch, e => e.VolumeDecayClass0Birch.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass1Birch, e => e.VolumeDecayClass1Birch.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass2Birch, e => e.VolumeDecayClass2Birch.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass3Birch, e => e.VolumeDecayClass3Birch.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass4Birch, e => e.VolumeDecayClass4Birch.ToNullableDouble());

            map.Property(d => d.VolumeDecayClass0Other, e => e.VolumeDecayClass0Other.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass1Other, e => e.VolumeDecayClass1Other.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass2Other, e => e.VolumeDecayClass2Other.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass3Other, e => e.VolumeDecayClass3Other.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass4Other, e => e.VolumeDecayClass4Other.ToNullableDouble());

            // CarbonStore sits outside the volume groups but goes through the same
            // ToNullableDouble conversion.
            map.Property(d=>d.CarbonStore, e=>e.CarbonStore.ToNullableDouble() );

        }
    }
}
