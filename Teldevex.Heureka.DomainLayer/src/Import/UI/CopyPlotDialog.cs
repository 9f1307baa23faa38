/*
 * Asks for a plot name and exposes it as PlotName only after the user clicks OK with a non-blank
 * name.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.UI;

/// <summary>
/// Simple dialogue box for getting plot identifiers from the user
/// </summary>
[SuppressMessage("SonarQube", "S3925", Justification = "We don't need serialization when copying to forest db")]
public partial class CopyPlotDialog : Form
{

    /// <summary>
    /// Stays null until OK succeeds, so PlotName returns null after a cancel.
    /// </summary>
    string _name;

    /// <summary>
    /// New CopyPlotDialog
    /// </summary>
    /// <param name="name">plot name</param>
    public CopyPlotDialog(string name)
    {
        InitializeComponent();
        this._nameTextBox.Text = name;
    }

    /// <summary>
    /// Gets the plot name from the textbox
    /// </summary>
    public string PlotName
    {
        get { return _name; }
    }
    private void _cancelButton_Click(object sender, System.EventArgs e)
    {
        Close();
    }

    private void _okButton_Click(object sender, System.EventArgs e)
    {
        // The OK button has no DialogResult of its own, so returning here keeps the dialog open
        // after the warning.
        if (_nameTextBox.Text.Trim().Length == 0)
        {
            MessageBox.Show(Resources.CopyPlotDialog_messageNoName, Resources.CopyPlotDialog_messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // The stored name is trimmed, unlike the text in the textbox.
        _name = _nameTextBox.Text.Trim();
        DialogResult = DialogResult.OK;
        Close();
    }
}
