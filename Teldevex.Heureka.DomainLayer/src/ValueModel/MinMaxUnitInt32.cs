/*
 * Extends the whole-number MinMaxInt32 range with a unit. The constructor and the serialization
 * constructor hand min and max straight to the base class. Min and Max hide the base's (which are
 * not virtual) with properties that read and write the base values and carry the Unit attribute,
 * so the property grid shows the unit; DefaultValueObjectConverter is attached as the type
 * converter.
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
		_unit = unit;
	}

	/// <summary>The unit the two limits are given in, null when none was given</summary>
	public string Unit => _unit;

	/// <summary>Get the minimum int value</summary>
	[Unit(null)]
	new public int Min {get => base.Min; set => base.Min = value;}

	/// <summary>Get the maximum int value</summary>
	[Unit(null)]
	new public int Max {get => base.Max; set => base.Max = value;}

// Serialized by the runtime's default field serialization, as MinMaxInt32 is: the base has no
	// serialization constructor to hand on to, so none is declared here.

} // class MinMaxUnitInt32
