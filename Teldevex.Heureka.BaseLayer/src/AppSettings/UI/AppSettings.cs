/*
 * Builds one row of a settings panel that edits a string property with a label and a text box, and
 * declares the interface a category page uses to expose its control. The text box is placed beside
 * the label or below it, and the panel reads and writes its value only through that box.
 */
using Teldevex.Heureka.BaseLayer.Utilities;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
    #region PropertyPanels
    internal sealed class StringPropertyPanel : PropertySettingsPanel
    {
        private TextBox _textBox;

        public StringPropertyPanel(PropertyInfo pInfo, object value)
            : base(pInfo)
        {
            Label label = new Label()
            {
                Text = PropertyName,
                AutoSize = true,
                Location = new System.Drawing.Point(3, 3)
            };
            Controls.Add(label);

            // A label longer than 30 characters moves the text box to a second row. For example, a
            // 35-character name puts the box at (3, 20) and makes the row 45 high instead of 25.
            bool strangeLayout = PropertyName.Length > 30;
            int width = 200;
            // The check ignores case, so any property name containing "directory" gets a 400-wide
            // box and always uses the two-row layout.
            if (pInfo.Name.ToLower().Contains("directory"))
            {
                width = 400;
                strangeLayout = true;
            }
            System.Drawing.Point location = strangeLayout ? new System.Drawing.Point(3, 20) :
                new System.Drawing.Point(label.Width + 10, 0);
            _textBox = new TextBox()
            {
                Width = width,
                Location = location
            };
            if (pInfo.Name.ToLower().Contains("password"))
            {
                _textBox.UseSystemPasswordChar = true;
            }
            Controls.Add(_textBox);

            Height = strangeLayout ? 45 : 25;
            SetValue(value);

            // Width is set after both children are placed, so the panel reaches the farther right
            // edge of label or box plus a 10-pixel margin.
            Width = System.Math.Max(_textBox.Right, label.Right) + 10;
        }

        public override object GetValue()
        {
            return _textBox.Text;
        }

        public override void SetValue(object value)
        {
            _textBox.Text = value == null ? string.Empty : value.ToString();
        }

        public override bool IsValid()
        {
            return true;
        }
    }
    #endregion
}

namespace Teldevex.Heureka.BaseLayer.AppSettings.UI
{
    public interface ICategoryPage
    {
        Control CategoryPageControl { get; }
    }
}
