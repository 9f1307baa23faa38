/*
 * Provides the shared logic for stand growth models that rescale individual tree diameter growth
 * toward a layer-level basal area growth target. AdjustTreeGrowth works separately on the
 * overstorey layer (overstorey, retained and seed trees) and on the main layer. It handles the
 * overstorey layer only when such trees exist. In the base class the target is the layer's own
 * summed single-tree growth, so the scaling ratio is 1. Derived models override the adjustment
 * methods to supply a stand-function target, and IsApplicable and PreparePeriod are hooks for
 * them.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public abstract class StandGrowthBase : IStandGrowth
    {
        /// <summary>
        /// This table is null when the parameterless constructor is used.
        /// </summary>
        protected ProductionModelControlTable ProdModControlTable;

        public StandGrowthBase()
        {
        }
        public StandGrowthBase(ProductionModelControlTable productionControlTable)
        {
            ProdModControlTable = productionControlTable;
        }

        public virtual bool IsApplicable(PredictionUnit pUnit)
        {
            return true; //all are applicable for all predictionUnits;
        }

        /// <summary>
        /// Converts each matching tree's diameter growth to basal area growth and multiplies it by
        /// targetGrowth/treeGrowth, capped at 2. It then converts the result back to diameter
        /// growth. For example, a target of 1.2 against a tree sum of 0.8 scales by 1.5, while 2.0
        /// against 0.5 is capped at 2.
        /// </summary>
        public virtual void AdjustTreeGrowth(PredictionUnit pUnit, double targetGrowth, double treeGrowth,
            bool overstoreyLayer, double? minDiameter, IList<Tree> trees)
        {

            // A zero tree growth sum returns early so that the ratio never divides by zero.
            if (Math.Abs(treeGrowth - 0.0) < double.Epsilon) return;
            if (minDiameter == null) minDiameter = 0;
            foreach (Tree t in trees)
            {
                // Only trees whose overstorey membership matches the requested layer are changed.
                if (overstoreyLayer == t.IsTypeOf(TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree, false))
                {
					// Trees with essentially no residual stems get zero growth.
					if(t.StemsResidual<0.000001)
					{
						t.Growth=0;
					}
					else
					{
						double baTreeGrowth = GrowthConverter.DiameterToBasalArea(t.Diameter, t.Growth);
					
						// Trees at or below the minimum diameter keep their growth; only the
						// conversion round trip is applied to them.
						if(t.Diameter>minDiameter)
						{
							baTreeGrowth *= Math.Min(2, targetGrowth / treeGrowth);
						}

						t.Growth = GrowthConverter.BasalAreaToDiameter(t.Diameter, baTreeGrowth);
					}
                }
            }
        }

        public virtual void AdjustTreeGrowth(PredictionUnit pUnit)
        {
            // The overstorey layer is processed only when at least one tree of that kind exists;
            // the main layer is always processed.
            bool hasOverstory = pUnit.Trees.TreesOnly.Exists(
                TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree, false);
            foreach (bool overstoryLayer in new[] { true, false })
            {
                if (!overstoryLayer || hasOverstory)
                {
                    // Start retrieving parameters from the function
                    double v = GetBasalAreaGrowthFromSingleTreeFunction(pUnit,
                        overstoryLayer, null);
                    // Target and tree sum are the same value, so the ratio is 1 and only zero-stem
                    // trees actually change.
                    AdjustTreeGrowth(pUnit, v, v, overstoryLayer, null, pUnit.Trees.TreesOnly);
                }
            }
        }

        public virtual void AdjustTreeGrowth(PredictionUnit pUnit, Tree t)
        {
            bool overstoryLayer = t.IsTypeOf(
                TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree);
            double v = GetBasalAreaGrowthFromSingleTreeFunction(pUnit, overstoryLayer, null);
            AdjustTreeGrowth(pUnit, v, v, overstoryLayer, null, new[] { t });
        }

        public double ProportionBasalAreaWithTreesLargerThan10cm(PredictionUnit pUnit)
        {
            TreeCollection tc = pUnit.Trees;
            double basalArea10 = 0;
            double basalAreaAll = 0;
            foreach (Tree t in tc)
            {
                // Basal area is weighted by residual stems. Unlike the growth sums, this loop uses
                // pUnit.Trees rather than TreesOnly.
                float treeBasalArea = t.BasalArea * t.StemsResidual;
                basalAreaAll += treeBasalArea;
                if (t.Diameter > 10.0f)
                {
                    basalArea10 += treeBasalArea;
                }
            }

            // If there is no basal area at all, the method returns 0, which makes the 70%
            // applicability test in derived models fail.
            return basalAreaAll > 0 ? basalArea10 / basalAreaAll : 0;
        }

        protected double GetBasalAreaGrowthFromSingleTreeFunction(PredictionUnit pUnit, bool overstoreyLayer,
            double? diameterLimit)
        {
			double baskog = 0;
            if (diameterLimit == null) diameterLimit = 0;
            foreach (Tree tree in pUnit.Trees.TreesOnly)
            {
                if ((tree.Diameter >= diameterLimit) && (overstoreyLayer ==
                        tree.IsTypeOf(TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree, false)))
                {
                    double treeBasalAreaGrowth =
                        GrowthConverter.DiameterToBasalArea(
                            tree.Diameter, tree.Growth);
					
					// Each tree contributes its basal area growth times surviving share, residual
					// stems and expansion factor. Trees below the diameter limit or in the other
					// layer are skipped.
					baskog += (1 - tree.Mortality) * tree.StemsResidual * treeBasalAreaGrowth * pUnit.TreeExpansionFactor;
                }
            }

            // The 0.0001 factor matches the scaling that the stand function's inputs apply to
            // their own basal areas.
            baskog *= 0.0001;
            return baskog;
        }

        public virtual void PreparePeriod(int period, IEnumerable<TreatmentUnit> treatmentUnits) { }

        public virtual string Name
        {
            get
            {
                return "Base";
            }
        }
    }
}
