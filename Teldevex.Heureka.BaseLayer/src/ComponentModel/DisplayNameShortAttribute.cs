/*
 * Attaches a short display name to a property, which Get reads back through reflection.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	/// <summary>
	/// The class DisplayNameShortAttribute specifies the short display name for 
	/// a property.
	/// </summary>
	/// <example>[DisplayNameShort("Alpha")]
	/// public double Alpha 
	///	{
	///  get { return AlphaVal; }
	///	 set { ;}
	///	}
	///	</example>
	[AttributeUsage(AttributeTargets.Property)]
	[CLSCompliant(true)]
	public class DisplayNameShortAttribute : Attribute
	{
		/// <summary>
		/// Holds the short name itself; it is set by the constructor but can also be changed later
		/// through the Description setter.
		/// </summary>
		private string _description;

		/// <summary>
		/// Get or set the short display name for a property.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Constructor to initialized an DisplayNameShortAttribute instance.
		/// </summary>
		/// <param name="description">The short display name.</param>
		public DisplayNameShortAttribute(string description)
		{
			_description = description;
		}

		/// <summary>
		/// A simpler method to get the DisplayNameShortAttribute for a property.
		/// </summary>
		/// <param name="property">Property to get the attribute for.</param>
		/// <returns>The found attribute.</returns>
		public static DisplayNameShortAttribute Get(PropertyInfo property)
		{
			// Returns null when the property has no such attribute; the two-argument call also
			// checks inherited declarations of the property.
			return Attribute.GetCustomAttribute(property, typeof(DisplayNameShortAttribute)) as DisplayNameShortAttribute;
		}
	}
}
