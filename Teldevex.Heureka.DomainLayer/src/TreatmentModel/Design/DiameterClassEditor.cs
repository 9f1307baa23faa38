using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.UserMortality.UI;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Design
{
    /// <summary>
    /// Diameter class property editor
    /// </summary>
    internal class DiameterClassEditor : UITypeEditor
    {
        #region Implementation of UITypeEditor

        /// <summary>
        /// Gets the editor style used by the <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"/> method.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Drawing.Design.UITypeEditorEditStyle"/> value that indicates the style of editor used by <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"/>. If the <see cref="T:System.Drawing.Design.UITypeEditor"/> does not support this method, then <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"/> returns <see cref="F:System.Drawing.Design.UITypeEditorEditStyle.None"/>.
        /// </returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal style makes the property grid show a button that opens a dialog.
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Edits the specified object's value using the editor style indicated by the <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"/> method.
        /// </summary>
        /// <returns>
        /// The new value of the object. If the value of the object has not changed, this should return the same object it was passed.
        /// </returns>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
        /// <param name="provider">An <see cref="T:System.IServiceProvider"/> that this editor can use to obtain services.</param>
        /// <param name="value">The object to edit.</param>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a component instance the grid gets the base editor result.
            if (context.Instance != null)
            {
                // Values of another type are returned unchanged.
                DiameterClassDefinition diameterClasses = value as DiameterClassDefinition;
                if (diameterClasses == null)
                    return value;

                // The dialog is disposed after closing whether or not it was accepted.
                using (var sm = new EditDiameterClassesDialog(diameterClasses))
                {
                    if (sm.ShowDialog() == DialogResult.OK)
                    {
                        // A new definition built from the dialog result is returned, so the
                        // original object is not modified in place.
                        return new DiameterClassDefinition(sm.DiameterClasses);
                    }
                }
            }

            // Cancelling the dialog also ends here and returns the value via the base editor.
            return base.EditValue(context, provider, value);
        }

        #endregion
    }
}
