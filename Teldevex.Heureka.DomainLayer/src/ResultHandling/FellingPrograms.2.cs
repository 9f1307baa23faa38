/*
 * Holds a list with one FellingYears per treatment program, in input order. ForestDomain is taken
 * from the treatment unit of the first program's first result. First() throws on an empty
 * sequence, so at least one program with a result is needed.
 */
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class FellingPrograms : List<FellingYears>
    {
        public ForestDomain ForestDomain { get; private set; }

        public FellingPrograms(IEnumerable<TreatmentProgram> programs)
        {
            TreatmentUnit tu = programs.First().Results[0].TreatmentUnit;
            ForestDomain = tu.ForestDomain;
            foreach (TreatmentProgram tp in programs)
                this.Add(new FellingYears(tp));
        }
    }
}
