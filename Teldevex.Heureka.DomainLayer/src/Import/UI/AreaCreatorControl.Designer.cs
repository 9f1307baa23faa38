#pragma warning disable CS1591
#pragma warning disable SA1601

using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.Import.UI;

partial class AreaCreatorControl
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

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
        ComponentResourceManager resources = new ComponentResourceManager(typeof(AreaCreatorControl));
        label12 = new Label();
        descriptionTextBox = new TextBox();
        samplingTypeComboBox = new ComboBox();
        label5 = new Label();
        this.cancelButton = new Button();
        this.okButton = new Button();
        SuspendLayout();
        // 
        // label12
        // 
        resources.ApplyResources(label12, "label12");
        label12.Name = "label12";
        // 
        // descriptionTextBox
        // 
        resources.ApplyResources(descriptionTextBox, "descriptionTextBox");
        descriptionTextBox.Name = "descriptionTextBox";
        // 
        // samplingTypeComboBox
        // 
        resources.ApplyResources(samplingTypeComboBox, "samplingTypeComboBox");
        samplingTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        samplingTypeComboBox.FormattingEnabled = true;
        samplingTypeComboBox.Name = "samplingTypeComboBox";
        // 
        // label5
        // 
        resources.ApplyResources(label5, "label5");
        label5.Name = "label5";
        // 
        // cancelButton
        // 
        resources.ApplyResources(cancelButton, "cancelButton");
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Name = "cancelButton";
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += cancelButton_Click;
        // 
        // okButton
        // 
        resources.ApplyResources(okButton, "okButton");
        okButton.Name = "okButton";
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += okButton_Click;
        // 
        // AreaCreatorControl
        // 
        AcceptButton = okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(cancelButton);
        Controls.Add(okButton);
        Controls.Add(samplingTypeComboBox);
        Controls.Add(label5);
        Controls.Add(label12);
        Controls.Add(descriptionTextBox);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AreaCreatorControl";
        Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
        Load += AreaCreatorControl_Load;
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    /// <summary>
    /// Container for controls
    /// </summary>
    private Button cancelButton;

    /// <summary>
    /// Container for controls
    /// </summary>
    private Button okButton;

    /// <summary>
    /// Container for controls
    /// </summary>
    private Label label12;

    /// <summary>
    /// Container for controls
    /// </summary>
    private TextBox descriptionTextBox;

    /// <summary>
    /// Container for controls
    /// </summary>
    private ComboBox samplingTypeComboBox;

    /// <summary>
    /// Container for controls
    /// </summary>
    private Label label5;
}
