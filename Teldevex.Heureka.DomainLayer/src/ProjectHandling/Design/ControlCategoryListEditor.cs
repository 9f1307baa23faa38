/*
 * Property grid editor that opens a modal control category dialog for the Project whose property
 * is being edited.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using System.Windows.Forms;
namespace Teldevex.Heureka.DomainLayer.ProjectHandling.Design
{
	/// <summary>
	/// Editor for the ControlCategories property 
	/// </summary>
	internal class ControlCategoryListEditor : System.Drawing.Design.UITypeEditor {

		/// <summary>
		/// Indicates the UI editor style.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Edits a value.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Nothing opens when the edited object is not a Project.
			Project p= context.Instance as Project;
			if (p != null) {
                using (ControlCategoryListControl dlg = new ControlCategoryListControl(p)) {
                    dlg.ShowDialog();
                }
			}
			// The same value is handed back, so the grid gets no replacement; any change comes
			// from the dialog working on the project.
			return value;
		}
	}
}
