/*
 * Orders trees for sorting by their category at one period, read either before or after treatment,
 * and within a category by diameter or original id. Compare picks the category array from the
 * flags stored at construction. It sorts differing categories in ascending enum order with the
 * unset category 0 always last, and hands ties to one of two private tie-breakers. Both tie-breakers read the same
 * period index as the category lookup, so that period must also be a valid index into each tree's
 * diameter array.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class TreeComparer : IComparer<Tree>
    {
        #region Fields
        /// <summary>
        /// Index into each tree's per-period arrays, used for both the category and the diameter
        /// lookups.
        /// </summary>
        private readonly int _period;
        /// <summary>
        /// True reads TreeCategoryArray; false reads TreeCategoryResidualArray.
        /// </summary>
        private readonly bool _before;
        #endregion Fields

        #region Constructors
        public TreeComparer(int period, bool before)
        {
            _period = period;
            _before = before;
        }
        #endregion Constructors

        #region Methods

        #region Public Methods

        /// <summary>
        /// Compare tree one to tree two by tree category at the given period. Trees of the same category
        /// are compared by diameter (thick trees first) or, for other categories, by original id.
        /// </summary>
        /// <param name="first">Tree one</param>
        /// <param name="second">Tree two</param>
        /// <returns>Returns 0 if the trees are of similar type and dimention, otherwise it returns 1 or -1.</returns>
        public int Compare(Tree first, Tree second)
        {
            // A null second tree sorts after the first; a null first tree is not checked here.
            if (second is null)
            {
                return -1;
            }

            var firstTreeCategory = _before ? first.TreeCategoryArray[_period] : first.TreeCategoryResidualArray[_period];
            var secondTreeCategory = _before ? second.TreeCategoryArray[_period] : second.TreeCategoryResidualArray[_period];

            if ((int)secondTreeCategory == (int)firstTreeCategory)
            {
                if (firstTreeCategory == TreeCategoryType.Tree ||
                    firstTreeCategory == TreeCategoryType.IngrownTree ||
                    firstTreeCategory == TreeCategoryType.WaitingTree)
                {
                    // The trees are passed in swapped order so that diameters sort descending:
                    // first 30 and second 20 gives -1, which puts the thicker tree first.
                    return this.compareDiameter(second, first);
                }
                else
                {
                    // The same swap makes ties sort by descending OriginalId: ids 5 and 9 give 1,
                    // so 9 comes before 5.
                    return this.compareOriginalId(second, first);
                }
            }
            else
            if ((int)firstTreeCategory == 0)
            {
                return 1;
            }
            else
            if ((int)secondTreeCategory == 0)
            {
                return -1;
            }

            // The categories are already known to differ here, so this orders them by ascending
            // enum value.
            if ((int)firstTreeCategory >= (int)secondTreeCategory)
            {
                return 1;
            }

            return -1;
        }
        #endregion Public Methods

        /// <summary>
        /// Compares the diameter at the period
        /// </summary>
        private int compareDiameter(Tree second, Tree first)
        {
            // The parameter names are reversed relative to the caller's trees, so firstValue holds
            // the second tree's diameter.
            var firstValue = second.DiameterArray[_period];
            var secondValue = first.DiameterArray[_period];

            if (secondValue < firstValue)
            {
                return 1;
            }
            if (secondValue > firstValue)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Compares the id of the trees
        /// </summary>
        private int compareOriginalId(Tree second, Tree first)
        {
            var firstValue = second.OriginalId;
            var secondValue = first.OriginalId;
            if (secondValue < firstValue)
            {
                return 1;
            }
            if (secondValue > firstValue)
            {
                return -1;
            }

            return 0;

        }
        #endregion Methods
    }
}
