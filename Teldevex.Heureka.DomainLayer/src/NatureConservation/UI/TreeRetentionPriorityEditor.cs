/*
 * Property-grid editor that edits a TreeRetentionPriority in a modal dialog. It works on a clone
 * and returns the clone only when the dialog closes with OK, so cancelling leaves the original
 * value untouched. It only opens when the edited object can be resolved to a
 * TreatmentModelControlTable, either directly or through a custom type descriptor's property
 * owner. Otherwise it returns the incoming value unchanged.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.NatureConservation.UI
{
    public class TreeRetentionPriorityEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            TreeRetentionPriority priority = value as TreeRetentionPriority;
            TreatmentModelControlTable tmct = (context != null ? context.Instance : null) as TreatmentModelControlTable;

            if (tmct == null)
            {
                ICustomTypeDescriptor itd = (context != null ? context.Instance : null) as ICustomTypeDescriptor;

                if (itd != null)
                {
                    // Covers grids that show a descriptor wrapper rather than the table itself.
                    tmct = itd.GetPropertyOwner(null) as TreatmentModelControlTable;
                }
            }

            if (priority == null || tmct == null)
            {
                return value;
            }

            TreeRetentionPriority clone = priority.Clone();

            using (RetentionPriorityDialog dialog = new RetentionPriorityDialog(clone))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return clone;
                }
                else
                {
                    return value;
                }
            }
        }
    }
}
