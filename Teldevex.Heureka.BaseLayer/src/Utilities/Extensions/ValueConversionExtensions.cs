/*
 * Conversions between float and double, from an object to double, and from DateOnly to DateTime,
 * each with nullable variants that map null to null.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class ValueConversionExtensions
{
public static double? ToNullableDouble(this float? value)
{
return value.HasValue ? Convert.ToDouble(value.Value) : null;
}
public static double? ToNullableDouble(this object? value)
{
return value is not null ? Convert.ToDouble(value) : null;
}
public static double ToDouble(this float value)
{
return Convert.ToDouble(value);
}
/// <summary>
/// Converting a double to float rounds to the nearest float, so precision can be lost.
/// </summary>
public static float? ToNullableFloat(this double? value)
{
return value.HasValue ? Convert.ToSingle(value.Value) : null;
}
public static float? ToNullableFloat(this double value)
{
return Convert.ToSingle(value);
}
public static float ToFloat(this double value)
{
return Convert.ToSingle(value);
}
/// <summary>
/// The resulting DateTime is set to midnight on the given date.
/// </summary>
public static DateTime? ToNullableDateTime(this DateOnly? date)
{
return date?.ToDateTime(TimeOnly.MinValue) is DateTime dateTime ? dateTime : null;
}
}
}
