using DotSpatial.Data;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    /// <summary>
    /// Generates user interface menu associated with various layer item (i.e. layer, folder, band (pseudo-layer))
    /// </summary>
    public abstract class UIMenuBuilder
    {
        /// <summary>
        /// Generates a tool strip menu for given <paramref name="selectedObject"/>
        /// </summary>
        /// <param name="selectedObject">Selected object to generate user interface menu for</param>
        /// <returns></returns>
        public abstract ToolStripItem[] GetToolStripItems(object selectedObject);
    }
}
