/*
 * Shows a dialog with three tabs: gzip-compress a chosen file to a chosen target, decompress a
 * gzip file to a target, and strip progress-print lines from a script file in place. Each pick
 * button shows one of two shared dialogs, records whether the user confirmed, and then decides
 * again whether the matching action button may be enabled. The action buttons delete any existing
 * target and hand the paths to DeCompress or DbScriptManager. That class then does the file work
 * synchronously on the UI thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;

namespace Teldevex.Heureka.BaseLayer.Compression
{
    public class CompressionForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private ToolTip toolTip1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private GroupBox groupBox1;
        private Button compressButton;
        private Button targetFileCompressButton;
        private Button fileToCompressButton;
        private Label targetFileLabel;
        private Label fileToCompressLabel;
        private TextBox targetFileTextBox;
        private TextBox fileToCompressTextBox;
        private TabPage tabPage2;
        private GroupBox groupBox2;
        private Button deCompressButton;
        private Button targetFileDeCompressButton;
        private Button fileToDeCompressButton;
        private Label label1;
        private Label label2;
        private TextBox targetDeCompressTextBox;
        private TextBox fileToDeCompressTextBox;
        private Label label3;
        private Label label4;
        /// <summary>
        /// These flags are set only when the user confirms a dialog, and each pair gates one action
        /// button: the first two gate compress and the last two gate decompress.
        /// </summary>
        private bool _FileToCompressSelected = false;
        private bool _FileTargetSelected = false;
        private bool _FileToDeCompressSelected = false;
        private bool _FileTargetSelectedDeCompress = false;
        private TabPage tabPage3;
        private GroupBox groupBox3;
        private Button cleanScriptButton;
        private Button scriptToCleanButton;
        private Label label7;
        private TextBox scriptFileToCleanTextBox;


        public CompressionForm()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            // All actions start disabled, and the enable helpers turn them on once every needed
            // path has been picked.
            compressButton.Enabled = false;
            deCompressButton.Enabled = false;
            cleanScriptButton.Enabled = false;
        }

        private void buttonFileToDeCompress_Click(object sender, System.EventArgs e)
        {
            // The flag is cleared before the dialog opens, so cancelling withdraws an earlier
            // choice and disables the button, even though the text box still shows the old path.
            _FileToDeCompressSelected = false;

            // openFileDialog1 is shared, so the compress-source and script pick buttons clear
            // this filter when they reuse the dialog later.
            openFileDialog1.Filter = "GZip files (*.gzip)| *.gzip";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.fileToDeCompressTextBox.Text = openFileDialog1.FileName;
                _FileToDeCompressSelected = true;
            }

            enableButtonDeCompress();

        }

        private void buttonTargetFileDeCompress_Click(object sender, System.EventArgs e)
        {
            // saveFileDialog1 is shared with the compress-target pick, so the filter that pick
            // leaves behind is cleared here.
            this.saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            this.saveFileDialog1.Filter = "";
            this.saveFileDialog1.RestoreDirectory = true;
            _FileTargetSelectedDeCompress = false;
            if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.targetDeCompressTextBox.Text = this.saveFileDialog1.FileName;
                _FileTargetSelectedDeCompress = true;
            }

            enableButtonDeCompress();

        }

        private void buttonDeCompress_Click(object sender, System.EventArgs e)
        {
            // Any existing output is removed before the work starts; DeCompressFile then creates
            // the target with FileMode.Create.
            if (File.Exists(this.targetDeCompressTextBox.Text.ToString()))
            {
                File.Delete(this.targetDeCompressTextBox.Text.ToString());
            }
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // The source path goes to the constructor and the output path to the call; the
                // same class serves both directions.
                DeCompress comp = new DeCompress(this.fileToDeCompressTextBox.Text.ToString());
                comp.DeCompressFile(this.targetDeCompressTextBox.Text.ToString());
            }
            finally
            {

                // This runs even when decompression throws, so the wait cursor never sticks, while
                // the exception itself still propagates.
                this.Cursor = Cursors.Default;
            }
        }



        private void buttonFileToCompress_Click(object sender, System.EventArgs e)
        {
            // The same cancel rule applies as for the decompress source: a cancelled dialog clears
            // the flag.
            _FileToCompressSelected = false;
            this.openFileDialog1.Filter = "";
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.fileToCompressTextBox.Text = this.openFileDialog1.FileName;
                _FileToCompressSelected = true;
            }

            enableButtonCompress();
        }

        private void buttonTargetFileCompress_Click(object sender, System.EventArgs e)
        {
            this.saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            this.saveFileDialog1.Filter = "GZip file (*.gzip)|*.gzip";
            this.saveFileDialog1.FilterIndex = 1;
            this.saveFileDialog1.RestoreDirectory = true;
            _FileTargetSelected = false;
            if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.targetFileTextBox.Text = this.saveFileDialog1.FileName;
                _FileTargetSelected = true;
            }

            enableButtonCompress();
        }

        /// <summary>
        /// This is called after each pick, so a cancelled dialog turns the button back off; it is
        /// enabled only when both compress flags are true.
        /// </summary>
        private void enableButtonCompress()
        {
            if ((_FileTargetSelected == true) && (_FileToCompressSelected == true))
            {
                compressButton.Enabled = true;
            }
            else
            {
                compressButton.Enabled = false;
            }
        }

        private void enableButtonDeCompress()
        {
            if ((_FileToDeCompressSelected == true) && (_FileTargetSelectedDeCompress == true))
            {
                deCompressButton.Enabled = true;
            }
            else
            {
                deCompressButton.Enabled = false;
            }
        }

        private void buttonCompress_Click(object sender, System.EventArgs e)
        {
            // The target is later opened with FileMode.OpenOrCreate, which does not truncate, so
            // deleting it first keeps bytes from a longer old file from surviving.
            if (File.Exists(targetFileTextBox.Text))
            {
                File.Delete(targetFileTextBox.Text);
            }
            try
            {
                this.Cursor = Cursors.WaitCursor;
                DeCompress comp = new DeCompress(fileToCompressTextBox.Text.ToString());
                comp.CompressFile(targetFileTextBox.Text.ToString());
            }
            finally
            {

                this.Cursor = Cursors.Default;
            }
        }

        private void buttonScriptToClean_Click(object sender, EventArgs e)
        {
            // No flag is kept for this pick: a cancelled dialog leaves the previous path, and the
            // button state depends on the text alone.
            this.openFileDialog1.Filter = "";
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.scriptFileToCleanTextBox.Text = this.openFileDialog1.FileName;
            }

            enableButtonClean();
        }

        private void enableButtonClean()
        {
            // Any non-empty path enables cleaning.
            if (scriptFileToCleanTextBox.Text.Length > 0)
            {
                cleanScriptButton.Enabled = true;
            }
            else
            {
                cleanScriptButton.Enabled = false;
            }
        }

        private void buttonCleanScript_Click(object sender, EventArgs e)
        {
            // This rewrites the chosen script file in place with the cleaned lines.
            DbScriptManager dbSM = new DbScriptManager(scriptFileToCleanTextBox.Text);
            dbSM.Clean();
        }    
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip created in InitializeComponent; the child controls
            // themselves are released by base.Dispose.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompressionForm));
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.compressButton = new System.Windows.Forms.Button();
            this.targetFileCompressButton = new System.Windows.Forms.Button();
            this.fileToCompressButton = new System.Windows.Forms.Button();
            this.targetFileLabel = new System.Windows.Forms.Label();
            this.fileToCompressLabel = new System.Windows.Forms.Label();
            this.targetFileTextBox = new System.Windows.Forms.TextBox();
            this.fileToCompressTextBox = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.deCompressButton = new System.Windows.Forms.Button();
            this.targetFileDeCompressButton = new System.Windows.Forms.Button();
            this.fileToDeCompressButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.targetDeCompressTextBox = new System.Windows.Forms.TextBox();
            this.fileToDeCompressTextBox = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cleanScriptButton = new System.Windows.Forms.Button();
            this.scriptToCleanButton = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.scriptFileToCleanTextBox = new System.Windows.Forms.TextBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.compressButton);
            this.groupBox1.Controls.Add(this.targetFileCompressButton);
            this.groupBox1.Controls.Add(this.fileToCompressButton);
            this.groupBox1.Controls.Add(this.targetFileLabel);
            this.groupBox1.Controls.Add(this.fileToCompressLabel);
            this.groupBox1.Controls.Add(this.targetFileTextBox);
            this.groupBox1.Controls.Add(this.fileToCompressTextBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // compressButton
            // 
            resources.ApplyResources(this.compressButton, "compressButton");
            this.compressButton.Name = "compressButton";
            this.compressButton.UseVisualStyleBackColor = true;
            this.compressButton.Click += new System.EventHandler(this.buttonCompress_Click);
            // 
            // targetFileCompressButton
            // 
            resources.ApplyResources(this.targetFileCompressButton, "targetFileCompressButton");
            this.targetFileCompressButton.Name = "targetFileCompressButton";
            this.targetFileCompressButton.UseVisualStyleBackColor = true;
            this.targetFileCompressButton.Click += new System.EventHandler(this.buttonTargetFileCompress_Click);
            // 
            // fileToCompressButton
            // 
            resources.ApplyResources(this.fileToCompressButton, "fileToCompressButton");
            this.fileToCompressButton.Name = "fileToCompressButton";
            this.fileToCompressButton.UseVisualStyleBackColor = true;
            this.fileToCompressButton.Click += new System.EventHandler(this.buttonFileToCompress_Click);
            // 
            // targetFileLabel
            // 
            resources.ApplyResources(this.targetFileLabel, "targetFileLabel");
            this.targetFileLabel.Name = "targetFileLabel";
            // 
            // fileToCompressLabel
            // 
            resources.ApplyResources(this.fileToCompressLabel, "fileToCompressLabel");
            this.fileToCompressLabel.Name = "fileToCompressLabel";
            // 
            // targetFileTextBox
            // 
            resources.ApplyResources(this.targetFileTextBox, "targetFileTextBox");
            this.targetFileTextBox.Name = "targetFileTextBox";
            // 
            // fileToCompressTextBox
            // 
            resources.ApplyResources(this.fileToCompressTextBox, "fileToCompressTextBox");
            this.fileToCompressTextBox.Name = "fileToCompressTextBox";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox2);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.deCompressButton);
            this.groupBox2.Controls.Add(this.targetFileDeCompressButton);
            this.groupBox2.Controls.Add(this.fileToDeCompressButton);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.targetDeCompressTextBox);
            this.groupBox2.Controls.Add(this.fileToDeCompressTextBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // deCompressButton
            // 
            resources.ApplyResources(this.deCompressButton, "deCompressButton");
            this.deCompressButton.Name = "deCompressButton";
            this.deCompressButton.UseVisualStyleBackColor = true;
            this.deCompressButton.Click += new System.EventHandler(this.buttonDeCompress_Click);
            // 
            // targetFileDeCompressButton
            // 
            resources.ApplyResources(this.targetFileDeCompressButton, "targetFileDeCompressButton");
            this.targetFileDeCompressButton.Name = "targetFileDeCompressButton";
            this.targetFileDeCompressButton.UseVisualStyleBackColor = true;
            this.targetFileDeCompressButton.Click += new System.EventHandler(this.buttonTargetFileDeCompress_Click);
            // 
            // fileToDeCompressButton
            // 
            resources.ApplyResources(this.fileToDeCompressButton, "fileToDeCompressButton");
            this.fileToDeCompressButton.Name = "fileToDeCompressButton";
            this.fileToDeCompressButton.UseVisualStyleBackColor = true;
            this.fileToDeCompressButton.Click += new System.EventHandler(this.buttonFileToDeCompress_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // targetDeCompressTextBox
            // 
            resources.ApplyResources(this.targetDeCompressTextBox, "targetDeCompressTextBox");
            this.targetDeCompressTextBox.Name = "targetDeCompressTextBox";
            // 
            // fileToDeCompressTextBox
            // 
            resources.ApplyResources(this.fileToDeCompressTextBox, "fileToDeCompressTextBox");
            this.fileToDeCompressTextBox.Name = "fileToDeCompressTextBox";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.groupBox3);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.cleanScriptButton);
            this.groupBox3.Controls.Add(this.scriptToCleanButton);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.scriptFileToCleanTextBox);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // cleanScriptButton
            // 
            resources.ApplyResources(this.cleanScriptButton, "cleanScriptButton");
            this.cleanScriptButton.Name = "cleanScriptButton";
            this.cleanScriptButton.UseVisualStyleBackColor = true;
            this.cleanScriptButton.Click += new System.EventHandler(this.buttonCleanScript_Click);
            // 
            // scriptToCleanButton
            // 
            resources.ApplyResources(this.scriptToCleanButton, "scriptToCleanButton");
            this.scriptToCleanButton.Name = "scriptToCleanButton";
            this.scriptToCleanButton.UseVisualStyleBackColor = true;
            this.scriptToCleanButton.Click += new System.EventHandler(this.buttonScriptToClean_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // scriptFileToCleanTextBox
            // 
            resources.ApplyResources(this.scriptFileToCleanTextBox, "scriptFileToCleanTextBox");
            this.scriptFileToCleanTextBox.Name = "scriptFileToCleanTextBox";
            // 
            // CompressionForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "CompressionForm";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
