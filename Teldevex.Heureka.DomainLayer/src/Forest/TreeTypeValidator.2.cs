using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Validates tree species in relation to the plot type
    /// </summary>
    public static class TreeTypeValidator
    {
        /// <summary>
        /// For tree and sapling plots, assure that the type is a supported in respective plot 
        /// </summary>
        /// <param name="plotType">Must not contain multiple plot types. i.e Regeneration or RegenerationAndTrees etc.</param>
        public static ExternalTreeType ChangeToDefaultIfIncompatible(PlotTypes plotType, ExternalTreeType typeCodeEnum)
        {

            // Only the single Saplings and Trees plot types are adjusted; any other value,
            // including combined types, returns the input unchanged.
            if (plotType == PlotTypes.Saplings)
            {
                // Saplings keep codes 2 to 4 and Retained; everything else becomes MainSapling.
                if (((int)typeCodeEnum < 2
                    || (int)typeCodeEnum > 4)
                    && typeCodeEnum != ExternalTreeType.Retained)
                {
                    return ExternalTreeType.MainSapling;
                }
            }
            else if (plotType == PlotTypes.Trees)
            {
                // Trees keep codes up to 2 and 5 to 7; codes 3, 4 and anything above 7 become
                // OrdinaryTree.
                if ((int)typeCodeEnum > 2
                    && ((int)typeCodeEnum < 5 || (int)typeCodeEnum > 7))
                {
                    return ExternalTreeType.OrdinaryTree;
                }
            }
            
            return typeCodeEnum;
        }
    }
}
