/*
 * Edits a bool setting with one checkbox captioned by the property's display name, and it always
 * reports valid.
 */
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	public class BooleanPropertyPanel : PropertySettingsPanel
	{
		CheckBox _checkBox;

		public BooleanPropertyPanel(PropertyInfo pInfo, object value)
			: base(pInfo)
		{
			// The cast throws unless value is a boxed bool.
			_checkBox = new CheckBox { Text = PropertyName, Checked = (bool)value, Location = new System.Drawing.Point(3, 0), AutoSize = true };
			Controls.Add(_checkBox);
			Height = 25;
			SetValue(value);
		}

		public override object GetValue()
		{
			return _checkBox.Checked;
		}

		public sealed override void SetValue(object value)
		{
			// Non-bool values are ignored and leave the check state unchanged.
			if (value is bool)
				_checkBox.Checked = (bool)value;
		}

		public override bool IsValid()
		{
			return true;
		}
	}
}
