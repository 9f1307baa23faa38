namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
    using System;

    /// <summary>
    /// Attribute that marks the type to be a continuous function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    [CLSCompliant(true)]
    public class ContinuousFunctionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContinuousFunctionAttribute"/> class.
        /// </summary>
        public ContinuousFunctionAttribute()
        {
        }

        /// <summary>
        /// Gets the attribute instance associated with a type (class type).
        /// </summary>
        /// <param name="type">Type to get the attribute instance for.</param>
        /// <returns>The attribute instance associated with a type, or null when not applied to the type.</returns>
        public static ContinuousFunctionAttribute GetAttribute(Type type)
        {
            // Returns null when the type does not carry the attribute; inherited attributes are
            // included by this overload.
            return Attribute.GetCustomAttribute(type, typeof(ContinuousFunctionAttribute)) as ContinuousFunctionAttribute;
        }
    }
}
