namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
  partial class BreedingSettingsDialog
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BreedingSettingsDialog));
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      this._cancelButton = new System.Windows.Forms.Button();
      this._okButton = new System.Windows.Forms.Button();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this._increaseDataGridView = new Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaNumericEditingDataGridView();
      this._breedingTypeComboBox = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.groupBox2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._increaseDataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // _cancelButton
      // 
      resources.ApplyResources(this._cancelButton, "_cancelButton");
      this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._cancelButton.Name = "_cancelButton";
      this.toolTip1.SetToolTip(this._cancelButton, resources.GetString("_cancelButton.ToolTip"));
      this._cancelButton.UseVisualStyleBackColor = true;
      // 
      // _okButton
      // 
      resources.ApplyResources(this._okButton, "_okButton");
      this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this._okButton.Name = "_okButton";
      this.toolTip1.SetToolTip(this._okButton, resources.GetString("_okButton.ToolTip"));
      this._okButton.UseVisualStyleBackColor = true;
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this._increaseDataGridView);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      this.toolTip1.SetToolTip(this.groupBox2, resources.GetString("groupBox2.ToolTip"));
      // 
      // _increaseDataGridView
      // 
      resources.ApplyResources(this._increaseDataGridView, "_increaseDataGridView");
      this._increaseDataGridView.AddAutomaticallyOnPaste = false;
      this._increaseDataGridView.AllowUserToAddRows = false;
      this._increaseDataGridView.AllowUserToDeleteRows = false;
      this._increaseDataGridView.BackgroundColor = System.Drawing.SystemColors.Control;
      this._increaseDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this._increaseDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
      this._increaseDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this._increaseDataGridView.DataGridViewPaster = null;
      dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
      dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
      dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
      dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this._increaseDataGridView.DefaultCellStyle = dataGridViewCellStyle1;
      this._increaseDataGridView.Name = "_increaseDataGridView";
      this._increaseDataGridView.NumEditType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.PositiveDouble;
      this._increaseDataGridView.ShowEditingIcon = false;
      this.toolTip1.SetToolTip(this._increaseDataGridView, resources.GetString("_increaseDataGridView.ToolTip"));
      this._increaseDataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this._increaseDataGridView_RowsAdded);
      // 
      // _breedingTypeComboBox
      // 
      resources.ApplyResources(this._breedingTypeComboBox, "_breedingTypeComboBox");
      this._breedingTypeComboBox.FormattingEnabled = true;
      this._breedingTypeComboBox.Name = "_breedingTypeComboBox";
      this.toolTip1.SetToolTip(this._breedingTypeComboBox, resources.GetString("_breedingTypeComboBox.ToolTip"));
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
      // 
      // BreedingSettingsDialog
      // 
      this.AcceptButton = this._okButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this._cancelButton;
      this.Controls.Add(this.label1);
      this.Controls.Add(this._breedingTypeComboBox);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this._okButton);
      this.Controls.Add(this._cancelButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "BreedingSettingsDialog";
      this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
      this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.groupBox2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._increaseDataGridView)).EndInit();
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.Button _okButton;
    private System.Windows.Forms.GroupBox groupBox2;
    private Teldevex.Heureka.BaseLayer.HeurekaForms.HeurekaNumericEditingDataGridView _increaseDataGridView;
    private System.Windows.Forms.ComboBox _breedingTypeComboBox;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ToolTip toolTip1;
  }
}
