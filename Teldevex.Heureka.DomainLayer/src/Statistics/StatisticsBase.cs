/*
 * Provides a template for treatment unit statistics: a mean, a standard error and a standard
 * deviation, computed for one period from trees before or after treatment. Construction stores the
 * unit, period and flag, then runs Calculate immediately. Calculate calls the overridable mean and
 * standard error methods and derives the deviation from the error. Subclasses supply the per
 * prediction unit total and may replace the mean or the error. Two ratio estimators are offered:
 * one with productive area as the denominator (the default) and one with basal area (for weighted
 * means such as diameter and height).
 */
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Statistics
{
    public abstract class StatisticsBase
    {

        #region Data members and instance initialization

        /// <summary>
        /// Backing field for the ancestor Treatment Unit to calculate statistics for
        /// </summary>
        private TreatmentUnit _tUnit;

        /// <summary>
        /// Backing field for the treatment unit's estimated standard deviation
        /// </summary>
        private double _standardDeviation;

        /// <summary>
        /// Backing field for the treatment unit's estimated standard error
        /// </summary>
        private double _standardError;

        /// <summary>
        /// Backing field for the treatment unit's mean value
        /// </summary>
        private double _meanValue;

        /// <summary>
        /// The period to calculate the variable for
        /// </summary>
        private int _period;

        /// <summary>
        /// Wheter to use the variable of trees before or after treatment.
        /// </summary>
        private bool _before;

        /// <summary>
        /// Constructor initializes instances of <see cref="StatisticsBase"/>.
        /// </summary>
        /// <param name="aTreatmentUnit">Treatment Unit (the object we want to calculate a statistic for).</param>
        /// <param name="period">Which period to calculate statistic for.</param>
        /// <param name="before">Wheter to use pre treatment trees or post treatment trees.</param>
        public StatisticsBase( TreatmentUnit aTreatmentUnit, int period, bool before)
        {
            // The -1 values only last until Calculate below overwrites them, unless a calculation
            // throws.
            this._tUnit = aTreatmentUnit;
            _period = period;
            _before = before;
            _meanValue = -1;
            _standardDeviation = -1;
            _standardError = -1;
            // Virtual methods run here, before any derived constructor body. Overrides must
            // therefore rely only on the state set above, never on fields of the subclass.
            Calculate();

        }

        /// <summary>
        /// Method that calculates the treatment unit estimates for 
        /// mean value, standarderror and standard deviation.
        /// The actual calculation procedure is implemented by subclasses
        /// and get updated to variables using the template pattern.
        /// </summary>
        public void Calculate()
        {
            // Order matters: the deviation is derived from _standardError, so the error must be
            // computed before it. Both error methods compute the mean themselves, so they do not
            // depend on _meanValue. Calling Calculate again refreshes all three values from the
            // current tree data.
            _meanValue = calculateTreatmentUnitMeanValuePerHa();
            _standardError = calculateTreatmentUnitStandardError();
            _standardDeviation = calculateTreatmentUnitStandardDeviation();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the standard deviation of the variable estimate (-1 until calculated).
        /// </summary>
        public double StandardDeviation
        {
            get
            {
                return  _standardDeviation;
            }
            // Lets subclasses overwrite the value that Calculate produced.
            protected set
            {
                _standardDeviation = value;
            }
        }

        /// <summary>
        /// Gets the standard error of the variable estimate (-1 until calculated).
        /// </summary>
        public double StandardError
        {
            get
            {
                return _standardError;
            }
            protected set
            {
                _standardError = value;
            }
        }

        /// <summary>
        /// Gets the mean value of the variable.
        /// </summary>
        public double MeanValue
        {
            get
            {
                return _meanValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="TreatmentUnit"/> the statistics is calculated for.
        /// </summary>
        protected TreatmentUnit Tunit
        {
            get
            {
                return _tUnit;
            }
        }

        /// <summary>
        /// Gets wheter the variable is summarized for species before or post
        /// treatment.
        /// </summary>
        protected bool Before
        {
            get
            {
                return _before;
            }
        }

        /// <summary>
        /// Gets the period to calculate the variable for.
        /// </summary>
        protected int Period
        {
            get
            {
                return _period;
            }
        }

        #endregion

        #region Template Method Pattern Implementation and Abstract methods

        /// <summary>
        /// Calculates a treatment unit's variable estimate.
        /// Implemented using the Template Method Pattern, subclasses may override
        /// this with the appropriate statistical method for the mean value of 
        /// the variable. The default implementation sums the variable value of each
        /// <see cref="PredictionUnit"/> in the <see cref="TreatmentUnit"/>, retrieved using the 
        /// <see cref="calculatePreditionUnitTotalPerHa"/> method and weighted with the 
        /// prediction unit's Weight.
        /// </summary>
        /// <returns>The mean (expectation) value aggregated for the the treatment unit</returns>
        protected virtual double calculateTreatmentUnitMeanValuePerHa()
        {
            // Default mean: a weighted sum of each prediction unit's per-hectare total. For
            // example, totals 100 and 140 with weights 0.5 and 0.5 give 120. Every subclass shown
            // replaces this with a treatment unit summary value.
            double sum = 0;
            foreach (PredictionUnit pUnit in _tUnit.PredictionUnits)
            {
                sum += calculatePreditionUnitTotalPerHa(pUnit) * pUnit.Weight;
            }
            return sum;
        }
        /// <summary>
        /// Abstract method for calculating the a variable for an individual <see cref="PredictionUnit"/>
        /// aggregates the variable value per hectare for all trees in the prediciton unit.
        /// Implemented by the deriving statistics class (e.g <see cref="VolumeStatistics.calculatePreditionUnitTotalPerHa(PredictionUnit)"/>)
        /// </summary>
        /// <param name="pUnit">The prediction unit to be used in the calculation</param>
        /// <returns>The aggregated valued for the prediciton unit (per hectare)</returns>
        protected abstract double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit);

        #endregion

        #region Helper methods

        /// <summary>
        /// Utility method that calculates the total basal area of the prediction unit
        /// </summary>
        /// <param name="pUnit">The prediciton unit to calculate the total basal area for</param>
        /// <returns>The total basal area per hectare for the prediction unit</returns>
        protected double calculatePredictionUnitTotalBasalAreaPerHa(PredictionUnit pUnit)
        {
            // Reads the summed basal area per hectare of the unit's before or after trees for the
            // stored period. It is used as B in the ratio estimator below.
            if (_before)
            {
                return pUnit.Trees.GetBefore(_period).BasalArea;

            }
            else
            {
                return pUnit.Trees.GetAfter(_period).BasalArea;
            }

        }

        /// <summary>
        /// Small utility method to get the productive area of a prediction unit in hectares.
        /// </summary>
        /// <param name="pUnit">The prediciton unit to get the total productive area for</param>
        /// <returns>The total productive area</returns>
        protected double getPredictionUnitProductiveArea(PredictionUnit pUnit)
        {
            // Multiplies by 0.0001 to give hectares, for example 2500 becomes 0.25.
            return (pUnit.ProductivePlotArea * 0.0001);
        }


        /// <summary>
        /// Calculates the treatment unit total Standard Deviation.
        /// </summary>
        /// <returns>An estimate of the standard deviation</returns>
        protected double calculateTreatmentUnitStandardDeviation()
        {
            // Deviation = standard error × √n, where n is the number of prediction units. For
            // example, an error of 5 with 4 units gives 10. It reads the field, so it is only
            // meaningful after _standardError has been set.
            return _standardError *Math.Sqrt(_tUnit.PredictionUnits.Count());
        }


        /// <summary>
        /// This method calculates the standard error for a basal area weighted value
        /// (e.g diameter, height). See Lohr 1999 'Sampling: Design and analysis.
        /// pp 44-55, Duxbury Press, CA, USA.' for the ratio estimation method.
        /// Returns zero if the treatment unit has at most one prediction unit.
        /// <para>A(PredictionUnit) = ProductiveAreaOfPredictionUnit(ha)</para>
        /// <para>B(PredictionUnit) = BasalAreaPerHaOfUnit * A(PredictionUnit)</para>
        /// <para>C(PredictionUnit) = ValueOfPredictionUnit * A(PredictionUnit)</para>
        /// <para>Y = Sum(all PredictionUnits ppu): B(ppu)</para>
        /// <para>CC = Sum(all PredictionUnits ppu): C(ppu) * C(ppu)</para>
        /// <para>BB = Sum(all PredictionUnits ppu): B(ppu) * B(ppu)</para>
        /// <para>BC = Sum(all PredictionUnits ppu): B(ppu) * C(ppu)</para>
        /// <para>n = #prediction units, m = mean value of the treatment unit</para>
        /// <para>V = (CC – 2 * m * BC + m<sup>2</sup> * BB) / (n - 1)</para>
        /// <para>Treatment Unit standard error = Sqrt(n) * Sqrt(V) / Y</para>
        /// </summary>
        /// <returns>An estimate of the standard error for a treatment unit</returns>
        protected double calculateTreatmentUnitBasalAreaWeightedStandardError()
        {

            // With n ≤ 1 the variance divisor n − 1 would be zero or negative, so 0 is returned
            // instead.
            if (Tunit.PredictionUnits.Count() <= 1)
                return 0.0;
            double H = 0.0;
            double varHSum = 0.0;
            double covarHASum = 0.0;
            double weightSum = 0.0;
            double weightedMeanY = 0;
            foreach (PredictionUnit pUnit in Tunit.PredictionUnits)
            {
                //A
                double productiveArea = getPredictionUnitProductiveArea(pUnit);
                //B
                double basalArea = calculatePredictionUnitTotalBasalAreaPerHa(pUnit) * productiveArea;
                //C
                double avgHeight = calculatePreditionUnitTotalPerHa(pUnit) * productiveArea;
                // weightSum is Y = ΣB, the total basal area, which becomes the final denominator.
                // H, varHSum and covarHASum are CC, BB and BC from the summary.
                weightSum += basalArea;
                H += avgHeight * avgHeight; 
                varHSum += basalArea * basalArea; 
                covarHASum += basalArea * avgHeight; 
            }
            // m is taken from the subclass's mean override, not from the sum of C divided by Y, so
            // the residuals are measured around the treatment unit's published mean.
            weightedMeanY = calculateTreatmentUnitMeanValuePerHa();
            double population = _tUnit.PredictionUnits.Count();

            // Equals Σ(C − m·B)². Example: two 1 ha units with B = 10 and C = 200 and 300, and m =
            // 25. CC = 130000, BB = 200 and BC = 5000, so the result is 130000 + 125000 − 250000 =
            // 5000.
            double temp = H + Math.Pow(weightedMeanY, 2) * varHSum - 2 * weightedMeanY * covarHASum;
            temp /= (population - 1);
            // Continuing the example: √2 × √5000 / 20 = 100 / 20 = 5. If total basal area is zero,
            // the division gives infinity or NaN instead of throwing.
            return Math.Sqrt(population) * Math.Sqrt(temp) / weightSum;

        }

        /// <summary>
        /// This method calculates the standard error for a mean value
        /// (e.g volume, stems). For more information see Lohr, (1999)
        /// 'Sampling : Design and analysis.' .pp 44-55, Duxbury Press, CA, USA. 
        /// This function has default behaviour implemented in the base class but 
        /// can be overridden by subclasses to calculate the standard error for 
        /// a variable for which an alternative method applies (e.g basal area
        /// weighted values where basal area is used as the denominator.)
        /// </summary>
        /// <returns>An estimate of the standard error</returns>
        protected virtual double calculateTreatmentUnitStandardError()
        {
           
            //handle the degenerate case with only one Prediction Unit
            //if projection is used only one prediction unit is created
            //therefor must degenerate case gracefully..
            if (_tUnit.PredictionUnits.Count() <= 1)
                return 0.0;
            //initialization of sums used in the calculation
            double area = 0.0;
            // Of these sums, sum2, areaSum2, sum3 and area feed the formula below.
            double sum1 = 0.0;
            double sum2 = 0.0;
            double areaSum2 = 0.0;
            double sum3 = 0.0;
            double weightedMeanY = 0;
            foreach (PredictionUnit pUnit in _tUnit.PredictionUnits)
            {
                //A
                double A = getPredictionUnitProductiveArea(pUnit);
                //B
                double Y = calculatePreditionUnitTotalPerHa(pUnit);
                weightedMeanY += pUnit.Weight * Y;
                // YA is the unit's total value over its productive area, that is the per-hectare
                // value × hectares.
                double YA = Y * A;
                sum1 += YA; 
                sum2 += YA * YA; 
                area += A; 
                areaSum2 += A * A; 
                sum3 += A * YA; 
            }
            // The mean used for the residuals comes from the overridable mean method, replacing
            // the running weighted sum.
            weightedMeanY = calculateTreatmentUnitMeanValuePerHa();
            double population = _tUnit.PredictionUnits.Count();

            // Equals Σ(A·(Y − m))². Example: two 1 ha units with Y = 100 and 140 and m = 120 give
            // 400 + 400 = 800.
            double temp = sum2 + Math.Pow(weightedMeanY,2) * areaSum2 - 2 * weightedMeanY * sum3;

            temp /= (population - 1);
            // Continuing the example: √2 × √800 / 2 ha = 40 / 2 = 20 per hectare. Zero total
            // productive area makes the division yield infinity or NaN.
            return Math.Sqrt(population) * Math.Sqrt(temp) / area;
        }
        #endregion
    }
}
