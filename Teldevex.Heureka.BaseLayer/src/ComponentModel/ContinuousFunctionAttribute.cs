/*
 * Provides a data-free marker attribute for classes, and GetAttribute reports whether a given type
 * carries it.
 */
using System;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	/// <summary>
	/// Attribute to identify components as continuous function components.
	/// Continuous funcion components calculates the output signal at the start
	/// of each step from the previous steps states.
	/// Examples of continuous function components are the TVector integrator
	/// and function generator.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	[CLSCompliant(true)]
	public class ContinuousFunctionAttribute : Attribute
	{
		/// <summary>
		/// Constructor for attribute without description. Glance on DescriptionAttributes
		/// in namespace System.ComponentModel to see what can be done.
		/// </summary>
		public ContinuousFunctionAttribute()
		{
		}

		/// <summary>
		/// Method to easily find the continuous function attribute information for a selected type.
		/// </summary>
		/// <param name="type">The type to retrieve information about.</param>
		/// <returns>An instance of a initialized Attribute.</returns>
		public static ContinuousFunctionAttribute GetAttribute(System.Type type)
		{
			// The two-argument GetCustomAttribute also searches base classes, so a subclass of a
			// marked class counts as marked; it returns null when the attribute is absent.
			return Attribute.GetCustomAttribute(type, typeof(ContinuousFunctionAttribute))
				as ContinuousFunctionAttribute;
		}
	}
}
