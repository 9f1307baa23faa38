/*
 * Hosts three tabs that compress a file to gzip, decompress a gzip file, and strip generated print
 * statements from a SQL script. Each tab's action button starts disabled and is enabled only once
 * its inputs are chosen: the compress and decompress tabs each track two selection flags that the
 * enableButton methods check together, while the clean tab checks that its text box is not empty.
 * One OpenFileDialog and one SaveFileDialog are shared by all tabs, so each handler sets or clears
 * the filter it needs. The real work is handed to DeCompress and DbScriptManager, and the wait
 * cursor is shown while compression runs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Compression
{
    /// <summary>
    /// This form is for compressing and decompressing files, and also manages sql host scripts
    /// In Heureka's context, it manages scripts for installation and updates.
    /// </summary>
    public class CompressionForm : System.Windows.Forms.Form
    {
        #region Fields

        /// <summary>
        /// Selection flags, one pair per tab. Each handler resets its flag to false before showing
        /// a dialog and sets it to true only on OK, so a cancelled dialog disables the matching
        /// button even though the text box still shows the earlier path.
        /// </summary>
        bool _FileToCompressSelected;
        bool _FileTargetSelected;
        bool _FileToDeCompressSelected;
        bool _FileTargetSelectedDeCompress;

        #endregion

        #region Designer Windows constructed elements
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button compressButton;
        private System.Windows.Forms.Button targetFileCompressButton;
        private System.Windows.Forms.Button fileToCompressButton;
        private System.Windows.Forms.Label targetFileLabel;
        private System.Windows.Forms.Label fileToCompressLabel;
        private System.Windows.Forms.TextBox targetFileTextBox;
        private System.Windows.Forms.TextBox fileToCompressTextBox;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button deCompressButton;
        private System.Windows.Forms.Button targetFileDeCompressButton;
        private System.Windows.Forms.Button fileToDeCompressButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox targetDeCompressTextBox;
        private System.Windows.Forms.TextBox fileToDeCompressTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button cleanScriptButton;
        private System.Windows.Forms.Button scriptToCleanButton;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox scriptFileToCleanTextBox;
        #endregion

        #region Constructor

        /// <summary>
        /// This is the constructor
        /// </summary>
        public CompressionForm()
        {
            InitializeComponent();

            // No file has been picked yet and all flags start false, so all three action buttons
            // start disabled until the matching handlers enable them.
            compressButton.Enabled = false;
            deCompressButton.Enabled = false;
            cleanScriptButton.Enabled = false;
        }

        #endregion

        #region Decompression

        /// <summary>
        /// Method for graphical interface user action when selecting the file to decompress
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonFileToDeCompress_Click(object sender, EventArgs e)
        {
            // The flag is cleared before the dialog opens, so pressing Cancel counts as having no
            // source file.
            _FileToDeCompressSelected = false;

            // The same open dialog is shared by all three tabs, so this filter is cleared again
            // before later compress and clean selections.
            openFileDialog1.Filter = "GZip files (*.gzip)| *.gzip";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileToDeCompressTextBox.Text = openFileDialog1.FileName;
                _FileToDeCompressSelected = true;
            }
            openFileDialog1.Filter = string.Empty;

            // Both decompress flags are checked again after every selection, so the order in which
            // source and target are picked does not matter.
            enableButtonDeCompress();
        }

        /// <summary>
        /// Method for graphical interface user action when selecting the target file to decompress
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonTargetFileDeCompress_Click(object sender, EventArgs e)
        {
            // The save dialog is shared with the compress tab, so the gzip filter that tab sets
            // is cleared here.
            saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            saveFileDialog1.Filter = string.Empty;
            saveFileDialog1.RestoreDirectory = true;
            // The flag is cleared before the dialog is shown, so cancelling disables the
            // decompress button until a target is chosen again.
            _FileTargetSelectedDeCompress = false;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                targetDeCompressTextBox.Text = saveFileDialog1.FileName;
                _FileTargetSelectedDeCompress = true;
            }

            enableButtonDeCompress();
        }

        /// <summary>
        /// Method for graphical interface user action when clicking the decompresss button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDeCompress_Click(object sender, EventArgs e)
        {
            // Any existing target file is removed before decompressing. DeCompressFile creates its
            // output with FileMode.Create, so the target ends up holding only the new data.
            if (System.IO.File.Exists(targetDeCompressTextBox.Text.ToString()))
            {
                System.IO.File.Delete(targetDeCompressTextBox.Text.ToString());
            }
            // The try has no catch, so any error from DeCompress leaves this handler and reaches
            // the caller. The finally block only restores the cursor.
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // DeCompress takes the gzip source path in its constructor and the output path in
                // DeCompressFile. It reads the original size from the last four bytes of the
                // source to size its buffer.
                DeCompress _DeCompresser = new DeCompress(fileToDeCompressTextBox.Text.ToString());
                _DeCompresser.DeCompressFile(targetDeCompressTextBox.Text.ToString());
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Compression
        /// <summary>
        /// Method for graphical interface user action when selecting the file to compress
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonFileToCompress_Click(object sender, EventArgs e)
        {
            // No filter is set here. This relies on the decompress and clean handlers having
            // cleared the shared open dialog's filter, so any file type can be chosen.
            _FileToCompressSelected = false;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileToCompressTextBox.Text = openFileDialog1.FileName;
                _FileToCompressSelected = true;
            }

            enableButtonCompress();

        }

        /// <summary>
        /// Method for graphical interface user action when selecting the target file to compress
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonTargetFileCompress_Click(object sender, EventArgs e)
        {
            // The save dialog is set up again on each click because the decompress tab changes the
            // same dialog's filter.
            saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            saveFileDialog1.Filter = "GZip file (*.gzip)|*.gzip";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;
            // Cleared before the dialog so that cancelling disables compression. Together with the
            // source flag this feeds enableButtonCompress.
            _FileTargetSelected = false;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                targetFileTextBox.Text = saveFileDialog1.FileName;
                _FileTargetSelected = true;
            }

            enableButtonCompress();
        }

        /// <summary>
        /// Check whether file to compress is selected to know whether to enable the compress button
        /// </summary>
        private void enableButtonCompress()
        {
            // Compression needs both a source and a target. For example, picking only the source
            // leaves the button disabled, and it is enabled only after the target dialog also
            // returns OK.
            if (_FileTargetSelected == true && _FileToCompressSelected == true)
            {
                compressButton.Enabled = true;
            }
            else
            {
                compressButton.Enabled = false;
            }
        }

        /// <summary>
        /// Check whether the file to decompress and the target destination for the decompressed file are selected in order to enable the decompress button
        /// </summary>
        private void enableButtonDeCompress()
        {
            if (_FileToDeCompressSelected == true && _FileTargetSelectedDeCompress == true)
            {
                deCompressButton.Enabled = true;
            }
            else
            {
                deCompressButton.Enabled = false;
            }
        }

        /// <summary>
        /// Method for graphical interface user action when clicking the compress button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCompress_Click(object sender, EventArgs e)
        {
            // CompressFile deletes the target as well, so this check is done twice. Either one
            // alone ensures the gzip output does not keep bytes from an older, longer file.
            if (System.IO.File.Exists(targetFileTextBox.Text))
            {
                System.IO.File.Delete(targetFileTextBox.Text);
            }
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // The same DeCompress class handles both directions. Here the uncompressed source
                // goes to the constructor and the gzip target to CompressFile, which reads the
                // whole source into memory and writes it through a GZipStream.
                DeCompress _DeCompresser = new DeCompress(fileToCompressTextBox.Text.ToString());
                _DeCompresser.CompressFile(targetFileTextBox.Text.ToString());
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        #endregion

        #region ScriptCleaning

        /// <summary>
        /// Method for graphical interface user action when selecting the script to clean of host sql statements
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonScriptToClean_Click(object sender, EventArgs e)
        {
            // There is no selection flag on this tab. Cancelling keeps the previous path in the
            // text box, so the clean button stays enabled for that earlier file.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                scriptFileToCleanTextBox.Text = openFileDialog1.FileName;
            }

            enableButtonClean();
        }

        /// <summary>
        /// Check whether a script to clean is selected in order to enable the clean button
        /// </summary>
        private void enableButtonClean()
        {
            // The text box itself serves as the selection state. Any non-empty path enables
            // cleaning.
            if (scriptFileToCleanTextBox.Text.Length > 0)
            {
                cleanScriptButton.Enabled = true;
            }
            else
            {
                cleanScriptButton.Enabled = false;
            }
        }

        /// <summary>
        /// Method for graphical interface user action when clicking the Clean button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCleanScript_Click(object sender, EventArgs e)
        {
            // Clean rewrites the selected script in place. It drops each GO line that comes just
            // before a line starting with print 'Processed, drops that print line too, and writes
            // the file back in ISO-8859-1.
            DbScriptManager _Manager = new DbScriptManager(scriptFileToCleanTextBox.Text);
            _Manager.Clean();
            return;
        }


        #endregion

        /// <summary>
        /// Dispose of the form
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only when disposing is true. The components container is
            // created in InitializeComponent and owns the tooltip.
            if (disposing)
            {
                if (components != null) 
				{
					components.Dispose();
				}
            }
            base.Dispose( disposing );
        }

        #region Windows Designer generated code
        /// <summary>
        /// Required method for automated designer support - do not modify
        /// the contents of this method with the code editor!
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
