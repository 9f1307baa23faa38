/*
 * Names the default of a property whose value is an object: the type and the constructor
 * arguments that build it. DefaultValueObjectConverter reads Value to tell which sub-properties
 * differ from that default.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ObjectDefaultValuesAttribute : Attribute
	{
		private readonly Type _type;
		private readonly object[] _args;

		public ObjectDefaultValuesAttribute(Type type, params object[] args)
		{
			_type = type;
			_args = args;
		}

		/// <summary>
		/// A new default object on each read, so callers may change it freely.
		/// </summary>
		public object Value
		{
			get { return Activator.CreateInstance(_type, _args); }
		}
	}
}
