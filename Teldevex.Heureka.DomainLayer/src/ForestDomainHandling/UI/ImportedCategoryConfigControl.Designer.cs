using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;

partial class ImportedCategoryConfigControl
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportedCategoryConfigControl));
        _configurationComboBox = new ComboBox();
        label1 = new Label();
        label2 = new Label();
        _importButton = new Button();
        _previewButton = new Button();
        SuspendLayout();
        // 
        // _configurationComboBox
        // 
        _configurationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        _configurationComboBox.FormattingEnabled = true;
        resources.ApplyResources(_configurationComboBox, "_configurationComboBox");
        _configurationComboBox.Name = "_configurationComboBox";
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // label2
        // 
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        // 
        // _importButton
        // 
        resources.ApplyResources(_importButton, "_importButton");
        _importButton.Name = "_importButton";
        _importButton.UseVisualStyleBackColor = true;
        _importButton.Click += _importButton_Click;
        // 
        // _previewButton
        // 
        resources.ApplyResources(_previewButton, "_previewButton");
        _previewButton.Name = "_previewButton";
        _previewButton.UseVisualStyleBackColor = true;
        _previewButton.Click += _previewButton_Click;
        // 
        // ImportedCategoryConfigControl
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_previewButton);
        Controls.Add(_importButton);
        Controls.Add(label2);
        Controls.Add(label1);
        Controls.Add(_configurationComboBox);
        Name = "ImportedCategoryConfigControl";
        Load += ImportedCategoryConfigControl_Load;
        ResumeLayout(false);
        PerformLayout();
    }

    private ComboBox _configurationComboBox;
    private Label label1;
    private Label label2;
    private Button _importButton;
    private Button _previewButton;
}
