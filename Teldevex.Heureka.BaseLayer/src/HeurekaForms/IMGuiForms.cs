/*
 * Declares an image list and index pair for content icons, and a source of main-menu items.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public interface IContentImage
    {
        ImageList ImageList { get; }
        int ImageIndex { get; }
    }

    public interface IControlMenu
    {
        ToolStripItem[] GetMainMenuItems();
    }
}
