/*
 * Opens a control made by a delegate as a named tab page, replacing a page of the same name in
 * place unless a new tab is requested. Do finds the target leaf, builds the page (with an image
 * when the control supplies one), and passes it to addPage, which inserts at _tabIndex or appends.
 * When disposal on close is requested, Do hooks two TabbedGroups events and keeps the control. The
 * handlers dispose it when its page closes or when no groups remain, then unhook themselves.
 * Otherwise the control reference is dropped at once.
 */
using System;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

using Crownwood.DotNetMagic.Controls;


namespace Teldevex.Heureka.BaseLayer.UICommands
{


    public class OpenTabPageCommand : CommandBase
    {

        #region Fields

        private TabbedGroups _tabbedGroups;
        private string _tabName;
        private GetControl _getControl;
        private bool _newTab;
        private bool _disposeOnClose;
        private System.Windows.Forms.Control _control;
        private System.Windows.Forms.Control _parentControl;

        #endregion

        #region Constructors

        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl)
            : this(tabbedGroups, tabName, getControl, false, false, null)
        {
        }

        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl, bool newTab)
            : this(tabbedGroups, tabName, getControl, newTab, false, null)
        {
        }

        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl, bool newTab, System.Windows.Forms.Control parent)
            : this(tabbedGroups, tabName, getControl, newTab, false, parent)
        {
        }

        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl, bool newTab, bool disposeOnClose)
            : this(tabbedGroups, tabName, getControl, newTab, disposeOnClose, null)
        {
        }

        /// <summary>
        /// Insert position for the next added page, where -1 means append. After a replacement it
        /// holds the replaced page's index, so a later Do on this command inserts there too.
        /// </summary>
        private int _tabIndex = -1;

        public int TabIndex
        {
            get { return _tabIndex; }
            set { _tabIndex = value; }
        }

        public OpenTabPageCommand(TabbedGroups tabbedGroups, string tabName, GetControl getControl, bool newTab, bool disposeOnClose, System.Windows.Forms.Control parent)
        {
            this._tabbedGroups = tabbedGroups;
            this._tabName = tabName;
            this._getControl = getControl;
            this._newTab = newTab;
            this._disposeOnClose = disposeOnClose;
            this._parentControl = parent;

            this._tabIndex = -1;
        }

        #endregion

        #region Methods

        public override void Do()
        {
            TabGroupLeaf rootTabGroup = DockingHelper.FindFirstTabGroupLeaf(_tabbedGroups);
            TabGroupLeaf existingTabGroup = DockingHelper.FindTabGroupLeaf(_tabbedGroups, _tabName);
            TabGroupLeaf parentTabGroup = null;

            if (_parentControl != null)
            {
                parentTabGroup = DockingHelper.FindTabGroupLeaf(_tabbedGroups, _parentControl);
            }

            bool tabPageAlreadyOpen = (existingTabGroup != null);

            // The delegate runs on every Do, so each run builds a fresh control, even when it only
            // replaces a page that is already open.
            _control = _getControl();

            IContentImage contentImage = _control as IContentImage;
            TabPage tabPage = (contentImage == null) ?
                new TabPage(_tabName, _control) :
                new TabPage(_tabName, _control, contentImage.ImageList, contentImage.ImageIndex);

            // A new page goes to the parent control's leaf when one was found, and to the first
            // leaf otherwise.
            if (!tabPageAlreadyOpen || _newTab)
            {
                if (parentTabGroup != null)
                {
                    addPage(parentTabGroup, tabPage);
                    tabPage.Selected = true;
                }
                else
                {
                    addPage(rootTabGroup, tabPage);
                    tabPage.Selected = true;
                }
            }
            else
            {
                TabPage existingPage = existingTabGroup.TabPages[_tabName];
                int pageIndex = existingTabGroup.TabPages.IndexOf(existingPage);

                // For example, if the old page sits at index 2, the new page is inserted at 2,
                // which pushes the old page to 3 before it is removed.
                _tabIndex = pageIndex;

                // Adding before removing means the leaf never holds zero pages in between.
                addPage(existingTabGroup, tabPage);
                //remove old tab with the same name.
                existingTabGroup.TabPages.Remove(existingPage);

                // With the old page gone, the lookup by name finds only the new page.
                existingTabGroup.TabPages[_tabName].Selected = true;
            }

            if (_disposeOnClose)
            {
                _tabbedGroups.PageCloseRequest += new TabbedGroups.PageCloseRequestHandler(_tabbedGroups_PageCloseRequest);
                _tabbedGroups.TabControlRemoved += new TabbedGroups.TabControlRemovedHandler(_tabbedGroups_TabControlRemoved);
            }
            else
            {
                // Clearing the reference here also makes any handler still attached from an
                // earlier run unhook itself instead of disposing anything.
                _control = null;
            }
        }

        private void addPage(TabGroupLeaf tabGroup, TabPage page)
        {
            // Index -1, or one at or past the page count, falls back to appending. For example,
            // with 3 pages an index of 3 appends.
            if (_tabIndex > -1 && _tabIndex < tabGroup.TabPages.Count)
            {
                tabGroup.TabPages.Insert(_tabIndex, page);
                return;
            }

            tabGroup.TabPages.Add(page);
        }

        private void disposeControl()
        {
            // The field is cleared after disposal, so a later event unhooks the handlers rather
            // than disposing a second time.
            _control.Dispose();
            _control = null;
            removeEventHandlers();
        }

        private void removeEventHandlers()
        {
            _tabbedGroups.PageCloseRequest -= new TabbedGroups.PageCloseRequestHandler(_tabbedGroups_PageCloseRequest);
            _tabbedGroups.TabControlRemoved -= new TabbedGroups.TabControlRemovedHandler(_tabbedGroups_TabControlRemoved);
        }

        private void _tabbedGroups_TabControlRemoved(TabbedGroups tg, TabControl tc)
        {
            if (_control == null)
            {
                removeEventHandlers();
                return;
            }

            // Disposal waits until the root sequence holds no groups at all.
            if (_tabbedGroups.RootSequence.Count == 0)
            {
                disposeControl();
            }
        }

        private void _tabbedGroups_PageCloseRequest(TabbedGroups tg, TGCloseRequestEventArgs e)
        {
            if (_control == null)
            {
                removeEventHandlers();
                return;
            }

            // Only closing the page that holds this command's own control triggers disposal.
            // Closing other pages leaves the control alive.
            if (e.TabPage.Control == _control)
            {
                disposeControl();
            }
        }

        #endregion
    }

}
