/*
 * A single-tree growth model: set up for a prediction unit, it gives a tree's diameter growth
 * (cm) over the coming period.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public interface ITreeGrowth : IPlugin
    {
        void SetupForPredictionUnit(PredictionUnit p);

        double GetTreeGrowth(ITree tree);
    }
}
