/*
 * Maps a tree type onto one allowed for the kind of plot it was recorded on, and leaves it
 * unchanged when it already fits.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public static class TreeTypeValidator
    {
        /// <summary>
        /// Sapling plots accept four sapling-related types and replace anything else with
        /// MainSapling; for example, OrdinaryTree on a sapling plot becomes MainSapling. Tree plots
        /// accept six tree types and replace anything else with OrdinaryTree. Any other plot type
        /// returns the input unchanged.
        /// </summary>
        public static ExternalTreeType ChangeToDefaultIfIncompatible(PlotTypes plotType, ExternalTreeType typeCodeEnum)
        {
            if (plotType == PlotTypes.Saplings)
            {
                if (typeCodeEnum != ExternalTreeType.MainSapling &&
                    typeCodeEnum != ExternalTreeType.SaplingReserve &&
                    typeCodeEnum != ExternalTreeType.WoodPasture &&
                    typeCodeEnum != ExternalTreeType.Retained)
                {
                    return ExternalTreeType.MainSapling;
                }
            }
            else if (plotType == PlotTypes.Trees)
            {
                if (typeCodeEnum != ExternalTreeType.OrdinaryTree &&
                    typeCodeEnum != ExternalTreeType.PreservedTree &&
                    typeCodeEnum != ExternalTreeType.TriadTree &&
                    typeCodeEnum != ExternalTreeType.CuttingRelic &&
                    typeCodeEnum != ExternalTreeType.CommonTreeWithFewLocalCompanions &&
                    typeCodeEnum != ExternalTreeType.CommonTreeWithFewOrNoLocalCompanions)
                {
                    return ExternalTreeType.OrdinaryTree;
                }
            }

            return typeCodeEnum;
        }
    }
}
