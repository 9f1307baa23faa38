using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// Someone whose weights score the plans: a local stakeholder, a user of the web application,
	/// a user invited to it, or a group of users.
	/// </summary>
	public interface IStakeholder
	{
		Guid Guid { get; set; }

		string Name { get; set; }

		/// <summary>
		/// Whether the stakeholder takes part in the evaluation.
		/// </summary>
		bool Include { get; set; }

		/// <summary>
		/// The stakeholder's weight when the stakeholders are aggregated.
		/// </summary>
		int Weight { get; set; }

		/// <summary>
		/// The guid of the group the stakeholder belongs to; Guid.Empty for none.
		/// </summary>
		Guid Group { get; set; }

		/// <summary>
		/// The nodes the stakeholder may weight; empty means all nodes.
		/// </summary>
		IEnumerable<Guid> IncludedNodes { get; set; }

		void AddIncludedNode(Guid g);

		bool IsMasterStakeholder();

		bool IsAggregateStakeholder();

		StakeholderType StakeholderType { get; }
	}
}
