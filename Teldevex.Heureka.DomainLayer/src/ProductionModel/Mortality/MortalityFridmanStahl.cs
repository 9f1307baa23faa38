/*
 * Computes the stages of the Fridman-Ståhl mortality model for one prediction unit. GetStep1 gives
 * a logistic probability that any mortality occurs, and GetStep2 gives the proportion of basal
 * area that dies. GetStep2b gives a value the stochastic caller turns into a random spread, and
 * GetStep3 gives each tree's logistic share. The constructor runs getCommonData once, caching
 * stand-level predictors from the unit's after-period aggregates into fields that every step
 * reads. Each coefficient array is matched by position to the terms of its equation, so entries
 * must keep that order.
 */
using static Teldevex.Heureka.DomainLayer.Forest.TreeCollection;
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    /// <summary>
    /// class that handles MortalitySingleTree calculations according to Fridman-Ståhl
    /// </summary>
    internal class MortalityFridmanStahl
    {
        /// <summary>
        /// Class implements Fridman-Ståhls deterministic mortality model
        /// </summary>
        /// <param name="pUnit"></param>
        internal MortalityFridmanStahl(Forest.PredictionUnit pUnit)
        {
            // Must run before any step method, since all of them read the fields it fills; nothing
            // is recomputed later, so a changed unit needs a new instance.
            this.getCommonData(pUnit);
        }

        /// <summary>
        /// calculates cut fraction 
        /// signal if trees will be cut at all this period
        /// </summary>
        /// <returns></returns>
        internal double GetStep1()
        {
            // Linear predictor where each coefficient multiplies the term at the same index;
            // altitude enters squared and plot area as a natural log.
            double arg =
                Step1Coefficient[0] +
                Step1Coefficient[1] * this._totalBa +
                Step1Coefficient[2] * this._logTotalBa +
                Step1Coefficient[3] * this._dec10Indicator +
                Step1Coefficient[4] * Math.Pow(_pUnit.SiteData.Altitude, 2) +
                Step1Coefficient[5] * this._mdbh2 +
                Step1Coefficient[6] * this._wetIndicator +
                Step1Coefficient[7] * this._otherDecIndicator +
                Step1Coefficient[8] * (_pUnit.SiteData.Peat ? 1.0 : 0.0) +
                Step1Coefficient[9] * Math.Log(this._plotArea);
            // Logistic transform e^arg/(1+e^arg): arg 0 gives 0.5. Above roughly 709 Math.Exp
            // returns infinity, infinity over infinity is NaN, and the check below throws.
            double res = Math.Exp(arg);
            double p = res / (1 + res);
            if (double.IsNaN(p)) throw new HeurekaModelErrorException("Invalid proportion of basal area, must be >= 0");
            return p;
        }

        /// <summary>
        /// calculates the fraction of basal area to be removed
        /// If deterministic= false, series 2 of model, i.e., for simulation, if deterministic= true, jump straight to the median result  
        /// </summary>
        /// <param name="deterministic"></param>
        /// <returns></returns>
        internal double GetStep2(bool deterministic)
        {
            // The two tables differ only in the intercept (-5.84 versus -5.9), so for identical
            // predictors the stochastic value is e^-0.06, about 0.94, times the deterministic one
            // before the caller's random factor.
            var coefficients = deterministic ? Step2DeterCoefficient : Step2StokCoefficient;

            // Exponential of a linear predictor, so p is always positive but unbounded above until
            // the clamp below.
            double p = Math.Exp(
                coefficients[0] +
                coefficients[1] * this._plotArea +
                coefficients[2] * this._logTotalBa +
                coefficients[3] * this._mdbh +
                coefficients[4] * this._baldSqr +
                coefficients[5] * this._mdbh2 +
                coefficients[6] * Math.Log(this._pUnit.Trees.After.NoOfStems) +
                coefficients[7] * this._wetIndicator +
                coefficients[8] * this._nEdge + // added 1.2.2
                coefficients[9] * this._leafProportion + // added 1.2.2
                coefficients[10] * this._thinningIndicator);

            if (double.IsNaN(p))
                throw new HeurekaModelErrorException("Invalid proportion of basal area, must be >= 0");

            // Values above 0.9999 become a full loss and values below 0.00001 become none; values
            // between pass unchanged.
            if (p > 0.9999)
                p = 1.0;
            else if (p < 0.00001)
                p = 0.0;

            return p;
        }

        /// <summary>
        /// return median value of basal area corrected cut fraction in REMEL
        /// </summary>
        /// <returns></returns>
        internal double GetStep2b()
        {
            // Linear in the same stand predictors as GetStep2; the stochastic caller takes its
            // square root as the parameter of a Gaussian draw.
            return -0.274 +
                0.00056 * this._plotArea +
                0.0762 * this._logTotalBa +
                1.83 * this._mdbh +
                0.00000171 * this._baldSqr +
                1.5 * this._mdbh2;
        }

        /// <summary>
        /// step 3 in Friman Ståhl model, mortalitites for single trees  
        /// </summary>
        /// <param name="aTree"></param>
        /// <returns></returns>
        internal double GetStep3(Forest.ITree aTree)
        {
            // Trees under diameter 4 get zero; this also keeps the reciprocal-diameter terms in
            // the spruce and fallback equations from dividing by zero.
            if (aTree.Diameter < 4) return 0.0;

            double lnP;

            // split by main species, use mostly same equations and use fallback for trivials
            switch (aTree.SpeciesGroup)
            {
                // Contorta and larch reuse the pine equation; aspen, other broadleaf and every
                // other unlisted group reach the fallback equation.
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    lnP = this.getStep3Pine(aTree);
                    break;
                case SpeciesGroupCode.Spruce:
                    lnP = this.getStep3Spruce(aTree);
                    break;
                case SpeciesGroupCode.Birch:
                    lnP = this.getStep3Birch(aTree);
                    break;
                case SpeciesGroupCode.Oak:
                case SpeciesGroupCode.Beech:
                case SpeciesGroupCode.SouthernBroadleaf:
                    lnP = this.getStep3DeciduousTree(aTree);
                    break;
                default:
                    lnP = this.getStep3TrivialTree(aTree);
                    break;
            }

            // Each species equation returns a logit; larger lnP means higher mortality after the
            // logistic transform into 0..1.
            double z = Math.Exp(lnP);
            return z / (1 + z);
        }

        private double getStep3Pine(Forest.ITree aTree)
        {
            // Diameter divided by 100 enters both linearly and squared.
            var d = aTree.Diameter / 100;
            return Step3PineCoefficient[0] +
                Step3PineCoefficient[1] * this._logTotalBa +
                Step3PineCoefficient[2] * aTree.Bal +
                Step3PineCoefficient[3] * d +
                Step3PineCoefficient[4] * Math.Pow(d, 2) +
                Step3PineCoefficient[5] * this._mdbh +
                Step3PineCoefficient[6] * this._mdbh2 +
                Step3PineCoefficient[7] * this._wetIndicator +
                Step3PineCoefficient[8] * this._pineIndicator;
        }

        private double getStep3Spruce(Forest.ITree aTree)
        {
            // Uses the reciprocal of diameter / 100: diameter 20 gives 5, so thinner trees get a
            // larger term.
            return Step3SpruceCoefficient[0] +
                Step3SpruceCoefficient[1] * this._totalBa +
                Step3SpruceCoefficient[2] * aTree.Bal +
                Step3SpruceCoefficient[3] * (1f / (aTree.Diameter / 100f)) +
                Step3SpruceCoefficient[4] * this._mdbh +
                Step3SpruceCoefficient[5] * this._nEdge +
                Step3SpruceCoefficient[6] * this._pineIndicator +
                Step3SpruceCoefficient[7] * this._thinningIndicator;
        }

        private double getStep3Birch(Forest.ITree aTree)
        {
            var d = aTree.Diameter / 100;
            // Same diameter form as pine, plus unsquared altitude and arithmetic mean diameter.
            return Step3BirchCoefficient[0] +
                Step3BirchCoefficient[1] * this._totalBa +
                Step3BirchCoefficient[2] * aTree.Bal +
                Step3BirchCoefficient[3] * d +
                Step3BirchCoefficient[4] * Math.Pow(d, 2) +
                Step3BirchCoefficient[5] * this._pUnit.SiteData.Altitude +
                Step3BirchCoefficient[6] * this._mdbh;
        }

        private double getStep3DeciduousTree(Forest.ITree aTree)
        {
            // Uses only total basal area, aTree.Bal and diameter / 100.
            return Step3DeciduousCoefficient[0] +
                Step3DeciduousCoefficient[1] * this._totalBa +
                Step3DeciduousCoefficient[2] * aTree.Bal +
                Step3DeciduousCoefficient[3] * (aTree.Diameter / 100f);
        }

        private double getStep3TrivialTree(Forest.ITree aTree)
        {
            // Reciprocal diameter as in spruce, plus altitude and latitude unscaled.
            return Step3TrivialCoefficient[0] +
                Step3TrivialCoefficient[1] * this._totalBa +
                Step3TrivialCoefficient[2] * aTree.Bal +
                Step3TrivialCoefficient[3] * (1f / (aTree.Diameter / 100f)) +
                Step3TrivialCoefficient[4] * this._edge +
                Step3TrivialCoefficient[5] * this._pUnit.SiteData.Altitude +
                Step3TrivialCoefficient[6] * this._pUnit.SiteData.Latitude;
        }

        // coefficient table for step 1, equation 1 of Fridmann-Ståhl model
        private static double[] Step1Coefficient =
        {
            -9.07,
            0.0216,
            0.733,
            0.401,
            0.00000162,
            -16.6,
            0.129,
            0.686,
            0.278,
            0.862
        };

        // determinstic mortality equation for step2
        private static readonly double[] Step2DeterCoefficient =
        {
            -5.84,
            -0.00449,
            -1.65,
            23.9,
            0.0000121,
            -19.0,
            0.776,
            0.107,
            0.217,
            0.13,
            0.14
        };

        // Stochastic mortality equation for step2
        private static readonly double[] Step2StokCoefficient =
        {
            -5.9,
            -0.00449,
            -1.65,
            23.9,
            0.0000121,
            -19.0,
            0.776,
            0.107,
            0.217,
            0.13,
            0.14
        };

        /// <summary>
        /// Nine entries, matched by index to the terms of getStep3Pine.
        /// </summary>
        private static double[] Step3PineCoefficient =
        {
            -1.98,
            -0.739,
            0.028,
            -17.4,
            21.5,
            25.6,
            -26.6,
            0.327,
            -0.456
        };

        /// <summary>
        /// Eight entries, matched by index to the terms of getStep3Spruce.
        /// </summary>
        private static double[] Step3SpruceCoefficient =
        {
            -4.58,
            -0.0545,
            0.0282,
            0.042,
            11.2,
            0.577,
            -0.594,
            0.323
        };

        /// <summary>
        /// Seven entries, matched by index to the terms of getStep3Birch.
        /// </summary>
        private static double[] Step3BirchCoefficient =
        {
            -2.83,
            -0.0665,
            0.0362,
            -16.5,
            27.7,
            0.000011,
            15.7
        };

        /// <summary>
        /// Four entries, matched by index to the terms of getStep3DeciduousTree.
        /// </summary>
        private static double[] Step3DeciduousCoefficient =
        {
            -3.67,
            -0.14,
            0.168,
            3.34
        };

        /// <summary>
        /// Seven entries, matched by index to the terms of getStep3TrivialTree.
        /// </summary>
        private static double[] Step3TrivialCoefficient =
        {
            -5.4,
            -0.0688,
            0.0693,
            0.0634,
            -0.345,
            0.0000212,
            0.0498
        };

        // variables
        private Forest.PredictionUnit _pUnit;
        /// <summary>
        /// Fixed plot area, used through its log in GetStep1 and linearly in GetStep2 and
        /// GetStep2b.
        /// </summary>
        private double _plotArea;
        private double _totalBa;
        /// <summary>
        /// Natural log of _totalBa; negative infinity when basal area is zero.
        /// </summary>
        private double _logTotalBa;
        private double _mdbh;
        /// <summary>
        /// Squared quadratic mean diameter, derived in getCommonData.
        /// </summary>
        private double _mdbh2;
        private double _baldSqr;
        private int _wetIndicator;
        private int _nEdge;
        private int _edge;
        private double _leafProportion;
        /// <summary>
        /// Only used to derive _leafProportion.
        /// </summary>
        private double _spruceProportion;
        private double _pineProportion;
        private int _thinningIndicator;
        private int _pineIndicator;
        private int _dec10Indicator;
        private int _otherDecIndicator;

        /// <summary>
        /// builds commondata from given predUnit
        /// </summary>
        /// <param name="pUnit"></param>
        private void getCommonData(Forest.PredictionUnit pUnit)
        {
            // Assigned first because the indicator and treatment checks below read the unit
            // through this field.
            _pUnit = pUnit;
            var d = pUnit.Trees.After;

            // in REMEL this would depend on spatial position and the plot_size_option
            //	by default, use the circle with 20m radius:
            _plotArea = 314.159;
            // Must be set before the log, _mdbh2 and the proportions, which all derive from it;
            // zero basal area turns the proportions into NaN or infinity.
            _totalBa = d.BasalArea;
            _logTotalBa = Math.Log(this._totalBa);
            _mdbh = d.MeanDiameterArithmetic / 100.0;
            _baldSqr = Math.Pow(d.MeanAgeTotal, 2);
            // Stands with practically no stems get 0 instead of a division by zero.
            if (d.NoOfStemsExclSaplings > 0.0001)
            {
                // 4/π · BA / stems is the squared quadratic mean diameter: BA 20 and 1000 stems
                // give about 0.0255, a diameter near 0.16 in BA's length unit.
                _mdbh2 = 4.0 / Math.PI * this._totalBa / d.NoOfStemsExclSaplings;
            }
            else
            {
                _mdbh2 = 0.0;
            }
            _wetIndicator = (_pUnit.SiteData.SoilMoistCode == SoilMoistureType.Moist || _pUnit.SiteData.SoilMoistCode == SoilMoistureType.Wet) ? 1 : 0;
            _nEdge = 0;
            _edge = 0;
            // 1 when CheckTreatment finds selection cutting or thinning for arguments 0 and 5.
            _thinningIndicator = pUnit.CheckTreatment(0, 5, TreatmentType.Selection | TreatmentType.Thinning) ? 1 : 0;
            // Pine and contorta together count as pine: pine 14 of 20 gives 0.7, setting
            // _pineIndicator to 1, and with spruce 4 the leaf share is 0.1, setting
            // _dec10Indicator to 1.
            _pineProportion = (d.SpeciesBasalArea[SpeciesGroupCode.Pine] + d.SpeciesBasalArea[SpeciesGroupCode.Contorta]) / this._totalBa;
            _spruceProportion = d.SpeciesBasalArea[SpeciesGroupCode.Spruce] / this._totalBa;
            _leafProportion = 1.0 - this._pineProportion - this._spruceProportion;
            _dec10Indicator = _leafProportion < 0.1 ? 0 : 1;
            _pineIndicator = _pineProportion < 0.7 ? 0 : 1;
            _otherDecIndicator = 0;
            // Scans every tree of the unit, not just those passed to GetStep3, and stops at the
            // first aspen or other broadleaf; foreach casts each element to Forest.Tree.
            foreach (Forest.Tree tree in pUnit.Trees)
            {
                if (tree.SpeciesGroup == SpeciesGroupCode.Aspen || tree.SpeciesGroup == SpeciesGroupCode.OtherBroadleaf)
                {
                    _otherDecIndicator = 1;
                    break;
                }
            }
        }
    }
}
