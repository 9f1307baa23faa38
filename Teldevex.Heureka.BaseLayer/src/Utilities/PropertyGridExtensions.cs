/*
 * Extensions for walking and expanding a WinForms PropertyGrid's item tree. Both grid-level
 * methods climb from the selected item through Parent to the root, because the grid is reached
 * only through its selection. EnumerateAllItems then yields the root and every descendant
 * depth-first, parent before children, while ExpandProperty searches one category below the root.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class PropertyGridExtensions
    {
        public static IEnumerable<GridItem> EnumerateAllItems(this PropertyGrid grid)
        {
            if (grid == null)
            {
                yield break;
            }

            GridItem root = grid.SelectedGridItem;

            // loop, just in case the selected item is next to root
            while (root != null && root.Parent != null)
            {
                root = root.Parent;
            }
            // When nothing is selected, root is null here, and the null check in the GridItem
            // overload makes the result empty.
            foreach (GridItem item in root.EnumerateAllItems())
            {
                yield return item;
            }
        }

        public static IEnumerable<GridItem> EnumerateAllItems(this GridItem item)
        {
            if (item == null)
            {
                yield break;
            }

            yield return item;

            foreach (GridItem child in item.GridItems)
            {
                foreach (GridItem element in child.EnumerateAllItems())
                {
                    yield return element;
                }
            }
        }     

        /// <summary>
        /// Unlike EnumerateAllItems, a null propertyGrid throws here.
        /// </summary>
        public static void ExpandProperty(this PropertyGrid propertyGrid, string categoryName, string propertyName)
        {
            // Without a selected item nothing is expanded.
            GridItem root = propertyGrid.SelectedGridItem;
            // loop, just in case the selected item is next to root
            while (root != null && root.Parent != null)
            {
                root = root.Parent;
            }

            if (root != null)
            {
                foreach (GridItem category in root.GridItems)
                {
                    // Only Category items directly under the root are searched, and only the
                    // category's immediate items are compared by label, so nested properties are
                    // never found.
                    if (category.GridItemType == GridItemType.Category && category.Label == categoryName)
                    {
                        if (category.GridItems == null)
                            break;
                        foreach (GridItem property in category.GridItems)
                        {
                            if (property.Label == propertyName)
                            {
                                property.Expanded = true;
                            }
                        }
                        // Stops after the first category with that label, once every matching
                        // property in it has been expanded.
                        break;
                    }
                }
            }
        }
    }
}
