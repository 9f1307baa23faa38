/*
 * Lets the user set the limits for the harvest clusters and run the command that builds them. The
 * constructor finds the active project's analysis area and throws if it is missing. The OK handler
 * turns the three numeric values and the checkbox into a CliquesAndClustersCommand and runs it
 * through the environment's command manager. It closes the dialog only when the command reports
 * completion.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.SpatialRelations;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI
{
    /// <summary>
    /// Takes the limits of the harvest clusters and runs CliquesAndClustersCommand on the active
    /// project's analysis area, which writes the Cliques and HarvestClusters rows of its treatment
    /// units.
    /// </summary>
    public class CliquesAndClustersDialog : HeurekaForm
    {
        private readonly AnalysisArea _analysisArea;

        private Label _maxAreaLabel;
        private NumericUpDown _maxAreaNumericUpDown;
        private Label _minBorderLengthLabel;
        private NumericUpDown _minBorderLengthNumericUpDown;
        private Label _maxClusterSizeLabel;
        private NumericUpDown _maxClusterSizeNumericUpDown;
        private CheckBox _cliquesCommonPointCheckBox;
        private Button _okButton;
        private Button _cancelButton;

        /// <summary>
        /// Throws when the active project has no analysis area with a forest database.
        /// </summary>
        public CliquesAndClustersDialog()
        {
            InitializeComponent();

            // A null result and an area without a forest database are both rejected here, so the
            // OK handler can use _analysisArea without checks.
            _analysisArea = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
            if (_analysisArea == null || _analysisArea.ForestDb == null)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // Max area keeps its one decimal place as a double. The other two controls leave
            // DecimalPlaces at zero, so the int casts drop nothing.
            var command = new CliquesAndClustersCommand((double)_maxAreaNumericUpDown.Value,
                (int)_minBorderLengthNumericUpDown.Value, (int)_maxClusterSizeNumericUpDown.Value,
                _analysisArea, _cliquesCommonPointCheckBox.Checked);
            Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(command);

            // If the command does not complete, no message is shown and DialogResult stays unset.
            // The dialog then stays open with the same values for another run.
            if (command.Completed)
            {
                MessageBox.Show(this, string.Format("{0} maximal cliques and {1} harvest clusters found.",
                        command.NumberOfMaximalCliques, command.NumberOfHarvestClusters),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// The starting values are: max area 20, with one decimal, up to 10000; min border length
        /// 50, up to 100000; max cluster size 5, up to 1000. Each minimum stays at the control
        /// default of zero.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CliquesAndClustersDialog));
            this._maxAreaLabel = new System.Windows.Forms.Label();
            this._maxAreaNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._minBorderLengthLabel = new System.Windows.Forms.Label();
            this._minBorderLengthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._maxClusterSizeLabel = new System.Windows.Forms.Label();
            this._maxClusterSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._cliquesCommonPointCheckBox = new System.Windows.Forms.CheckBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._maxAreaNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._minBorderLengthNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxClusterSizeNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _maxAreaLabel
            // 
            resources.ApplyResources(this._maxAreaLabel, "_maxAreaLabel");
            this._maxAreaLabel.Name = "_maxAreaLabel";
            // 
            // _maxAreaNumericUpDown
            // 
            resources.ApplyResources(this._maxAreaNumericUpDown, "_maxAreaNumericUpDown");
            this._maxAreaNumericUpDown.DecimalPlaces = 1;
            this._maxAreaNumericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this._maxAreaNumericUpDown.Name = "_maxAreaNumericUpDown";
            this._maxAreaNumericUpDown.Value = new decimal(new int[] { 20, 0, 0, 0 });
            // 
            // _minBorderLengthLabel
            // 
            resources.ApplyResources(this._minBorderLengthLabel, "_minBorderLengthLabel");
            this._minBorderLengthLabel.Name = "_minBorderLengthLabel";
            // 
            // _minBorderLengthNumericUpDown
            // 
            resources.ApplyResources(this._minBorderLengthNumericUpDown, "_minBorderLengthNumericUpDown");
            this._minBorderLengthNumericUpDown.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this._minBorderLengthNumericUpDown.Name = "_minBorderLengthNumericUpDown";
            this._minBorderLengthNumericUpDown.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // 
            // _maxClusterSizeLabel
            // 
            resources.ApplyResources(this._maxClusterSizeLabel, "_maxClusterSizeLabel");
            this._maxClusterSizeLabel.Name = "_maxClusterSizeLabel";
            // 
            // _maxClusterSizeNumericUpDown
            // 
            resources.ApplyResources(this._maxClusterSizeNumericUpDown, "_maxClusterSizeNumericUpDown");
            this._maxClusterSizeNumericUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this._maxClusterSizeNumericUpDown.Name = "_maxClusterSizeNumericUpDown";
            this._maxClusterSizeNumericUpDown.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // _cliquesCommonPointCheckBox
            // 
            resources.ApplyResources(this._cliquesCommonPointCheckBox, "_cliquesCommonPointCheckBox");
            this._cliquesCommonPointCheckBox.Name = "_cliquesCommonPointCheckBox";
            this._cliquesCommonPointCheckBox.UseVisualStyleBackColor = true;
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
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // CliquesAndClustersDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._maxAreaLabel);
            this.Controls.Add(this._maxAreaNumericUpDown);
            this.Controls.Add(this._minBorderLengthLabel);
            this.Controls.Add(this._minBorderLengthNumericUpDown);
            this.Controls.Add(this._maxClusterSizeLabel);
            this.Controls.Add(this._maxClusterSizeNumericUpDown);
            this.Controls.Add(this._cliquesCommonPointCheckBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CliquesAndClustersDialog";
            ((System.ComponentModel.ISupportInitialize)(this._maxAreaNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._minBorderLengthNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxClusterSizeNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
