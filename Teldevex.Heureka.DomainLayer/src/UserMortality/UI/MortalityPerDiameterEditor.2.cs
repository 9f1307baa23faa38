/*
 * Opens MortalityPerDiameterEditDialog modally to edit a UserMortalityDefinition property. The
 * dialog works on the result of Clone, which is returned only on OK; otherwise the incoming value
 * or the base result is returned.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
namespace Teldevex.Heureka.DomainLayer.UserMortality.UI
{
	/// <summary>
	/// Wrapper class for the MortalityPerDiameterEditDialog
	/// </summary>
	public class MortalityPerDiameterEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context,
				IServiceProvider provider,
				object value)
		{
			// Without an instance, the base editor decides the result.
			if (context.Instance != null)
			{
				UserMortalityDefinition editValue = value as UserMortalityDefinition;
				if (editValue == null) return value;

				using (MortalityPerDiameterEditDialog dialog = new MortalityPerDiameterEditDialog(editValue.Clone()))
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
