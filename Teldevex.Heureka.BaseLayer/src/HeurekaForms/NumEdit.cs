/*
 * A text box for one number of the kind InputType names. Typed keys pass InputHelper's checks:
 * digits always, one decimal separator unless the kind is an integer, and a minus sign unless
 * the kind is positive or natural.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class NumEdit : TextBox
    {
        [DefaultValue(NumEditType.Double)]
        public NumEditType InputType { get; set; } = NumEditType.Double;

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            KeyPressFilter(InputType, false)(this, e);
            base.OnKeyPress(e);
        }

        /// <summary>
        /// The InputHelper check for the kind; allowNegative lets a positive kind take a minus too.
        /// </summary>
        internal static KeyPressEventHandler KeyPressFilter(NumEditType type, bool allowNegative)
        {
            bool negative = allowNegative || IsSigned(type);
            bool integer = type == NumEditType.SmallInteger || type == NumEditType.Integer
                || type == NumEditType.LargeInteger || type == NumEditType.NaturalNumber;

            if (integer)
                return negative ? (KeyPressEventHandler)InputHelper.KeyPress_ensureIntegerAllowNegative : InputHelper.KeyPress_ensureInteger;
            return negative ? (KeyPressEventHandler)InputHelper.KeyPress_ensureDecimalAllowNegative : InputHelper.KeyPress_ensureDecimal;
        }

        /// <summary>
        /// False for the kinds that take no minus: the positive ones and natural numbers.
        /// </summary>
        internal static bool IsSigned(NumEditType type)
        {
            return !(type == NumEditType.PositiveDouble || type == NumEditType.PosNoZeroDouble
                || type == NumEditType.NumPositive || type == NumEditType.NaturalNumber);
        }
    }
}
