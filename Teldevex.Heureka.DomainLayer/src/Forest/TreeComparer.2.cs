using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Provides a helper method to sort <see cref="Tree"/> instances in a high volume tree harwest.
    /// </summary>
    /// <remarks>
    /// This class is used when harverved trees shall be stored in this order
    /// <ol>
    /// <li>
    /// <see cref="Tree"/>s
    /// </li>
    /// <li>
    /// <see cref="IngrowTree"/>s
    /// </li>
    /// <li>
    /// <see cref="ContainerCoplantingTree"/>s
    /// </li>
    /// <li>
    /// <see cref="Sapling"/>s to preserve the originalId of the trees
    /// </li>
    /// </ol>
    /// With the exception of the last category the tree shall be ordered be decreasing diameter. Containergrowing trees are never meant
    /// to be harvested, so no analog sorting decumentention is avalaible.
    /// </remarks>
    public class TreeComparer : IComparer<Tree>
    {
        private readonly int _period;
        private readonly bool _before;

        /// <summary>
        /// Creates a TreeComparer which can be used to sort a set of trees for a specified period
        /// </summary>
        /// <param name="period">The period when trees are about to be sorted</param>
        /// <param name="before">bool indicating that the tree was the starting point of a harvest</param>
        public TreeComparer(int period, bool before)
        {
            _period = period;
            _before = before;
        }
        
        public int Compare(Tree first, Tree second)
        {
            // A non-null tree sorts before a null one; a null first argument with a non-null
            // second throws when its arrays are read.
            if (second == null)
            {
                return -1;
            }

            // _before picks the category at the start of the harvest; otherwise the residual
            // category for the same period is used.
            var Cat1 = _before ? first.TreeCategoryArray[_period] : first.TreeCategoryResidualArray[_period];
            var Cat2 = _before ? second.TreeCategoryArray[_period] : second.TreeCategoryResidualArray[_period];

            if (Cat2 == Cat1) //Both have the same category, decide what to do depending on which category
            {
                // Both arguments are passed in reverse, so larger diameters come first; equal
                // diameters compare as 0.
                if (Cat1 == TreeCategoryType.Tree || Cat1 == TreeCategoryType.IngrownTree || Cat1 == TreeCategoryType.WaitingTree)
                {
                    //sort mature trees, ingrown tree and waiting trees by diameter
                    return compareDiameter(second, first);
                }
                //don't care about diameter as trees will not be harvested, but keep the original order which means the OriginalTreeId
                return compareOriginalId(second, first);
            }

            // A category value of 0 sorts after every valid category.
            if (Cat1 == 0) //this is some invlaid category value or the old one set by TreeHarvester
            {
               return 1;
            }

            if (Cat2 == 0) //this is some invlaid category value or the old one set by TreeHarvester
            {
                return -1;
            }

            //both are somekind of category then
            if (Cat1 >= Cat2)
            {
                return 1;
            }
            
            //Cat1 < Cat2
            return -1;
        }

        private int compareDiameter(Tree second, Tree first)
        {
            var d2 = second.DiameterArray[_period];
            var d1 = first.DiameterArray[_period];
            if (d1 < d2)
            {
                return 1;
            }
            if (d1 > d2)
            {
                return -1;
            }

            return 0;
        }

        private int compareOriginalId(Tree second, Tree first)
        {
            if (first.OriginalId < second.OriginalId)
            {
                return 1;
            }

            if (first.OriginalId > second.OriginalId)
            {
                return -1;
            }

            return 0;
        }
    }
}
