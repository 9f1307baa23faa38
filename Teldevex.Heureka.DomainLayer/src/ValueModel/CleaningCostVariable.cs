/*
 * Estimates a cleaning cost from the stems cut, their mean height and diameter, the spruce share,
 * slope and terrain transport distance. There are two ways to use it. In the first, CalculateCost
 * runs Initialize to pull these values from the treatment's cleaning details and the hourly cost
 * from configuration, then calls Cost(). In the second, the public constructors fill the fields
 * directly and Cost() can be called without Initialize. Cost() turns a plot time into an
 * hourly-cost-based amount, then scales it by the cleaning cost trend and the treated area.
 */
using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public class CleaningCostVariable : CostCalculatorBase
    {

        /// <summary>
        /// The fields below are the only inputs Cost() reads, apart from Configuration, Treatment
        /// and TreatmentUnit.
        /// </summary>
        private double _meanHeightArithmeticOfCutStems;
        private double _meanDiameterArithmeticOfCutStems;
        private double _spruceProp;
        private double _costPerHour;
        private double _terrainTransportDistance;
        private double _removedNoStems;
        private SlopeType _slope;

        internal CleaningCostVariable(IControlCategory us)
            : base(us)
        { }

        //could not use the other constructor as variable was already initialised
        public CleaningCostVariable(TreatmentUnit tu, int period, SlopeType slope, double costPerHour, double terrainTransportDistance)
        {
            _slope = slope;
            _costPerHour = costPerHour;
            _terrainTransportDistance = terrainTransportDistance;
            // A bitwise flag test, so a treatment whose type combines Cleaning with other flags
            // also matches.
            var treat = tu.Treatments[period].FirstOrDefault(t => (t.TreatmentType & TreatmentType.Cleaning) > 0);
            if (treat != null && treat.CleaningDetails != null)
            {
                _removedNoStems = treat.CleaningDetails.StemsCutTotal;
                _meanHeightArithmeticOfCutStems = treat.CleaningDetails.ArithmeticMeanHeightCut * 0.1;
                _meanDiameterArithmeticOfCutStems = treat.CleaningDetails.ArithmeticMeanDiameterCut;
                // Spruce share is a fraction here, so 200 spruce of 1000 cut stems gives 0.2;
                // with zero stems cut this divides by zero, but Cost() returns before using it.
                _spruceProp = treat.CleaningDetails.StemsCut[SpeciesGroupCode.Spruce] / _removedNoStems;
            }
        }

        public CleaningCostVariable(double removedNoStems, double spruceProp, double meanHeightArithmeticOfCutStems, double meanDiameterArithmeticOfCutStems, SlopeType slope, double costPerHour, double terrainTransportDistance)
        {
            _removedNoStems = removedNoStems;
            _spruceProp = spruceProp;
            _meanHeightArithmeticOfCutStems = meanHeightArithmeticOfCutStems;
            _meanDiameterArithmeticOfCutStems = meanDiameterArithmeticOfCutStems;
            _slope = slope;
            _costPerHour = costPerHour;
            _terrainTransportDistance = terrainTransportDistance;
        }

        public override Cost CalculateCost(TreatmentUnit tUnit, int period, Treatment treatment, System.Collections.Generic.IList<Result> results, FellingValue value)
        {
            Initialize(tUnit, period, treatment, results, value);
            return Cost();

        } /* CalculateCost */

        public override string Name
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns zero when no stems were cut. Otherwise it multiplies a base plot time by
        /// surcharges for spruce share, slope and cut diameter, then converts the result to a cost
        /// using transport time and the hourly cost.
        /// </summary>
        public Cost Cost()
        {
            if (_removedNoStems <= double.Epsilon)
            {
                return new Cost(0d);
            }

            // Stem count is scaled by 0.001 and capped at 30. For example, 5000 stems gives 5, and
            // 40000 stems gives 30.
            var h = Math.Min(0.001 * _removedNoStems, 30);
            var costForPlot = 0.765 * (15.08 * h + 9.5 * h * _meanHeightArithmeticOfCutStems - 0.15 * h * h * _meanHeightArithmeticOfCutStems + 91) / 60;

            double sPercent;

            // The bands assume a spruce share between 0 and 1.
            if (_spruceProp <= 0.1)
            {
                sPercent = 0.5 * _spruceProp;
            }
            else if (_spruceProp <= 0.3)
            {
                sPercent = _spruceProp - 0.05;
            }
            else if (_spruceProp <= 0.6)
            {
                sPercent = 0.5 * _spruceProp + 0.1;
            }
            else
            {
                sPercent = 0.4;
            }

            // Any slope other than UpToTen adds a 5% surcharge.
            var slopeDif = _slope == SlopeType.UpToTen ? 0 : 0.05;

            double dgp;

            // For example, a mean diameter of 5 falls in the second band and adds 5%. Band edges
            // are exclusive, so exactly 4 already takes 0.05.
            if (_meanDiameterArithmeticOfCutStems < 4)
            {
                dgp = 0;
            }
            else if (_meanDiameterArithmeticOfCutStems < 6)
            {
                dgp = 0.05;
            }
            else if (_meanDiameterArithmeticOfCutStems < 8)
            {
                dgp = 0.1;
            }
            else if (_meanDiameterArithmeticOfCutStems < 10)
            {
                dgp = 0.2;
            }
            else
            {
                dgp = 0.4;
            }

            var timeForPlot = costForPlot * (1.0 + sPercent) * (1.0 + slopeDif) * (1.0 + dgp);
            // For example, a transport distance of 100 gives (9 + 20 + 30) / 60 = 0.983.
            var averageTransportDistanceTime = (6 * _terrainTransportDistance * 1.5 / 100 + 20 + 30) / 60;
            // This simplifies to 8 * timeForPlot / (8 - transportTime) * costPerHour. For example,
            // plot time 1.0 and transport time 0.983 give 1.14 times the hourly cost.
            var cost = 8 / ((8 - averageTransportDistanceTime) / timeForPlot) * _costPerHour;
            // When no Treatment or TreatmentUnit is set, as after the value-taking constructors,
            // the area and trend factors fall back to 1.
            var treatedArea = Treatment == null ? 1 : Treatment.TreatedAreaOrDefault;
            return new Cost(cost * (TreatmentUnit==null?1:Configuration.TreatmentCostTrend[TreatmentCostTrendType.Cleaning, TreatmentUnit.Year]) * treatedArea);
        }

        /// <summary>
        /// Overwrites the hourly cost with the configured value on every call, so a cost passed to
        /// a constructor does not survive CalculateCost. Slope and transport distance are not
        /// touched here and keep their constructor values, or field defaults when the internal
        /// constructor is used.
        /// </summary>
        protected override void Initialize(TreatmentUnit tUnit, int period, Treatment treatment, System.Collections.Generic.IList<Result> results, FellingValue value)
        {
            base.Initialize(tUnit, period, treatment, results, value);
            _costPerHour = Configuration.CleanCostPerHour;

            if (treatment.CleaningDetails != null)
            {
                _removedNoStems = treatment.CleaningDetails.StemsCutTotal;
                // Height is scaled by 0.1, as in the unit-based constructor.
                _meanHeightArithmeticOfCutStems = treatment.CleaningDetails.ArithmeticMeanHeightCut * 0.1;
                _meanDiameterArithmeticOfCutStems = treatment.CleaningDetails.ArithmeticMeanDiameterCut;
                // Same share formula as the constructor; with zero stems cut Cost() returns
                // early before this value is used.
                _spruceProp = treatment.CleaningDetails.StemsCut[SpeciesGroupCode.Spruce] / _removedNoStems;
            }
            else
            {
                // Resetting the count makes Cost() return zero, instead of reusing details left
                // from an earlier call.
                _removedNoStems = 0;
            }
        }
    }
}
