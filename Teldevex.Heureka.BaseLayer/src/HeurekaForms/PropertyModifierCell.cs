/*
 * Defines a text-box cell that the grid edits with PropertyModifierEditingControl and whose value
 * type is PropertyModifierContainer. New rows start with no value.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	/// <summary>
	/// Summary description for PropertyModifierCell.
	/// </summary>
	public class PropertyModifierCell : DataGridViewTextBoxCell
	{
		public PropertyModifierCell()
			: base()
		{
		}
		

		/// <summary>
		/// Adds nothing to the base behaviour.
		/// </summary>
		public override void InitializeEditingControl(int rowIndex, object
			initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			// Set the value of the editing control to the current cell value.
			base.InitializeEditingControl(rowIndex, initialFormattedValue,
				dataGridViewCellStyle);
		}


		public override Type EditType
		{
			get
			{
				// When the cell enters edit mode, the grid hosts a control of this type.
				return typeof(PropertyModifierEditingControl);
			}
		}

		public override Type ValueType
		{
			get
			{
				return typeof(PropertyModifierContainer);
			}
		}

		public override object DefaultNewRowValue
		{
			get
			{
				// Null leaves a new row's cell empty until the user edits it.
				return null;
			}
		}
	}
}
