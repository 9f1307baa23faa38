/*
 * Delegates for getting a control, setting text and closing a given control.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.UICommands
{
    public delegate Control GetControl();
    public delegate void SetText(string text);
    public delegate void CloseControl(Control control);
}
