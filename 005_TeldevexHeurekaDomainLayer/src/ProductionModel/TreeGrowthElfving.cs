/*
 * The single-tree basal-area growth model of Elfving, which TreeGrowthMatsala uses for every
 * species other than pine, spruce and birch. Its equations and coefficients are not in the first
 * commit, so this class holds only the name the callers use: a tree that would need it (one with
 * stems and basal area) stops the simulation with a model error that names the missing model,
 * instead of growing by invented numbers. Trees without stems or basal area grow 0, as in
 * TreeGrowthMatsala.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    [HiddenPlugin]
    internal class TreeGrowthElfving : ITreeGrowth
    {
        public string Name => "Elfving 2010";

        public void SetupForPredictionUnit(PredictionUnit p)
        {
        }

        public double GetTreeGrowth(ITree tree)
        {
            if (tree.StemsResidual <= 0f || tree.BasalArea <= double.Epsilon)
            {
                return 0;
            }
            throw new HeurekaModelErrorException(string.Format(
                "No growth model for {0} in {1}: the Elfving single-tree growth model (used for species other than pine, spruce and birch) is not available.",
                tree.SpeciesGroup, tree.PredictionUnit?.TreatmentUnit));
        }
    }
}
