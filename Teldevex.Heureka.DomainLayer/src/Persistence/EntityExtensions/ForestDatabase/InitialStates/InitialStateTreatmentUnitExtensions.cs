/*
 * Copies the identity, hierarchy, ownership and area data of a treatment unit into an
 * InitialState_TreatmentUnit record. It fills the passed entity in place and returns it so the
 * call can be chained, and it stores coded values through ToInt.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ForestDatabase.InitialStates
{
    internal static class InitialStateTreatmentUnitExtensions
    {
        public static InitialState_TreatmentUnit FromDomainObject(this InitialState_TreatmentUnit entity, TreatmentUnit treatmentUnit)
        {
            // TreatmentUnit
            entity.TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid;
            entity.CheckerboardColor = treatmentUnit.CheckerboardColor.ToInt();
            // The parent and original guids are copied unchanged, which links this record to other
            // treatment units by guid.
            entity.ParentTreatmentUnitGuid = treatmentUnit.ParentTreatmentUnitGuid;
            entity.SetAsideType = treatmentUnit.SetAsideType.ToInt();
            entity.TreatmentUnitType = treatmentUnit.TreatmentUnitType.ToInt();

            // Area, both area factors and Impediment are converted to float by explicit casts, so
            // the stored values have single precision.
            entity.Area = (float)treatmentUnit.Area;
            entity.AdjustedAreaFactor = (float)treatmentUnit.AdjustedAreaFactor;
            entity.AreaFactor = (float)treatmentUnit.AreaFactor;
            entity.IsSetAside = treatmentUnit.IsSetAside;
            entity.OwnerType = treatmentUnit.OwnerType.ToInt();
            entity.Date = treatmentUnit.Date;
            entity.IsSamplePlot = treatmentUnit.IsSamplePlot;
            entity.Impediment = (float)treatmentUnit.Impediment;
            entity.OriginalTreatmentUnitGuid = treatmentUnit.OriginalTreatmentUnitGuid;
            entity.Description = treatmentUnit.Description;
            entity.OwningAreaDescription = treatmentUnit.OwningAreaDescription;
            entity.ForestDomainNo = treatmentUnit.ForestDomainNo;
            entity.CurrentLandUseCode = treatmentUnit.CurrentLandUseCode.ToInt();

            return entity;
        }
    }
}
