/*
 * Carries a context menu strip together with a list of selected objects, so a handler can build or
 * adjust the menu for that selection. The list is kept by reference, not copied.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ContextMenuEventArgs : EventArgs
    {
        ContextMenuStrip _contextMenu;
        public ContextMenuStrip ContextMenu { get { return _contextMenu; } }

        List<object> _selectedObjects;
        public List<object> SelectedObjects { get { return _selectedObjects; } }

        public ContextMenuEventArgs(ContextMenuStrip contextMenu, List<object> selectedObjects)
        {
            _contextMenu = contextMenu;
            _selectedObjects = selectedObjects;
        }
    }
}
