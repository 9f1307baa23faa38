/*
 * Base for classes that build toolbar or menu items for the currently selected object.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    public abstract class UIMenuBuilder
    {
        public abstract ToolStripItem[] GetToolStripItems(Object selectedObject);
    }
}
