/*
 * Empties every tab page in a TabbedGroups control. It walks the group tree from the root
 * sequence, recursing into nested sequences and removing the pages of each leaf. A garbage
 * collection is forced after each sequence is processed.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System;
using Crownwood.DotNetMagic.Docking;
using Crownwood.DotNetMagic.Controls;

namespace Teldevex.Heureka.BaseLayer.UICommands {
    public class CloseAllTabPagesCommand : CommandBase {
        private TabbedGroups _tabbedGroups;
        public CloseAllTabPagesCommand(TabbedGroups tabbedGroups) {
            _tabbedGroups = tabbedGroups;
        }

        public override void Do() {
            deletePagesInSequence(_tabbedGroups.RootSequence);

        }

        private static void deletePagesInSequence(TabGroupSequence sequence) {
            if (sequence == null) return;
            // Walking from the last index down keeps the indices still to be visited valid as
            // earlier removals happen.
            for (int i = sequence.Count - 1; i >= 0; i--) {
                TabGroupBase group = sequence[i];
                if (group.IsLeaf) {
                    var tabGroupLeaf = group as TabGroupLeaf;
                    for (int j = tabGroupLeaf.TabPages.Count - 1; j >= 0; j--) {
                        // A failure on one page is swallowed, so the remaining pages are still
                        // removed.
                        try {
                            tabGroupLeaf.TabPages.RemoveAt(j);
                        }
                        catch (Exception) { }
                    }
                }
                else if (group.IsSequence) {
                    deletePagesInSequence((TabGroupSequence)group);
                }
            }
            // Runs once per sequence, including each recursive call, so nested layouts trigger
            // several collections.
            GC.Collect();
        }


    }
}
