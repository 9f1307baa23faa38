using System.Diagnostics.CodeAnalysis;

namespace Teldevex.Heureka.DomainLayer.Import.UI;

partial class CopyPlotDialog
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyPlotDialog));
        _okButton = new System.Windows.Forms.Button();
        _cancelButton = new System.Windows.Forms.Button();
        label1 = new System.Windows.Forms.Label();
        _nameTextBox = new System.Windows.Forms.TextBox();
        SuspendLayout();
        // 
        // _okButton
        // 
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.Name = "_okButton";
        _okButton.UseVisualStyleBackColor = true;
        _okButton.Click += _okButton_Click;
        // 
        // _cancelButton
        // 
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        _cancelButton.Name = "_cancelButton";
        _cancelButton.UseVisualStyleBackColor = true;
        _cancelButton.Click += _cancelButton_Click;
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // _nameTextBox
        // 
        resources.ApplyResources(_nameTextBox, "_nameTextBox");
        _nameTextBox.Name = "_nameTextBox";
        // 
        // CopyPlotDialog
        // 
        AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = _cancelButton;
        Controls.Add(_nameTextBox);
        Controls.Add(label1);
        Controls.Add(_cancelButton);
        Controls.Add(_okButton);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "CopyPlotDialog";
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Button _okButton;
    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox _nameTextBox;
}
