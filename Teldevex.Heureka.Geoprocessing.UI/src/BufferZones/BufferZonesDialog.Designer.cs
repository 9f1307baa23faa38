namespace Teldevex.Heureka.Geoprocessing.UI.BufferZones {
    partial class BufferZonesDialog {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BufferZonesDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.standPolygonFileEdit = new System.Windows.Forms.TextBox();
            this.runButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.standRegisterCsvFileEdit = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.foreignKeyFieldComboBox = new System.Windows.Forms.ComboBox();
            this.foreignKeyValuesPreview = new System.Windows.Forms.RichTextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.previewStandIdValues = new System.Windows.Forms.RichTextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.outputFolderTextBox = new System.Windows.Forms.TextBox();
            this.progressLabel = new System.Windows.Forms.Label();
            this.outputFoilderBtn = new System.Windows.Forms.Button();
            this.selectCsvFileBtn = new System.Windows.Forms.Button();
            this.selectStandShapeFileBtn = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.label5 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this._selectedProjectionTextBox = new System.Windows.Forms.TextBox();
            this.btnChangeProjection = new System.Windows.Forms.Button();
            this.editBlueClassDefButton = new System.Windows.Forms.Button();
            this.minAreaTextBox = new Teldevex.Heureka.Geoprocessing.UI.Helpers.NumericTextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "folder_open.png");
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.toolTip1.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // standPolygonFileEdit
            // 
            resources.ApplyResources(this.standPolygonFileEdit, "standPolygonFileEdit");
            this.standPolygonFileEdit.Name = "standPolygonFileEdit";
            this.standPolygonFileEdit.TextChanged += new System.EventHandler(this.standPolygonFileEdit_TextChanged);
            this.standPolygonFileEdit.Leave += new System.EventHandler(this.textBoxExistingFile_Leave);
            // 
            // runButton
            // 
            resources.ApplyResources(this.runButton, "runButton");
            this.runButton.Name = "runButton";
            this.toolTip1.SetToolTip(this.runButton, resources.GetString("runButton.ToolTip"));
            this.runButton.UseVisualStyleBackColor = true;
            this.runButton.Click += new System.EventHandler(this.runButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            this.cancelButton.MouseEnter += new System.EventHandler(this.cancelButton_MouseEnter);
            this.cancelButton.MouseLeave += new System.EventHandler(this.cancelButton_MouseLeave);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.toolTip1.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // standRegisterCsvFileEdit
            // 
            resources.ApplyResources(this.standRegisterCsvFileEdit, "standRegisterCsvFileEdit");
            this.standRegisterCsvFileEdit.Name = "standRegisterCsvFileEdit";
            this.standRegisterCsvFileEdit.TextChanged += new System.EventHandler(this.standRegisterCsvFileEdit_TextChanged);
            this.standRegisterCsvFileEdit.Leave += new System.EventHandler(this.textBoxExistingFile_Leave);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.toolTip1.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
            // 
            // foreignKeyFieldComboBox
            // 
            resources.ApplyResources(this.foreignKeyFieldComboBox, "foreignKeyFieldComboBox");
            this.foreignKeyFieldComboBox.FormattingEnabled = true;
            this.foreignKeyFieldComboBox.Name = "foreignKeyFieldComboBox";
            this.foreignKeyFieldComboBox.SelectedIndexChanged += new System.EventHandler(this.foreignKeyFieldComboBox_SelectedIndexChanged);
            // 
            // foreignKeyValuesPreview
            // 
            resources.ApplyResources(this.foreignKeyValuesPreview, "foreignKeyValuesPreview");
            this.foreignKeyValuesPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.foreignKeyValuesPreview.Name = "foreignKeyValuesPreview";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // previewStandIdValues
            // 
            resources.ApplyResources(this.previewStandIdValues, "previewStandIdValues");
            this.previewStandIdValues.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.previewStandIdValues.Name = "previewStandIdValues";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            this.label8.Tag = "Values should match foreigh keys in shape file";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Name = "panel1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // outputFolderTextBox
            // 
            resources.ApplyResources(this.outputFolderTextBox, "outputFolderTextBox");
            this.outputFolderTextBox.Name = "outputFolderTextBox";
            this.outputFolderTextBox.TextChanged += new System.EventHandler(this.outputFolderTextBox_TextChanged);
            // 
            // progressLabel
            // 
            resources.ApplyResources(this.progressLabel, "progressLabel");
            this.progressLabel.Name = "progressLabel";
            // 
            // outputFoilderBtn
            // 
            resources.ApplyResources(this.outputFoilderBtn, "outputFoilderBtn");
            this.outputFoilderBtn.ImageList = this.imageList1;
            this.outputFoilderBtn.Name = "outputFoilderBtn";
            this.toolTip1.SetToolTip(this.outputFoilderBtn, resources.GetString("outputFoilderBtn.ToolTip"));
            this.outputFoilderBtn.UseVisualStyleBackColor = true;
            this.outputFoilderBtn.Click += new System.EventHandler(this.outputFoilderBtn_Click);
            // 
            // selectCsvFileBtn
            // 
            resources.ApplyResources(this.selectCsvFileBtn, "selectCsvFileBtn");
            this.selectCsvFileBtn.ImageList = this.imageList1;
            this.selectCsvFileBtn.Name = "selectCsvFileBtn";
            this.toolTip1.SetToolTip(this.selectCsvFileBtn, resources.GetString("selectCsvFileBtn.ToolTip"));
            this.selectCsvFileBtn.UseVisualStyleBackColor = true;
            this.selectCsvFileBtn.Click += new System.EventHandler(this.selectCsvFileBtn_Click);
            // 
            // selectStandShapeFileBtn
            // 
            resources.ApplyResources(this.selectStandShapeFileBtn, "selectStandShapeFileBtn");
            this.selectStandShapeFileBtn.ImageList = this.imageList1;
            this.selectStandShapeFileBtn.Name = "selectStandShapeFileBtn";
            this.toolTip1.SetToolTip(this.selectStandShapeFileBtn, resources.GetString("selectStandShapeFileBtn.ToolTip"));
            this.selectStandShapeFileBtn.UseVisualStyleBackColor = true;
            this.selectStandShapeFileBtn.Click += new System.EventHandler(this.selectStandPolygonShapeFileBtn_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider1.ContainerControl = this;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.toolTip1.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.toolTip1.SetToolTip(this.label9, resources.GetString("label9.ToolTip"));
            // 
            // _selectedProjectionTextBox
            // 
            resources.ApplyResources(this._selectedProjectionTextBox, "_selectedProjectionTextBox");
            this._selectedProjectionTextBox.Name = "_selectedProjectionTextBox";
            this._selectedProjectionTextBox.ReadOnly = true;
            this.toolTip1.SetToolTip(this._selectedProjectionTextBox, resources.GetString("_selectedProjectionTextBox.ToolTip"));
            // 
            // btnChangeProjection
            // 
            resources.ApplyResources(this.btnChangeProjection, "btnChangeProjection");
            this.btnChangeProjection.Name = "btnChangeProjection";
            this.toolTip1.SetToolTip(this.btnChangeProjection, resources.GetString("btnChangeProjection.ToolTip"));
            this.btnChangeProjection.UseVisualStyleBackColor = true;
            this.btnChangeProjection.Click += new System.EventHandler(this.btnChangeProjection_Click);
            // 
            // editBlueClassDefButton
            // 
            resources.ApplyResources(this.editBlueClassDefButton, "editBlueClassDefButton");
            this.editBlueClassDefButton.Name = "editBlueClassDefButton";
            this.editBlueClassDefButton.UseVisualStyleBackColor = true;
            this.editBlueClassDefButton.Click += new System.EventHandler(this.editBlueClassDefButton_Click);
            // 
            // minAreaTextBox
            // 
            this.minAreaTextBox.AllowSpace = false;
            resources.ApplyResources(this.minAreaTextBox, "minAreaTextBox");
            this.minAreaTextBox.Name = "minAreaTextBox";
            this.toolTip1.SetToolTip(this.minAreaTextBox, resources.GetString("minAreaTextBox.ToolTip"));
            this.minAreaTextBox.TextChanged += new System.EventHandler(this.minAreaTextBox_TextChanged);
            // 
            // BufferZonesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.editBlueClassDefButton);
            this.Controls.Add(this.btnChangeProjection);
            this.Controls.Add(this._selectedProjectionTextBox);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.minAreaTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.outputFoilderBtn);
            this.Controls.Add(this.outputFolderTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.previewStandIdValues);
            this.Controls.Add(this.foreignKeyValuesPreview);
            this.Controls.Add(this.foreignKeyFieldComboBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.selectCsvFileBtn);
            this.Controls.Add(this.standRegisterCsvFileEdit);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.runButton);
            this.Controls.Add(this.selectStandShapeFileBtn);
            this.Controls.Add(this.standPolygonFileEdit);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BufferZonesDialog";
            this.Load += new System.EventHandler(this.BufferZonesDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox standPolygonFileEdit;
        private System.Windows.Forms.Button selectStandShapeFileBtn;
        private System.Windows.Forms.Button runButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox standRegisterCsvFileEdit;
        private System.Windows.Forms.Button selectCsvFileBtn;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox foreignKeyFieldComboBox;
        private System.Windows.Forms.RichTextBox foreignKeyValuesPreview;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.RichTextBox previewStandIdValues;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox outputFolderTextBox;
        private System.Windows.Forms.Button outputFoilderBtn;
        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ToolTip toolTip1;
        private Teldevex.Heureka.Geoprocessing.UI.Helpers.NumericTextBox minAreaTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnChangeProjection;
        private System.Windows.Forms.TextBox _selectedProjectionTextBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button editBlueClassDefButton;
    }
}
