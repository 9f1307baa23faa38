/*
 * Edits a Color setting shown as a bordered swatch beside its label. Clicking the swatch opens a
 * colour picker, and the picked colour becomes the swatch background, which is also the value
 * GetValue returns. Every colour counts as valid.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
	internal sealed class ColorPropertyPanel : PropertySettingsPanel
	{
		Panel _colorPanel;
		public ColorPropertyPanel(PropertyInfo pInfo, object value) : base(pInfo)
		{
			var label = new Label { Text = PropertyName, AutoSize = true, Location = new System.Drawing.Point(3, 3) };
			Controls.Add(label);

			_colorPanel = new Panel() { Size = new Size(100, 20), Location = new Point(label.Width + 10, 0), BorderStyle = BorderStyle.FixedSingle };
			Controls.Add(_colorPanel);
			Height = 25;
			SetValue(value);
			_colorPanel.Click += colorPanelOnClick;
		}

		public override object GetValue()
		{
			return _colorPanel.BackColor;
		}

		public override void SetValue(object value)
		{
			// Values that are not a Color are ignored and the swatch keeps its colour.
			if (value is Color)
				_colorPanel.BackColor = (Color)value;
		}

		public override bool IsValid() => true;

		void colorPanelOnClick(object sender, System.EventArgs eventArgs)
		{
			_colorPanel.BackColor = selectColor(_colorPanel.BackColor);
		}

		/// <summary>
		/// A cancelled picker returns the colour passed in, so cancelling keeps the current colour.
		/// </summary>
		Color selectColor(Color defaultColor)
		{
			using (ColorDialog dialog = new ColorDialog() { FullOpen = true, SolidColorOnly = true, Color = defaultColor })
			{
				if (dialog.ShowDialog() == DialogResult.OK)
					return dialog.Color;
				else
					return defaultColor;
			}
		}
	}
}
