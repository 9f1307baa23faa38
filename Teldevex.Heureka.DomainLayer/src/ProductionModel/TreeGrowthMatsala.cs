using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    [HiddenPlugin]
    internal class TreeGrowthMatsala : ITreeGrowth
    {
        public string Name { get { return "Matsala et al. 2026"; } }

        public void SetupForPredictionUnit(PredictionUnit p)
        {
            _commonData = new CommonData(p);
            _treeGrowthElfving = new TreeGrowthElfving();
            _treeGrowthElfving.SetupForPredictionUnit(p);
        }

        public double GetTreeGrowth(ITree tree)
        {
            // Returns 0 before any model runs if the tree has no residual stems, or if the stand's
            // or the tree's basal area is at most double.Epsilon.
            if (tree.StemsResidual <= 0f || tree.PredictionUnit.Trees.After.BasalArea <= double.Epsilon || tree.BasalArea <= double.Epsilon)
            {
                return 0;
            }

            double diameterGrowth = 0;
            // Stays null for Pine, Spruce and Birch. For any other species it holds the Elfving
            // result, which is returned as it stands, without the exponent or the diameter
            // conversion.
            double? elfvingCoeffs = null;
            switch (tree.SpeciesGroup)
            {
                case SpeciesGroupCode.Pine:
                    diameterGrowth = getPineGrowth(tree);
                    break;
                case SpeciesGroupCode.Spruce:
                    diameterGrowth = getSpruceGrowth(tree);
                    break;
                case SpeciesGroupCode.Birch:
                    diameterGrowth = getBirchGrowth(tree);
                    break;
                default:
                    elfvingCoeffs = _treeGrowthElfving.GetTreeGrowth(tree);
                    break;
            }

            if(elfvingCoeffs != null)
            {
                return elfvingCoeffs.Value;
            }

            // The species models predict the log of basal area growth. Exp cannot go below zero,
            // so in practice the check catches NaN input.
            double basalAreaGrowth = Math.Exp(diameterGrowth);
            if (basalAreaGrowth < 0 || double.IsNaN(basalAreaGrowth))
            {
                throw new HeurekaModelErrorException(string.Format("Invalid growth in {0}, basal area growth must be >= 0", tree.PredictionUnit.TreatmentUnit));
            }

            // Turns growth into a diameter increment. With diameter 20 and growth 41, √(41 + 400)
            // − 20 = 1.
            return Math.Sqrt(basalAreaGrowth + Math.Pow(tree.Diameter, 2)) - tree.Diameter;
        }

        /// <summary>
        /// Stand-level predictors are computed once per prediction unit and shared by every tree in
        /// it.
        /// </summary>
        readonly struct CommonData
        {
            public readonly double SiteIndex;
            public readonly double QuadraticMeanDiameter;
            public readonly double PlotBasalArea;
            public readonly double TemperatureSum;
            public readonly double ProportionPine;
            public readonly double ProportionSpruce;
            public readonly double ProportionBirch;
            public readonly int ThinningIndicator;

            public CommonData(PredictionUnit pUnit)
            {
                SiteIndex = pUnit.After.SiteIndex / 10d;
                QuadraticMeanDiameter = pUnit.Trees.After.MeanDiameterDG / 10d;
                // The added 3 keeps the log argument positive, so zero basal area gives log 3.
                PlotBasalArea = Math.Log(pUnit.Trees.After.BasalArea / 10000d * 314.159265 * 10000d + 3);
                TemperatureSum = pUnit.After.TemperatureSum / 1000d;
                //years might be different
                ThinningIndicator = pUnit.CheckTreatment(0, 5, TreatmentType.Thinning | TreatmentType.Selection) ? 1 : 0;
                // This check only runs with a debugger attached. It breaks if the years since the
                // last thinning or selection cut disagree with ThinningIndicator, and it never
                // changes the results.
                var years = pUnit.PreviousTreatments.GetYearsSinceLastTreatment(TreatmentType.Thinning | TreatmentType.Selection);
                if (System.Diagnostics.Debugger.IsAttached && Math.Abs((years.HasValue && years <= 5 ? 1 : 0) - ThinningIndicator) > 0.000001)
                {
                    System.Diagnostics.Debugger.Break();
                }

                // Species shares include the overstorey and are indexed by species group.
                SpeciesCollection sp = pUnit.Trees.After.SpeciesDistributionInclOverstorey;
                ProportionPine = sp[SpeciesGroupCode.Pine];
                ProportionBirch = sp[SpeciesGroupCode.Birch];
                ProportionSpruce = sp[SpeciesGroupCode.Spruce];
            }
        }

        /// <summary>
        /// Setup overwrites both fields, so GetTreeGrowth uses the last unit set up. It must
        /// therefore follow SetupForPredictionUnit for the tree's own unit.
        /// </summary>
        CommonData _commonData;
        ITreeGrowth _treeGrowthElfving;

        private double getPineGrowth(ITree t)
        {
            // Adding 1 to the diameter and 20 to the breast-height age keeps both log arguments
            // positive at zero.
            double diam = Math.Log(t.Diameter + 1);
            double age = Math.Log(t.AgeBH + 20);
            double bal = t.Bal;
            // Holds one minus the pine share, so every species other than pine counts toward it.
            double proportionBroadLeaf = 1 - _commonData.ProportionPine;
            return 4.5881 + 1.5668 * diam - 0.7671 * age + 0.2207 * _commonData.SiteIndex 
                - 0.0448 * _commonData.QuadraticMeanDiameter - 0.3128 * _commonData.PlotBasalArea
                + 0.1316 * _commonData.ThinningIndicator + 0.0006 * bal + 0.2044 * _commonData.TemperatureSum
                + 0.0670 * proportionBroadLeaf;

        }

        private double getSpruceGrowth(ITree t)
        {
            double diam = Math.Log(t.Diameter + 1);
            double age = Math.Log(t.AgeBH + 20);
            // The spruce model has no Bal term, and its temperature-sum coefficient is negative.
            double proportionBroadLeaf = 1 - _commonData.ProportionSpruce;
            return 4.8241 + 1.7971 * diam - 0.9398 * age + 0.2878 * _commonData.SiteIndex
                - 0.0411 * _commonData.QuadraticMeanDiameter - 0.3125 * _commonData.PlotBasalArea
                + 0.1240 * _commonData.ThinningIndicator - 0.0740 * _commonData.TemperatureSum
                + 0.1956 * proportionBroadLeaf;
        }

        private double getBirchGrowth(ITree t)
        {
            double diam = Math.Log(t.Diameter + 1);
            double age = Math.Log(t.AgeBH + 20);
            // Bal enters the birch model with a negative coefficient, while in the pine model its
            // coefficient is positive.
            double bal = t.Bal;
            double proportionBroadLeaf = 1 - _commonData.ProportionBirch;
            return 3.5790 + 1.8649 * diam - 0.8549 * age + 0.2435 * _commonData.SiteIndex
                - 0.1835 * _commonData.QuadraticMeanDiameter - 0.2560 * _commonData.PlotBasalArea
                + 0.1532 * _commonData.ThinningIndicator - 0.0028 * bal
                + 0.1053 * _commonData.TemperatureSum + 0.1242 * proportionBroadLeaf;
        }
    }
}
