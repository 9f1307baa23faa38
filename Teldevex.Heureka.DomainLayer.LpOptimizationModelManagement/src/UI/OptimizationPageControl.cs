/*
 * Lets the user choose whether to import an optimization model and, if so, which model file to
 * use. The import radio button turns the path box and browse button on or off through
 * updateCheckStatus. The browse dialog writes the chosen file into the path box. Callers read
 * DoImport and OptimizationModel to learn the choice and get the loaded model.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
	/// <summary>
	/// Summary description for OptimizationPageControl.
	/// </summary>
	public class OptimizationPageControl : UserControl
	{
        private Button _browseButton;
        private Label _optimizationModelLabel;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private Container components = null;
        private OpenFileDialog openFileDialog1;
        private RadioButton _importRadioButton;
        private RadioButton _dontImportRadioButton;
        private TextBox _pathTextBox;


		public OptimizationPageControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Must run after InitializeComponent has created the controls. Since the don't-import
            // button starts checked, this disables the path box and browse button at startup.
            updateCheckStatus();
            // Point browse browsedialog to default open-file location for optimization models
            openFileDialog1.InitialDirectory = Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ProjectModel.GetDefaultModelDirectory();
		}


        public Model OptimizationModel
        {
            get
            {
                // Loads the model anew on every read. An empty or missing path gives null, so
                // Model.Load is never called for a file that is not there.
                if (File.Exists(_pathTextBox.Text))
                    return Model.Load(_pathTextBox.Text, false);
                else
                    return null;
            }
        }

        public bool DoImport
        {
            get
            {
                // Only the import button is read, because the two radio buttons share one
                // container and checking one unchecks the other.
                return _importRadioButton.Checked;
            }
        }

        private void updateCheckStatus()
        {
            bool check = _importRadioButton.Checked;
            _pathTextBox.Enabled = _browseButton.Enabled = check;
        }

        private void _browseButton_Click(object sender, System.EventArgs e)
        {

            // Passing this makes the dialog modal to the control's window. On cancel the path box
            // keeps its text.
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                _pathTextBox.Text = openFileDialog1.FileName;
            }
        }

        private void _importRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // Fires both when import gets checked and when it is cleared by picking the other
            // button, so one handler covers both cases.
            updateCheckStatus();
        }

        private void OptimizationPageControl_Resize(object sender, System.EventArgs e)
        {
            // Stretches the path box so it ends 10 pixels left of the browse button. For example,
            // a button at X=300 and a box at X=20 give a width of 300-10-20=270.
            _pathTextBox.Width = _browseButton.Location.X - 10 - _pathTextBox.Location.X;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptimizationPageControl));
            this._browseButton = new System.Windows.Forms.Button();
            this._optimizationModelLabel = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this._importRadioButton = new System.Windows.Forms.RadioButton();
            this._dontImportRadioButton = new System.Windows.Forms.RadioButton();
            this._pathTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // _browseButton
            // 
            resources.ApplyResources(this._browseButton, "_browseButton");
            this._browseButton.Name = "_browseButton";
            this._browseButton.UseVisualStyleBackColor = true;
            this._browseButton.Click += new System.EventHandler(this._browseButton_Click);
            // 
            // _optimizationModelLabel
            // 
            resources.ApplyResources(this._optimizationModelLabel, "_optimizationModelLabel");
            this._optimizationModelLabel.Name = "_optimizationModelLabel";
            // 
            // openFileDialog1
            // 
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // _importRadioButton
            // 
            resources.ApplyResources(this._importRadioButton, "_importRadioButton");
            this._importRadioButton.Name = "_importRadioButton";
            this._importRadioButton.UseVisualStyleBackColor = true;
            this._importRadioButton.CheckedChanged += new System.EventHandler(this._importRadioButton_CheckedChanged);
            // 
            // _dontImportRadioButton
            // 
            resources.ApplyResources(this._dontImportRadioButton, "_dontImportRadioButton");
            this._dontImportRadioButton.Checked = true;
            this._dontImportRadioButton.Name = "_dontImportRadioButton";
            this._dontImportRadioButton.TabStop = true;
            this._dontImportRadioButton.UseVisualStyleBackColor = true;
            // 
            // _pathTextBox
            // 
            resources.ApplyResources(this._pathTextBox, "_pathTextBox");
            this._pathTextBox.Name = "_pathTextBox";
            // 
            // OptimizationPageControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._pathTextBox);
            this.Controls.Add(this._dontImportRadioButton);
            this.Controls.Add(this._importRadioButton);
            this.Controls.Add(this._browseButton);
            this.Controls.Add(this._optimizationModelLabel);
            this.Name = "OptimizationPageControl";
            this.Resize += new System.EventHandler(this.OptimizationPageControl_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
