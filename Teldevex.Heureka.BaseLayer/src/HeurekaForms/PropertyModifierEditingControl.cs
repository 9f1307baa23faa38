/*
 * Lets PropertyModifierControl serve as a grid cell's editing control by implementing
 * IDataGridViewEditingControl. Its formatted value is a container wrapping its own three child
 * controls, so every read sees the current control contents, and assigning a container copies that
 * container's three texts into them. OnValueChanged flags the edit and tells the grid the current
 * cell is dirty. The remaining members give fixed answers: no input keys are claimed, the control
 * is never repositioned, and no preparation is done.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
	/// <summary>
	/// Summary description for PropertyModifierEditingControl.
	/// </summary>
	public class PropertyModifierEditingControl :
		PropertyModifierControl, IDataGridViewEditingControl
	{
		DataGridView dataGridView;
		/// <summary>
		/// Set by OnValueChanged; the grid reads and resets it through EditingControlValueChanged.
		/// </summary>
		private bool valueChanged = false;
		int rowIndex;

		PropertyModifierContainer _propMod;

		public PropertyModifierEditingControl() : base()
		{
			// Built once; every read of EditingControlFormattedValue returns this same instance.
			this._propMod = new PropertyModifierContainer(this.PropertyComboBox, this.OperandComboBox, this.ModifierTextBox);
		}


		// Implements the IDataGridViewEditingControl.EditingControlFormattedValue 
		// property.
		public object EditingControlFormattedValue
		{
			get
			{
				return this._propMod;
			}
			set
			{
				// A value that is not a container is ignored, and the controls keep their previous
				// texts.
				PropertyModifierContainer propMod = value as PropertyModifierContainer;

				if(propMod != null)
				{
					// Only the texts are copied, so this control keeps its own child controls in
					// place.
					this._propMod.PropertyCombo.Text = propMod.PropertyCombo.Text;
					this._propMod.OperandCombo.Text = propMod.OperandCombo.Text;
					this._propMod.ModifierText.Text = propMod.ModifierText.Text;
				}
			}
		}

		// Implements the 
		// IDataGridViewEditingControl.GetEditingControlFormattedValue method.
		public object GetEditingControlFormattedValue(
			DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

		// Implements the 
		// IDataGridViewEditingControl.ApplyCellStyleToEditingControl method.
		public void ApplyCellStyleToEditingControl(
			DataGridViewCellStyle dataGridViewCellStyle)
		{
			// Only the font is taken from the cell style.
			this.Font = dataGridViewCellStyle.Font;
		}

		// Implements the IDataGridViewEditingControl.EditingControlRowIndex 
		// property.
		public int EditingControlRowIndex
		{
			get
			{
				return rowIndex;
			}
			set
			{
				rowIndex = value;
			}
		}

		// Implements the IDataGridViewEditingControl.EditingControlWantsInputKey 
		// method.
		public bool EditingControlWantsInputKey(
			Keys key, bool dataGridViewWantsInputKey)
		{
			// False leaves every key to the grid's own handling.
			return false;
		}

		// Implements the 
		// IDataGridViewEditingControl.PrepareEditingControlForEdit method.
		public void PrepareEditingControlForEdit(bool selectAll)
		{
			// No preparation needs to be done.
		}

		// Implements the IDataGridViewEditingControl
		// .RepositionEditingControlOnValueChange property.
		public bool RepositionEditingControlOnValueChange
		{
			get
			{
				return false;
			}
		}

		// Implements the IDataGridViewEditingControl
		// .EditingControlDataGridView property.
		public DataGridView EditingControlDataGridView
		{
			get
			{
				return dataGridView;
			}
			set
			{
				dataGridView = value;
			}
		}

		// Implements the IDataGridViewEditingControl
		// .EditingControlValueChanged property.
		public bool EditingControlValueChanged
		{
			get
			{
				return valueChanged;
			}
			set
			{
				valueChanged = value;
			}
		}

		// Implements the IDataGridViewEditingControl
		// .EditingPanelCursor property.
		public Cursor EditingPanelCursor
		{
			get
			{
				return base.Cursor;
			}
		}

		// Notify the DataGridView that the contents of the cell
		// have changed.
		private event EventHandler _onValueChanged;

		/// <summary>
		/// Requires EditingControlDataGridView to be set. The handler list belongs to this instance,
		/// so a subscriber is called only for changes in this instance.
		/// </summary>
		protected void OnValueChanged(EventArgs eventargs)
		{
			valueChanged = true;
			this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
			if (_onValueChanged != null)
				_onValueChanged(this, eventargs);
		}

		// ValueChanged Event

		public event EventHandler ValueChanged
		{
			add
			{
				_onValueChanged += value;
			}
			remove
			{
				_onValueChanged -= value;
			}
		}

	}
}
