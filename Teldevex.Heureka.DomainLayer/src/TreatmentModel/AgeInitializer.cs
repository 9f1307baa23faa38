/*
 * Assigns ages to the trees of prediction units through a Production model, then updates the
 * treatment unit's initial total age from its site data. For each prediction unit the steps run in
 * a fixed order: breast-height age, a tree refresh, tree ages, a refresh of the before-state, and
 * an optional calibration for sapling plots.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using System;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public class AgeInitializer
    {
        private Production _production;

        public AgeInitializer(Production production)
        {
            if (production == null)
                throw new ArgumentNullException("production");
            _production = production;
        }

        /// <summary>
        /// Sets tree and prediction unit ages.
        /// </summary>
        /// <param name="treatmentUnit"></param>
        public void AssignAge(TreatmentUnit treatmentUnit)
        {
            // Every prediction unit is aged first, so the treatment-unit age update below sees the
            // new tree ages.
            foreach (PredictionUnit p in treatmentUnit.PredictionUnits)
            {
                AssignAge(p);
            }
            treatmentUnit.SiteData.UpdateInitialAgeTotalOnTreatmentUnit(treatmentUnit, _production.AgeToBreastHeightFunction);
        }
        public void AssignAge(PredictionUnit p)
        {
            _production.AssignAgeToBreastHeight(p);
            p.Trees.UpdateTrees(true);
            _production.AssignTreeAge(p, p.Trees.TreesAndIngrownTrees);
            p.Trees.UpdateBefore();

            // Calibration runs only when the production model enables it and the plot is flagged
            // as a sapling plot, after the before-state has been refreshed.
            if (_production.CalibrateAge)
            {
                if (p.Before.PlotType.HasFlag(PlotTypes.Saplings))
                    AgeCalibration.CalibrateTreeAges(p, p.Trees.TreesAndIngrownTrees);
             }
        }
    }
}
