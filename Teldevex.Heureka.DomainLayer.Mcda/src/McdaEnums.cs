namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// Where a stakeholder comes from.
	/// </summary>
	public enum StakeholderType
	{
		Local,
		Web,
		PendingWeb,
		Group
	}

	/// <summary>
	/// How the weights below a node are given: pairwise AHP comparisons, points given directly, or
	/// a value function of the plans' values.
	/// </summary>
	public enum WeightMethod
	{
		Ahp,
		DirectPoints,
		ValueFunction
	}

	/// <summary>
	/// Where a node's value for a stakeholder comes from.
	/// </summary>
	public enum ValueDefinition
	{
		None,
		UserInput,
		Evaluation
	}
}
