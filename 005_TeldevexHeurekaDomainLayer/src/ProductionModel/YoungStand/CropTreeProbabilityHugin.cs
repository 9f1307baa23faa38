/*
 * The Hugin model of the probability that a sapling becomes a crop tree, given the recommended
 * number of stems per hectare. SaplingGrowthCalculator, CleaningSimulator and the production model
 * call it to weight the main saplings. Its equations and coefficients are not in the first
 * commit, so this class holds only the call the callers use: with saplings to weight it stops with
 * a model error that names the missing model; an empty list gives an empty result.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    public class CropTreeProbabilityHugin
    {
        /// <summary>
        /// Sets Tree.CropTreeProbablity of each sapling and returns the probabilities in the
        /// order of the list.
        /// </summary>
        public double[] SetCropTreeProbabilities(IList<Tree> saplings, double recommendedStemsPerHa)
        {
            if (saplings == null || saplings.Count == 0)
            {
                return new double[0];
            }
            throw new HeurekaModelErrorException(
                "The Hugin crop tree probability model for saplings is not available, so young stands cannot be simulated.");
        }
    }
}
