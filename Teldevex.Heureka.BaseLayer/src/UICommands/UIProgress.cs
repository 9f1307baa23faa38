/*
 * Delegates for closing a control, fetching a control and setting text.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.UICommands
{
    public delegate void CloseControl(Control control);
    public delegate Control GetControl();
    public delegate void SetText(string text);
}
