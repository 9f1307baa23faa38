/*
 * Edits a text setting in a text box beside its label, or below it for long captions and directory
 * properties; password properties are masked.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	internal sealed class StringPropertyPanel : PropertySettingsPanel
	{
		TextBox _textBox;
		public StringPropertyPanel(PropertyInfo pInfo, object value)
			: base(pInfo)
		{
			var label = new Label { Text = PropertyName, AutoSize = true, Location = new System.Drawing.Point(3, 3) };
			Controls.Add(label);

			// Captions longer than 30 characters move the box to a second row at y=20, so the
			// panel grows from 25 to 45 pixels.
			bool placeDown = PropertyName.Length > 30;
			int width = 200;
			// The name test ignores case, so "OutputDirectory" gets a 400-pixel box on its own
			// row.
			if (pInfo.Name.ToLower().Contains("directory"))
			{
				width = 400;
				placeDown = true;
			}

			Point location = placeDown ? new Point(3, 20) : new Point(label.Width + 10, 0);
			_textBox = new TextBox()
			{
				Width = width,
				Location = location,
			};
			if (pInfo.Name.ToLower().Contains("password"))
				_textBox.UseSystemPasswordChar = true;
			Controls.Add(_textBox);
			Height = placeDown ? 45 : 25;
			SetValue(value);
			// With a 400-pixel box and a 150-pixel label this gives 410.
			Width = Math.Max(placeDown ? _textBox.Width : _textBox.Right, label.Width) + 10;
		}

		public override object GetValue()
		{
			return _textBox.Text;
		}

		public override void SetValue(object value)
		{
			// Null shows as empty text, and GetValue then returns an empty string rather than
			// null.
			_textBox.Text = value == null ? string.Empty : value.ToString();
		}

		public override bool IsValid()
		{
			return true;
		}
	}
}
