/*
 * Marks result properties that are always selected: the result selection keeps them ticked.
 * SoftMandatoryProperty marks those the simulation saves whether or not they are selected.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	[AttributeUsage(AttributeTargets.Property)]
	public class MandatoryProperty : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class SoftMandatoryProperty : Attribute
	{
	}
}
