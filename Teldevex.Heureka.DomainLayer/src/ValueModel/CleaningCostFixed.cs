/*
 * Computes a cleaning cost that does not depend on the stand. The cost is the configured clean
 * cost, times the cleaning cost trend for the treatment's year, times the treated area.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    public class CleaningCostFixed : CostCalculatorBase
    {
        internal CleaningCostFixed(IControlCategory us)
            : base(us)
        { }

        public override Cost CalculateCost(TreatmentUnit tUnit, int period, Treatment treatment, System.Collections.Generic.IList<Result> results, FellingValue value)
        {
            // The trend is looked up for the unit's calendar year of the period plus the
            // treatment's YearOffset. For example, period year 2030 with offset 3 uses the 2033
            // trend factor.
            return new Cost(Configuration.CleanCost * Configuration.TreatmentCostTrend[TreatmentCostTrendType.Cleaning, tUnit.GetYear(period) + treatment.YearOffset] * treatment.TreatedAreaOrDefault);
        } /* CalculateCost */

        public override string Name
        {
            get { return string.Empty; }
        }
    }
}
