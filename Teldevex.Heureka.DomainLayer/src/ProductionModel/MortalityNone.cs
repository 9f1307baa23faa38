using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Class for handling mortality when no trees are assumed to die.
    /// </summary>
    internal class MortalityNone : Mortality
    {
        /// <summary>
        /// Assigns mortality from model on a PredictionUnit, indicating that all trees
        /// will have 0 mortality
        /// </summary>
        /// <param name="p">Prediction unit</param>
        protected override void AssignMortalityFromModel(Forest.PredictionUnit p, bool FridmanOnly)
        {
            // Ingrown trees are included so that no tree in the unit keeps a mortality value from
            // an earlier period.
            foreach (Tree t in p.Trees.TreesAndIngrownTrees)
              t.Mortality = 0.0f;
        }

        /// <summary>
        /// Returns mortality for a tree from the PredictionUnit, which is always 0.
        /// </summary>
        /// <param name="p">Prediction unit</param>
        /// <param name="t">Tree</param>
        /// <param name="pOneTreeDies">Probability of one tree dying</param>
        /// <param name="propG">Proportion of total volume that will die</param>
        /// <param name="pTree">Probability of tree dying</param>
        public override void GetMortality(Forest.PredictionUnit p, Tree t, out double pOneTreeDies, out double propG, out double pTree, bool FridmanOnly)
        {
            // All three outputs are zero whatever the inputs, so callers can treat this class as a
            // mortality model that never removes stems.
            pOneTreeDies = 0.0;
            propG = 0.0;
            pTree = 0.0;
        }
    }
}
