/*
 * Comparison operators with percentage variants, null checks, set membership and string matches.
 * Explicit numbers keep each member's value fixed even if members are reordered.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
	public enum OperatorSimple 
	{
		Equal = 0,

		EqualPercentage = 1,

		NotEqual = 2,

		NotEqualPercentage = 3,

		GreaterThan = 4,

		GreaterThanPercentage = 5,

		LessThan = 6,

		LessThanPercentage = 7,

		IsNull = 8,

		IsNotNull = 9,

		In = 10,

		NotIn = 11,

		GreaterThanOrEqual = 12,

		LessThanOrEqual = 13,

		Contains = 14,

		BeginsWith = 15
	}
}
