/*
 * Computes the three SNS mortality terms for one prediction unit. The constructor reads stand and
 * site values once, from pUnit.Trees.After and SiteData, into fields that all later calls share.
 * GetStep1 and GetStep2 each return a stand-level probability, with the plot area scaling the
 * exponent relative to 314.16. GetStep3 returns a per-tree logistic probability whose linear
 * predictor is chosen by species group. MortalitySingleTreeSNS uses the three together: it
 * rescales step 3 per tree by a factor derived from step 2, then multiplies the result by step 1.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality {
    internal class MortalitySNS {
        private PredictionUnit _pUnit;
        private double _plotArea;
        private double _totalBa;
        private double _logTotalBa;
        private double _mdbh;
        private double _mdbh2;
        private double _baldSqr;
        private int _wetIndicator;
        private int _nEdge;
        private int _edge;
        private double _leafProportion;
        private double _spruceProportion;
        private double _pineProportion;
        private int _thinningIndicator;
        private int _pineIndicator;
        private double _age;
        private double _qmd;
        private double _n;
        private double _slope;
        private int _west;
        private int _peat;

        #region Coefficient arrays
        /// <summary>
        /// Each getStep3* method reads its array by position, so an entry's index fixes the term it
        /// multiplies. Inserting or reordering values changes the model.
        /// </summary>
        static private double[] Step3PineCoefficient = { -1.98, -0.739, 0.028, -17.4, 21.5, 25.6, -26.6, 0.327, -0.456 };
        static private double[] Step3SpruceCoefficient = { -4.58, -0.0545, 0.0282, 0.042, 11.2, 0.577, -0.594, 0.323 };
        static private double[] Step3BirchCoefficient = { -2.83, -0.0665, 0.0362, -16.5, 27.7, 0.0000110, 15.7 };
        static private double[] Step3DeciduousCoefficient = { -3.67, -0.140, 0.168, 3.34 };
        static private double[] Step3TrivialCoefficient = { -5.4, -0.0688, 0.0693, 0.0634, -0.345, 0.0000212, 0.0498 };
        #endregion

        /// <summary>
        /// All fields are filled here and never recomputed, so a change to the stand after
        /// construction is not seen unless a new instance is made.
        /// </summary>
        internal MortalitySNS(PredictionUnit pUnit) {
            getCommonData(pUnit);
        }

        internal double GetStep1() {
            // Coefficient is in wrong order in ISTR report on treatment schedule module
            double power = 3.1751 - 0.00417 * _age + 0.01382 * Math.Pow(_qmd, 1.5) - 0.6693 * Math.Sqrt(_totalBa)
                           + 0.004356 * (_pineProportion * _age) - 0.01112 * (_leafProportion * _age) - 1.0542 * (_slope / 100) + 0.1354 * _west
                           + 0.005803 * (_thinningIndicator * _totalBa) - 0.2201 * _peat;

            // For a plot area of 314.16 the exponent is -1, and res is the plain logistic
            // 1/(1+e^-power). For an area of 628.32 the exponent is -2, which squares that value.
            // A negative basal area makes Math.Sqrt return NaN, and that case throws below.
            double res = Math.Pow(1.0 + Math.Exp(-power), -(_plotArea / 314.16));
            if (double.IsNaN(res))
                throw new HeurekaModelErrorException("Invalid proportion of basal area, must be >= 0");

            return 1.0 - res;
        }

        internal double GetStep2() {
            // Coefficient is in wrong order in ISTR report on treatment schedule module
            double power = -7.8362 + 1.4666 * Math.Log(_n) - 0.0331 * Math.Sqrt(_n) - 0.0134 * _totalBa + 0.6221 * Math.Log(_qmd)
                           + 0.0755 * (Math.Log(_age) * _pineProportion) - 0.0553 * (Math.Log(_age) * _leafProportion) - 0.4622 * ((_slope / 100) * _west);

            // The exponent here is the inverse of the one in step 1, -(314.16/plotArea). For a
            // plot of 157.08 it is -2.
            double res = Math.Pow(1.0 + Math.Exp(-power), -(314.16 / _plotArea));
            if (double.IsNaN(res))
                throw new HeurekaModelErrorException("Invalid proportion of basal area, must be >= 0");

            // Values within 0.0001 of 1, or below 0.00001, snap to exactly 1 or 0, so the method
            // then returns exactly 0 or 1.
            if (res > 0.9999)
                res = 1;
            else if (res < 0.00001)
                res = 0;
            return 1.0 - res;
        }

        internal double GetStep3(ITree aTree) {
            // A diameter below 4 gives zero mortality before any species formula runs. This also
            // keeps the 1/(Diameter/100) terms in the spruce and fallback formulas away from a
            // zero divisor.
            if (aTree.Diameter < 4)
                return 0;

            double power;

            // Larch and Contorta share the pine predictor, and Oak, Beech and SouthernBroadleaf
            // share the deciduous one. Every other group, including unlisted ones, falls to the
            // fallback formula.
            switch (aTree.SpeciesGroup) {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    power = getStep3Pine(aTree);
                    break;
                case SpeciesGroupCode.Spruce:
                    power = getStep3Spruce(aTree);
                    break;
                case SpeciesGroupCode.Birch:
                    power = getStep3Birch(aTree);
                    break;
                case SpeciesGroupCode.Oak:
                case SpeciesGroupCode.Beech:
                case SpeciesGroupCode.SouthernBroadleaf:
                    power = getStep3DeciduousTree(aTree);
                    break;
                default:
                    power = getStep3TrivialTree(aTree);
                    break;
            }

            // The linear predictor is turned into a probability by the logistic function, so a
            // power of 0 gives 0.5 and a power of -2 gives about 0.119.
            double res = Math.Exp(power);
            return res / (1.0 + res);
        }

        double getStep3Pine(ITree aTree) {
            // Diameter is divided by 100 before use, which puts it on the same scale as _mdbh.
            double dbh = aTree.Diameter / 100f;
            return ((Step3PineCoefficient[0] + Step3PineCoefficient[1] * _logTotalBa) + Step3PineCoefficient[2] * aTree.Bal)
                   + Step3PineCoefficient[3] * dbh
                   + Step3PineCoefficient[4] * Math.Pow(dbh, 2)
                   + Step3PineCoefficient[5] * _mdbh
                   + Step3PineCoefficient[6] * _mdbh2
                   + Step3PineCoefficient[7] * _wetIndicator
                   + Step3PineCoefficient[8] * _pineIndicator;
        }

        double getStep3Spruce(ITree aTree) {
            // Unlike pine, spruce uses total basal area directly rather than its log, and it uses
            // the inverse of the scaled diameter.
            return Step3SpruceCoefficient[0] + (Step3SpruceCoefficient[1] * _totalBa + Step3SpruceCoefficient[2] * aTree.Bal)
                   + Step3SpruceCoefficient[3] * (1f / (aTree.Diameter / 100f))
                   + Step3SpruceCoefficient[4] * _mdbh
                   + Step3SpruceCoefficient[5] * _nEdge
                   + Step3SpruceCoefficient[6] * _pineIndicator
                   + Step3SpruceCoefficient[7] * _thinningIndicator;
        }

        /// <summary>
        /// Birch is the only predictor shown with a squared diameter besides pine. It also adds
        /// site altitude.
        /// </summary>
        double getStep3Birch(ITree aTree) {
            double dbh = aTree.Diameter / 100f;
            return (Step3BirchCoefficient[0] + Step3BirchCoefficient[1] * _totalBa + Step3BirchCoefficient[2] * aTree.Bal)
                   + Step3BirchCoefficient[3] * dbh
                   + Step3BirchCoefficient[4] * Math.Pow(dbh, 2)
                   + Step3BirchCoefficient[5] * _pUnit.SiteData.Altitude
                   + Step3BirchCoefficient[6] * _mdbh;
        }

        double getStep3DeciduousTree(ITree aTree) {
            return ((Step3DeciduousCoefficient[0] + Step3DeciduousCoefficient[1] * _totalBa) + Step3DeciduousCoefficient[2] * aTree.Bal)
                   + Step3DeciduousCoefficient[3] * (aTree.Diameter / 100f);
        }

        /// <summary>
        /// This fallback is the only predictor shown that uses latitude. It also uses altitude and
        /// inverse diameter.
        /// </summary>
        double getStep3TrivialTree(ITree aTree) {
            return ((Step3TrivialCoefficient[0] + Step3TrivialCoefficient[1] * _totalBa) + Step3TrivialCoefficient[2] * aTree.Bal)
                   + Step3TrivialCoefficient[3] * (1f / (aTree.Diameter / 100f))
                   + Step3TrivialCoefficient[4] * _edge
                   + Step3TrivialCoefficient[5] * _pUnit.SiteData.Altitude
                   + Step3TrivialCoefficient[6] * _pUnit.SiteData.Latitude;
        }

        void getCommonData(PredictionUnit pUnit) {
            _pUnit = pUnit;
            // Only the aggregated values "After" are read, so steps 1 to 3 describe the stand in
            // that state.
            TreeCollection.AggregatedValues val = pUnit.Trees.After;

            _plotArea = _pUnit.PlotArea;
            _totalBa = val.BasalArea;
            // A zero basal area makes this log negative infinity, and the proportions below become
            // NaN (0/0). GetStep1 then sees a NaN power and throws.
            _logTotalBa = Math.Log(_totalBa);
            _mdbh = val.MeanDiameterArithmetic / 100f;
            _baldSqr = Math.Pow(val.MeanAgeTotal, 2);

            // Using existing number of trees
            if (val.NoOfStemsExclSaplings > 0.0001)
                _mdbh2 = (1.0 / Math.PI) * 4f * _totalBa / val.NoOfStemsExclSaplings;
            else
                _mdbh2 = 0;
            // Only the Moist and Wet soil codes set the wet indicator, and this indicator is read
            // only by the pine predictor.
            _wetIndicator = (pUnit.SiteData.SoilMoistCode == SoilMoistureType.Moist || pUnit.SiteData.SoilMoistCode == SoilMoistureType.Wet)
                                ? 1
                                : 0;
            _nEdge = 0;
            _edge = 0; // Not used for Pine,spruce,birch,deciduous tree in this model

            // This is 1 when pUnit.CheckTreatment(0, 5, …) reports a thinning or selection
            // treatment. It feeds a term in step 1 and in the spruce predictor.
            _thinningIndicator = pUnit.CheckTreatment(0, 5, TreatmentType.Thinning | TreatmentType.Selection) ? 1 : 0;
            // The pine proportion counts Pine and Contorta but not Larch, even though GetStep3
            // gives Larch the pine predictor.
            _pineProportion = (val.SpeciesBasalArea[SpeciesGroupCode.Pine] + val.SpeciesBasalArea[SpeciesGroupCode.Contorta])
                              / _totalBa;
            _spruceProportion = (val.SpeciesBasalArea[SpeciesGroupCode.Spruce] / _totalBa);
            // The leaf proportion is whatever basal area is neither pine nor spruce, so any other
            // species counts toward it.
            _leafProportion = 1.0 - _pineProportion - _spruceProportion;
            // The indicator is 1 from a pine proportion of exactly 0.7 upward. For example, 0.69
            // gives 0.
            _pineIndicator = (_pineProportion < 0.7 ? 0 : 1);
            _age = val.MeanAgeTotal;
            _n = val.NoOfStems;
            // For example, a basal area of 20 with 1000 stems gives sqrt(20 / 0.0785) ≈ 15.96.
            // Zero stems make the division infinite.
            _qmd = Math.Sqrt(_totalBa / (7.85e-05 * _n));
            // Slope and west stay at 0, so their terms in steps 1 and 2 add nothing.
            _slope = 0;
            _west = 0;
            // The field keeps its default of 0 unless the site is peat, and in that case the peat
            // term lowers the step 1 power by 0.2201.
            if (pUnit.SiteData.Peat)
                _peat = 1;
        }
    }
}
