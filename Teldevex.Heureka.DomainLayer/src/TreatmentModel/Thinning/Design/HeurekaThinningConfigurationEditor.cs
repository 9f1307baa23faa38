/*
 * Lets a property grid edit a thinning configuration manager in a modal dialog. The dialog works
 * on a clone, so the property only takes the edited object when the user presses OK; otherwise, or
 * when the value has another type, the original is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.Design
{
    class HeurekaThinningConfigurationEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }


        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var setting = value as ThinningConfigurationManager;

            if (setting == null)
            {
                return value;
            }

            // The clone keeps a cancelled dialog from leaving half-made edits in the live object,
            // because the dialog changes the copy in place and the copy is only returned on OK.
            var copy = setting.Clone();

            var dialog = new ThinningConfigurationDialog(copy);

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return value;
            }

            return copy;
        }

    }
}
