/*
 * Defines a grid column whose cells are PropertyModifierCell, so each cell in the column is edited
 * with the property-modifier editing control.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	/// <summary>
	/// Summary description for PropertyModifierColumn.
	/// </summary>
	public class PropertyModifierColumn :
		System.Windows.Forms.DataGridViewColumn
	{
		public PropertyModifierColumn() :
			base(new PropertyModifierCell())
		{
		}

		public override DataGridViewCell CellTemplate
		{
			get
			{
				return base.CellTemplate;
			}
			set
			{
				// Ensure that the cell used for the template is a PropertyModifierCell.
				if ((value != null) && !(value is PropertyModifierCell))
				{
					// Null passes through; any other template must be a PropertyModifierCell or
					// derived from it, otherwise this throws.
					throw new InvalidCastException("Must be a PropertyModifierCell");
				}
				base.CellTemplate = value;
			}
		}
	}
}
