using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;

partial class ImportCategoryConfigurationDialog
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportCategoryConfigurationDialog));
        textBox1 = new TextBox();
        _browseButton = new Button();
        _closeButton = new Button();
        label1 = new Label();
        _importButton = new Button();
        SuspendLayout();
        // 
        // textBox1
        // 
        resources.ApplyResources(textBox1, "textBox1");
        textBox1.Name = "textBox1";
        textBox1.TextChanged += textBox1_TextChanged;
        // 
        // _browseButton
        // 
        resources.ApplyResources(_browseButton, "_browseButton");
        _browseButton.Name = "_browseButton";
        _browseButton.UseVisualStyleBackColor = true;
        _browseButton.Click += _browseButton_Click;
        // 
        // _closeButton
        // 
        resources.ApplyResources(_closeButton, "_closeButton");
        _closeButton.Name = "_closeButton";
        _closeButton.UseVisualStyleBackColor = true;
        _closeButton.Click += _closeButton_Click;
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // _importButton
        // 
        resources.ApplyResources(_importButton, "_importButton");
        _importButton.Name = "_importButton";
        _importButton.UseVisualStyleBackColor = true;
        _importButton.Click += _importButton_Click;
        // 
        // ImportCategoryConfigurationDialog
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_importButton);
        Controls.Add(label1);
        Controls.Add(_closeButton);
        Controls.Add(_browseButton);
        Controls.Add(textBox1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ImportCategoryConfigurationDialog";
        Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
        ResumeLayout(false);
        PerformLayout();
    }

    private TextBox textBox1;
    private Button _browseButton;
    private Button _closeButton;
    private Label label1;
    private Button _importButton;
}
