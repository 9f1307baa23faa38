/*
 * Estimates root rot in spruce for a prediction unit and period, using either the stems before the
 * period or the residual stems. Per-tree probabilities come from a logistic model in diameter plus
 * a stand part built from mean age, site index, temperature sum, altitude, soil moisture, texture
 * and spruce share. The constructor computes these probabilities and then sums the affected stems,
 * basal area and volume, scaled by the unit's tree expansion factor. Only spruce with positive
 * stems, in categories ordered up to Sapling, gets a non-zero probability.
 */
using System;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    public class RootRotRisk
    {
        private int _isSandySiltySill;
        private double _meanAge;
        private int _tsum800to1099;
        private double _lnMeanAge;
        private double _commonPart;
        private PredictionUnit _pUnit;
        private int _period;

        public RootRotRisk(PredictionUnit pUnit, int? period, bool before)
        {
            _pUnit = pUnit;
            _period = period ?? _pUnit.TreatmentUnit.CurrentPeriod; //If no specific period is supplied, use current period
            double[] proportions = CalculateRootRotSingleTrees(_pUnit, _period, before);
            // calculateTotals resets the totals and recomputes them. This overwrites the unscaled
            // sums that CalculateRootRotSingleTrees accumulated while computing the probabilities.
            calculateTotals(proportions, before);
        }
        public double BasalAreaWithRootRot { get; set; }
        public double StemsWithRootRot { get; set; }
        public double VolumeWithRootRot { get; set; }

        private void calculateTotals(double[] probRootRot, bool before)
        {
            BasalAreaWithRootRot = 0;
            StemsWithRootRot = 0;
            VolumeWithRootRot = 0;
            TreeCollection trees = _pUnit.Trees;
            int count = trees.Count;
            // With no trees the totals stay zero; probRootRot is null in that case and is never
            // read.
            if (count == 0) return;

            double numberToArea = _pUnit.TreeExpansionFactor;
            for (int i = 0; i < count; i++)
            {
                Tree t = trees[i];
                // Categories ordered after Sapling are skipped, so only living trees count.
                if ((before ? t.TreeCategoryArray[_period] : t.TreeCategoryResidualArray[_period]) > TreeCategoryType.Sapling) continue;
                float stemsPerHa = before ? t.StemsArray[_period] : t.StemsResidualArray[_period];
                if ((t.SpeciesGroup != SpeciesGroupCode.Spruce) || (stemsPerHa <= 0f)) continue;
                // The per-hectare count of affected stems is converted with the unit's
                // TreeExpansionFactor.
                double treeLost = probRootRot[i] * stemsPerHa * numberToArea;
                StemsWithRootRot += treeLost;
                BasalAreaWithRootRot += treeLost * t.BasalAreaArray[_period];
                VolumeWithRootRot += treeLost * t.VolumeArray[_period];
            }
        }

        /// <summary>
        /// Returns null for an empty tree list. Otherwise it returns an array aligned with the
        /// trees, where skipped trees stay 0. It also adds unscaled sums to the public totals
        /// without resetting them first.
        /// </summary>
        public double[] CalculateRootRotSingleTrees(PredictionUnit pUnit, int period, bool before)
        {
            TreeCollection trees = pUnit.Trees;
            int count = trees.Count;
            if (count == 0) return null;

            // Must run before the loop, because getRootRotProbability reads _commonPart.
            calculatePredictionUnitVariables(pUnit, period, before);
            double[] proportions = new double[count];
            for (int i = 0; i < count; i++)
            {
                Tree t = trees[i];
                if ((before ? t.TreeCategoryArray[period] : t.TreeCategoryResidualArray[period]) > TreeCategoryType.Sapling) continue;
                float stemsPerHa = before ? t.StemsArray[period] : t.StemsResidualArray[period];
                if ((t.SpeciesGroup != SpeciesGroupCode.Spruce) || (stemsPerHa <= 0f)) continue;
                proportions[i] = getRootRotProbability(t, period);
                double treeLost = proportions[i] * stemsPerHa;
                StemsWithRootRot += treeLost;
                BasalAreaWithRootRot += treeLost * t.BasalAreaArray[period];
                VolumeWithRootRot += treeLost * t.VolumeArray[period];
            }
            return proportions;
        }
        private double getRootRotProbability(Tree tree, int period)
        {
            // The diameter is multiplied by 10 before entering the model, so 25 becomes 250.
            double diam = 10.0 * tree.DiameterArray[period];
            double lnDiam = Math.Log(diam);
            double expPart = Math.Exp(_commonPart - 0.06151 * diam + 3.3909 * Math.Log(diam) + 0.007669 * diam * lnDiam);
            // The logistic value is scaled by 2.037, so the result lies between 0 and 2.037.
            return 2.037 * (expPart / (1.0 + expPart));
        }

        private void calculatePredictionUnitVariables(PredictionUnit pUnit, int period, bool before)
        {
            TreeCollection.AggregatedValues trees = before ? pUnit.Trees.GetBefore(period) : pUnit.Trees.GetAfter(period);
            SiteData siteData = pUnit.SiteData;
            // Only SandMedium sets the texture indicator.
            _isSandySiltySill = siteData.Texture == TextureType.SandMedium ? 1 : 0;
            _meanAge = trees.MeanAgeTotalExclOverstorey;
            _lnMeanAge = Math.Log(_meanAge);
            // The indicator is 1 for temperature sums from 800 to 1099 inclusive; outside that
            // range the model adds 0.3348.
            _tsum800to1099 = (siteData.TemperatureSum >= 800 && siteData.TemperatureSum <= 1099) ? 1 : 0;
            // Soil moisture enters as its enum's integer value. The spruce share is multiplied by
            // 10 and offset by 0.1, so a stand without spruce still gives a finite ln 0.1.
            _commonPart = -31.839 - 0.3741*_meanAge + 5.792*_lnMeanAge + 0.05725*_meanAge*_lnMeanAge + 0.01553*siteData.SiteIndex
                +0.3348*(1 - _tsum800to1099) 
                - 0.3099*((siteData.Altitude >= 100) ? 1 : 0)
                - 0.2683*((int)siteData.SoilMoistCode)
                + 0.151*(1 - _isSandySiltySill)
                + 0.137*Math.Log(trees.SpeciesDistributionInclOverstorey[SpeciesGroupCode.Spruce] * 10 + 0.1);

        }
    }
}
