using System.Collections.Generic;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    /// <summary>
    /// A map shown in a map control (HeurekaMap): the settings it draws from, the map itself and
    /// the tool strip items it adds to its host's tool strip.
    /// </summary>
    public interface IMapComponent
    {
        MapSettings MapSettings { get; set; }

        DotSpatial.Controls.Map Map { get; }

        IEnumerable<ToolStripItem> GetCustomToolStripItems();
    }
}
