/*
 * Opens a tab page in a TabbedGroups control or replaces one in place. Do builds a new control
 * through the factory on every call and wraps it in a TabPage, with an image when the control
 * implements IContentImage. It then adds the page to the leaf holding the parent control, or to
 * the first leaf. If a page with the same name exists and a new tab is not forced, it swaps that
 * page for the new one at the same index. With disposeOnClose, event handlers dispose the control
 * when its page is closed or the root sequence becomes empty.
 */
using System;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.BaseLayer.UICommands {
    public class OpenTabPageCommand : CommandBase {
        private TabbedGroups _tabbedGroups;
        private string _tabName;
        private GetControl _getControl;
        private bool _newTab;
        private bool _disposeOnClose;
        private System.Windows.Forms.Control _control;
        private System.Windows.Forms.Control _parentControl;
        /// <summary>
        /// -1 means append. Any value in the range 0 to Count-1 makes addPage insert at that index
        /// instead.
        /// </summary>
        private int _tabIndex = -1;

        /// <summary>
        /// Callers can set this after construction to choose where the next page is inserted. Do
        /// also overwrites it when replacing a page.
        /// </summary>
        public int TabIndex { get { return _tabIndex; } set { _tabIndex = value; } }

        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl) : this(tabbedGroups, tabName, getControl, false, false, null) { }
        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl, bool newTab) : this(tabbedGroups, tabName, getControl, newTab, false, null) { }
        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl, bool newTab, System.Windows.Forms.Control parent) : this(tabbedGroups, tabName, getControl, newTab, false, parent) { }
        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl, bool newTab, bool disposeOnClose) : this(tabbedGroups, tabName, getControl, newTab, disposeOnClose, null) { }

        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl, bool newTab, bool disposeOnClose, System.Windows.Forms.Control parent) {
            _tabbedGroups = tabbedGroups;
            _tabName = tabName;
            _getControl = getControl;
            _newTab = newTab;
            _disposeOnClose = disposeOnClose;
            _parentControl = parent;
            _tabIndex = -1;
        }
        public override void Do() {
            TabGroupLeaf tabGroupLeaf = DockingHelper.FindFirstTabGroupLeaf(_tabbedGroups);
            TabGroupLeaf existingTabs = DockingHelper.FindTabGroupLeaf(_tabbedGroups, _tabName);
            TabGroupLeaf parentTabGroupLeaf = null;
            if(_parentControl != null)
                parentTabGroupLeaf = DockingHelper.FindTabGroupLeaf(_tabbedGroups, _parentControl);

            bool tabPageExists = existingTabs != null;
            // The factory is called on every Do, so each run creates a fresh control even when the
            // tab already exists.
            _control = _getControl();
            var controlWithImage = _control as IContentImage;
            var tabPage = controlWithImage == null
                ? new TabPage(_tabName, _control)
                : new TabPage(_tabName, _control, controlWithImage.ImageList, controlWithImage.ImageIndex);

            // A new page goes to the leaf holding the parent control if there is one, otherwise to
            // the first leaf.
            if (!tabPageExists || _newTab) {
                if(parentTabGroupLeaf != null) {
                    addPage(parentTabGroupLeaf, tabPage);
                    // Selects the page that was just added.
                    tabPage.Selected = true;
                } else {
                    addPage(tabGroupLeaf, tabPage);
                    tabPage.Selected = true;
                }
            }
            else {
                var existing = existingTabs.TabPages[_tabName];
                int oldtabIndex = existingTabs.TabPages.IndexOf(existing);
                // Storing the old index makes addPage insert the replacement where the old page
                // was, and the value stays for later calls.
                _tabIndex = oldtabIndex;
                // The new page is inserted before the old one is removed. For example, with the
                // old page at index 2, the new page goes in at 2, pushes the old one to 3, and
                // stays at 2 once the old page is removed.
                addPage(existingTabs, tabPage);
                
                existingTabs.TabPages.Remove(existing);
                // Runs after the removal, so the name lookup no longer returns the old page.
                existingTabs.TabPages[_tabName].Selected = true;
            }

            if (_disposeOnClose) {
                // Handlers are attached on each Do with this flag and are detached in
                // disposeControl or once _control is null.
                _tabbedGroups.PageCloseRequest += _tabbedGroups_PageCloseRequest;
                _tabbedGroups.TabControlRemoved += _tabbedGroups_TabControlRemoved;
            }
            else { _control = null; }
        }

        /// <summary>
        /// An index outside 0 to Count-1, such as 5 with 3 pages, falls back to appending.
        /// </summary>
        private void addPage(TabGroupLeaf tabGroup, TabPage page) {
            if (_tabIndex > -1 && _tabIndex < tabGroup.TabPages.Count)
                tabGroup.TabPages.Insert(_tabIndex, page);
            else
                tabGroup.TabPages.Add(page);
        }

        /// <summary>
        /// Disposes the tracked control, clears the reference and detaches both handlers, so a
        /// later event finds _control null.
        /// </summary>
        private void disposeControl() {
            _control.Dispose();
            _control = null;
            removeEventHandlers();
        }

        private void removeEventHandlers() {
            _tabbedGroups.PageCloseRequest -= _tabbedGroups_PageCloseRequest;
            _tabbedGroups.TabControlRemoved -= _tabbedGroups_TabControlRemoved;
        }

        /// <summary>
        /// Disposes the control only once the root sequence holds no groups at all.
        /// </summary>
        private void _tabbedGroups_TabControlRemoved(TabbedGroups tg, TabControl tc) {
            // A null control means nothing is tracked any more, so the handlers just detach
            // themselves.
            if (_control == null) {
                removeEventHandlers();
                return;
            }
            if (_tabbedGroups.RootSequence.Count == 0) {
                disposeControl();
            }
        }

        private void _tabbedGroups_PageCloseRequest(TabbedGroups tg, TGCloseRequestEventArgs e) {
            if (_control == null) {
                removeEventHandlers();
                return;
            }
            // Only a close request for the page holding this command's control triggers disposal.
            if (e.TabPage.Control == _control) {
                disposeControl();
            }
        }
    }
}
