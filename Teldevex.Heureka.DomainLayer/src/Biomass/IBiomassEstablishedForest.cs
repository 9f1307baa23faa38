/*
 * A biomass model for established trees (Marklund 1988, Petersson 1999): prepared once per
 * prediction unit and period, then asked for the biomass of each tree in that period.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Biomass
{
    public interface IBiomassEstablishedForest : IPlugin
    {
        void SetupForPredictionUnit(PredictionUnit p, int period);

        TreeBiomass CalculateTreeBiomass(Tree tree, int period);
    }
}
