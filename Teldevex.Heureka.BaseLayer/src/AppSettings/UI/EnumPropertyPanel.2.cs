/*
 * Edits an enum setting with a drop-down list of every value of the enum, each shown by the name
 * ResourceEnumConverter gives it. The enum type comes from the initial value, and SetValue accepts
 * only that exact type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	class EnumPropertyPanel : PropertySettingsPanel
	{
		private ComboBox _combo;
		private readonly Type _type;

		public EnumPropertyPanel(PropertyInfo pInfo, object value) : base(pInfo)
		{
			if (! value.GetType().IsEnum)
			{
				throw new ArgumentException(@"value is not an enum", "value");
			}

			// The runtime type of value, not the property type, fixes both the list and the type
			// SetValue accepts.
			_type = value.GetType();
			List<EnumNameValueItem<object>> items = new List<EnumNameValueItem<object>>();
			foreach (Enum item in Enum.GetValues(_type))
			{
				items.Add(new EnumNameValueItem<object>(item, ResourceEnumConverter.ConvertToString(item)));
			}

			#region create the controls

			Label lbl = new Label()
			{
				Text = PropertyName,
				AutoSize = true,
				Location = new Point(3, 3)
			};
			Controls.Add(lbl);

			_combo = new ComboBox()
			{
				BindingContext = new BindingContext(),
				DataSource = items,
				ValueMember = "Value",
				DisplayMember = "Name",
				DropDownStyle = ComboBoxStyle.DropDownList,
				Location = new Point(lbl.Width + 10, 0)
			};
			_combo.FixWidth();
			Controls.Add(_combo);
			Height = 25;

			// The panel is widened to end 5 pixels past the combo box.
			Width = _combo.Right + 5;

			#endregion

			// Selects the item whose Value equals value; GetValue then returns that boxed enum
			// value.
			_combo.SelectedValue = value;
		}

		#region implementation of abstract members

		public override object GetValue()
		{
			return _combo.SelectedValue;
		}

		public override void SetValue(object value)
		{
			if (value.GetType() != _type)
			{
				throw new ArgumentException(@"value is not of type " + _type.Name, "value");
			}

			_combo.SelectedValue = value;
		}

		public override bool IsValid()
		{
			// False when no item is selected, for example when the starting value is not one of
			// the enum's defined values.
			return _combo.SelectedIndex > -1;
		}
		#endregion
	}
}
