/*
 * The summary of one treatment alternative of a treatment unit, stored once per alternative in the
 * result database's alternative summary table (AlternativeSummaryDataResultEntityMap): its net
 * present value and its soil expectation value. Treatment programs are ranked by them.
 */
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [TreatmentUnitResult(true, "Alternative summary")]
    public class AlternativeSummaryData
    {
        public AlternativeSummaryData()
        {
        }

        /// <summary>
        /// The summary the result of the unit's period holds, as the treatment results are made. The
        /// value model computes no value data here (its cost calculators wait for coefficients no file
        /// holds), so both present values stay unknown (null).
        /// </summary>
        public AlternativeSummaryData(TreatmentUnit treatmentUnit, int period)
        {
        }

        public double? NetPresentValue { get; set; }

        [Browsable(false)]
        public double? SoilExpectationValue { get; set; }

        /// <summary>
        /// Every stored alternative is one the optimization may choose: the LP model's
        /// alternative-included parameter reads 1 for each.
        /// </summary>
        [Browsable(false)]
        public int Included => 1;
    }
}
