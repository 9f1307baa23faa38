/*
 * The treatments of a treatment unit's results read as one row each: the period and year of the
 * treatment, its TreatmentData row and the ValueData row of the same number (null when the results
 * hold no values). Net present value and the carbon model walk these rows in time order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public class TreatmentResult
    {
        public TreatmentResult(Result result, TreatmentData treatmentData, ValueData valueData)
        {
            Result = result;
            TreatmentData = treatmentData;
            ValueData = valueData;
        }

        public Result Result { get; private set; }

        public int Period => Result.Period;

        /// <summary>Years from the start of the simulation to the treatment, its offset in the period included.</summary>
        public double Year => Result.Year + TreatmentData.YearOffset;

        public TreatmentData TreatmentData { get; private set; }

        public ValueData ValueData { get; private set; }

        public override string ToString() => $"{Period} {Year} {TreatmentData.Treatment}";
    }

    /// <summary>
    /// The treatments (Treatment other than None) of the results from period fromPeriod to
    /// toPeriod, both included, in period and row order.
    /// </summary>
    public class TreatmentResultCollection : IEnumerable<TreatmentResult>
    {
        private readonly List<TreatmentResult> _items = new List<TreatmentResult>();

        public TreatmentResultCollection(IList<Result> results, int fromPeriod)
            : this(results, fromPeriod, int.MaxValue)
        {
        }

        public TreatmentResultCollection(IList<Result> results, int fromPeriod, int toPeriod)
        {
            if (results == null) return;
            foreach (Result result in results.Where(r => r != null && r.Period >= fromPeriod && r.Period <= toPeriod).OrderBy(r => r.Period))
            {
                if (result.TreatmentUnit == null && !result.ContainsTreatment(typeof(TreatmentData))) continue;
                var treatments = result.Treatment(typeof(TreatmentData)).OfType<TreatmentData>().ToList();
                var values = result.TreatmentUnit == null && !result.ContainsTreatment(typeof(ValueData))
                    ? new List<ValueData>()
                    : result.Treatment(typeof(ValueData)).OfType<ValueData>().ToList();
                foreach (TreatmentData td in treatments)
                {
                    if (td.Treatment == TreatmentType.None) continue;
                    ValueData vd = values.FirstOrDefault(v => v.RowNo == td.RowNo);
                    _items.Add(new TreatmentResult(result, td, vd));
                }
            }
        }

        public int Count => _items.Count;

        public TreatmentResult this[int index] => _items[index];

        public IEnumerator<TreatmentResult> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
