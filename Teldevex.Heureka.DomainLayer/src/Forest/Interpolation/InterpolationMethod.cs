/*
 * Chooses linear (0) or non-linear (1) interpolation.
 */
namespace Teldevex.Heureka.DomainLayer.Forest.Interpolation
{
	public enum InterpolationMethod
	{
		Linear = 0,
		NonLinear = 1
	}
}
