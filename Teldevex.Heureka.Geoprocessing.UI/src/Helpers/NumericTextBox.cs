using System;
using System.Globalization;
using System.Windows.Forms;

namespace Teldevex.Heureka.Geoprocessing.UI.Helpers
{
    /// <summary>
    /// A text box that accepts only a number: digits, the culture's decimal separator and a
    /// leading minus sign, and spaces when AllowSpace is set.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public bool AllowSpace { get; set; }

        /// <summary>
        /// The text as a number in the current culture; 0 while the text is not a number.
        /// </summary>
        public double DoubleValue
        {
            get
            {
                string text = AllowSpace ? Text.Replace(" ", "") : Text;
                return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double value) ? value : 0;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string negativeSign = CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
            string key = e.KeyChar.ToString();
            if (char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar) || (AllowSpace && e.KeyChar == ' '))
            {
                return;
            }
            if (key == decimalSeparator && !Text.Contains(decimalSeparator))
            {
                return;
            }
            if (key == negativeSign && SelectionStart == 0 && !Text.StartsWith(negativeSign))
            {
                return;
            }
            e.Handled = true;
        }
    }
}
