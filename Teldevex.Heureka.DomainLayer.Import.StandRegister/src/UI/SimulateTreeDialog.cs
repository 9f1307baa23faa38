/*
 * A dialog that has TreeSimulatorEngine simulate trees and plots for the stands of one stand
 * register in the forest database, with a plot area from 1 to 10000 and from 1 to 100 plots. Both
 * public constructors lead to the private one. Without arguments it uses the active project and
 * leaves the register and the area selectable. With a register id the register is fixed, and the
 * area combo is enabled only when chooseArea is true. After the run the returned guid is kept in
 * RootAreaGuid for the caller, and rejected stands are reported in a warning.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    /// <summary>
    /// Simulates tree lists and plots for the stands of a stand register (TreeSimulatorEngine):
    /// the user picks the register (when none is given), the plot area, the number of plots per
    /// stand and, when asked for, the area the simulated stands go under.
    /// </summary>
    public class SimulateTreeDialog : HeurekaForm
    {
        /// <summary>
        /// Taken from the given or the active project; it supplies the forest database to the
        /// register list and to the engine.
        /// </summary>
        private readonly AnalysisArea _analysisArea;

        private Label _standRegisterLabel;
        private ComboBox _standRegisterComboBox;
        private Label _areaLabel;
        private ComboBox _areaComboBox;
        private Label _plotAreaLabel;
        private NumericUpDown _plotAreaNumericUpDown;
        private Label _numberOfPlotsLabel;
        private NumericUpDown _numberOfPlotsNumericUpDown;
        private Button _okButton;
        private Button _cancelButton;

        /// <summary>
        /// For a stand register of the active project's forest database, chosen in the dialog.
        /// </summary>
        public SimulateTreeDialog()
            : this(null, null, true)
        {
        }

        /// <summary>
        /// For the stand register just imported; chooseArea shows the area the stands go under,
        /// otherwise they go under a new root area.
        /// </summary>
        public SimulateTreeDialog(int standRegisterId, IProject project, bool chooseArea)
            : this((int?)standRegisterId, project, chooseArea)
        {
        }

        /// <summary>
        /// A null standRegisterId leaves the register combo enabled so the user can choose.
        /// </summary>
        private SimulateTreeDialog(int? standRegisterId, IProject project, bool chooseArea)
        {
            InitializeComponent();

            // A null project falls back to the active project.
            project = project ?? Service<IProjectService>.Get().ActiveProject;
            _analysisArea = project?.GetItem<AnalysisArea>();
            if (_analysisArea == null || _analysisArea.ForestDb == null)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }

            // ToList reads the whole register list before the context is disposed.
            using (var context = _analysisArea.ForestDb.CreateForestContext())
            {
                _standRegisterComboBox.DisplayMember = "Description";
                _standRegisterComboBox.ValueMember = "StandRegisterId";
                _standRegisterComboBox.DataSource = context.StandRegisters
                    .Select(sr => new { sr.StandRegisterId, sr.Description }).ToList();
            }
            if (standRegisterId != null)
            {
                // Selects the register with the matching StandRegisterId and locks the combo, so
                // only that register can be simulated.
                _standRegisterComboBox.SelectedValue = standRegisterId.Value;
                _standRegisterComboBox.Enabled = false;
            }

            // The first item stands for a new root area.
            _areaComboBox.Items.Add("");
            foreach (Area area in _analysisArea.Areas)
            {
                _areaComboBox.Items.Add(area);
            }
            _areaComboBox.DisplayMember = "Description";
            // Index 0 is the empty entry; when chooseArea is false it stays selected for the whole
            // dialog.
            _areaComboBox.SelectedIndex = 0;
            _areaComboBox.Enabled = chooseArea;
        }

        /// <summary>
        /// The area that holds the simulated stands; null until the simulation has run.
        /// </summary>
        public Guid? RootAreaGuid { get; private set; }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // If no register is selected, the click returns silently.
            if (_standRegisterComboBox.SelectedValue == null)
            {
                return;
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                // The NumericUpDown values are decimal and are converted: plot area to double and
                // plot count to int, 100 and 1 by default.
                var engine = new TreeSimulatorEngine(_analysisArea.ForestDb)
                {
                    PlotArea = (double)_plotAreaNumericUpDown.Value,
                    NumberOfPlots = (int)_numberOfPlotsNumericUpDown.Value
                };
                // The empty first entry is a string, so the as-cast gives null and
                // parent?.AreaGuid passes null to the engine.
                var parent = _areaComboBox.SelectedItem as Area;
                // The register's displayed description is passed as the last argument.
                RootAreaGuid = engine.Simulate((int)_standRegisterComboBox.SelectedValue, parent?.AreaGuid,
                    _standRegisterComboBox.Text);
                Cursor = Cursors.Default;

                // Rejections only produce a warning listing at most the first 20, one per line;
                // the dialog still closes with OK.
                if (engine.Rejected.Count > 0)
                {
                    string message = string.Format("{0} stands could not be simulated:", engine.Rejected.Count) + Environment.NewLine +
                        string.Join(Environment.NewLine, engine.Rejected.Take(20));
                    MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog(this);
            }
            finally
            {
                // Restores the cursor even when the engine throws; in that case the dialog stays
                // open and RootAreaGuid is left unchanged.
                Cursor = Cursors.Default;
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulateTreeDialog));
            this._standRegisterLabel = new System.Windows.Forms.Label();
            this._standRegisterComboBox = new System.Windows.Forms.ComboBox();
            this._areaLabel = new System.Windows.Forms.Label();
            this._areaComboBox = new System.Windows.Forms.ComboBox();
            this._plotAreaLabel = new System.Windows.Forms.Label();
            this._plotAreaNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._numberOfPlotsLabel = new System.Windows.Forms.Label();
            this._numberOfPlotsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._plotAreaNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numberOfPlotsNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _standRegisterLabel
            // 
            resources.ApplyResources(this._standRegisterLabel, "_standRegisterLabel");
            this._standRegisterLabel.Name = "_standRegisterLabel";
            // 
            // _standRegisterComboBox
            // 
            resources.ApplyResources(this._standRegisterComboBox, "_standRegisterComboBox");
            this._standRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._standRegisterComboBox.Name = "_standRegisterComboBox";
            // 
            // _areaLabel
            // 
            resources.ApplyResources(this._areaLabel, "_areaLabel");
            this._areaLabel.Name = "_areaLabel";
            // 
            // _areaComboBox
            // 
            resources.ApplyResources(this._areaComboBox, "_areaComboBox");
            this._areaComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._areaComboBox.Name = "_areaComboBox";
            // 
            // _plotAreaLabel
            // 
            resources.ApplyResources(this._plotAreaLabel, "_plotAreaLabel");
            this._plotAreaLabel.Name = "_plotAreaLabel";
            // 
            // _plotAreaNumericUpDown
            // 
            resources.ApplyResources(this._plotAreaNumericUpDown, "_plotAreaNumericUpDown");
            this._plotAreaNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._plotAreaNumericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this._plotAreaNumericUpDown.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this._plotAreaNumericUpDown.Name = "_plotAreaNumericUpDown";
            // 
            // _numberOfPlotsLabel
            // 
            resources.ApplyResources(this._numberOfPlotsLabel, "_numberOfPlotsLabel");
            this._numberOfPlotsLabel.Name = "_numberOfPlotsLabel";
            // 
            // _numberOfPlotsNumericUpDown
            // 
            resources.ApplyResources(this._numberOfPlotsNumericUpDown, "_numberOfPlotsNumericUpDown");
            this._numberOfPlotsNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._numberOfPlotsNumericUpDown.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this._numberOfPlotsNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this._numberOfPlotsNumericUpDown.Name = "_numberOfPlotsNumericUpDown";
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
            // SimulateTreeDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._standRegisterLabel);
            this.Controls.Add(this._standRegisterComboBox);
            this.Controls.Add(this._areaLabel);
            this.Controls.Add(this._areaComboBox);
            this.Controls.Add(this._plotAreaLabel);
            this.Controls.Add(this._plotAreaNumericUpDown);
            this.Controls.Add(this._numberOfPlotsLabel);
            this.Controls.Add(this._numberOfPlotsNumericUpDown);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimulateTreeDialog";
            ((System.ComponentModel.ISupportInitialize)(this._plotAreaNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numberOfPlotsNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
