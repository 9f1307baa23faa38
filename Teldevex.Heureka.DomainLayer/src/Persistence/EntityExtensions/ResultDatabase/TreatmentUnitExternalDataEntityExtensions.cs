/*
 * Fills a result row of a treatment unit's external data (land use, reserve and cover figures),
 * keyed by simulation and treatment unit; enum codes are stored as their numbers. The same entity
 * is returned, so the call can be chained.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

internal static class TreatmentUnitExternalDataEntityExtensions
{
    public static TreatmentUnitExternalDataEntity FromDomain(this TreatmentUnitExternalDataEntity entity, TreatmentUnitExternalData data, Guid simulationGuid, Guid treatmentUnitGuid)
    {
        entity.SimulationGuid = simulationGuid;
        entity.TreatmentUnitGuid = treatmentUnitGuid;
        entity.TreatmentCategory = data.TreatmentCategory.ToInt();
        entity.LandUse = data.LandUse.ToInt();
        entity.LandUseBefore = data.LandUseBefore.ToInt();
        entity.DateOfLandUseChange = data.DateOfLandUseChange;
        entity.IsReserve = data.IsReserve;
        entity.IsMontane = data.IsMontane;
        entity.TerrTrspDist = data.TerrTrspDist;
        entity.OtherLandUse = data.OtherLandUse;
        entity.OtherLandUseDegree = data.OtherLandUseDegree.ToInt();
        entity.NeighborLandUse = data.NeighborLandUse.ToInt();
        entity.NeighborDistance = data.NeighborDistance;
        entity.NFILandUse = data.NFILandUse.ToInt();
        entity.MeanHeight = data.MeanHeight;
        entity.IsPermanent = data.IsPermanent;
        entity.BilberryCover = data.BilberryCover;
        entity.HeatherCover = data.HeatherCover;
        entity.CowberryCover = data.CowberryCover;
        entity.CarbonNitrogenRatio = data.CarbonNitrogenRatio;
        return entity;
    }
}
