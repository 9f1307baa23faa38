/*
 * Edits two solver settings, the SCIP/SoPlex executable path and whether to show its output. The
 * text box and check box sit in one group box, and the two public properties read and write them
 * directly. The browse button fills the path box from a file dialog that lists only .exe files. No
 * check is made that the path exists.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// Summary description for ScipSoplexSettings.
    /// </summary>
    public class ScipSoplexSettings : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;
        private GroupBox groupBox2;
        private CheckBox _showScipSoplexOutputCheckBox;
        private Button _scipExecutableBrowseButton;
        private TextBox _scipExecutableFilenameTextBox;

        public ScipSoplexSettings()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

        }


        /// <summary>
        /// Maps straight to the check box state; setting it raises no event of this control's own.
        /// </summary>
        public bool ShowOutput
        {
            get
            {
                return _showScipSoplexOutputCheckBox.Checked;
            }
            set
            {
                _showScipSoplexOutputCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Trimmed in both directions, so leading or trailing spaces typed by the user never reach
        /// callers. Setting null throws, since Trim is called on the value.
        /// </summary>
        public string ExecutablePath
        {
            get
            {
                return _scipExecutableFilenameTextBox.Text.Trim();
            }
            set
            {
                _scipExecutableFilenameTextBox.Text = value.Trim();
            }
        }

        private void _scipExecutableBrowseButton_Click(object sender, System.EventArgs e)
        {

            OpenFileDialog dlg = null;
            dlg = new OpenFileDialog();
            // The filter text before the bar is shown to the user, and the pattern after it limits
            // the list to .exe files.
            dlg.Filter = "Executables (*.exe)|*.exe";

            // On cancel the path box is left unchanged. The chosen name is stored untrimmed, but
            // the getter trims it on read.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                _scipExecutableFilenameTextBox.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._showScipSoplexOutputCheckBox = new System.Windows.Forms.CheckBox();
            this._scipExecutableBrowseButton = new System.Windows.Forms.Button();
            this._scipExecutableFilenameTextBox = new System.Windows.Forms.TextBox();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this._showScipSoplexOutputCheckBox);
            this.groupBox2.Controls.Add(this._scipExecutableBrowseButton);
            this.groupBox2.Controls.Add(this._scipExecutableFilenameTextBox);
            this.groupBox2.Location = new System.Drawing.Point(3, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(330, 71);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "SCIP/SoPlex executable";
            // 
            // _showScipSoplexOutputCheckBox
            // 
            this._showScipSoplexOutputCheckBox.AutoSize = true;
            this._showScipSoplexOutputCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._showScipSoplexOutputCheckBox.Location = new System.Drawing.Point(6, 45);
            this._showScipSoplexOutputCheckBox.Name = "_showScipSoplexOutputCheckBox";
            this._showScipSoplexOutputCheckBox.Size = new System.Drawing.Size(151, 17);
            this._showScipSoplexOutputCheckBox.TabIndex = 2;
            this._showScipSoplexOutputCheckBox.Text = "Show SCIP/SoPlex output";
            this._showScipSoplexOutputCheckBox.UseVisualStyleBackColor = true;
            // 
            // _scipExecutableBrowseButton
            // 
            this._scipExecutableBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._scipExecutableBrowseButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._scipExecutableBrowseButton.Location = new System.Drawing.Point(238, 16);
            this._scipExecutableBrowseButton.Name = "_scipExecutableBrowseButton";
            this._scipExecutableBrowseButton.Size = new System.Drawing.Size(86, 23);
            this._scipExecutableBrowseButton.TabIndex = 1;
            this._scipExecutableBrowseButton.Text = "Browse...";
            this._scipExecutableBrowseButton.UseVisualStyleBackColor = true;
            this._scipExecutableBrowseButton.Click += new System.EventHandler(this._scipExecutableBrowseButton_Click);
            // 
            // _scipExecutableFilenameTextBox
            // 
            this._scipExecutableFilenameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._scipExecutableFilenameTextBox.Location = new System.Drawing.Point(6, 19);
            this._scipExecutableFilenameTextBox.Name = "_scipExecutableFilenameTextBox";
            this._scipExecutableFilenameTextBox.Size = new System.Drawing.Size(226, 20);
            this._scipExecutableFilenameTextBox.TabIndex = 0;
            // 
            // ScipSoplexSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Name = "ScipSoplexSettings";
            this.Size = new System.Drawing.Size(336, 76);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
