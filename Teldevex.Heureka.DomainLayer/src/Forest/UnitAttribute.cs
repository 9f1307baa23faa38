/*
 * Defines an attribute that attaches a description text to a property, together with a helper that
 * reads it back through reflection.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    using CommonForestModels;

    [CLSCompliant(true)]
    [AttributeUsage(AttributeTargets.Property)]
    public class UnitAttribute : Attribute
    {
        string _description;

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public UnitAttribute(string description)
        {
            _description = description;
        }

        /// <summary>
        /// Returns null when the property has no UnitAttribute.
        /// </summary>
        public static UnitAttribute Get(System.Reflection.PropertyInfo property)
        {
            Attribute a = Attribute.GetCustomAttribute(property, typeof(UnitAttribute));
            return a as UnitAttribute;
        }
    }
}
