using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Design
{
    /// <summary>
    /// Regeneration settings property editor
    /// </summary>
    internal class RegenerationSettingsEditor : UITypeEditor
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
            // Without a component instance the grid gets the base editor result.
            if (context.Instance != null)
            {
                // Values of another type are returned unchanged.
                RegenerationSettingsManager currentRegenerationSettings = value as RegenerationSettingsManager;
                if (currentRegenerationSettings == null)
                    return value;

                // The dialog is disposed after closing whether or not it was accepted.
                using (var sm = new RegenerationSettingsDialog(currentRegenerationSettings))
                {
                    if (sm.ShowDialog() == DialogResult.OK)
                    {
                        // The dialog's settings object becomes the new property value when OK is
                        // chosen.
                        return sm.RegenerationSettings;
                    }
                }
            }

            // Cancelling the dialog also ends here and returns the value via the base editor.
            return base.EditValue(context, provider, value);
        }

        #endregion
    }
}
