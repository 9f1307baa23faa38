/*
 * Edits a copy of a LandUseConfiguration (its transitions and default years in transition) in a
 * property grid for LandUseConfigurationEditor; OK hands the copy back when its default years are
 * at least 0.
 */
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;

namespace Teldevex.Heureka.DomainLayer.LandUse;

public class LandUseConfigurationDialog : SettingsCopyDialog<LandUseConfiguration> {
    public LandUseConfigurationDialog(LandUseConfiguration configuration)
        : base(configuration.Clone(), "Land use") {
        FormClosing += (s, e) => {
            if (DialogResult == DialogResult.OK && Copy.DefaultYearsInTransition < 0) {
                MessageBox.Show(this, Resources.LandUseConfigurationDialog_Invalid_default_years, Text);
                e.Cancel = true;
            }
        };
    }

    public LandUseConfiguration Configuration => Copy;
}
