using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	/// <summary>
	/// Outer list entries presumably combine as alternatives of inner condition lists; the exact
	/// rule belongs to the implementer.
	/// </summary>
	public interface IConditionalPeriodAggregate
	{
		IList<IList<ConditionProperty>> ConditionProperties { get; }

		/// <summary>
		/// The report's conditions that apply to every column besides the aggregate's own.
		/// </summary>
		IList<IList<ConditionProperty>> GlobalConditions { get; }

		string ConditionsToString();
	}
}
