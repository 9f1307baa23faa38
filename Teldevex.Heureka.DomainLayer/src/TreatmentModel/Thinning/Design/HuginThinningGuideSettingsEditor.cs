/*
 * Lets a property grid edit Hugin thinning guide settings in a modal dialog that gets the current
 * settings object. On OK the grid gets the dialog's BasalAreaCalculatorSettings. On cancel, or
 * when the value is not Hugin settings, the value passed in is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.Design
{
    public class HuginThinningGuideSettingsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }


        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var setting = value as TreatmentModelControlTable.HuginThinningGuideSettings;

            if (setting == null)
            {
                return value;
            }

            var dialog = new HuginThinningGuideCoefficientsDialog(setting);

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return value;
            }

            return dialog.BasalAreaCalculatorSettings;
        }

    }
}
