/*
 * Property grid editor that opens a modal control table dialog for the ControlCategory whose
 * property is being edited.
 */
using System;
using System.Resources;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
namespace Teldevex.Heureka.DomainLayer.ProjectHandling.Design
{
	/// <summary>
	/// Redigerar kontrolltabellerna för en kontrollkategori
	/// </summary>
	internal class ControlTableListEditor : UITypeEditor {

		#region Metoder

		/// <summary>
		/// Anger editorns utseende
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Redigerar värdet
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Nothing opens when the edited object is not a ControlCategory.
			ControlCategory cat= context.Instance as ControlCategory;
			if (cat != null) {
                using (ControlTableListControl dlg = new ControlTableListControl(cat)) {
                    dlg.ShowDialog();
                }
			}
			// The original value is handed back unchanged; any change comes from the dialog
			// working on the category it was given.
			return value;
		}
		#endregion
	}
}
