using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Biomass
{
    /*
	 * This first equation (#61) is used to estimate the amount of branches that will remain in the top of the stem
	 * and calculate the biomass content of branches and needles in the top part of the stem.
	 * Tests have shown that it leads to an overestimation of the content of branches and needles in the foliage
	 * in the top of the stem. Therefore we multiply the result to correct for this by calculating the average value
	 * of the measured foliage of all sample trees divided by the estimated mean value of the estimates for all sample trees.
	 */
    public static class BiomassBranchesNeedle
    {
        private const int B0INDEX = 0;
        private const int B1INDEX = 1;
        private const int B2INDEX = 2;
        private const int B3INDEX = 3;
        private const int CFINDEX = 4;
        private const int MEANESTIMATED = 5;
        private const int MEANMEASURED = 6;
        private static double[] pineCoeff = { 0.07881, 1.03037, 3.59557, 3.66652, 0.99071, 0.659, 0.665 };
        private static double[] birchCoeff = { 0.11902, 0.96061, 3.90684, 3.65942, 0.98929, 0.667, 0.675 };
        private static double[] spruceCoeff = { 0.05892, 1.18495, 2.58915, 2.76521, 0.98635, 0.599, 0.608 };
        public static double GetCrownBiomassPropUnderTopCut(double relativeHeightCrown, SpeciesGroupCode species)
        {
            // Only relative heights in the crown from 0 to 1 inclusive are accepted. Anything else
            // throws.
            if (relativeHeightCrown < 0 || relativeHeightCrown > 1)
            {
                throw new HeurekaModelErrorException("Invalid value for relative height in crown");
            }
            double[] c = getCoefficient(species);
            // A saturating curve of relative crown height. It is 0 at a height of 0 and rises
            // toward 1 as the height increases.
            var temp = Math.Pow(1 - Math.Exp(-1 * c[B2INDEX] * relativeHeightCrown), c[B3INDEX]);
            // Scaled by the ratio of measured to estimated means to correct the overestimate
            // described above. For pine that ratio is 0.665/0.659, about 1.009. At a height of 0
            // the result is b0 times that ratio.
            return (c[B0INDEX] + c[B1INDEX] * temp * c[CFINDEX]) * (c[MEANMEASURED] / c[MEANESTIMATED]);
        }
        private static double[] getCoefficient(SpeciesGroupCode species)
        {
            double[] coefficients;
            switch (species)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch: coefficients = pineCoeff; break;
                case SpeciesGroupCode.Spruce: coefficients = spruceCoeff; break;
                // Every species group not listed above, including Unknown, uses the birch
                // coefficients.
                default: coefficients = birchCoeff; break;
            }
            return coefficients;
        }

    }
}
