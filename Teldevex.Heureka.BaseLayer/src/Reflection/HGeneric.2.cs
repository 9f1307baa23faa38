/*
 * Unwraps a nullable type such as int? to int; other types and null pass through unchanged.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Reflection
{
    public class HGeneric
    {
        public static Type ConvertNullableToUnderlyingType(Type dataType)
        {
            if (dataType == null)
                return null;
            return Nullable.GetUnderlyingType(dataType) ?? dataType;
        }
    }
}
