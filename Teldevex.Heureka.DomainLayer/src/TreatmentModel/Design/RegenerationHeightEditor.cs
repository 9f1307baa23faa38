using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Design
{
    /// <summary>
    /// Regeneration Height editor
    /// </summary>
    internal class RegenerationHeightEditor : UITypeEditor
    {
        #region Implementation of UITypeEditor

        /// <summary>
        /// Gets the editor style used by the <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"/> method.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Drawing.Design.UITypeEditorEditStyle"/> value that indicates the style of editor used by <see cref="M:System.Drawing.Design.UITypeEditor.EditValue(System.IServiceProvider,System.Object)"/>. If the <see cref="T:System.Drawing.Design.UITypeEditor"/> does not support this method, then <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"/> returns <see cref="F:System.Drawing.Design.UITypeEditorEditStyle.None"/>.
        /// </returns>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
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
            // Unlike the other editors, no check is made on context.Instance, so context may be
            // null here.
            RegenerationHeight height = value as RegenerationHeight;
            if (height == null)
                return value;

            // The dialog is shown and disposed here.
            using (RegenerationHeightDialog dialog = new RegenerationHeightDialog(height))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The dialog's Schema becomes the new value when OK is chosen.
                    return dialog.Schema;
                }
            }

            // Cancel returns the original value directly instead of calling the base editor.
            return value;
        }

        #endregion
    }
}
