namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
    partial class SaveAnalysisAreaForm
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveAnalysisAreaForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._nameOfRutdrFile = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this._useStrataCheckbox = new System.Windows.Forms.CheckBox();
            this._newRootAreaCheckBox = new System.Windows.Forms.CheckBox();
            this._nameOfRootAreaTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.projectAreaControl1 = new Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._nameOfRutdrFile);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._useStrataCheckbox);
            this.groupBox1.Controls.Add(this._newRootAreaCheckBox);
            this.groupBox1.Controls.Add(this._nameOfRootAreaTextBox);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _nameOfRutdrFile
            // 
            resources.ApplyResources(this._nameOfRutdrFile, "_nameOfRutdrFile");
            this._nameOfRutdrFile.Name = "_nameOfRutdrFile";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _useStrataCheckbox
            // 
            resources.ApplyResources(this._useStrataCheckbox, "_useStrataCheckbox");
            this._useStrataCheckbox.Name = "_useStrataCheckbox";
            this._useStrataCheckbox.UseVisualStyleBackColor = true;
            // 
            // _newRootAreaCheckBox
            // 
            resources.ApplyResources(this._newRootAreaCheckBox, "_newRootAreaCheckBox");
            this._newRootAreaCheckBox.Name = "_newRootAreaCheckBox";
            this._newRootAreaCheckBox.UseVisualStyleBackColor = true;
            this._newRootAreaCheckBox.CheckedChanged += new System.EventHandler(this.newRootAreaCheckBox_CheckedChanged);
            // 
            // _nameOfRootAreaTextBox
            // 
            resources.ApplyResources(this._nameOfRootAreaTextBox, "_nameOfRootAreaTextBox");
            this._nameOfRootAreaTextBox.Name = "_nameOfRootAreaTextBox";
            this._nameOfRootAreaTextBox.TextChanged += new System.EventHandler(this._nameOfRootAreaTextBox_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // projectAreaControl1
            // 
            resources.ApplyResources(this.projectAreaControl1, "projectAreaControl1");
            this.projectAreaControl1.Name = "projectAreaControl1";
            this.projectAreaControl1.SelectionType = Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl.SelectionTypes.Area;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.panel3);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this._cancelButton);
            this.panel3.Controls.Add(this._okButton);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // SaveAnalysisAreaForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.projectAreaControl1);
            this.Name = "SaveAnalysisAreaForm";
            this.Load += new System.EventHandler(this.SaveAnalysisAreaForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl projectAreaControl1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox _nameOfRootAreaTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.CheckBox _newRootAreaCheckBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.CheckBox _useStrataCheckbox;
        private System.Windows.Forms.TextBox _nameOfRutdrFile;
        private System.Windows.Forms.Label label1;
    }
}
