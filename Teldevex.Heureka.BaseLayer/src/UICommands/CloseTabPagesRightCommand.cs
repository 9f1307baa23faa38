/*
 * Walks the tree of tab groups and closes, in each leaf, every tab page that comes after the
 * active tab page. Nested sequences are handled recursively.
 */
using System;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Crownwood.DotNetMagic.Controls;

namespace Teldevex.Heureka.BaseLayer.UICommands
{
    /// <summary>
    /// Removes all tab pages to the right of the current one.
    /// </summary>
    public class CloseTabPagesRightCommand : CommandBase
    {
        TabbedGroups _tabbedGroups;

        public CloseTabPagesRightCommand(TabbedGroups tabbedGroups)
        {
            this._tabbedGroups = tabbedGroups;
        }

        public override void Do()
        {
            deletePagesRight(_tabbedGroups.RootSequence);
        }

        private static void deletePagesRight(TabGroupSequence sequence)
        {
            if (sequence == null)
                return;

            // Children are visited from last to first.
            for (int x = sequence.Count - 1; x >= 0; x--)
            {
                TabGroupBase tabGroupBase = sequence[x];
                TabGroupLeaf tabGroupLeaf = tabGroupBase as TabGroupLeaf;

                if (tabGroupLeaf != null)
                {
                    // The index of the TabbedGroups' active page within this leaf's pages. Pages
                    // after it are removed.
                    int currentIndex = tabGroupLeaf.TabPages.IndexOf(tabGroupLeaf.TabbedGroups.ActiveTabPage);

                    // Removes from the end down to just past the active page. For example, with
                    // the active page at index 1 of four pages, it removes indices 3 and then 2.
                    // Going backward keeps the lower indices still to be removed unchanged.
                    for (int i = tabGroupLeaf.TabPages.Count - 1; i > currentIndex; i--)
                    {
                        try
                        {
                            // An exception from a single removal is swallowed, and the loop
                            // continues with the next page.
                            tabGroupLeaf.TabPages.RemoveAt(i);
                        }
                        catch (Exception) { }
                    }
                }
                else
                {
                    TabGroupSequence tabGroupSequence = tabGroupBase as TabGroupSequence;

                    if (tabGroupSequence != null)
                    {
                        deletePagesRight(tabGroupSequence);
                    }
                }
            }

            // Runs at the end of every sequence pass, nested ones included.
            GC.Collect();
        }
    }
}
