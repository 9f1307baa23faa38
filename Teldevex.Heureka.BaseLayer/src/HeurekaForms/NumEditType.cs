/*
 * Numeric value kinds for editing, from currency and decimal through floating point to three
 * integer sizes.
 */
namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public enum NumEditType
    {
        Currency,
        Decimal,
        Single,
        Double,
        SmallInteger,
        Integer,
        LargeInteger,
        FloatingPoint,
        Numeric,
        Rational,
        PositiveDouble,
        PosNoZeroDouble,
        NumPositive,
        NaturalNumber
    }
}
