/*
 * A tree age model: set up for a prediction unit, it gives a tree's total age (years).
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public interface ITreeAge : IPlugin
    {
        void SetupForPredictionUnit(PredictionUnit p);

        double GetTreeAge(ITree tree);
    }
}
