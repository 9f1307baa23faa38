/*
 * Supplies the tool strip items that a control contributes to the main menu.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public interface IControlMenu
    {
        ToolStripItem[] GetMainMenuItems();
    }
}
