/*
 * A text box with an EnumComboBox beside it: a number typed with the enum values it applies to (a
 * percentage of some species, say). Text is the text box's text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class TextAndComboBoxControl : UserControl
    {
        private readonly TextBox _textBox;
        private readonly EnumComboBox _enumComboBox;

        public TextAndComboBoxControl()
        {
            _textBox = new TextBox { Location = new System.Drawing.Point(0, 0), Width = 60 };
            _enumComboBox = new EnumComboBox { Location = new System.Drawing.Point(64, 0), Width = 136 };
            _enumComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(_textBox);
            Controls.Add(_enumComboBox);
            Size = new System.Drawing.Size(200, Math.Max(_textBox.Height, _enumComboBox.Height));
            _textBox.TextChanged += (s, e) => OnTextChanged(e);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public EnumComboBox EnumComboBox
        {
            get { return _enumComboBox; }
        }

        [Browsable(true)]
        public override string Text
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }
    }
}
