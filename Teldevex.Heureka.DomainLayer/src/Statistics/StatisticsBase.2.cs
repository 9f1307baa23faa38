/*
 * Base class for one statistic of a treatment unit at one period, before or after treatment. The
 * constructor stores the unit, period and flag and then calls Calculate. Calculate derives the
 * mean, the standard error and the standard deviation in that order. Subclasses supply the
 * per-plot total and may replace the mean or the error estimator, choosing a plot-area or a
 * basal-area ratio form.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
namespace Teldevex.Heureka.DomainLayer.Statistics {
    public abstract class StatisticsBase {
        private TreatmentUnit _tUnit;
        private double _standardDeviation;
        private double _standardError;
        private double _meanValue;
        private int _period;
        private bool _before;

        /// <summary>
        /// Per-hectare total for one plot; every estimator below calls it once per prediction unit.
        /// </summary>
        protected abstract double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit);

        public StatisticsBase(TreatmentUnit aTreatmentUnit, int period, bool before) {
            _tUnit = aTreatmentUnit;
            _period = period;
            _before = before;
            // The -1 values mark "not yet calculated", but Calculate overwrites them before the
            // constructor returns.
            _meanValue = -1.0;
            _standardDeviation = -1.0;
            _standardError = -1.0;
            // Calling Calculate here runs subclass overrides before any subclass constructor body
            // has executed.
            Calculate();
        }
        /// <summary>
        /// Order matters: the standard deviation is derived from the standard error set just before
        /// it.
        /// </summary>
        public void Calculate() {
            _meanValue = calculateTreatmentUnitMeanValuePerHa();
            _standardError = calculateTreatmentUnitStandardError();
            _standardDeviation = calculateTreatmentUnitStandardDeviation();
        }
        public double StandardDeviation {
            get { return _standardDeviation; }
            protected set { _standardDeviation = value; }
        }

        public double StandardError {
            get { return _standardError; }
            protected set { _standardError = value; }
        }

        public double MeanValue {
            get { return _meanValue; }
        }


        protected TreatmentUnit Tunit { get { return _tUnit; } }
        protected bool Before { get { return _before; } }
        protected int Period { get { return _period; } }

        /// <summary>
        /// Weighted sum of per-plot values; it is a true mean only if the plot weights sum to 1.
        /// </summary>
        protected virtual double calculateTreatmentUnitMeanValuePerHa() {
            double meanValue = 0.0;

            foreach (PredictionUnit pUnit in _tUnit.PredictionUnits) {
                meanValue += calculatePreditionUnitTotalPerHa(pUnit) * pUnit.Weight;
            }
            return meanValue;

        }
        protected double calculatePredictionUnitTotalBasalAreaPerHa(PredictionUnit pUnit) {
            if (_before)
                return pUnit.Trees.GetBefore(_period).BasalArea;
            else
                return pUnit.Trees.GetAfter(_period).BasalArea;

        }

        protected double getPredictionUnitProductiveArea(PredictionUnit pUnit) {
            return pUnit.ProductivePlotArea * 0.0001;
        }

        /// <summary>
        /// Example: a standard error of 2 over 4 prediction units gives 2 × √4 = 4.
        /// </summary>
        protected double calculateTreatmentUnitStandardDeviation() {
            return _standardError * Math.Sqrt(_tUnit.PredictionUnits.Count);
        }
        protected double calculateTreatmentUnitBasalAreaWeightedStandardError() {
            // With fewer than two units this returns 0, which also avoids dividing by n − 1 = 0.
            if (Tunit.PredictionUnits.Count <= 1) return 0.0;

            double sumDiffSquared = 0.0;
            double s1 = 0.0;
            double s2 = 0.0;
            double sum2 = 0.0;
            foreach (PredictionUnit pUnit in Tunit.PredictionUnits) {
                double plotArea = getPredictionUnitProductiveArea(pUnit);
                double basalAreaPerPlot = calculatePredictionUnitTotalBasalAreaPerHa(pUnit) * plotArea;
                double sumValuesPlot = calculatePreditionUnitTotalPerHa(pUnit) * plotArea;
                sum2 += basalAreaPerPlot;
                sumDiffSquared += sumValuesPlot * sumValuesPlot;
                s1 += basalAreaPerPlot * basalAreaPerPlot;
                s2 += basalAreaPerPlot * sumValuesPlot;
            }
            double meanSumValues = calculateTreatmentUnitMeanValuePerHa();
            double n = Tunit.PredictionUnits.Count;
            // With y as the plot value, x as the plot basal area and m as the unit mean, this
            // expands Σ(y − m·x)². The result is √n·√(Σ(y − m·x)²/(n − 1))/Σx.
            double value = sumDiffSquared + Math.Pow(meanSumValues, 2.0) * s1 - 2 * meanSumValues * s2;
            value /= n - 1;
            return Math.Sqrt(n) * Math.Sqrt(value) / sum2;
        }
        protected virtual double calculateTreatmentUnitStandardError() {
            // A single prediction unit gives 0, which avoids dividing by n − 1 = 0.
            if (_tUnit.PredictionUnits.Count <= 1) return 0.0;

            double s1 = 0.0;
            double sumDiffSquared = 0.0;
            double s2 = 0.0;
            double sum1 = 0.0;
            double sum2 = 0.0;
            double meanSumValues = 0.0;

            foreach (PredictionUnit pUnit in _tUnit.PredictionUnits) {
                double plotArea = getPredictionUnitProductiveArea(pUnit);
                double sumValuesHa = calculatePreditionUnitTotalPerHa(pUnit);
                meanSumValues += pUnit.Weight * sumValuesHa;
                double sumValuesPlot = sumValuesHa * plotArea;

                s1 += sumValuesPlot;
                sumDiffSquared += sumValuesPlot * sumValuesPlot;
                sum1 += plotArea;
                sum2 += plotArea * plotArea;
                s2 += plotArea * sumValuesPlot;

            }
            // The mean used is whatever calculateTreatmentUnitMeanValuePerHa returns, so a
            // subclass override changes this estimator too.
            meanSumValues = calculateTreatmentUnitMeanValuePerHa();
            double n = _tUnit.PredictionUnits.Count;
            // This is Σ(y − m·a)² with y as the per-hectare value times plot area and a as plot
            // area in hectares. It is divided by n − 1 and scaled by √n/Σa.
            double value = sumDiffSquared + Math.Pow(meanSumValues, 2.0) * sum2 - 2 * meanSumValues * s2;
            value /= n - 1;
            return Math.Sqrt(n) * Math.Sqrt(value) / sum1;
        }
    }
}
