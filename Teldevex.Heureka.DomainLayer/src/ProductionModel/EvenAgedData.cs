/*
 * Per-period result of a treatment unit: whether the stand is even-aged. The unit's type is the
 * type of the plots that hold the largest share of the unit's weight in the period, before or
 * after the period's treatment.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    [TreatmentUnitResult(false, "Even-aged")]
    public class EvenAgedData : ICloneable
    {
        public EvenAgedData(TreatmentUnit treatmentUnit, int period, bool before)
        {
            EvenAgedType = treatmentUnit.PredictionUnits
                .GroupBy(pu => (before ? pu.BeforeArray[period] : pu.AfterArray[period]).EvenAged)
                .OrderByDescending(g => g.Sum(pu => pu.Weight))
                .Select(g => g.Key)
                .FirstOrDefault();
        }

        [Description("Even-aged, mostly even-aged or uneven-aged stand")]
        [DisplayName("Even-aged")]
        public AgeType EvenAgedType { get; private set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
