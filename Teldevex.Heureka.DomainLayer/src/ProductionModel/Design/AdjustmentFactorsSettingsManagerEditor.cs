/*
 * Shows a modal dialog for editing an AdjustmentFactorsSettingsManager from a property grid. The
 * dialog's result replaces the value only when the user clicks OK; otherwise the original value is
 * returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ProductionModel.UI;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Design {
    class AdjustmentFactorsSettingsManagerEditor : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            AdjustmentFactorsSettingsManager adjFactSettManager = value as AdjustmentFactorsSettingsManager;
            // A value of any other type, or null, is returned as it came in, and no dialog is
            // shown.
            if (adjFactSettManager == null) {
                return value;
            }

            using (AdjustmentFactorsSettingsManagerDialog settDialog = new AdjustmentFactorsSettingsManagerDialog(adjFactSettManager)) {
                DialogResult result = settDialog.ShowDialog();
                return result != DialogResult.OK ? value : settDialog.AdjustmentSettingsManager;
            }
        }
    }
}
