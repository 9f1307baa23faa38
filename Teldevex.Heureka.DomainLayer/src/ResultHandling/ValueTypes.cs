/*
 * Enums for result aggregation and conditions: aggregate kinds and operators with custom type
 * converters, a sum, min or max hint, and the argument shapes a condition value can take.
 */
using System;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	[TypeConverter(typeof(AggregateTypeConverter))]
	public enum AggregateType
	{
		/// <summary>
		/// Undefined is zero, so an unset aggregate reads as Undefined.
		/// </summary>
		Undefined = 0,
		Sum = 1,
		AvgOverSubset = 2,
		Min = 3,
		Max = 4,
		AreaSum = 5,
		ConditionalSum = 6,
		ConditionalMean = 7,
		NetPresentValue = 8,
		AvgOverAll = 9
	}

	/// <summary>
	/// These numbers differ from OperatorSimple: GreaterThan is 1 here but 4 there, so a cast
	/// between the two enums changes the meaning.
	/// </summary>
	[TypeConverter(typeof(OperatorTypeConverter))]
	public enum OperatorType 
	{
		Equal = 0,
		GreaterThan = 1,
		GreaterThanOrEqual = 2,
		LessThan = 3,
		LessThanOrEqual = 4,
		NotEqual = 5,
		In = 6,
		NotIn = 7,
		GreaterThanPercentage = 8,
		LessThanPercentage = 9,
		Like = 10
	}

	public enum AggregateHint
	{
		Sum,
		Min,
		Max
	}

	public enum ArgumentType
	{
		SingleEnum,
		MultipleEnum,
		SingleNumeric,
		DoubleNumeric,
		Boolean,
		String,
		PercentageOf
	}
}
