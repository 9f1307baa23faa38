using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    /// <summary>
    /// Purpose: to set mortalities for trees depending on motive for renatural felling
    /// </summary>
    public class MortalityNatureConservation
    {
        /// <summary>
        /// The additional mortality rates for each interval are read from this table.
        /// </summary>
        ProductionModelControlTable _configuration;

        public MortalityNatureConservation(ProductionModelControlTable config)
        {
            _configuration = config;
        }

        /// <summary>
        /// Purpose: sets and controls mortality in stands with FF=aF from now on for 10 years
        /// World: stem mortality
        /// Actions: Adds the additional mortality to the tree parameter (input)
        /// </summary>
        public void AssignAdditionalMortality(Tree t, double yearsFFApplicable)
        {
            // Outside roughly 0 to 10 years the tree's mortality is left unchanged.
            if (yearsFFApplicable < -0.1 || yearsFFApplicable > 9.99)
                return;

            // Below 4.99 years the year 1–5 rate applies; otherwise the year 6–10 rate applies.
            double additionalMortality = yearsFFApplicable < 4.99 ? _configuration.AdditionalMortalityYear1_5 : _configuration.AdditionalMortalityYear6_10;
            if (additionalMortality > 0.0)
                t.Mortality = (float)HMath.CombinedProbability(new double[] { t.Mortality, additionalMortality });

        }

        /// <summary>
        /// Purpose: to set a morality percentage for trees in stands out of target status (that are partial set-asides)
        /// </summary>
        public void AssignMortalityForExposedTrees(Tree t, int yearsSinceTreatment)
        {
            // Ten or more years after treatment, the existing mortality is kept.
            if (yearsSinceTreatment >= 10) return;

            double mort = yearsSinceTreatment < 5 ? _configuration.MortalityInPartialSetAsides1_5 : _configuration.MortalityInPartialSetAsides6_10;
            // Overwrites any mortality already set on the tree instead of combining with it.
            t.Mortality = (float)mort;
        }
    }
}
