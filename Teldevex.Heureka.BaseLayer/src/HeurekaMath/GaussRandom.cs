/*
 * Draws normally distributed numbers with mean zero by the Marsaglia polar method. A random point
 * inside the unit circle is transformed, and the result can be scaled by a standard deviation.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.HeurekaMath
{
	public class GaussRandom
	{
		private Random _random;

		public GaussRandom()
		{
			_random = new();
		}

		public GaussRandom(int seed)
		{
			_random = new(seed);
		}

		public double NextDouble()
		{
			double u, v, s;
			do
			{
				u = _random.NextDouble() * 2 - 1.0;
				v = _random.NextDouble() * 2 - 1.0;
				s = u * u + v * v;
			} while (s >= 1.0);
			s = Math.Sqrt((-2.0 * Math.Log(s)) / s);
			return u * s;
		}

		public double NextDouble(double stdev)
		{
			return NextDouble() * stdev;
		}
	}
}
