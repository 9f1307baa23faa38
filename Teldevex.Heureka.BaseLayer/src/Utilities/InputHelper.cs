/*
 * Keystroke filters for WinForms text boxes, each rejecting a key by setting e.Handled, plus a
 * helper that rewrites typed numbers to the current culture's separators. The decimal filters
 * first hand any ',' or '.' to handleDecimal. It inserts the culture separator at the caret unless
 * the text outside the selection already has one, and swallows the key either way. Other keys pass
 * when they are digits, backspace (code 8), the separator, or '-' in the negative variants.
 */
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public class InputHelper
  {
    public static void KeyPress_ensureDecimal(object sender, KeyPressEventArgs e)
    {
      if (handleDecimal(sender, e))
        return;

      // Typing the separator directly only matters for cultures whose separator is neither ',' nor
      // '.', since those two never reach this line.
      if (!char.IsNumber(e.KeyChar) && e.KeyChar != 8 &&
          (new string(e.KeyChar, 1) != DecimalSeparator))
        e.Handled = true;
    }

    public static void KeyPress_ensureDecimalAllowNegative(object sender, KeyPressEventArgs e)
    {
      if (handleDecimal(sender, e))
        return;

      if (!char.IsNumber(e.KeyChar) && e.KeyChar != 8 && (new string(e.KeyChar, 1) != DecimalSeparator)
          && e.KeyChar != '-')
        e.Handled = true;
    }

    public static void KeyPress_ensureInteger(object sender, KeyPressEventArgs e)
    {
      if (!char.IsNumber(e.KeyChar) && e.KeyChar != 8)
        e.Handled = true;
    }

    public static void KeyPress_ensureIntegerAllowNegative(object sender, KeyPressEventArgs e)
    {
      if (!char.IsNumber(e.KeyChar) && e.KeyChar != 8 && e.KeyChar != '-')
        e.Handled = true;
    }

    public static void KeyPress_ensureLetters(object sender, KeyPressEventArgs e)
    {
      if (!char.IsLetter(e.KeyChar) && e.KeyChar != 8)
        e.Handled = true;
    }

    public static string ReplaceDecimalSeparator(string s)
    {
      bool isEnglish = false;

      // A dot is taken as the decimal mark when both marks appear, when commas repeat, or when the
      // culture uses a dot and the text has one.
      if ((s.Contains(".") && s.Contains(",")) ||
          ((s.Count(c => c == ',') > 1) || 
          (DecimalSeparator == ".") && s.Contains(".")))
        isEnglish = true;

      bool noDoubleSpaces = s.Trim().Contains(" ") && s.Contains(",");

      string retVal = s;

      // With a ',' culture, "1,234.5" splits into "1" and "234,5" and is rejoined with the group
      // separator, giving "1.234,5" where that separator is '.'.
      if (isEnglish && DecimalSeparator == ",")
        retVal = string.Join(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator,
          retVal.Split(',').Select(part => part.Replace(".", DecimalSeparator)).ToArray());

      if (!isEnglish)
        retVal = retVal.Replace(",", DecimalSeparator);

      if (!(isEnglish && DecimalSeparator == ","))
        retVal = retVal.Replace(".", DecimalSeparator);

      // With a '.' culture, "1 234,5" has already become "1 234.5", and the space becomes the
      // group separator: "1,234.5" where that separator is ','.
      if (noDoubleSpaces && DecimalSeparator == ".")
        retVal = retVal.Trim().Replace(" ", CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);

      return retVal;
    }

    public static string DecimalSeparator
    {
      get
      {
        return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      }
    }

    private static bool isNumber(Keys key)
    {
      int i;
      return int.TryParse(key.ToString().Substring(key.ToString().Length - 1), out i);
    }

    private static bool handleDecimal(object sender, KeyPressEventArgs e)
    {
      TextBox textBox = sender as TextBox;
      // For a sender that is not a TextBox this returns true, so the decimal filters accept every
      // key from it.
      if (textBox == null)
        return true;

      if (new string(e.KeyChar, 1) == "," || new string(e.KeyChar, 1) == ".")
      {
        string oldText = textBox.Text;
        int selStart = textBox.SelectionStart;
        int selLength = textBox.SelectionLength;
        int selEnd = selStart + selLength;

        //textbox has no separator! allow this one but add as many as needed...
        if (!(textBox.Text.Substring(0, selStart) + textBox.Text.Substring(selEnd)).Contains(InputHelper.DecimalSeparator))
        {
          textBox.Text = oldText.Substring(0, selStart) + DecimalSeparator + oldText.Substring(selEnd);
          textBox.SelectionStart = selStart + DecimalSeparator.Length;
          textBox.SelectionLength = 0;
        }

        e.Handled = true;
        return true;
      }

      return false;
    }
  }
}
