/*
 * Modal dialog that edits a clone of a settings manager on three tabs: basal area growth, height
 * growth and mortality factors. Each tab holds one user control. The OK handler copies each
 * control's settings back into the clone before closing. The editor reads the result through
 * AdjustmentSettingsManager, and only after OK.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.UI {
    public partial class AdjustmentFactorsSettingsManagerDialog : HeurekaForm {
        private readonly AdjustmentFactorsSettingsManager _manager;

        public AdjustmentFactorsSettingsManagerDialog(AdjustmentFactorsSettingsManager manager) {
            // The user controls receive the clone's settings objects, not the caller's manager.
            _manager = manager.Clone();
            InitializeComponent();
            Text = "Growth and Mortality Adjustment Factors";
            _basalArealGrowthSettings.InitializeData(_manager.BasalAreaGrowthFactorsSettings, "Basal Area Growth Factors");
            _heightGrowthSettings.InitializeData(_manager.HeightAdjustmentFactorsSettings, "Height Growth Factors");
            _mortalitySettings.InitializeData(_manager.MortalityFactorSettings, "Mortality Factors");
        }

        public AdjustmentFactorsSettingsManager AdjustmentSettingsManager => _manager;

        #region default interface methods

        private void _okButton_Click(object sender, EventArgs e) {
            _manager.BasalAreaGrowthFactorsSettings = _basalArealGrowthSettings.GetAdjustmentSettings();
            _manager.HeightAdjustmentFactorsSettings = _heightGrowthSettings.GetAdjustmentSettings();
            _manager.MortalityFactorSettings = _mortalitySettings.GetAdjustmentSettings();
            // Setting DialogResult before Close makes ShowDialog return OK, which is how the
            // editor decides to take AdjustmentSettingsManager.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void _cancelButton_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion
    }
}
