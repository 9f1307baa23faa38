using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI;

partial class ForestDomainTUAssignmentDialog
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForestDomainTUAssignmentDialog));
        _closeButton = new Button();
        dataGridView1 = new DataGridView();
        ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
        SuspendLayout();
        // 
        // _closeButton
        // 
        resources.ApplyResources(_closeButton, "_closeButton");
        _closeButton.Name = "_closeButton";
        _closeButton.UseVisualStyleBackColor = true;
        _closeButton.Click += _closeButton_Click;
        // 
        // dataGridView1
        // 
        dataGridView1.AllowUserToAddRows = false;
        dataGridView1.AllowUserToDeleteRows = false;
        resources.ApplyResources(dataGridView1, "dataGridView1");
        dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridView1.Name = "dataGridView1";
        dataGridView1.ReadOnly = true;
        // 
        // ForestDomainTUAssignmentDialog
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_closeButton);
        Controls.Add(dataGridView1);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ForestDomainTUAssignmentDialog";
        SizeGripStyle = SizeGripStyle.Show;
        ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
        ResumeLayout(false);
    }

    private Button _closeButton;
    private DataGridView dataGridView1;
}
