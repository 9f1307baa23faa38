/*
 * Separates an expression that is a fixed value (0) from one that is a variable (1).
 */
namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
	public enum ExpressionType { Value = 0, Variable = 1 }
}
