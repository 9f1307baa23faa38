/*
 * Calibrates single-tree mortality toward a self-thinning model. The constructor computes stand
 * variables once from the trees after the period, excluding saplings. These are total basal area
 * and its log, 1/(mean age + 10) and its square, stem count, spruce and deciduous proportions and
 * their squares, and one site index chosen by pine dominance. CalibrateMortality blends the
 * species mortality totals with the self-thinning proportion. The blend weight comes from a tanh
 * transition on basal area relative to the self-thinning limit. Each tree's probability is then
 * rescaled by its species' ratio and capped at 1.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    internal class MortalitySoderberg
    {
        private double _totalBa;
        private double _logTotalBa;
        private double _invBald;
        private double _invBaldSqr;
        private double _pineProportion;
        private double _leafProportion;
        private double _leafProportionSqr;
        private double _spruceProportion;
        private double _spruceProportionSqr;
        private double _noOfStems;
        private double _sis;
        private double _sip;
        /// <summary>
        /// Weights in the order used by SelfThinning: inverse age, its square, basal area, ln basal
        /// area, spruce site index, pine site index, spruce proportion, its square, deciduous
        /// proportion, its square, then the intercept.
        /// </summary>
        private static double[] SelfThinningCoefficient = { 0.60949, -12.5903, 0.0003317, -0.01006, 0.0001730, 0.0001560, -0.0130, 0.0119, 0.0189, -0.0174, 0.0232 };
        /// <summary>
        /// Same layout for SelfThinningLimit, except that stem count and its square take the places
        /// of basal area and ln basal area.
        /// </summary>
        private static double[] SelfThinningLimitCoefficient = { -18.612, -765.295, 0.04798, 0.05589, 0.00006717, -0.000000002864, 0.7204, -0.4879, 0.1062, -0.2073, 2.5225 };

        internal MortalitySoderberg(PredictionUnit pUnit, double sisFactor = 1.0)
        {
            getCommonData(pUnit, sisFactor);
        }

        internal MortalityForTrees CalibrateMortality(PredictionUnit pUnit, IList<ITree> trees, MortalityForTrees morts)
        {
            var selfThinningLimit = SelfThinningLimit();
            var basMortsCalibrated = new SpeciesCollection(SelfThinning());
            var tFactor = getTransitionFactor(pUnit, selfThinningLimit);

            // A tFactor near 1 keeps the model's species totals, and a tFactor near 0 moves them
            // to the self-thinning proportion.
            var newTotMorts = morts.MortalityBasalAreaPerSpecies * tFactor + basMortsCalibrated * (1 - tFactor);
            // Ratio of the new species total to the old one; each tree below is multiplied by its
            // species' ratio.
            var modFactors = newTotMorts / morts.MortalityBasalAreaPerSpecies;
            var mortsPerTree = new double[trees.Count];

            for (var i = 0; i < trees.Count; i++)
            {
                var t = trees[i];
                mortsPerTree[i] = morts.TreeMortalities[i] * modFactors[t.SpeciesGroup];

                if (mortsPerTree[i] > 1)
                    mortsPerTree[i] = 1;
            }

            return new MortalityForTrees(mortsPerTree, newTotMorts);
        }

        internal double SelfThinning()
        {
            var logit =
                  _invBald * SelfThinningCoefficient[0] + _invBaldSqr *     SelfThinningCoefficient[1] +
                  _totalBa * SelfThinningCoefficient[2] + _logTotalBa *     SelfThinningCoefficient[3] +
                  _sis     * SelfThinningCoefficient[4] + _sip *            SelfThinningCoefficient[5] +
            _spruceProportion* SelfThinningCoefficient[6] + _spruceProportionSqr * SelfThinningCoefficient[7] +
            _leafProportion  * SelfThinningCoefficient[8] + _leafProportionSqr * SelfThinningCoefficient[9] + SelfThinningCoefficient[10];

            // Compounds the linear value over five steps, p = 1 - (1 - v)^5. For example, v = 0.02
            // gives about 0.096.
            var p = 1 - Math.Pow(1 - logit, 5);
            p = HMath.MinMax(0, p, 1);
            if (p < 0 || double.IsNaN(p)) throw new HeurekaModelErrorException("Invalid self thinning proportion, must be >= 0");
            return p;
        }

        internal double SelfThinningLimit()
        {
            var expVal = _invBald *                SelfThinningLimitCoefficient[0] + _invBaldSqr *                   SelfThinningLimitCoefficient[1] +
                              _sis *               SelfThinningLimitCoefficient[2] + _sip *                          SelfThinningLimitCoefficient[3] +
                        _noOfStems *           SelfThinningLimitCoefficient[4] + Math.Pow(_noOfStems, 2) *       SelfThinningLimitCoefficient[5] +
               _spruceProportion *             SelfThinningLimitCoefficient[6] + _spruceProportionSqr *          SelfThinningLimitCoefficient[7] +
                _leafProportion  *             SelfThinningLimitCoefficient[8] + _leafProportionSqr *            SelfThinningLimitCoefficient[9] + SelfThinningLimitCoefficient[10];
            // The exponential keeps the limit positive whenever the sum is finite.
            var limit = Math.Exp(expVal);
            if (limit < 0 || double.IsNaN(limit)) throw new HeurekaModelErrorException("Invalid self thinning limit, must be >= 0");
            return limit;
        }

        private void getCommonData(PredictionUnit pUnit, double sisFactor = 1.0)
        {
            TreeCollection.AggregatedValues treeCol = pUnit.Trees.After;
            _totalBa = treeCol.BasalAreaExclSaplings;
            _logTotalBa = Math.Log(_totalBa);
            // Adding 10 keeps the inverse finite when the mean age is 0.
            _invBald = 1 / (treeCol.MeanAgeTotalExclSaplings + 10);
            _invBaldSqr = Math.Pow(_invBald, 2);
            _noOfStems = treeCol.NoOfStemsExclSaplings;
            // Sums basal area over every pine group code, not only a single code.
            _pineProportion = SpeciesCodeConverter.Pines.Sum(sp => treeCol.SpeciesBasalArea[sp]) / _totalBa;
            _spruceProportion = treeCol.SpeciesBasalArea[SpeciesGroupCode.Spruce] / _totalBa;
            // Deciduous share is the remainder. A zero total basal area makes these proportions
            // NaN, so CalibrateMortality then throws from SelfThinningLimit.
            _leafProportion = 1 - _pineProportion - _spruceProportion;
            _spruceProportionSqr = Math.Pow(_spruceProportion,2);
            _leafProportionSqr = Math.Pow(_leafProportion,2);

            // A stand with more than half its basal area in pine uses the pine site index and sets
            // the spruce one to zero; otherwise it is the reverse. Only one site index term ever
            // contributes.
            if (_pineProportion > 0.5)
            {
                _sip = pUnit.Before.SiteIndexPine;
                _sis = 0;
            }
            else
            {
                _sip = 0;
                _sis = pUnit.Before.SiteIndexSpruce;
            }
            // The factor scales only the spruce site index, so it has no effect in pine-dominated
            // stands.
            _sis *= sisFactor;
        }
        /// <summary>
        /// Computes (1 - tanh((ba/limit - 1)/0.1))/2, giving 0.5 at the limit, about 0.88 at 90% of
        /// it and about 0.12 at 110%. The ba used is BasalArea, not the sapling-excluded value from
        /// the constructor.
        /// </summary>
        private double getTransitionFactor(PredictionUnit pUnit, double selfThinLimit)
        {
            double ba = pUnit.Trees.After.BasalArea;
            var x = (-1 + ba / selfThinLimit) / 0.1;
            x = Math.Tanh(x);
            x = (1 - x) / 2;
            return x;
        }
    }
}
