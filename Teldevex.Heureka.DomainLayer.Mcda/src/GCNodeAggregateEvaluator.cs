using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// Scores the plans for all included stakeholders together, as the aggregate stakeholder: each
	/// weight is the mean of the stakeholders' weights (the master's where one has none), weighted
	/// by the stakeholders' own weights, or equally when none has a weight. The aggregated weight
	/// of each child is stored on its parent too, for the results table.
	/// </summary>
	public class GCNodeAggregateEvaluator : GCNodeEvaluatorBase
	{
		private readonly IList<IStakeholder> _stakeholders;

		public GCNodeAggregateEvaluator(GCNode node, IEnumerable<IPlan> plans, IEnumerable<IStakeholder> stakeholders)
		{
			StartingNode = node;
			Plans = plans;
			_stakeholders = stakeholders.Where(s => s.Include).ToList();
			Stakeholders = new IStakeholder[] { Stakeholder.AggregateStakeholder };
		}

		protected override double? GetNormalizedChildWeight(GCNode node, IStakeholder aggregateStakeholder, Guid childGuid)
		{
			bool anyWeight = _stakeholders.Any(s => s.Weight > 0);
			double sum = 0;
			double totalWeight = 0;
			foreach (IStakeholder stakeholder in _stakeholders)
			{
				double? weight = node.GetNormalizedChildWeight(stakeholder, childGuid, Stakeholder.MasterStakeholder);
				if (weight.HasValue)
				{
					double stakeholderWeight = anyWeight ? stakeholder.Weight : 1;
					sum += stakeholderWeight * weight.Value;
					totalWeight += stakeholderWeight;
				}
			}
			if (totalWeight == 0)
				return null;

			double value = sum / totalWeight;
			node.setEvaluatedValue(Tuple.Create(childGuid.ToString(), aggregateStakeholder), value);
			return value;
		}
	}
}
