using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
	/// <summary>
	/// The Utility contains small helper movethods for input handling
	/// </summary>
	public class InputHelper
	{
		/// <summary>
		/// Ensures the decimal.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
		public static void KeyPress_ensureDecimal(System.Object sender, KeyPressEventArgs e)
		{
			if (handleDecimal(sender, e))
				return;

			if (!Char.IsNumber(e.KeyChar) && e.KeyChar != (char)(Keys.Back) && !(new string(e.KeyChar, 1) == DecimalSeparator))
				e.Handled = true;
		}

		/// <summary>
		/// Ensures the decimal AllowNegative.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
		public static void KeyPress_ensureDecimalAllowNegative(System.Object sender, KeyPressEventArgs e)
		{
			if (handleDecimal(sender, e))
				return;

			if (!Char.IsNumber(e.KeyChar) && e.KeyChar != (char)(Keys.Back) && !(new string(e.KeyChar, 1) == DecimalSeparator) && e.KeyChar != '-')
				e.Handled = true;
		}

		/// <summary>
		/// Ensures the integer.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
		public static void KeyPress_ensureInteger(System.Object sender, KeyPressEventArgs e)
		{
			if (!Char.IsNumber(e.KeyChar) && e.KeyChar != (char)(Keys.Back))
				e.Handled = true;
		}

		/// <summary>
		/// Ensures the integer AllowNegative.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
		public static void KeyPress_ensureIntegerAllowNegative(System.Object sender, KeyPressEventArgs e)
		{
			if (!Char.IsNumber(e.KeyChar) && e.KeyChar != (char)(Keys.Back) && e.KeyChar != '-')
				e.Handled = true;
		}

		/// <summary>
		/// Ensures the letters.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
		public static void KeyPress_ensureLetters(System.Object sender, KeyPressEventArgs e)
		{
			if (!System.Char.IsLetter(e.KeyChar) && e.KeyChar != (char)(Keys.Back))
				e.Handled = true;
		}

        /// <summary>
        /// Standardize decimal separator. That is, replace other decimal separator (, . or <white space>)
        /// with current decimal separator.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ReplaceDecimalSeparator(string s)
        {
            bool decimalSeparatorIsDot = (s.Contains(".") && s.Contains(",")) ||
                (s.Count(c => c.Equals(',')) > 1) || (DecimalSeparator.Equals(".") && s.Contains("."));
            bool groupSeparatorIsWhiteSpace = s.Trim().Contains(" ") && s.Contains(",");
            string n = s;

            /* Replace group separator */
            if (decimalSeparatorIsDot && DecimalSeparator.Equals(","))
            {
                // Error prevention, has no effect on DotSpatial
                n = string.Join(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator,
                    n.Split(',').Select(p => p.Replace(".", DecimalSeparator)).ToArray());
            }

            /* Replace decimal separator */
            /* a) comma to dot */
            if (!decimalSeparatorIsDot)
            {
                n = n.Replace(",", DecimalSeparator);
            }
            /* b) dot to comma */
            if (!(decimalSeparatorIsDot && DecimalSeparator.Equals(",")))
                n = n.Replace(".", DecimalSeparator);

            /* Replace white space with group separator */
            if (groupSeparatorIsWhiteSpace && DecimalSeparator.Equals("."))
            {
                n = n.Trim().Replace(" ", CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
            }
            return n;
        }

		/// <summary>
		/// Gets the decimal separator.
		/// </summary>
		/// <value>The decimal separator.</value>
		public static string DecimalSeparator
		{
			get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
		}
		
		/// <summary>
		/// Determines whether the specified key is number.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>
		///   <c>true</c> if the specified key is number; otherwise, <c>false</c>.
		/// </returns>
		private static bool isNumber(System.Windows.Forms.Keys key)
		{
			int num = 0;
			return int.TryParse(key.ToString().Substring(key.ToString().Length - 1), out num);
		}

		/// <summary>
		/// Handles the decimal.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.</param>
		/// <returns>bool</returns>
		private static bool handleDecimal(Object sender, KeyPressEventArgs e)
		{
			TextBox t = sender as TextBox;
			if (t == null)
				return true;

			if (new String(e.KeyChar, 1) == "," || new String(e.KeyChar, 1) == ".")
			{
				string text = t.Text;
				int beginIndex = t.SelectionStart;
				int selectionLength = t.SelectionLength;
				int endIndex = beginIndex + selectionLength;
				
				if (!(text.Substring(0, beginIndex) + text.Substring(endIndex)).Contains(DecimalSeparator))
				{
					t.Text = text.Substring(0, beginIndex) + DecimalSeparator + text.Substring(endIndex);

					t.SelectionStart = beginIndex + DecimalSeparator.Length;
					t.SelectionLength = 0;
				}

				e.Handled = true;
				return true;
			}

			return false;
		}
	}
}
