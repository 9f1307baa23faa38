/*
 * Estimates self-thinning mortality and the self-thinning stem-number limit for a prediction unit
 * from its stand aggregates. The static constructor fills two 11-element coefficient tables, and
 * the instance constructor caches the stand predictors once through getCommonData. SelfThinning
 * and SelfThinningLimit then each combine the same cached predictors linearly with their own
 * table, so either can be called any number of times without re-reading the stand.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
#pragma warning disable 1591  // Missing XML comment for publicly visible type or member


namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Class for handling calculation of mortality 
    /// </summary>
    internal class MortalitySoderberg 
    {
        #region private members
       
        /// <summary>
        /// Coefficient tables indexed in the order of the terms in each equation; index 10 is the
        /// constant term.
        /// </summary>
        private static double[] SelfThinningCoefficient;
        private static double[] SelfThinningLimitCoefficient;

        /// <summary>
        /// Predictors cached by getCommonData and read by both equations; they describe the stand
        /// when the instance was built and are not refreshed later.
        /// </summary>
        private PredictionUnit _pUnit;
        private double _totalBa,_logTotalBa;
        private double _invBald,_invBaldSqr;
        private double _pineProportion,_leafProportion,_leafProportionSqr;
        private double _spruceProportion,_spruceProportionSqr;
        private double _noOfStems;
        private double _sis, _sip;
        #endregion

        #region internal methods

        internal MortalitySoderberg(PredictionUnit pUnit,double sisFactor=1)
        {
            getCommonData(pUnit,sisFactor);
        }

        internal double SelfThinning()
        {
            // Linear predictor of the single-step thinning rate; index 10 adds the constant.
            double sof = _invBald * SelfThinningCoefficient[0] + _invBaldSqr * SelfThinningCoefficient[1] +
                         _totalBa * SelfThinningCoefficient[2] + _logTotalBa * SelfThinningCoefficient[3] +
                         _sis * SelfThinningCoefficient[4] + _sip * SelfThinningCoefficient[5] +
                         _spruceProportion * SelfThinningCoefficient[6] + _spruceProportionSqr * SelfThinningCoefficient[7] +
                         _leafProportion * SelfThinningCoefficient[8] + _leafProportionSqr * SelfThinningCoefficient[9] +
                         SelfThinningCoefficient[10];

            // Compounds the rate over five steps, e.g. sof = 0.1 gives 1 - 0.9^5 = 0.40951; the
            // result is then limited to [0, 1].
            double proportionDead = 1 - Math.Pow(1 - sof, 5);
            proportionDead = HMath.MinMax(0, proportionDead, 1);
            // NaN, for example from zero basal area making the proportions undefined, is still
            // rejected here.
            if (proportionDead < 0 || double.IsNaN(proportionDead))
            {
                throw new HeurekaModelErrorException("Invalid self thinning proportion, must be >= 0");
            }
           
            return proportionDead;
        }

        /// <summary>
        ///  Calculates the value of Nmax based on Equation (2) in Soderberg
        ///              Skogsteri Elektroniskt Produktion och aktuell information
        ///              Fristaende ekvationer
        /// </summary>
        internal double SelfThinningLimit()
        {
            // The natural log of the limit, using stem count and its square in place of basal
            // area.
            double estimLn = _invBald * SelfThinningLimitCoefficient[0] + _invBaldSqr * SelfThinningLimitCoefficient[1] +
                             _sis * SelfThinningLimitCoefficient[2] + _sip * SelfThinningLimitCoefficient[3] +
                             _noOfStems * SelfThinningLimitCoefficient[4] + Math.Pow(_noOfStems, 2) * SelfThinningLimitCoefficient[5] +
                             _spruceProportion * SelfThinningLimitCoefficient[6] + _spruceProportionSqr * SelfThinningLimitCoefficient[7] +
                             _leafProportion * SelfThinningLimitCoefficient[8] + _leafProportionSqr * SelfThinningLimitCoefficient[9] +
                             SelfThinningLimitCoefficient[10];

            // Exponentiation keeps the limit positive, so only NaN input makes the check below
            // fire.
            double n = Math.Exp(estimLn);
            
            if (n < 0 || double.IsNaN(n))
            {
                throw new HeurekaModelErrorException("Invalid self thinning limit, must be >= 0");
            }

            return n;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Reads the unit's After aggregates, excluding saplings; zero basal area makes the log and
        /// all species proportions non-finite.
        /// </summary>
        private void getCommonData(PredictionUnit pUnit, double sisFactor = 1)
        {
            _pUnit = pUnit;

            TreeCollection.AggregatedValues sBefore = pUnit.Trees.After;
            _totalBa = sBefore.BasalAreaExclSaplings;
            _logTotalBa = Math.Log(_totalBa);
            // Adding 10 keeps the inverse finite at age 0; a mean age of 40 gives 0.02, squared
            // 0.0004.
            _invBald = 1.0 / (sBefore.MeanAgeTotalExclSaplings + 10);
            _invBaldSqr = Math.Pow(_invBald, 2);
            _noOfStems = sBefore.NoOfStemsExclSaplings;

            _pineProportion = (sBefore.SpeciesBasalArea[SpeciesGroupCode.Pine] +
                               sBefore.SpeciesBasalArea[SpeciesGroupCode.Contorta])/_totalBa;

            _spruceProportion = sBefore.SpeciesBasalArea[SpeciesGroupCode.Spruce]/_totalBa;
            // Broadleaves are whatever basal area is neither pine nor spruce.
            _leafProportion = 1 - _pineProportion - _spruceProportion;
            _spruceProportionSqr = Math.Pow(_spruceProportion, 2);
            _leafProportionSqr = Math.Pow(_leafProportion, 2);

            // Only one site index is used, chosen by pine dominance: with a pine share of 0.6 the
            // pine index is used and _sis stays 0.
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

            // The factor only scales the spruce site index, so it has no effect on pine-dominated
            // units.
            _sis *= sisFactor;
        }
        #endregion
        #region private structs Constructors

        static MortalitySoderberg()
        {
            SelfThinningCoefficient = new[] { 0.60949, -12.5903, 0.0003317, -0.01006, 0.000173, 0.000156, -0.013, 0.0119, 0.0189, -0.0174, 0.0232 };
            SelfThinningLimitCoefficient = new[] { -18.612, -765.295, 0.04798, 0.05589, 6.717e-05, -2.864e-09, 0.7204, -0.4879, 0.1062, -0.2073, 2.5225 };
        }
        #endregion

    }
}
