/*
 * Modal dialog whose single text box holds the comment; OK sets the OK result and closes, Cancel
 * sets the Cancel result, and the caller reads Comment after the dialog returns.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;

public partial class ForestDomainCommentEditorDialog : HeurekaForm
{
    public ForestDomainCommentEditorDialog()
    {
        InitializeComponent();
    }

    public ForestDomainCommentEditorDialog(string comment)
    {
        InitializeComponent();
        // When a comment is given, its text starts selected and focused, so typing replaces it.
        if (comment != null)
        {
            Comment = comment;
            textBox1.SelectAll();
            textBox1.Focus();
            textBox1.Select();
        }
    }

    public string Comment
    {
        get => textBox1.Text;
        set => textBox1.Text = value;
    }

    private void _okButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        Close();
    }

    private void _cancelButton_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }
}
