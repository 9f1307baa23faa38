/*
 * Service contract with one operation: computing a tree's biomass for a given period from the tree
 * object and returning a TreeBiomass.
 */
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using System.Linq.Expressions;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public interface IBiomassService : IService
    {
        /// <summary>
        /// Calculates tree biomass
        /// </summary>
        TreeBiomass CalculateTreeBiomass(Tree tree, int period);
    }

}
