/*
 * What a treatment program did, period by period, kept for the units that follow another unit's
 * program: a set-aside or edge zone repeats its parent stand's treatments in the first generation,
 * counts the parent's final fellings as generations, and takes set-aside mortality from the years
 * since the parent's felling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class FellingYears
    {
        private readonly double[] _periodYears;

        /// <summary>
        /// Reads the treatments of every result of the program: index i of PerformedTreatments
        /// holds the treatments registered in period i (none for periods without a result).
        /// </summary>
        public FellingYears(TreatmentProgram program)
        {
            if (program == null) throw new ArgumentNullException(nameof(program));
            ControlCategory = program.Generation1Category;
            TreatmentUnitGuid = program.TreatmentUnitGuid;
            int last = program.Results.Count == 0 ? -1 : program.Results.Max(r => r.Period);
            PerformedTreatments = new TreatmentType[last + 1][];
            _periodYears = new double[last + 1];
            for (int i = 0; i <= last; i++) PerformedTreatments[i] = new TreatmentType[0];
            foreach (Result result in program.Results)
            {
                if (result.Period < 0) continue;
                _periodYears[result.Period] = result.Year;
                // A result whose treatment unit was freed still answers for the types it holds.
                if (result.TreatmentUnit == null && !result.ContainsTreatment(typeof(TreatmentData))) continue;
                var rows = result.Treatment(typeof(TreatmentData)).OfType<TreatmentData>().ToList();
                PerformedTreatments[result.Period] = rows.Select(t => t.Treatment).Where(t => t != TreatmentType.None).ToArray();
                foreach (var td in rows)
                {
                    if (TreatmentCollection.IsFinalFelling(td.Treatment))
                        _fellingYears.Add(result.Year + td.YearOffset);
                }
            }
        }

        private readonly List<double> _fellingYears = new List<double>();

        /// <summary>The category the program's first generation was generated with.</summary>
        public IControlCategory ControlCategory { get; private set; }

        public Guid TreatmentUnitGuid { get; private set; }

        /// <summary>The treatments of each period, indexed by period.</summary>
        public TreatmentType[][] PerformedTreatments { get; private set; }

        /// <summary>Years (from the start of the simulation) of the program's final fellings.</summary>
        public IList<double> FinalFellingYears => _fellingYears.AsReadOnly();

        /// <summary>
        /// Years from the latest final felling at or before the given year to that year; null when
        /// the program has no final felling by then.
        /// </summary>
        public double? YearsSinceFellingTreatment(double year)
        {
            double? latest = null;
            foreach (double y in _fellingYears)
                if (y <= year + 1e-9 && (latest == null || y > latest)) latest = y;
            return latest == null ? (double?)null : year - latest.Value;
        }
    }
}
