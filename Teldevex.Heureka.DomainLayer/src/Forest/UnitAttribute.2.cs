using System;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	/// <summary>
	/// Add a unit to a property
	/// Quantities are used in parameterfiles together with DescriptionAttributes
	/// Quantities can be read from TreatmentCompartment or TreatmentUnits by using DescriptionAttr to identify Property
	/// When using Get or Set, search is performed for a property with a unit that corresponds to the inputed value
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	[CLSCompliant(true)]
	public class UnitAttribute : Attribute {
		
		string _description;
	    public string Description
	    {
	        get { return _description; }
	        set { _description = value; }
	    }
	    
		
		public UnitAttribute(string description) {
			_description = description;
		}
        
        /// <summary>
        /// Returns null when the property carries no UnitAttribute.
        /// </summary>
        public static UnitAttribute Get(System.Reflection.PropertyInfo property)
		{
			return Attribute.GetCustomAttribute(property, typeof(UnitAttribute)) as UnitAttribute;
		}
	}
}
