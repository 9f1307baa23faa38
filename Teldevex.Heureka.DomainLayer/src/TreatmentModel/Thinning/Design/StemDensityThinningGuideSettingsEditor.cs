/*
 * Lets a property grid edit stem density thinning guide settings in a modal dialog that gets the
 * current settings object. On OK the dialog's ThinningGuideSettings becomes the new value. On
 * cancel, or when the value has another type, the value passed in is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.Design
{
    class StemDensityThinningGuideSettingsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }


        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var setting = value as TreatmentModelControlTable.StemDensityThinningGuideSettings;

            if (setting == null)
            {
                return value;
            }

            var dialog = new StemDensityThinningGuideCoefficientsDialog(setting);

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return value;
            }

            return dialog.ThinningGuideSettings;
        }

    }
}
