/*
 * A ToolStrip item that hosts a FlowLayoutPanel holding one CheckBox, so menus and tool strips can
 * show a tick box with a caption. Checked and Text pass straight through to the check box. Its
 * CheckedChanged is re-raised as the item's own event with the item as sender, wired while the
 * host subscribes to control events and unwired when it unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
  [ToolStripItemDesignerAvailability
    (ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.MenuStrip | ToolStripItemDesignerAvailability.ContextMenuStrip)]
  public class CheckBoxToolStripMenuItem : ToolStripControlHost
  {
    CheckBox _checkBox = new CheckBox();

    public CheckBoxToolStripMenuItem() : base(new FlowLayoutPanel())
    {
      _controlPanel = (FlowLayoutPanel)Control;
      // The panel passed to the base becomes the hosted control; it is transparent so the strip's
      // background shows through.
      _controlPanel.BackColor = Color.Transparent;

      _checkBox.AutoSize = true;
      _controlPanel.Controls.Add(_checkBox);
    }

    public event EventHandler<EventArgs> CheckedChanged;
    public bool Checked
    {
      get { return _checkBox.Checked; }
      set
      {
        _checkBox.Checked = value;
      }
    }

    FlowLayoutPanel _controlPanel;
    /// <summary>
    /// Reads and writes the check box's caption.
    /// </summary>
    [Localizable(true)]
    public string Text
    {
      get { return _checkBox.Text; }
      set
      {
        _checkBox.Text = value;
      }
    }
    protected override void OnSubscribeControlEvents(Control control)
    {
      base.OnSubscribeControlEvents(control);
      _checkBox.CheckedChanged += OnCheckedChanged;
      _checkBox.TextChanged += OnTextChanged;
    }
    protected override void OnUnsubscribeControlEvents(Control control)
    {
      base.OnUnsubscribeControlEvents(control);
      _checkBox.CheckedChanged -= OnCheckedChanged;
      _checkBox.TextChanged -= OnTextChanged;
    }
    void OnCheckedChanged(object sender, EventArgs e)
    {
      // Copying to a local keeps the handler list fixed between the null check and the call.
      var h = CheckedChanged;
      if (h != null)
        h(this, e);
    }
    /// <summary>
    /// Gives callers the inner CheckBox for settings the item does not wrap.
    /// </summary>
    public CheckBox CheckBox => _checkBox;

    void OnTextChanged(object sender, EventArgs e)
    {
    }
  }
}
