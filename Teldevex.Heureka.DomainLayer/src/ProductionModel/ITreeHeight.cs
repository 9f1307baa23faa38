/*
 * A tree height model: set up for a prediction unit, it gives a tree's height after a period of
 * the given length (years).
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public interface ITreeHeight : IPlugin
    {
        void SetupForPredictionUnit(PredictionUnit p);

        double GetTreeHeight(Tree t, double periodLength = 5.0);
    }
}
