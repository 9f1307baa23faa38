/*
 * An editor that offers nothing: the property grid shows no button or drop-down for the
 * property, so a collection is edited only through its expanded items.
 */
using System.ComponentModel;
using System.Drawing.Design;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	public class NonVisibleUITypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}
	}
}
