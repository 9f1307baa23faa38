/*
 * Bundles references to the three input controls of one property-modifier editor: the variable
 * list, the operator list and the value text box. The editing control hands this object to the
 * grid as its value, so reading it reads the live controls.
 */
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.HeurekaMath;


namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	/// <summary>
	/// Summary description for PropertyModifierContainer.
	/// </summary>
	public class PropertyModifierContainer
	{
		private ComboBox _propertyCombo;
		private ComboBox _operandCombo;
		private TextBox _modifierText;
		
		/// <summary>
		/// The controls are stored by reference, so later edits to them show through this object.
		/// </summary>
		public PropertyModifierContainer(ComboBox propCombo, ComboBox operCombo, TextBox modText)
		{
			this._propertyCombo = propCombo;
			this._operandCombo = operCombo;
			this._modifierText = modText;
		}

		public ComboBox PropertyCombo
		{
			get
			{
				return this._propertyCombo;
			}
		}

		public ComboBox OperandCombo
		{
			get
			{
				return this._operandCombo;
			}
		}

		public TextBox ModifierText
		{
			get
			{
				return this._modifierText;
			}
		}
	}
}
