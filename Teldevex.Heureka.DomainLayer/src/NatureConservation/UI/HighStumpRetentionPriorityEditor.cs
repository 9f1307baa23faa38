using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.NatureConservation.UI
{
    /// <summary>
    /// Editor for the high stump retention priority.
    /// </summary>
    public class HighStumpRetentionPriorityEditor : UITypeEditor
    {
        /// <summary>
        /// Initializes a new instance of the HighStumpRetentionPriorityEditor class.
        /// </summary>
        public HighStumpRetentionPriorityEditor()
        {
        }

        /// <summary>
        /// Gets the edit style, which is always modal.
        /// </summary>
        /// <param name="context">The ITypeDescriptorContext</param>
        /// <returns>UITypeEditorEditStyle</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Opens a modal dialog for the user to set the values.
        /// </summary>
        /// <param name="context">A ITypeDescriptorContext object.</param>
        /// <param name="provider">A IServiceProvider object.</param>
        /// <param name="value">An instance of the TreeRetentionPriority.</param>
        /// <returns>Returns an instance of the TreeRetentionPriority.</returns>
        public override object EditValue(ITypeDescriptorContext context, 
            IServiceProvider provider, object value)
        {
            TreeRetentionPriority treeRetentionPriority = value as TreeRetentionPriority;

            // The property grid may hand over the table itself or a descriptor wrapping it, so
            // both forms are tried.
            TreatmentModelControlTable tab = (context?.Instance as TreatmentModelControlTable) ??
                ((context?.Instance as ICustomTypeDescriptor)?.GetPropertyOwner(null) as 
                TreatmentModelControlTable);

            // Without both a priority and an owning table, the value is handed back unchanged and
            // no dialog opens.
            if (treeRetentionPriority == null || tab == null)
                return value;

            // The dialog works on a clone, so a cancelled edit leaves the original untouched.
            TreeRetentionPriority result = treeRetentionPriority.Clone();

            using (RetentionPriorityDialog dialog = new RetentionPriorityDialog(result))
            {
                dialog.Text = Resources.HighStumpRetentionPriorityEditor_High_Stump_Priority;

                // Only OK swaps in the edited copy; any other result returns the original instance, so
                // the grid sees no change.
                if (dialog.ShowDialog() == DialogResult.OK)
                    return result;
            }

            return value;
        }
    }
}
