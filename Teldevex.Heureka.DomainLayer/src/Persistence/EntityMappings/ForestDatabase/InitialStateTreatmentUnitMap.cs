using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase;

/// <summary>
/// Maps between InitialState_TreatmentUnit table and domain TreatmentUnit.
/// </summary>
internal partial class InitialStateTreatmentUnitMap : IEntityMap<TreatmentUnit, InitialState_TreatmentUnit>
{
    /// <summary>
    /// Pairs no property explicitly: each is read from the entity's column of the same name
    /// (see PropertyMapBuilder).
    /// </summary>
    public void Configure(PropertyMapBuilder<TreatmentUnit, InitialState_TreatmentUnit> map)
    {
    }
}
