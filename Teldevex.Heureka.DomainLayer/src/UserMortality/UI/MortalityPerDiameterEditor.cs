/*
 * Lets a property grid edit a UserMortalityDefinition in a modal MortalityPerDiameterEditDialog.
 * The dialog works on a clone, and the edited clone is returned only on OK, so Cancel leaves the
 * original value untouched.
 */
namespace Teldevex.Heureka.DomainLayer.UserMortality.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    public class MortalityPerDiameterEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context.Instance != null)
            {
                UserMortalityDefinition definition = value as UserMortalityDefinition;

                if (definition == null)
                {
                    return value;
                }

                // Changes made before cancelling stay in the discarded clone, because the dialog
                // edits its rows in place.
                using (MortalityPerDiameterEditDialog dialog = new MortalityPerDiameterEditDialog(definition.Clone()))
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        return dialog.Definition;
                    }
                }
            }

            return base.EditValue(context, provider, value);
        }
    }
}
