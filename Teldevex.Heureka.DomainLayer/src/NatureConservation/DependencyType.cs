/*
 * Two-valued choice, Dependent (0) or Independent (1).
 */
namespace Teldevex.Heureka.DomainLayer.NatureConservation
{
	public enum DependencyType { Dependent = 0, Independent = 1 }
}
