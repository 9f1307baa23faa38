namespace Teldevex.Heureka.DomainLayer.TreeListSimulation
{
	public enum Distribution
	{
		High,
		Middle,
		Low
	}

	/// <summary>
	/// None is the default zero value, meaning no tree-list simulation.
	/// </summary>
	public enum SimulationType
	{
		None,
		Trees,
		Saplings
	}
}
