using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.ResultHandling;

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
		/// The total of the plan's results that an Aggregate value is.
		/// </summary>
		public TotalAggregate TotalAggregate { get; set; }

		/// <summary>
		/// The aggregate per period that a Chart value shows.
		/// </summary>
		public PeriodAggregate ChartAggregate { get; set; }

		/// <summary>
		/// The report definition that a PlanWiseDiagram value shows.
		/// </summary>
		public object PlanWiseObject { get; set; }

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
