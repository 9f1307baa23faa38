/*
 * Converts plain or nullable ints to enum values only when they are valid for the enum, and
 * converts enums back to ints. Validity depends on whether the enum has the Flags attribute, and
 * the null, default and throwing variants all build on ToValidEnumOrNull.
 */
using System.Runtime.CompilerServices;

namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class EnumExtensions
{
/// <summary>
/// For a Flags enum, any combination of defined bits is valid, and so is 0 even when no member is
/// 0. For other enums, the value must equal a defined member.
/// </summary>
public static T? ToValidEnumOrNull<T>(this int value) where T : struct, Enum
{
Type enumType = typeof(T);
if (isFlagsEnum<T>())
{
if (value == 0)
return (T)Enum.ToObject(enumType, value);

int definedMask = getAllDefinedValuesMask<T>();
// Accepts the value only when it sets no bit outside the mask. With members 1, 2 and 4 the mask is
// 7, so 5 is accepted and 8 returns null.
if ((value & ~definedMask) == 0)
return (T)Enum.ToObject(enumType, value);
}
else if (Enum.IsDefined(enumType, value))
{
return (T)Enum.ToObject(enumType, value);
}
return null;
}

public static T? ToValidEnumOrNull<T>(this int? value) where T : struct, Enum
{
if (value == null)
return null;

return value.GetValueOrDefault().ToValidEnumOrNull<T>();
}

public static T ToValidEnumOrDefault<T>(this int value, T defaultValue) where T : struct, Enum
{
return value.ToValidEnumOrNull<T>() ?? defaultValue;
}

public static T ToValidEnumOrDefault<T>(this int? value, T defaultValue = default) where T : struct, Enum
{
return value.ToValidEnumOrNull<T>() ?? defaultValue;
}

/// <summary>
/// Throws ArgumentNullException, named after the caller's argument expression, both for null and
/// for an int that is not a valid member.
/// </summary>
public static T ToValidEnumOrThrow<T>(this int? value, [CallerArgumentExpression("value")] string? propertyName = null) where T : struct, Enum
{
var result = value.ToValidEnumOrNull<T>();
if (result == null)
throw new ArgumentNullException(propertyName, $"The value was null or missing but is required.");
return result.GetValueOrDefault();
}

public static T ToValidEnumOrThrow<T>(this int value, [CallerArgumentExpression("value")] string? propertyName = null) where T : struct, Enum
{
var result = value.ToValidEnumOrNull<T>();
if (result == null)
throw new ArgumentNullException(propertyName, $"The value was null or missing but is required.");
return result.GetValueOrDefault();
}

public static int ToInt<T>(this T value) where T : struct, Enum
{
return Convert.ToInt32(value);
}

public static int? ToInt<T>(this T? value) where T : struct, Enum
{
if (value == null)
return null;
return value.GetValueOrDefault().ToInt();
}

private static bool isFlagsEnum<T>() where T : struct, Enum
{
return typeof(T).IsDefined(typeof(FlagsAttribute), false);
}

/// <summary>
/// ORs together every non-zero defined member to build the set of bits a Flags value may use.
/// </summary>
private static int getAllDefinedValuesMask<T>() where T : struct, Enum
{
return Enum.GetValues(typeof(T))
.Cast<T>()
.Select(e => Convert.ToInt32(e))
.Where(v => v != 0)
.Aggregate(0, (current, value) => current | value);
}
}
}
