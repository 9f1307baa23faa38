/*
 * Returns the enum type behind a plain enum type or a Nullable of an enum, and returns null for
 * every other type.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.Extensions
{
public static class TypeExtension
{
public static Type? GetEnumType(this Type type)
{
var unterlyingType = Nullable.GetUnderlyingType(type);
if (unterlyingType == null)
{
if (type.IsEnum)
return type;
else
return null;
}
else if (!unterlyingType.IsEnum)
{
return null;
}
else
{
return unterlyingType;
}
}
}
}
