using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    /// <summary>
    /// NumericUpDown control with suffix
    /// </summary>
    public class PercentUpDown : NumericUpDown
    {
        #region Private fields

        /// <summary>
        /// Appended after the number on display and stripped again before parsing, so the text box
        /// never feeds the sign back into the parser.
        /// </summary>
        private readonly string _trailingSign;

        #endregion

        #region Constructor

        /// <summary>
        /// default constructor
        /// </summary>
        public PercentUpDown()
        {
            _trailingSign = "%";
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Displays the current value in the text box.
        /// </summary>
        protected override void UpdateEditText()
        {
            // Update the Text property of the up-down control to 
            // contain the current value.
            // The 'ChangingText' flag is necessary if the 
            // 'ReadOnly' property is 'true', because the 
            // 'Text' property cannot be changed directly 
            // if the control is read-only.            

            if (UserEdit)
            {
                // A pending user edit is parsed first, so the text shown afterwards reflects the
                // typed value, clamped into range.
                ParseEditText();
            }


            // Without this flag the Text assignment below would not take effect when the control
            // is read-only.
            ChangingText = true;


            Text = GetNumberText(Value) + _trailingSign;
        }


        private string GetNumberText(decimal num)
        {
            string result;


            // Return the current value of the control.
            if (Hexadecimal)
            {
                result = ((long)num).ToString("X", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // "N" adds group separators and "F" does not; with two decimal places, 1234.5
                // shows as "1,234.50" or "1234.50" in an en-US culture.
                result = num.ToString((ThousandsSeparator ? "N" : "F")
                                      + DecimalPlaces.ToString(System.Globalization.CultureInfo.CurrentCulture),
                                      System.Globalization.CultureInfo.CurrentCulture);
            }


            return result;
        }


        /// <summary>
        /// Interpret and validate the value of the textbox when it
        /// loses focus.
        /// </summary>
        protected override void ValidateEditText()
        {
            // Parse the text into a valid numeric value.
            // The value can go out of the valid range
            // of the control because the user can upfocus
            // the textbox without pressing Enter.
            ParseEditText();

            // Update the MDU control text to represent 
            // a valid, in-range value.
            UpdateEditText();

            
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Checks the number value of the textbox and parses it
        /// into the valid numeric value and range.
        /// </summary>
        protected void ParseEditText()
        {
            try
            {
                string text = Text;

                // Only one trailing sign is removed; a typed "50%%" keeps a percent sign and so
                // fails to parse.
                if (!string.IsNullOrEmpty(_trailingSign) && text.EndsWith(_trailingSign))
                {
                    text = text.Substring(0, text.Length - _trailingSign.Length);
                }

                if (!string.IsNullOrEmpty(text))
                {
                    // See if the text is only a minus sign. If it
                    // is, just leave.
                    if (text.Length != 1 || text != "-")
                    {
                        if (Hexadecimal)
                        {
                            // Hex text goes through Int32, so values beyond the int range throw
                            // and are ignored.
                            Value = Constrain(Convert.ToDecimal(Convert.ToInt32(text, 16)));
                        }
                        else
                        {
                            Value = Constrain(decimal.Parse(text, System.Globalization.CultureInfo.CurrentCulture));
                        }
                    }
                }

                

                
            }
            catch
            {}
            finally
            {
                // Cleared even on failure, so the same text is not parsed again by the next
                // UpdateEditText.
                UserEdit = false;
            }
        }

        /// <summary>
        /// Clamps into Minimum..Maximum; with range 0..100, 150 becomes 100 and -5 becomes 0.
        /// </summary>
        private decimal Constrain(decimal value)
        {
            // Check the range of the value. If
            // the value is out of range,
            // bump it into the range.
            if (value < Minimum)
            {
                value = Minimum;
            }
            if (value > Maximum)
            {
                value = Maximum;
            }

            return value;
        }

        #endregion
    }
}
