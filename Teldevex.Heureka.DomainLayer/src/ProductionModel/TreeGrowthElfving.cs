/*
 * The single-tree basal-area growth model of Elfving, which TreeGrowthMatsala uses for every
 * species other than pine, spruce and birch. Its equations and coefficients are not in the
 * program, so this class is a plain stand-in that lets such trees be simulated without a growth of
 * their own: their diameter does not grow (0 cm a period), as trees without stems or basal area in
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
            return 0;
        }
    }
}
