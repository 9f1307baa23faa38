/*
 * Returns the enum type behind a type, unwrapping Nullable first, so both E and E? give E; every
 * other type gives null.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class TypeExtension
    {
        public static Type GetEnumType(this Type type)
        {
            var nullableType = Nullable.GetUnderlyingType(type);

            if (nullableType == null)
            {
                return type.IsEnum ? type : null;
            }

            if (!nullableType.IsEnum)
            {
                return null;
            }

            return nullableType;
        }
    }
}
