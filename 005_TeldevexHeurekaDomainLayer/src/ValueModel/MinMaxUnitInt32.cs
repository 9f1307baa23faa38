/*
 * Extends the whole-number MinMaxInt32 range with a unit. The constructor and the serialization
 * constructor hand min and max straight to the base class. Min and Max are overridden as plain
 * auto-properties marked with the Unit attribute, and DefaultValueObjectConverter is attached as
 * the type converter.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ValueModel;

/// <summary>Named tuple of int min and max values, with converter and min always less or equal to max</summary>
[Serializable]
[TypeConverter(typeof(DefaultValueObjectConverter))]
public class MinMaxUnitInt32 : MinMaxInt32 {
	string _unit;
	/// <summary>Create a named tuple of int min and max values, min must be less or qual to max</summary>
	public MinMaxUnitInt32(int min, int max, string unit = null) : base(min, max) {
	}

	/// <summary>Get the minimum int value</summary>
	[Unit(null)]
	override public int Min {get; set;}

	/// <summary>Get the maximum int value</summary>
	[Unit(null)]
	override public int Max {get; set;}

#region Serialization
	/// <summary>Restore from serialized info</summary>
	protected MinMaxUnitInt32(SerializationInfo info, StreamingContext context) : base(info, context) {
	}
#endregion

} // class MinMaxUnitInt32
