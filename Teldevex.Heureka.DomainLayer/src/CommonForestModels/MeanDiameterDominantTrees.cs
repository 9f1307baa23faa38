/*
 * Estimates the mean diameter of dominant trees as the exponential of a weighted sum of
 * transformed total age, site index and basal area, plus a fixed bias term.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels {

    public static class MeanDiameterDominantTrees {

        #region Private Variables

        /// <summary>
        /// The weights are used by position: intercept, ln(age), age, 1/site index, site index, and
        /// 1/(1 + basal area).
        /// </summary>
        private static double[] domMeanCoeff = { -0.92313, 1.00322, -0.00701, -4.00529, 0.01859, -1.88177 };

        private const double DomMeanBias = 0.036;

        #endregion

        #region Public Methods

        public static double Calculate(double meanAgeTotal, double fieldEstimatedBasalArea, double siteIndex) {
            double domMean = 0;
            // Basal area at or below zero skips the model and returns 0.
            if (fieldEstimatedBasalArea > 0) {
                domMean = Math.Exp(
                    domMeanCoeff[0] +
                    domMeanCoeff[1] * Math.Log(meanAgeTotal) +
                    domMeanCoeff[2] * meanAgeTotal +
                    domMeanCoeff[3] * (1 / siteIndex) +
                    domMeanCoeff[4] * siteIndex +
                    domMeanCoeff[5] * (1 / (1 + fieldEstimatedBasalArea)) +
                    DomMeanBias);
                if (domMean < 0)
                    throw new ArgumentException("Invalid Dominant mean diameter, must be >= 0");
            }
            return domMean;
        }

        #endregion
    }
}
