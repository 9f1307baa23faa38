/*
 * Pairs the dead wood volumes and the carbon store of the domain object with the same-named
 * columns of the initial-state dead wood table, inside Configure on the builder the caller
 * supplies. The volumes are split by standing or lying, by decay class 0 to 4 and by species
 * group. Some columns go through ToNullableDouble and others do not, and the split follows no
 * single rule: pine, spruce, other and the dead wood total are direct, while the rest are
 * converted. A column that is added or retyped must be checked against its domain property.
 */
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase
{
    /// <summary>
    /// Mappning mellan databastabellen InitialState_DeadWoodData och klassen DeadWoodModel.DeadWoodData
    /// </summary>
    class InitialStateDeadWoodDataMap : IEntityMap<DeadWoodData, InitialState_DeadWoodData>
    {
        /// <summary>
        /// Konfigurerar mappningen mellan DeadWoodModel.DeadWoodData och tabellen InitialState_DeadWoodData i databasen
        /// </summary>
        public void Configure(PropertyMapBuilder<DeadWoodData, InitialState_DeadWoodData> map)
        {
            // Standing and lying totals and their coniferous and deciduous parts are all converted
            // with ToNullableDouble before pairing.
            map.Property(d => d.VolumeStanding, e => e.VolumeStanding.ToNullableDouble());
            map.Property(d => d.VolumeStandingConiferous, e => e.VolumeStandingConiferous.ToNullableDouble());
            map.Property(d => d.VolumeStandingDeciduous, e => e.VolumeStandingDeciduous.ToNullableDouble());
            map.Property(d => d.VolumeLying, e => e.VolumeLying.ToNullableDouble());
            map.Property(d => d.VolumeLyingConiferous, e => e.VolumeLyingConiferous.ToNullableDouble());
            map.Property(d => d.VolumeLyingDeciduous, e => e.VolumeLyingDeciduous.ToNullableDouble());
            // Totals for decay classes 0 through 4, across all species, are converted as well.
            map.Property(d => d.VolumeDecayClass0, e => e.VolumeDecayClass0.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass1, e => e.VolumeDecayClass1.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass2, e => e.VolumeDecayClass2.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass3, e => e.VolumeDecayClass3.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass4, e => e.VolumeDecayClass4.ToNullableDouble());
            // Pine and spruce volumes for each decay class are paired with their columns without
            // conversion.
            map.Property(d => d.VolumeDecayClass0Pine, e => e.VolumeDecayClass0Pine);
            map.Property(d => d.VolumeDecayClass1Pine, e => e.VolumeDecayClass1Pine);
            map.Property(d => d.VolumeDecayClass2Pine, e => e.VolumeDecayClass2Pine);
            map.Property(d => d.VolumeDecayClass3Pine, e => e.VolumeDecayClass3Pine);
            map.Property(d => d.VolumeDecayClass4Pine, e => e.VolumeDecayClass4Pine);
            map.Property(d => d.VolumeDecayClass0Spruce, e => e.VolumeDecayClass0Spruce);
            map.Property(d => d.VolumeDecayClass1Spruce, e => e.VolumeDecayClass1Spruce);
            map.Property(d => d.VolumeDecayClass2Spruce, e => e.VolumeDecayClass2Spruce);
            map.Property(d => d.VolumeDecayClass3Spruce, e => e.VolumeDecayClass3Spruce);
            map.Property(d => d.VolumeDecayClass4Spruce, e => e.VolumeDecayClass4Spruce);
            // Birch volumes for each decay class are converted, unlike the pine, spruce and other
            // groups around them.
            map.Property(d => d.VolumeDecayClass0Birch, e => e.VolumeDecayClass0Birch.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass1Birch, e => e.VolumeDecayClass1Birch.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass2Birch, e => e.VolumeDecayClass2Birch.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass3Birch, e => e.VolumeDecayClass3Birch.ToNullableDouble());
            map.Property(d => d.VolumeDecayClass4Birch, e => e.VolumeDecayClass4Birch.ToNullableDouble());
            // The other species group is paired directly, the same way as pine and spruce.
            map.Property(d => d.VolumeDecayClass0Other, e => e.VolumeDecayClass0Other);
            map.Property(d => d.VolumeDecayClass1Other, e => e.VolumeDecayClass1Other);
            map.Property(d => d.VolumeDecayClass2Other, e => e.VolumeDecayClass2Other);
            map.Property(d => d.VolumeDecayClass3Other, e => e.VolumeDecayClass3Other);
            map.Property(d => d.VolumeDecayClass4Other, e => e.VolumeDecayClass4Other);
            // The total dead wood volume is paired directly, with no conversion.
            map.Property(d => d.VolumeDeadWoodTotal, e => e.VolumeDeadWoodTotal);
            // The 20Plus volumes, for standing and lying wood, go through ToNullableDouble like
            // the other standing and lying totals.
            map.Property(d => d.VolumeStanding20Plus, e => e.VolumeStanding20Plus.ToNullableDouble());
            map.Property(d => d.VolumeLying20Plus, e => e.VolumeLying20Plus.ToNullableDouble());
            // The carbon store is converted as well, which closes the map.
            map.Property(d => d.CarbonStore, e => e.CarbonStore.ToNullableDouble());
        }
    }
}
