/*
 * Supplies the stand and site inputs shared by the low productive Nyström models, each one
 * overridable. Mean diameter DGV and basal area come from the unit's trees after the period, and
 * temperature sum, rich and poor flags and mean age come from the site data. RelativeDiameter
 * combines a diameter with the DGV. Subclasses must set TreatmentUnit before GetAgoslag is called.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive
{
    // ReSharper disable once InconsistentNaming
    public abstract class LowProdNystromBase
    {
        protected TreatmentUnit TreatmentUnit { get; set; }

        protected virtual double GetDgv(PredictionUnit pu)
        {
            return pu.Trees.After.MeanDiameterDGV;
        }

        protected virtual NFILandUse GetAgoslag()
        {
            return TreatmentUnit.TreatmentUnitExternalData?.NFILandUse ?? default(NFILandUse);
        }

        protected virtual double TemperatureSum(PredictionUnit pu)
        {
            return pu.SiteData.TemperatureSum;
        }

        protected virtual double IsRich(PredictionUnit pu)
        {
            // A missing SiteData counts as not rich and gives 0 instead of failing.
            return pu.SiteData == null || !pu.SiteData.IsRich ? 0 : 1;
        }

        protected virtual double IsPoor(PredictionUnit pu)
        {
            // Returns 0 or 1, so it can be used directly as an indicator term in a model.
            return pu.SiteData == null || !pu.SiteData.IsPoor ? 0 : 1;
        }

        protected virtual double GetBasalAreaPerHa(PredictionUnit pu)
        {
            return pu.Trees.After.BasalArea;
        }

        protected virtual double RelativeDiameter(ITree t, double diameter)
        {
            // A tree exactly at the unit's DGV gives 1.
            return diameter / GetDgv(t.PredictionUnit);
        }

        protected virtual double MeanAge(ITree t, int period)
        {
            // Falls back to 100 when the site has no initial total age.
            return t.PredictionUnit.SiteData.InitialAgeTotal ?? 100;
        }
    }
}
