/*
 * Fills a treatment unit result row from an in-memory TreatmentUnit: the row is keyed by
 * simulation and treatment unit, and holds the unit's description, areas, impediment, current
 * land use and forest domain, which the result readers weigh and filter by. The same entity is
 * returned, so the call can be chained.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

internal static class TreatmentUnitResultEntityExtensions
{
    public static TreatmentUnitResultEntity FromDomain(this TreatmentUnitResultEntity entity, TreatmentUnit treatmentUnit, Guid simulationGuid)
    {
        entity.SimulationGuid = simulationGuid;
        entity.TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid;
        entity.Description = treatmentUnit.Description;
        entity.Area = treatmentUnit.Area;
        entity.AreaFactor = treatmentUnit.AreaFactor;
        entity.AdjustedAreaFactor = treatmentUnit.AdjustedAreaFactor;
        entity.Impediment = treatmentUnit.Impediment;
        entity.CurrentLandUseCode = (int)treatmentUnit.CurrentLandUseCode;
        entity.ForestDomainNo = treatmentUnit.ForestDomainNo;
        return entity;
    }
}
