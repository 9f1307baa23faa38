/*
 * The map's context menu for the selected stands, written from HeurekaMap's use: HeurekaMap wires
 * the items by position (0 creates a forest domain of the selected stands, 1 adds them to a
 * domain, 2 removes them from one) and raises its own events with the stands' Guids.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS2
{
    public static class ForestDomainForTreatmentUnitsCreator
    {
        public static ContextMenuStrip GetContextMenuStrip()
        {
            var menu = new ContextMenuStrip();
            menu.Items.Add("Create forest domain from selected stands");
            menu.Items.Add("Add selected stands to forest domain");
            menu.Items.Add("Remove selected stands from forest domain");
            return menu;
        }
    }
}
