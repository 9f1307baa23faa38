/*
 * Turns forwarder terminal time coefficient values into display strings. A collection is named
 * through the default coefficients' display-name lookup, chosen by its treatment. A single
 * coefficient set becomes its four values joined by semicolons. Any other value or target type
 * falls back to the expandable converter's base behaviour.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms.Design;
using System.Windows.Forms.Layout;

using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ValueModel {
    internal class ForwarderTerminalTimeCoefficientsConverter : ExpandableObjectConverter {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            if (destType == typeof(string) && value is ForwarderTerminalTimeCoefficientsCollection) {
                ForwarderTerminalTimeCoefficientsCollection ttc = (ForwarderTerminalTimeCoefficientsCollection)value;
                // Any treatment other than Thinning gets the final-felling display name.
                if (ttc.Treatment == TreatmentType.Thinning) {
                    return CostControlTable.DefaultForwarderTerminalTimeCoefficients.GetThinningDisplayName(ttc);
                } else {
                    return CostControlTable.DefaultForwarderTerminalTimeCoefficients.GetFinalFellingDisplayName(ttc);
                }
            } else if (destType == typeof(string) && value is ForwarderTerminalTimeCoefficients) {
                ForwarderTerminalTimeCoefficients ttc = (ForwarderTerminalTimeCoefficients)value;
                // For example, A=1, B=2, K1=3 and K2=4 give "1;2;3;4". This uses the current
                // culture, not the culture argument.
                return string.Format("{0};{1};{2};{3}", ttc.A, ttc.B, ttc.K1, ttc.K2);
            } else {
                return base.ConvertTo(context, culture, value, destType);
            }
        }
    }
}
