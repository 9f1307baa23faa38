/*
 * Edits a Color setting as a bordered swatch next to a label. Clicking the swatch opens a color
 * picker, and the swatch's background color is the value.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	sealed class ColorPropertyPanel : PropertySettingsPanel
	{
		private Panel _colorPanel;

		public ColorPropertyPanel(PropertyInfo pInfo, object value) : base(pInfo)
		{
			Label label = new Label()
			{
				Text = PropertyName,
				AutoSize = true,
				Location = new Point(3, 3)
			};
			Controls.Add(label);

			_colorPanel = new Panel()
			{
				Size = new Size(100, 20),
				Location = new Point(label.Width + 10, 0),
				BorderStyle = BorderStyle.FixedSingle
			};
			Controls.Add(_colorPanel);
			Height = 25;

			SetValue(value);

			_colorPanel.Click += colorPanelOnClick;
		}

		#region abstract methods

		public override object GetValue()
		{
			return _colorPanel.BackColor;
		}

		public override void SetValue(object value)
		{
			// Values other than Color are ignored, and the swatch stays unchanged.
			if (value is Color)
			{
				_colorPanel.BackColor = (Color)value;
			}
		}

		public override bool IsValid()
		{
			
			// Any color chosen through the picker is accepted.
			return true;
		}
		#endregion

		private void colorPanelOnClick(object sender, EventArgs eventArgs)
		{
			_colorPanel.BackColor = selectColor(_colorPanel.BackColor);
		}

		private Color selectColor(Color defaultColor)
		{
			// SolidColorOnly limits the choices to solid colors, and the using block disposes the
			// dialog after use.
			using (ColorDialog dialog = new ColorDialog() { FullOpen = true, SolidColorOnly = true, Color = defaultColor })
			{
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					return dialog.Color;
				}
				// Cancelling the picker returns the current color, so the swatch does not change.
				return defaultColor;
			}
		}
	}
}
