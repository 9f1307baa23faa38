using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// What a criterion's value is for each plan: an aggregate of the plan's results, a chart, an
	/// image, a map, a plan-wise diagram, or a value entered by hand.
	/// </summary>
	[Serializable]
	public class ValueConfiguration
	{
		public enum ValueType
		{
			NoValue,
			Aggregate,
			Chart,
			Image,
			Map,
			ManualValue,
			PlanWiseDiagram
		}

		private readonly Dictionary<string, double> _manualValues = new Dictionary<string, double>();

		public ValueType SelectedValueType { get; set; } = ValueType.NoValue;

		/// <summary>
		/// Whether the value is set up for the selected type.
		/// </summary>
		public bool Configured { get; set; }

		/// <summary>
		/// Values entered by hand, keyed by the plan's guid string.
		/// </summary>
		public IDictionary<string, double> ManualValues
		{
			get { return _manualValues; }
		}

		public void SetManualValue(IPlan plan, double value)
		{
			_manualValues[plan.Guid.ToString()] = value;
		}

		/// <summary>
		/// The plan's value entered by hand; null when none is.
		/// </summary>
		public double? GetManualValue(IPlan plan)
		{
			return _manualValues.TryGetValue(plan.Guid.ToString(), out double value) ? value : (double?)null;
		}
	}
}
