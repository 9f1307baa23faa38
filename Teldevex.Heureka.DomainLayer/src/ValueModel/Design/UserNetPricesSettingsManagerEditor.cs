/*
 * Lets a property grid edit a UserNetPricesSettingsManager value through the modal dialog,
 * returning either the dialog's result or the original value.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;

namespace Teldevex.Heureka.DomainLayer.ValueModel.Design
{
    internal class UserNetPricesSettingsManagerEditor : System.Drawing.Design.UITypeEditor
    {

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal makes the property grid offer a button that opens the editor.
            return UITypeEditorEditStyle.Modal;

        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            UserNetPricesSettingsManager valueType = value as UserNetPricesSettingsManager;
            // Values that are not a manager, including null, are passed back unchanged and no
            // dialog opens.
            if (valueType == null)
                return value;

            using (UserNetPricesSettingsManagerDialog dlg = new UserNetPricesSettingsManagerDialog(valueType))
            {
                // On OK the dialog's manager becomes the new value; otherwise the value passed in is
                // returned.
                return dlg.ShowDialog() == DialogResult.OK ? dlg.UserNetPricesSettingsManager : value;
            }
        }
    }
}
