/*
 * Common base for the single-tree mortality plugins. It stores the production model control table
 * and derives from it whether the deterministic variant is configured. The per-tree calculation
 * and the model name are left to subclasses.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    /// <summary>
    /// Abstract base class representing a mortality model.
    /// </summary>
    public abstract class MortalitySingleTreeBase : IMortalitySingleTreeModel, IPlugin
    {
        public ProductionModelControlTable Configuration { get; private set; }

        /// <summary>
        /// Leaves Configuration null, and it has no public setter, so reading Deterministic then
        /// throws a NullReferenceException.
        /// </summary>
        protected MortalitySingleTreeBase() { }
        protected MortalitySingleTreeBase(ProductionModelControlTable prodModelControlTable)
        {
            Configuration = prodModelControlTable;
        }

        public bool Deterministic
        {
            get
            {
                return (Configuration.MortalityModel == MortalityImplementationType.Deterministic);
            }
        }
        /// <summary>
        /// The Elfving and Fridman-Ståhl subclasses return null for an empty list and otherwise one
        /// value per tree in list order.
        /// </summary>
        public abstract double[] CalculateMortalitySingleTree(PredictionUnit pUnit, IList<ITree> trees);
        /// <summary>
        /// Must override.
        /// </summary>
        public  abstract string Name { get; }
    }
}
