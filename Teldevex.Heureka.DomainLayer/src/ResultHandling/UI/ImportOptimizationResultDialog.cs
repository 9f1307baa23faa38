/*
 * Collects a file path and a name for importing an optimization result into the simulation given
 * to the constructor, whose display name is shown in a label. The browse button fills the path box
 * from a file picker. Validate refuses until both boxes are non-empty. The two properties return
 * the box text as typed, so a caller reads them after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    
    public partial class ImportOptimizationResultDialog : HeurekaForm
    {
        public string OptimizationFilePath => _optimizationFileTextBox.Text;
        public string OptimizationName => _optimizationNameTextBox.Text;

        public ImportOptimizationResultDialog(Simulation simulation)
        {
            InitializeComponent();
            _simulationLabel.Text = String.Format(Resources.ImportOptimizationResultDialog_Import_optimization_for_simulation, simulation.DisplayName);
        }

        private void _browseOptimizationFileButton_Click(object sender, EventArgs e)
        {
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = @"CSV files (*.csv)|*.csv|All files (*.*)|*.*";
                // FilterIndex is 1-based, so 1 preselects the CSV entry.
                openFileDialog.FilterIndex = 1;
                openFileDialog.RestoreDirectory = true;

                // A cancelled picker leaves any earlier path unchanged.
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    _optimizationFileTextBox.Text = openFileDialog.FileName;
                }
            }
        }

        protected override bool Validate()
        {
            // The file is checked before the name, so each attempt reports only the first missing
            // field. Whitespace-only text has a nonzero length and passes.
            if (_optimizationFileTextBox.Text.Length == 0)
            {
                MessageBox.Show(this, Resources.NoOptimizationFileHasBeenSelected, Resources.MissingRequiredFields, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (_optimizationNameTextBox.Text.Length == 0)
            {
                MessageBox.Show(this, Resources.ANameForTheOptimizationIsRequired, Resources.MissingRequiredFields, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private void ImportOptimizationResultDialog_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, "importera_optimering_fran_exte");
        }
    }
}
