/*
 * Lists the climate scenarios from the climate service in a drop-down and lets the user delete the
 * selected one from the climate database. The constructor builds the controls, fetches the service
 * and fills the list. After a successful removal the list is reloaded. The remove button is
 * enabled only while an item is selected, and the close button returns OK.
 */
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    public partial class RemoveClimateScenarioDialog : HeurekaForm
    {
        private IClimateService _service;
        public RemoveClimateScenarioDialog()
        {
            InitializeComponent();
            _service = Service<IClimateService>.Get();
            populateComboBox();
        }

        private void populateComboBox()
        {
            comboBox1.DataSource = _service.GetScenarios();
            comboBox1.DisplayMember = "Description";
            // Index 0 is set only when items exist, because an empty list has no index 0.
            if (comboBox1.Items.Count > 0) {
                comboBox1.SelectedIndex = 0;
            }
            // Runs after every reload, so an emptied list disables removal.
            enableRemoveBox();
        }

        private void _closeButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is selected, and then the click does nothing.
            ClimateScenario scenario = (ClimateScenario)comboBox1.SelectedItem;
            if (scenario != null) {
                // A false result is reported as an error and leaves the list unchanged.
                if (_service.ClimateDb.RemoveScenario(scenario.Id)) {
                    MessageBox.Show(Resources.RemoveClimateScenarioDialog_Remove_text,
                        Resources.RemoveClimateScenarioDialog_Remove_title,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    populateComboBox();
                } else {
                    MessageBox.Show(Resources.RemoveClimateScenarioDialog_Not_removed_text,
                        Resources.RemoveClimateScenarioDialog_Not_removed_title,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            enableRemoveBox();
        }

        private void enableRemoveBox()
        {
            _removeButton.Enabled = comboBox1.SelectedIndex > -1;
        }
    }
}
