/*
 * Names four actions: generate ZIMPL or AMPL, build the LP, solve the model.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
	public enum SolveBuildAction
	{
		GenerateZimpl,
		BuildLp,
		SolveModel,
		GenerateAmpl
	}
}
