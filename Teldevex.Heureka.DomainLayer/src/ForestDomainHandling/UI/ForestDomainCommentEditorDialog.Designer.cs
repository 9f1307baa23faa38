using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;

partial class ForestDomainCommentEditorDialog
{
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForestDomainCommentEditorDialog));
        _cancelButton = new Button();
        _okButton = new Button();
        textBox1 = new TextBox();
        SuspendLayout();
        // 
        // _cancelButton
        // 
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.DialogResult = DialogResult.Cancel;
        _cancelButton.Name = "_cancelButton";
        _cancelButton.UseVisualStyleBackColor = true;
        _cancelButton.Click += _cancelButton_Click;
        // 
        // _okButton
        // 
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.Name = "_okButton";
        _okButton.UseVisualStyleBackColor = true;
        _okButton.Click += _okButton_Click;
        // 
        // textBox1
        // 
        resources.ApplyResources(textBox1, "textBox1");
        textBox1.Name = "textBox1";
        // 
        // ForestDomainCommentEditorDialog
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = _cancelButton;
        Controls.Add(textBox1);
        Controls.Add(_okButton);
        Controls.Add(_cancelButton);
        MinimizeBox = false;
        Name = "ForestDomainCommentEditorDialog";
        Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
        ResumeLayout(false);
        PerformLayout();
    }

    private Button _cancelButton;
    private Button _okButton;
    private TextBox textBox1;
}
