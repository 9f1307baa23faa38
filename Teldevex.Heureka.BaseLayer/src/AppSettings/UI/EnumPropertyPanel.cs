/*
 * Edits an enum setting through a drop-down list holding every member of the initial value's enum
 * type, each shown by its converted display text and bound to the enum value itself. That type is
 * fixed at construction, and both the constructor and SetValue reject other types. The panel is
 * valid only while some item is selected.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	internal class EnumPropertyPanel : PropertySettingsPanel
	{
		ComboBox _combo;
		Type _type;

		public EnumPropertyPanel(PropertyInfo pInfo, object value)
			: base(pInfo)
		{
			if (!value.GetType().IsEnum)
				throw new ArgumentException("value is not an enum", "value");
			_type = value.GetType();
			var items = new List<EnumNameValueItem<object>>();
			foreach (Enum v in Enum.GetValues(_type))
				items.Add(new EnumNameValueItem<object>(v, ResourceEnumConverter.ConvertToString(v)));

			var label = new Label { Text = PropertyName, AutoSize = true, Location = new System.Drawing.Point(3, 3) };
			Controls.Add(label);
			// A private BindingContext lets the combo bind its list before the panel sits on a
			// form, so SelectedValue can be set in the constructor.
			_combo = new ComboBox
			{
				BindingContext = new BindingContext(),
				DataSource = items,
				ValueMember = "Value",
				DisplayMember = "Name",
				DropDownStyle = ComboBoxStyle.DropDownList,
				Location = new System.Drawing.Point(label.Width + 10, 0),
			};
			_combo.FixWidth();
			Controls.Add(_combo);
			Height = 25;
			// Width comes from the combo's right edge after FixWidth has run, plus a 5-pixel
			// margin.
			Width = _combo.Right + 5;

			_combo.SelectedValue = value;
		}

		public override object GetValue()
		{
			return _combo.SelectedValue;
		}

		public override void SetValue(object value)
		{
			if (value.GetType() != _type)
				throw new ArgumentException("value is not of type " + _type.Name, "value");
			_combo.SelectedValue = value;
		}

		public override bool IsValid()
		{
			// SelectedIndex is -1 when no item matched the assigned value.
			return _combo.SelectedIndex > -1;
		}
	}
}
