namespace Teldevex.Heureka.DomainLayer.Import.GIS.Map.UI
{
    partial class ImportFromMap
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportFromMap));
            this.btnSelectPath = new System.Windows.Forms.Button();
            this.textboxMapPath = new System.Windows.Forms.TextBox();
            this.lblGraphicalFiles = new System.Windows.Forms.Label();
            this.cbxMapType = new System.Windows.Forms.ComboBox();
            this.labelAttribute = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxNumberOfGraphicalFiles = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textboxPyramidMapPath = new System.Windows.Forms.TextBox();
            this.btnSelectPathPyramid = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelTypeOfGraphicalFile = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbxPyramidType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonSelectPyramidPath = new System.Windows.Forms.Button();
            this.textboxPyramidPath = new System.Windows.Forms.TextBox();
            this.labelPathPyramidFiles = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSelectPath
            // 
            resources.ApplyResources(this.btnSelectPath, "btnSelectPath");
            this.btnSelectPath.Name = "btnSelectPath";
            this.btnSelectPath.UseVisualStyleBackColor = true;
            this.btnSelectPath.Click += new System.EventHandler(this.btnSelectPath_Click);
            // 
            // textboxMapPath
            // 
            resources.ApplyResources(this.textboxMapPath, "textboxMapPath");
            this.textboxMapPath.Name = "textboxMapPath";
            this.textboxMapPath.ReadOnly = true;
            // 
            // lblGraphicalFiles
            // 
            resources.ApplyResources(this.lblGraphicalFiles, "lblGraphicalFiles");
            this.lblGraphicalFiles.Name = "lblGraphicalFiles";
            // 
            // cbxMapType
            // 
            this.cbxMapType.FormattingEnabled = true;
            resources.ApplyResources(this.cbxMapType, "cbxMapType");
            this.cbxMapType.Name = "cbxMapType";
            // 
            // labelAttribute
            // 
            resources.ApplyResources(this.labelAttribute, "labelAttribute");
            this.labelAttribute.Name = "labelAttribute";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxNumberOfGraphicalFiles
            // 
            resources.ApplyResources(this.textBoxNumberOfGraphicalFiles, "textBoxNumberOfGraphicalFiles");
            this.textBoxNumberOfGraphicalFiles.Name = "textBoxNumberOfGraphicalFiles";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textboxPyramidMapPath
            // 
            resources.ApplyResources(this.textboxPyramidMapPath, "textboxPyramidMapPath");
            this.textboxPyramidMapPath.Name = "textboxPyramidMapPath";
            this.textboxPyramidMapPath.ReadOnly = true;
            // 
            // btnSelectPathPyramid
            // 
            resources.ApplyResources(this.btnSelectPathPyramid, "btnSelectPathPyramid");
            this.btnSelectPathPyramid.Name = "btnSelectPathPyramid";
            this.btnSelectPathPyramid.UseVisualStyleBackColor = true;
            this.btnSelectPathPyramid.Click += new System.EventHandler(this.btnSelectPathPyramid_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.labelTypeOfGraphicalFile);
            this.groupBox1.Controls.Add(this.btnSelectPathPyramid);
            this.groupBox1.Controls.Add(this.okButton);
            this.groupBox1.Controls.Add(this.textboxPyramidMapPath);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.textBoxNumberOfGraphicalFiles);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cbxMapType);
            this.groupBox1.Controls.Add(this.labelAttribute);
            this.groupBox1.Controls.Add(this.btnSelectPath);
            this.groupBox1.Controls.Add(this.textboxMapPath);
            this.groupBox1.Controls.Add(this.lblGraphicalFiles);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // labelTypeOfGraphicalFile
            // 
            resources.ApplyResources(this.labelTypeOfGraphicalFile, "labelTypeOfGraphicalFile");
            this.labelTypeOfGraphicalFile.Name = "labelTypeOfGraphicalFile";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.cbxPyramidType);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.buttonSelectPyramidPath);
            this.groupBox2.Controls.Add(this.textboxPyramidPath);
            this.groupBox2.Controls.Add(this.labelPathPyramidFiles);
            this.groupBox2.Controls.Add(this.button1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // cbxPyramidType
            // 
            this.cbxPyramidType.FormattingEnabled = true;
            resources.ApplyResources(this.cbxPyramidType, "cbxPyramidType");
            this.cbxPyramidType.Name = "cbxPyramidType";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // buttonSelectPyramidPath
            // 
            resources.ApplyResources(this.buttonSelectPyramidPath, "buttonSelectPyramidPath");
            this.buttonSelectPyramidPath.Name = "buttonSelectPyramidPath";
            this.buttonSelectPyramidPath.UseVisualStyleBackColor = true;
            this.buttonSelectPyramidPath.Click += new System.EventHandler(this.buttonSelectPyramidPath_Click);
            // 
            // textboxPyramidPath
            // 
            resources.ApplyResources(this.textboxPyramidPath, "textboxPyramidPath");
            this.textboxPyramidPath.Name = "textboxPyramidPath";
            this.textboxPyramidPath.ReadOnly = true;
            // 
            // labelPathPyramidFiles
            // 
            resources.ApplyResources(this.labelPathPyramidFiles, "labelPathPyramidFiles");
            this.labelPathPyramidFiles.Name = "labelPathPyramidFiles";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ImportFromMap
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.Name = "ImportFromMap";
            this.Load += new System.EventHandler(this.ImportFromMap_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnSelectPath;
        private System.Windows.Forms.TextBox textboxMapPath;
        private System.Windows.Forms.Label lblGraphicalFiles;
        private System.Windows.Forms.ComboBox cbxMapType;
        private System.Windows.Forms.Label labelAttribute;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxNumberOfGraphicalFiles;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textboxPyramidMapPath;
        private System.Windows.Forms.Button btnSelectPathPyramid;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button buttonSelectPyramidPath;
        private System.Windows.Forms.TextBox textboxPyramidPath;
        private System.Windows.Forms.Label labelPathPyramidFiles;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ComboBox cbxPyramidType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelTypeOfGraphicalFile;
    }
}
