/*
 * Lets a property grid edit a LandUseConfiguration through a modal dialog. GetEditStyle asks for
 * modal editing, and EditValue opens LandUseConfigurationDialog on the current value and hands
 * back the edited configuration.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing.Design;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.LandUse;
public class LandUseConfigurationEditor : UITypeEditor
    {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Returns the dialog's Configuration only when the user confirms with OK. A value that is
        /// not a LandUseConfiguration, a context without an instance, or a cancelled dialog all
        /// fall through and leave the value unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            if (context.Instance != null) {
                LandUseConfiguration config = value as LandUseConfiguration;
                if (config == null) {
                    return value;
                }

                // The using block disposes the dialog once ShowDialog returns, whether or not it
                // was confirmed.
                using (LandUseConfigurationDialog form = new LandUseConfigurationDialog(config)) {
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                        return form.Configuration;
                    }
                }
            }
            return base.EditValue(context, provider, value);
        }
    }
