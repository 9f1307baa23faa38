/*
 * Pairs each mortality value for a diameter class with its result-database column, one Property
 * call per column. RowNo is paired as it stands, while each measured quantity passes through
 * ToNullableDouble on the entity side.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.UserMortality;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase;

class MortalityPerDiameterClassDataResultEntityMap : IEntityMap<MortalityPerDiameterClassData, MortalityPerDiameterClassEntity>
{

    public void Configure(PropertyMapBuilder<MortalityPerDiameterClassData, MortalityPerDiameterClassEntity> map)
    {
        map.Property(d => d.RowNo, e => e.RowNo);
        // Stems and the five measures after it follow one pattern, so a new measure would take the
        // same Property call with ToNullableDouble.
        map.Property(d => d.Stems, e => e.Stems.ToNullableDouble());
        map.Property(d => d.Volume, e => e.Volume.ToNullableDouble());
        map.Property(d => d.BasalArea, e => e.BasalArea.ToNullableDouble());
        map.Property(d => d.Biomass, e => e.Biomass.ToNullableDouble());
        map.Property(d => d.MeanDiameter, e => e.MeanDiameter.ToNullableDouble());
        map.Property(d => d.MeanDiameterArithmetic, e => e.MeanDiameterArithmetic.ToNullableDouble());
    }
}
