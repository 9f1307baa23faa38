using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.Import.UI;

partial class CopyAreaDialog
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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(CopyAreaDialog));
        _okButton = new Button();
        _cancelButton = new Button();
        _areaComboBox = new ComboBox();
        label1 = new Label();
        _nameTextBox = new TextBox();
        label2 = new Label();
        SuspendLayout();
        // 
        // _okButton
        // 
        _okButton.DialogResult = DialogResult.OK;
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.Name = "_okButton";
        _okButton.UseVisualStyleBackColor = true;
        // 
        // _cancelButton
        // 
        _cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.Name = "_cancelButton";
        _cancelButton.UseVisualStyleBackColor = true;
        // 
        // _areaComboBox
        // 
        _areaComboBox.FormattingEnabled = true;
        resources.ApplyResources(_areaComboBox, "_areaComboBox");
        _areaComboBox.Name = "_areaComboBox";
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
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // CopyAreaDialog
        // 
        AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = _cancelButton;
        Controls.Add(label2);
        Controls.Add(_nameTextBox);
        Controls.Add(label1);
        Controls.Add(_areaComboBox);
        Controls.Add(_cancelButton);
        Controls.Add(_okButton);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "CopyAreaDialog";
        Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
        FormClosing += CopyAreaDialog_FormClosing;
        Load += CopyAreaDialog_Load;
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private Button _okButton;
    private Button _cancelButton;
    private ComboBox _areaComboBox;
    private Label label1;
    private TextBox _nameTextBox;
    private Label label2;
}
