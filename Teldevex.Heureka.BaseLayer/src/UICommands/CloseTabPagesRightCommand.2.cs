/*
 * Closes, in every leaf of a TabbedGroups tree, the pages that follow the control's active page.
 * Sequences are walked recursively from the root, from last to first.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System;
using Crownwood.DotNetMagic.Controls;

namespace Teldevex.Heureka.BaseLayer.UICommands {
    public class CloseTabPagesRightCommand : CommandBase {
        private TabbedGroups _tabbedGroups;
        public CloseTabPagesRightCommand(TabbedGroups tabbedGroups) {
            _tabbedGroups = tabbedGroups;
        }

        public override void Do() {
            deletePagesRight(_tabbedGroups.RootSequence);

        }

        private static void deletePagesRight(TabGroupSequence sequence) {
            if (sequence == null) return;
            for (int i = sequence.Count - 1; i >= 0; i--) {
                TabGroupBase group = sequence[i];
                TabGroupLeaf tabGroupLeaf = group as TabGroupLeaf;
                if (tabGroupLeaf != null) {
                    // When the active page is not in this leaf and the index comes back as -1, the
                    // loop below removes every page in the leaf.
                    int startRemovingAt = tabGroupLeaf.TabPages.IndexOf(tabGroupLeaf.TabbedGroups.ActiveTabPage);
                    // Example: with 5 pages and the active page at index 1, pages 4, 3 and 2 are
                    // removed in that order.
                    for (int j = tabGroupLeaf.TabPages.Count - 1; j > startRemovingAt; j--) {
                        try {
                            tabGroupLeaf.TabPages.RemoveAt(j);
                        }
                        catch (Exception) { }
                    }
                }
                else {
                    TabGroupSequence tabGrpoupSequence = group as TabGroupSequence;
                    if (tabGrpoupSequence != null) {
                        deletePagesRight(tabGrpoupSequence);
                    }
                }
            }
            // Runs after each sequence, including nested ones.
            GC.Collect();
        }
    }
}
