/*
 * A range of two values shown in a property grid as "Min - Max" and expanded into its two
 * limits. MinMaxInt32 holds whole numbers, where callers may let 0 stand for an open limit.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	[Serializable]
	[TypeConverter(typeof(DefaultValueObjectConverter))]
	public class MinMax
	{
		public MinMax(double min, double max)
		{
			Min = min;
			Max = max;
		}

		public double Min { get; set; }

		public double Max { get; set; }

		public MinMax Clone()
		{
			return new MinMax(Min, Max);
		}

		public override string ToString()
		{
			return Min + " - " + Max;
		}
	}

	[Serializable]
	[TypeConverter(typeof(DefaultValueObjectConverter))]
	public class MinMaxInt32
	{
		public MinMaxInt32(int min, int max)
		{
			Min = min;
			Max = max;
		}

		public int Min { get; set; }

		public int Max { get; set; }

		public MinMaxInt32 Clone()
		{
			return new MinMaxInt32(Min, Max);
		}

		public override string ToString()
		{
			return Min + " - " + Max;
		}
	}
}
