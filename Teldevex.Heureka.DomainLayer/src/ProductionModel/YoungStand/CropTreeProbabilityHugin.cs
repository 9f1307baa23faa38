/*
 * The probability that a sapling becomes a crop tree, given the recommended number of stems per
 * hectare. SaplingGrowthCalculator, CleaningSimulator and the production model call it to weight
 * the main saplings. Hugin's equations and coefficients are not in the program, so this class
 * is a plain stand-in that lets young stands be simulated: the tallest saplings up to the
 * recommended number of stems are the crop trees (probability 1), the sapling that reaches that
 * number has the share of its stems that fits, the shorter ones 0; the same for the residual stems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    public class CropTreeProbabilityHugin
    {
        /// <summary>
        /// Sets Tree.CropTreeProbablity and Tree.CropTreeProbablityResidual of each sapling and
        /// returns the probabilities in the order of the list.
        /// </summary>
        public double[] SetCropTreeProbabilities(IList<Tree> saplings, double recommendedStemsPerHa)
        {
            var probabilities = new double[saplings?.Count ?? 0];
            double stemsAbove = 0, residualStemsAbove = 0;
            foreach (var index in Enumerable.Range(0, probabilities.Length).OrderByDescending(i => saplings[i].Height))
            {
                var sapling = saplings[index];
                probabilities[index] = share(recommendedStemsPerHa - stemsAbove, sapling.Stems);
                sapling.CropTreeProbablity = (float)probabilities[index];
                sapling.CropTreeProbablityResidual = (float)share(recommendedStemsPerHa - residualStemsAbove, sapling.StemsResidual);
                stemsAbove += sapling.Stems;
                residualStemsAbove += sapling.StemsResidual;
            }
            return probabilities;
        }

        private static double share(double stemsLeft, double stems)
        {
            return stems > 0 ? Math.Max(0, Math.Min(1, stemsLeft / stems)) : 0;
        }
    }
}
