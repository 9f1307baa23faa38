/*
 * Edits a bool setting with a check box labelled with the property's display name; every state of
 * the box is valid.
 */
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	public class BooleanPropertyPanel : PropertySettingsPanel
	{
		private CheckBox _checkBox;

		public BooleanPropertyPanel(PropertyInfo pInfo, object value)
			: base(pInfo)
		{
			// The value must be a boxed bool, because the cast throws otherwise.
			_checkBox = new CheckBox()
			{
				Text = PropertyName,
				Checked = (bool)value,
				Location = new Point(3, 0),
				AutoSize = true
			};
			Controls.Add(_checkBox);
			Height = 25;

			SetValue(value);
		}

		#region implementation of abstract methods

		public override object GetValue()
		{
			return _checkBox.Checked;
		}

		/// <summary>
		/// Sealed because the constructor calls it, so no subclass override can run before the
		/// subclass's constructor.
		/// </summary>
		public override sealed void SetValue(object value)
		{
			if (value is bool)
			{
				_checkBox.Checked = (bool)value;
			}
		}

		public override bool IsValid()
		{
			return true;
		}

		#endregion
	}
}
