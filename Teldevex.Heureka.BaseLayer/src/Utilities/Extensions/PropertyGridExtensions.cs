/*
 * Walks and adjusts the item tree of a Windows Forms PropertyGrid. Both public entry points first
 * climb from the selected item to the root, then either list every item depth-first or expand a
 * named property inside a named category.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
using System.Windows.Forms;

public static class PropertyGridExtensions
{
/// <summary>
/// A null grid yields nothing. Otherwise the result is the root followed by all of its descendants
/// in pre-order.
/// </summary>
public static IEnumerable<GridItem> EnumerateAllItems(this PropertyGrid grid)
{
if (grid == null)
yield break;

var root = grid.SelectedGridItem;
while (root != null && root.Parent != null)
root = root.Parent;

foreach (var maybe in root.EnumerateAllItems())
yield return maybe;
}

public static IEnumerable<GridItem> EnumerateAllItems(this GridItem item)
{
if (item == null)
yield break;

yield return item;

foreach (GridItem gridItem in item.GridItems)
foreach (var maybe in gridItem.EnumerateAllItems())
yield return maybe;
}

/// <summary>
/// Only the first category whose label matches is searched. Every property in that category with
/// the matching label is expanded, and the method then stops.
/// </summary>
public static void ExpandProperty(this PropertyGrid propertyGrid, string categoryName, string propertyName)
{
GridItem root = propertyGrid.SelectedGridItem;
while (root != null && root.Parent != null)
root = root.Parent;

if (root == null)
return;

foreach (GridItem category in root.GridItems)
{
if (category.GridItemType != GridItemType.Category ||
category.Label != categoryName)
continue;

if (category.GridItems == null)
break;

foreach (GridItem prop in category.GridItems)
{
if (prop.Label == propertyName)
prop.Expanded = true;
}

return;
}
}
}
}
