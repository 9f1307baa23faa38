/*
 * Defines how mortality is applied and which function computes it. It also declares two contracts:
 * one returns retained-tree mortality as a species collection for a prediction unit, and a plugin
 * takes a prediction unit and a list of trees and returns an array of doubles.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public enum MortalityImplementationType
    {
        [Description("Deterministic")]
        Deterministic = 0,
        [Description("Stochastic")]
        Stochastic = 1,
        /// <summary>
        /// None is 2, so a default-initialized value is Deterministic, not None.
        /// </summary>
        [Description("None")]
        None = 2
    }

    public enum MortalityModelFunction
    {
        /// <summary>
        /// The Description text carries the accented display form that the member name cannot hold.
        /// </summary>
        [Description("Fridman & Ståhl")]
        FridmanStahl = 0,
        [Description("Elfving")]
        Elfving = 1
    }
}

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    public interface IMortalityRetainedTrees
    {
        SpeciesCollection GetRetainedTreeMortality(PredictionUnit pUnit);
    }

    public interface IMortalitySingleTreeModel : IPlugin
    {
        double[] CalculateMortalitySingleTree(PredictionUnit pUnit, IList<ITree> trees);
    }
}
