/*
 * Closes the tab page with a given name, optionally disposing its hosted control, and does nothing
 * when either the leaf or the page is not found.
 */
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.BaseLayer.UICommands
{
public class CloseTabPageCommand : CommandBase
{
private readonly TabbedGroups _tabbedGroups;
private readonly string _tabName;
/// <summary>
/// When true, the removed page's control is disposed as well as detached.
/// </summary>
private readonly bool _dispose;

public CloseTabPageCommand(TabbedGroups tabbedGroups, string tabName, bool dispose)
{
_dispose = dispose;
_tabName = tabName;
_tabbedGroups = tabbedGroups;
}

public override void Do()
{
TabGroupLeaf leaf = DockingHelper.FindTabGroupLeaf(_tabbedGroups, _tabName);
if (leaf == null)
return;

// Looks up the page by name inside the leaf returned by DockingHelper.FindTabGroupLeaf.
TabPage page = leaf.TabPages[_tabName];
if (page != null)
{
leaf.TabPages.Remove(page);
if (_dispose)
page.Control.Dispose();
}
}
}
}
