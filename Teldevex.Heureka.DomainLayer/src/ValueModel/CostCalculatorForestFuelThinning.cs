/*
 * Estimates harvester and forwarder costs for a forest fuel thinning. Construction fixes four
 * harvester coefficient sets and one forwarder set. They come from configuration, explicit
 * arguments or a dictionary, and any missing harvester set falls back to built-in defaults.
 * CalculateCost first runs Initialize, which copies stand variables from the before-state forest
 * data and the first cutting treatment's data into fields. It then calls ThinningCost, which
 * scales the forwarder and harvester costs by the biofuel-thinning cost trend. Harvester time is
 * the sum of four exponential regression models (boom, fell, processing, driving) per harvested
 * stem. Forwarder time comes from two clamped regressions fed into the forwarder coefficients.
 */
using System;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    internal class CostCalculatorForestFuelThinning : CostCalculatorHarvestBase
    {
        private double _thinningGrade;
        private double _stemsHarv;
        private double _sqrtStemsHarv;
        private double _volHarv;
        private double _thinRatio;
        private double _stems;
        private double _dg;
        private double _meanStemVol;
        private double _meanHeight;
        private double _dgv;
        private double _pinePerc;
        private double _thinningGradeStems;
        private double _volumeBefore;
        private int _corridorWidth;


        private HarvestCoefficients _cProc;
        private HarvestCoefficients _cMoveTree;
        private HarvestCoefficients _cFellTree;
        private HarvestCoefficients _cBoomTree;
        private ForestFuelThinningForwarderCostCoefficients _cForwarder;


        public CostCalculatorForestFuelThinning(IControlCategory cc)
            : base(cc)
        {
            // Custom sets are taken from configuration when present. Any set still null
            // afterwards, or all four when there is no custom selection, is filled by the defaults
            // call below.
            var customCoefficients = Configuration.SelectedForestFuelThinningCoefficient;

            if (customCoefficients != null)
            {
                _cProc = customCoefficients.CProc;
                _cMoveTree = customCoefficients.CMoveTree;
                _cFellTree = customCoefficients.CFellTree;
                _cBoomTree = customCoefficients.CBoomTree;
            }

            initDefaultHarvesterCoefficents();

            _cForwarder = Configuration.CoefficientForwarder;
        }


        /// <summary>
        /// A null argument means "use the default". Harvester sets are replaced by built-in
        /// defaults, and the forwarder set by the configured one.
        /// </summary>
        public CostCalculatorForestFuelThinning(IControlCategory cc,
            HarvestCoefficients cProc = null, HarvestCoefficients cMoveTree = null, HarvestCoefficients cFellTree = null, HarvestCoefficients cBoomTree = null,
            ForestFuelThinningForwarderCostCoefficients cForwarder = null)
            : base(cc)
        {
            _cProc = cProc;
            _cMoveTree = cMoveTree;
            _cFellTree = cFellTree;
            _cBoomTree = cBoomTree;
            initDefaultHarvesterCoefficents();
            _cForwarder = cForwarder ?? Configuration.CoefficientForwarder;
        }


        /// <summary>
        /// With a dictionary, all four process types must be present as keys. Missing keys make the
        /// indexer throw, and null values are not replaced by defaults here.
        /// </summary>
        public CostCalculatorForestFuelThinning(IControlCategory cc,
            IDictionary<ForestFuelThinningProcessTypes, HarvestCoefficients> coef = null,
            ForestFuelThinningForwarderCostCoefficients cForwarder = null)
            : base(cc)
        {
            if (coef == null)
            {
                initDefaultHarvesterCoefficents();
            }
            else
            {
                _cProc = coef[ForestFuelThinningProcessTypes.Proc];
                _cMoveTree = coef[ForestFuelThinningProcessTypes.Drive];
                _cFellTree = coef[ForestFuelThinningProcessTypes.Fell];
                _cBoomTree = coef[ForestFuelThinningProcessTypes.Boom];
            }

            _cForwarder = cForwarder ?? Configuration.CoefficientForwarder;
        }


        /// <summary>
        /// Only fills slots that are still null, so coefficient sets supplied by the caller or
        /// configuration are kept.
        /// </summary>
        private void initDefaultHarvesterCoefficents()
        {
            if (_cProc == null)
            {
                _cProc = DefaultHarvestCoefficients.DefaultProcessingTimeCoefficients();
            }

            if (_cMoveTree == null)
            {
                _cMoveTree = DefaultHarvestCoefficients.DefaultDrivingTimeCoefficients();
            }

            if (_cFellTree == null)
            {
                _cFellTree = DefaultHarvestCoefficients.DefaultFellingCoefficients();
            }

            if (_cBoomTree == null)
            {
                _cBoomTree = DefaultHarvestCoefficients.DefaultBoomCoefficients();
            }
        }


        public override Cost CalculateCost(TreatmentUnit tUnit, int period, Treatment treatment, IList<Result> results, FellingValue value)
        {
            Initialize(tUnit, period, treatment, results, value);
            // The cost year is the unit's calendar year for the period plus the treatment's
            // YearOffset.
            return ThinningCost(tUnit.GetYear(period) + treatment.YearOffset, treatment.TreatmentType);
        }

        public override string Name
        {
            get { return string.Empty; }
        }

        protected override Cost ThinningCost(double year, TreatmentType type)
        {
            var trend = Configuration.TreatmentCostTrend[TreatmentCostTrendType.BiofuelThinning, year];
            // Forwarder and harvester costs are scaled by the same trend factor. The third and
            // fourth components are zero, and the soil-damage cost is added without the trend.
            return new Cost(ForwarderCostThinning() * trend, HarvesterCostThinning() * trend, 0, 0, AvoidSoilDamageCost());
        }


        protected override void Initialize(TreatmentUnit tUnit, int period, Treatment treatment, IList<Result> results, FellingValue value)
        {
            base.Initialize(tUnit, period, treatment, results, value);

            //period is index in treatment unit
            int tres = period == 0 ? 0 : period - tUnit.StartPeriod;
            object[] tObjsBefore = results[tres].Treatment(typeof(TreatmentData));
            // Uses the data of the first cutting treatment in that result. Its thinning intensity,
            // cut volume and harvested Dg feed the models.
            int beforeNdx = FindFirstCuttingTreatment(tObjsBefore);
            TreatmentData tData = (TreatmentData)tObjsBefore[beforeNdx];

            CalculateBasicVariables(tData, value);

            ForestData uBefore = tUnit.GetBefore(period);
            tUnit.GetAfter(period);

            _stemsHarv = HarvestedStemsTot;
            _sqrtStemsHarv = Math.Sqrt(_stemsHarv);
            _stems = uBefore.NoOfStemsExclOverstorey;
            _dgv = uBefore.MeanDiameterDGVExclOverstorey;
            _dg = uBefore.MeanDiameterDgExclOverstorey;
            _volumeBefore = uBefore.VolumeExclOverstorey;

            // The stem thinning grade is in percent. For example, 400 harvested of 1600 stems
            // gives 25.
            _thinningGradeStems = _stemsHarv / _stems * 100.0;
            _thinningGrade = tData.ThinningIntensity;
            _volHarv = tData.VolumeCutTotal;
            // For example, 160 of volume over 1600 stems gives a mean stem volume of 0.1.
            _meanStemVol = _volumeBefore / _stems;

            _meanHeight = uBefore.MeanHeightExclOverstorey;

            // The pine share is expressed as a percentage of the volume before thinning, excluding
            // overstorey.
            _pinePerc = uBefore.SpeciesVolumeExclOverstorey[SpeciesGroupCode.Pine] / uBefore.VolumeExclOverstorey * 100;

            // The thinning ratio is the Dg of harvested trees over the stand Dg before thinning.
            // For example, 12 / 15 gives 0.8.
            _thinRatio = tData.DgHarv / _dg;

            var tu = tUnit.GetTreatmentControlCategory(period).GetControlTable<CostControlTable>();

            // Without a cost control table for the period, a corridor width of 1 is used.
            _corridorWidth = tu == null ? 1 : tu.ForestFuelThinningCorridorWidth;
        }

        protected override double ForwarderCostThinning()
        {
            // The modelled productivity per hour is reduced by a fixed 0.42 factor before use.
            double forestryForwProdHour = thinningForwardingProductivity() * 0.42;
            // Residue mass divided by hourly productivity gives machine hours. These are corrected
            // by the configured productivity factor and priced at the forwarder hourly cost.
            return ExtractedHarvestResidueMass / forestryForwProdHour / Configuration.G15ProdCorrForestFuelForwarding * Configuration.ForwarderCostThinFF;
        } /* ForwarderCostThinning */

        protected override double HarvesterCostThinning()
        {
            double time = thinningHarvesterTime();
            double natureConservationCost = GetNatureConservationCost();
            double checkerboardFellingCost = GetCheckerboardFellingCost();

            // Harvester hours are priced at the harvester hourly cost. Nature-conservation and
            // checkerboard-felling costs are added unscaled.
            return time / Configuration.G15ProdCorrForestFuelHarvesting * Configuration.HarvesterCostThinFF + natureConservationCost + checkerboardFellingCost;
        } /* HarvesterCostThinning */

        /// <summary>
        /// This calculator prices only thinning harvester and forwarder work, so residue extraction
        /// and final felling stay zero.
        /// </summary>
        protected override double HarvestResidueExtractionCostThinning()
        {
            return 0;
        }

        protected override double HarvesterCostFinalFelling()
        {
            return 0;
        }

        protected override double ForwarderCostFinalFelling()
        {
            return 0;
        }

        private double thinningHarvesterTime()
        {
            double t1 = getHarvesterTime(_cBoomTree);
            double t2 = getHarvesterTime(_cFellTree);
            double t3 = getHarvesterTime(_cProc);
            double t4 = getHarvesterTime(_cMoveTree);

            // The four per-stem times are summed, multiplied by harvested stems and divided by
            // 3600, converting seconds to hours.
            return (t1 + t2 + t3 + t4) * _stemsHarv / 3600;
        }


        private double getHarvesterTime(HarvestCoefficients coef)
        {
            // A log-linear model: each coefficient weights one stand variable. A zero coefficient
            // drops its term.
            double tmp = coef.cConstant
                       + coef.cThinGradeStems * _thinningGradeStems
                       + coef.cThinningGrade * _thinningGrade
                       + coef.cStemsHarv * _stemsHarv
                       + coef.cSqrtHarvStems * _sqrtStemsHarv
                       + coef.cVolHarv * _volHarv
                       + coef.cThinRatio * _thinRatio
                       + coef.cCorrW2 * _corridorWidth
                       + coef.cStems * _stems
                       + coef.cInvStems2 / (_stems * _stems)
                       + coef.cInvStems / _stems
                       + coef.cMeanStemVol * _meanStemVol
                       + coef.cMeanStemVol2 * _meanStemVol * _meanStemVol
                       + coef.cSqrtMeanStemVol * Math.Sqrt(_meanStemVol)
                       + coef.cMeanHeight * _meanHeight
                       + coef.cDgvDivDg * _dgv / _dg
                       + coef.dDgv * _dgv
                       + coef.cDg * _dg
                       + coef.cMeanHeightDivDgv * _meanHeight / _dgv
                       + coef.cPineProp * _pinePerc;

            // The exponentiated sum is multiplied by Qc. For example, a sum of 2 gives about
            // 7.389, and Qc 1.02 gives about 7.537.
            tmp = coef.Qc * Math.Exp(tmp);

            return tmp;
        }


        private double thinningForwardingProductivity()
        {
            // Clamped to at least 0.01 so the square root and division in t4 stay positive and
            // finite.
            double tmp = Math.Max(0.01, -19.196 - 0.0016382 * _stems - 2.669 * _thinRatio - 10.996 * _volHarv / _stems - 0.0044746 * _stems
                    * _thinningGradeStems / 100 - 0.30917 * _thinningGradeStems + 0.286162 * _volHarv * _thinningGrade / 100
                    + 1.07133 * Math.Sqrt(_stems * _thinningGradeStems / 100) - 10836571.0 / (_stems * _stems) + 26498 / _stems);

            // Also clamped to at least 0.01, because t1 divides by this value and uses it in the
            // exponent.
            double tmp2 = Math.Max(0.01, -0.36204 - 0.00001418 * _stems + 0.05947 * _thinRatio + 1.4168 * _volHarv / _stems
               - 0.00005753 * _stems * _thinningGradeStems / 100 - 0.0026661 * _thinningGradeStems + 0.0044796 * _volHarv * _thinningGrade / 100
               + 0.011513 * Math.Sqrt(_stems * _thinningGradeStems / 100) - 365018 / (_stems * _stems) + 640.83 / _stems - 0.5624 * Math.Sqrt(_volHarv / _stems));

            // t1 through t4 are time terms per unit of load. t3 grows with the base class's
            // TerrainTransportDistance and shrinks with load size.
            double t1 = (_cForwarder.cA / (2 - Math.Exp(-2 * tmp2 / _cForwarder.cGv)) + (_cForwarder.cA + _cForwarder.cB * _cForwarder.cGv) / _cForwarder.cGv * tmp2) / tmp2;
            double t2 = _cForwarder.cKc / _cForwarder.cGv;
            double t3 = (2 * TerrainTransportDistance / _cForwarder.cVskot + 0.7) / _cForwarder.cLoadSize;
            double t4 = 0.0184 / (0.159 * Math.Sqrt(tmp)) + 100 / (tmp * _cForwarder.cVlast);
            // info: speed unit within brackets is m/min

            return 60 / (t1 + t2 + t3 + t4);
        }

        /// <summary>
        /// Takes stand values directly instead of treatment data. Coefficients still come from
        /// configuration through the first constructor. Unlike Initialize, thinningGrade is given
        /// as a fraction and multiplied by 100, so 0.3 becomes 30.
        /// </summary>
        public CostCalculatorForestFuelThinning(IControlCategory cc,
            double stemsHarv, double stems, double volumeBefore, double thinningGrade,
            double volHarv, double meanHeight, double dgv, double dg, double pinePercent, double dgHarv, int corridorWidth)
            : this(cc)
        {
            _stemsHarv = stemsHarv;
            _stems = stems;
            _dgv = dgv;
            _dg = dg;
            _volumeBefore = volumeBefore;
            _thinningGradeStems = _stemsHarv / _stems * 100.0;
            _thinningGrade = thinningGrade * 100;
            _volHarv = volHarv;
            _meanStemVol = _volumeBefore / _stems;
            _meanHeight = meanHeight;
            _pinePerc = pinePercent;
            _thinRatio = dgHarv / _dg;
            _sqrtStemsHarv = Math.Sqrt(_stemsHarv);
            _corridorWidth = corridorWidth;
            TerrainTransportDistance = Configuration.TerrainTransportDistance;
        }


        /// <summary>
        /// These methods expose the private calculations so the models can be checked with the
        /// values set by the constructor above.
        /// </summary>
        public double TestMethod_ThinningForwardingProductivty()
        {
            return thinningForwardingProductivity();
        }

        public double TestMethod_ThinningHarvesterTime()
        {
            return thinningHarvesterTime();
        }

        public double TestMethod_ThinningHarvesterTime(HarvestCoefficients coef)
        {
            return getHarvesterTime(coef);
        }
    }
}
