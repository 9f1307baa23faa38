/*
 * Pairs the storm, spruce bark beetle and root rot risk values of the domain object with the
 * same-named columns of the initial-state damage risk table, inside Configure on the builder it is
 * given. No value is converted, so every column is paired directly.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase
{
    /// <summary>
    /// Mappning mellan databastabellen InitialState_DamageRiskData och klassen Forest.DamageRiskData
    /// </summary>
    class InitialStateDamageRiskDataMap : IEntityMap<DamageRiskData, InitialState_DamageRiskData>
    {
        /// <summary>
        /// Konfigurerar mappningen mellan Forest.DamageRiskData och tabellen InitialState_DamageRiskData i databasen
        /// </summary>
        public void Configure(PropertyMapBuilder<DamageRiskData, InitialState_DamageRiskData> map)
        {
            // Storm risk is kept as three separate values, with exposure, without exposure and
            // StormIndex2, and each has its own column.
            map.Property(d => d.StormIndexExposure, e => e.StormIndexExposure);
            map.Property(d => d.StormIndexNoExposure, e => e.StormIndexNoExposure);
            map.Property(d => d.StormIndex2, e => e.StormIndex2);
            map.Property(d => d.SpruceBarkBeetle, e => e.SpruceBarkBeetle);
            // Root rot is recorded three ways, by stems, basal area and potential volume, in three
            // columns.
            map.Property(d => d.RootRotStems, e => e.RootRotStems);
            map.Property(d => d.RootRotBasalArea, e => e.RootRotBasalArea);
            map.Property(d => d.RootRotPotentialVolume, e => e.RootRotPotentialVolume);
        }
    }
}
