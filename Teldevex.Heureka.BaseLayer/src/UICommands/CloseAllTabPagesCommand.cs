/*
 * Empties every docked tab group by walking the TabbedGroups tree from its root sequence. Pages
 * are removed from each leaf, and nested sequences are handled recursively.
 */
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.BaseLayer.UICommands
{
public class CloseAllTabPagesCommand : CommandBase
{
TabbedGroups _tabbedGroups;

public CloseAllTabPagesCommand(TabbedGroups tabbedGroups)
{
_tabbedGroups = tabbedGroups;
}

public override void Do()
{
deletePagesInSequence(_tabbedGroups.RootSequence);
}

private static void deletePagesInSequence(TabGroupSequence? sequence)
{
if (sequence == null)
return;

// Walks the groups and their pages backwards so removals do not shift the indexes still to be
// visited.
for (var i = sequence.Count - 1; i >= 0; i--)
{
TabGroupBase group = sequence[i];
if (group.IsLeaf)
{
TabGroupLeaf? leaf = group as TabGroupLeaf;
for (var j = leaf!.TabPages.Count - 1; j >= 0; j--)
{
// Errors from a single page are swallowed so that the remaining pages are still removed.
try
{
leaf?.TabPages.RemoveAt(j);
}
catch(Exception)
{
// ignore
}
}
}
else if (group.IsSequence)
deletePagesInSequence((TabGroupSequence)group);
}
// Runs a garbage collection at the end of every call, including each recursive call for a nested
// sequence.
GC.Collect();
}
}
}
