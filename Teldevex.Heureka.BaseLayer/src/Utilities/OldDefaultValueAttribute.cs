/*
 * Marks a property with a default value tied to a version number, optionally with a scale factor.
 * Typed constructor overloads let attribute syntax take literals of each primitive type, and all
 * of them store the value boxed in Value. Only the overloads with a scale argument set Scale.
 * GetScaledValue multiplies a short, int, long, float or double by Scale and converts the result
 * back to that same type; any other type, or a missing Scale, is returned unchanged.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// AllowMultiple lets one property carry several of these attributes, each with its own
    /// version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class OldDefaultValueAttribute : Attribute
    {
        public OldDefaultValueAttribute(char value, int version)
        {
            Version = version;
            Value = value;
        }

        public OldDefaultValueAttribute(byte value, int version)
        {
            Version = version;
            Value = value;
        }

        public OldDefaultValueAttribute(short value, int version)
        {
            Version = version;
            Value = value;
        }

        public OldDefaultValueAttribute(short value, int version, double scale)
        {
            Version = version;
            Value = value;
            Scale = scale;
        }

        public OldDefaultValueAttribute(int value, int version)
        {
            Version = version;
            Value = value;
        }

        public OldDefaultValueAttribute(int value, int version, double scale)
        {
            Version = version;
            Value = value;
            Scale = scale;
        }

        public OldDefaultValueAttribute(long value, int version)
        {
            Version = version;
            Value = value;
        }

        public OldDefaultValueAttribute(long value, int version, double scale)
        {
            Version = version;
            Value = value;
            Scale = scale;
        }

        public OldDefaultValueAttribute(float value, int version)
        {
            Version = version;
            Value = value;
        }

        public OldDefaultValueAttribute(float value, int version, double scale)
        {
            Version = version;
            Value = value;
            Scale = scale;
        }

        public OldDefaultValueAttribute(double value, int version)
        {
            Version = version;
            Value = value;
        }

        public OldDefaultValueAttribute(double value, int version, double scale)
        {
            Version = version;
            Value = value;
            Scale = scale;
        }

        public OldDefaultValueAttribute(bool value, int version)
        {
            Version = version;
            Value = value;
        }

        public OldDefaultValueAttribute(string value, int version)
        {
            Version = version;
            Value = value;
        }

        /// <summary>
        /// Covers arguments that fit no typed overload, such as enum values or typeof expressions.
        /// </summary>
        public OldDefaultValueAttribute(object value, int version)
        {
            Version = version;
            Value = value;
        }
        public object Value { get; }
        public int Version { get; }
        /// <summary>
        /// Defines what the value should be multiplied with for types where an ordering within the type is of importance
        /// (numeric types and text)
        /// </summary>
        public double? Scale { get; }

        /// <summary>
        /// For example, Scale 100 and an int of 12 give 1200. Integer results round to the nearest
        /// value with ties to even, so a short 3 with Scale 0.5 gives 2, and a result outside the
        /// type's range throws OverflowException.
        /// </summary>
        public object GetScaledValue(object val)
        {
            if (Scale.HasValue)
            {
                // The runtime type of val picks the branch, not the constructor that was used;
                // byte and char values fall through unscaled.
                if (val is short) { var sv = (short)val; return Convert.ToInt16(sv * Scale.Value); }
                if (val is int) { var sv = (int)val; return Convert.ToInt32(sv * Scale.Value); }
                if (val is long) { var sv = (long)val; return Convert.ToInt64(sv * Scale.Value); }
                if (val is float) { var sv = (float)val; return Convert.ToSingle(sv * Scale.Value); }
                // A double is multiplied without rounding.
                if (val is double) { var sv = (double)val; return sv * Scale.Value; }
            }
            return val;
        }
    }
}
