/*
 * Edits a cleaning configuration dictionary in a modal dialog from a property grid. The dialog
 * works on a clone, which is returned only when the user confirms with OK; on cancel, or for a
 * value of any other type, the original value is returned unchanged.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning.Design
{
    class HeurekaCleaningConfigurationEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(
            ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (value is HeurekaCleaningConfigurationDictionary configDict)
            {
                var clone = configDict.Clone();
                using (var config = new UI.HeurekaCleaningConfigurationDialog(clone))
                {
                    if (config.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        return clone;
                    }
                }
            }
            return value;
        }
    }
}
