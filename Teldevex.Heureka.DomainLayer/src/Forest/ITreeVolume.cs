/*
 * Plugin contract that takes a prediction unit through a setup call and returns a double volume
 * for a given tree.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer;

namespace Teldevex.Heureka.DomainLayer.Forest
{
  public interface ITreeVolume : IPlugin
  {
    void SetupForPredictionUnit(PredictionUnit p);
    double GetTreeVolume(ITree tree);
  }
}
