/*
 * Event data that carries the context menu about to be shown and the objects selected when it
 * opened. Both are stored exactly as given, so the list stays the caller's instance, and changes
 * made on either side show on the other.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class ContextMenuEventArgs : EventArgs
    {
        private ContextMenuStrip _contextMenu;
        private List<Object> _selectedObjects;

        public ContextMenuStrip ContextMenu
        {
            get
            {
                return _contextMenu;
            }
        }

        public List<Object> SelectedObjects
        {
            get
            {
                return _selectedObjects;
            }
        }

        public ContextMenuEventArgs(ContextMenuStrip contextMenu, List<Object> selectedObjects)
        {
            _contextMenu = contextMenu;
            _selectedObjects = selectedObjects;
        }
    }
}
