/*
 * Builds one FellingYears entry per treatment program, in input order, and keeps the forest domain
 * of the first program's first result. An empty sequence makes First throw
 * InvalidOperationException.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public class FellingPrograms : List<FellingYears>
	{
		public ForestDomain ForestDomain { get; private set; }

		public FellingPrograms(IEnumerable<TreatmentProgram> programs)
		{
			ForestDomain = System.Linq.Enumerable.First(programs).Results[0].TreatmentUnit.ForestDomain;
			foreach (var program in programs)
				Add(new FellingYears(program));
		}
	}
}
