using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// Pairwise AHP comparisons of the items below a node (child nodes or plans), keyed by the
	/// items' guid strings. A weight w for (a, b) says a is w times as important as b, so (b, a)
	/// holds 1/w; an item compared with itself weighs 1.
	/// </summary>
	[Serializable]
	public class AhpMatrix
	{
		/// <summary>
		/// Saaty's random consistency index for matrices of 0 to 10 items.
		/// </summary>
		private static readonly double[] _randomIndex = { 0, 0, 0, 0.58, 0.90, 1.12, 1.24, 1.32, 1.41, 1.45, 1.49 };

		private readonly Dictionary<string, Dictionary<string, double>> _weights = new Dictionary<string, Dictionary<string, double>>();

		/// <summary>
		/// The items compared so far, in the order they were first compared.
		/// </summary>
		private readonly List<string> _items = new List<string>();

		public double? GetWeight(string item1, string item2)
		{
			if (item1 == item2)
				return 1.0;
			if (_weights.TryGetValue(item1, out var row) && row.TryGetValue(item2, out double weight))
				return weight;
			return null;
		}

		public void SetWeight(string item1, string item2, double weight)
		{
			if (weight <= 0)
				throw new ArgumentOutOfRangeException("weight", "An AHP weight must be positive");
			setCell(item1, item2, weight);
			setCell(item2, item1, 1.0 / weight);
		}

		private void setCell(string row, string column, double weight)
		{
			if (!_weights.TryGetValue(row, out var cells))
			{
				_weights[row] = cells = new Dictionary<string, double>();
				_items.Add(row);
			}
			cells[column] = weight;
		}

		/// <summary>
		/// The comparison matrix of the given items, in their order; pairs never compared count as
		/// equal.
		/// </summary>
		public Matrix GetMatrix(string[] items)
		{
			var matrix = new Matrix(items.Length);
			for (int y = 0; y < items.Length; y++)
				for (int x = 0; x < items.Length; x++)
					matrix[y, x] = GetWeight(items[y], items[x]) ?? 1.0;
			return matrix;
		}

		/// <summary>
		/// The items' priorities: the principal eigenvector of their comparison matrix, normalised
		/// to sum to 1, as a column in the items' order.
		/// </summary>
		public Matrix CalculateRanking(string[] items)
		{
			return GetMatrix(items).EigenVector();
		}

		/// <summary>
		/// The priorities of every item compared so far, with the consistency of the comparisons.
		/// </summary>
		public WeightedAhpMatrix GetWeightedAhpMatrix()
		{
			string[] items = _items.ToArray();
			Matrix matrix = GetMatrix(items);
			Matrix ranking = matrix.EigenVector();
			var weights = new Dictionary<string, double>();
			for (int i = 0; i < items.Length; i++)
				weights[items[i]] = ranking[i, 0].Value;

			// The largest eigenvalue is the mean of (A w)_i / w_i; it equals n for consistent
			// comparisons. CI = (lambda - n) / (n - 1), CR = CI / RI(n).
			int n = items.Length;
			double consistencyRatio = 0;
			if (n > 2)
			{
				Matrix product = matrix * ranking;
				double lambda = Enumerable.Range(0, n).Average(i => product[i, 0].Value / ranking[i, 0].Value);
				double consistencyIndex = (lambda - n) / (n - 1);
				consistencyRatio = consistencyIndex / _randomIndex[Math.Min(n, _randomIndex.Length - 1)];
			}
			return new WeightedAhpMatrix(weights, consistencyRatio);
		}
	}

	/// <summary>
	/// The priorities that AHP comparisons give, keyed by item, and how consistent the
	/// comparisons are: a consistency ratio above 0.1 is usually taken as too inconsistent.
	/// </summary>
	public class WeightedAhpMatrix
	{
		public WeightedAhpMatrix(IDictionary<string, double> weights, double consistencyRatio)
		{
			Weights = weights;
			ConsistencyRatio = consistencyRatio;
		}

		public IDictionary<string, double> Weights { get; }

		public double ConsistencyRatio { get; }
	}
}
