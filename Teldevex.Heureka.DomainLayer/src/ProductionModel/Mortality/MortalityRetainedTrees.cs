using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    /// <summary>
    /// Retrieves mortality curves for retained trees during years 1-5 and 6-10
    /// after a final felling with seed trees.
    /// </summary>
    public class MortalityRetainedTrees : IMortalityRetainedTrees
    {
        private readonly ProductionModelControlTable _table;

        public MortalityRetainedTrees(ProductionModelControlTable table)
        {
            _table = table;
        }

        #region IMortalityRetainedTrees Members

        /// <summary>
        /// Gets the actual retention mortality values (for years 1-5 and 6-10 after final felling)
        /// directly from the ProdModelControlTable.
        /// </summary>
        /// <param name="pUnit">Prediction unit</param>
        /// <returns>A species collection of mortality percentages, or null if not within 10 years since final felling.</returns>
        public SpeciesCollection GetRetainedTreeMortality(PredictionUnit pUnit)
        {
            // A value of -1 means no final felling is recorded; otherwise the value is used as a
            // period offset back from the current period.
            int finalFelling = pUnit.PreviousTreatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
            // Has final felling happened in this unit?
            if (finalFelling > -1)
            {
                TreatmentUnit tu = pUnit.TreatmentUnit;
                int prevPer = tu.CurrentPeriod - finalFelling;
                // Starts from the year of that period and then adds the felling's offset within
                // the period.
                double prevYear = tu.GetYear(prevPer);
                foreach (Treatment t in pUnit.PreviousTreatments[prevPer])
                {
                    // Only the first final-felling treatment in that period sets the offset.
                    if ((t.TreatmentType & (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees)) > 0)
                    {
                        prevYear += t.YearOffset;
                        break;
                    }
                }

                // Elapsed years: for example, current year 2030 minus a felling year of 2023.5
                // gives 6.5, which selects the year 6–10 curve.
                double years = tu.Year - prevYear;
                // Yes, has happened, has it been less than 10 years since final felling?
                if (years < 10)
                {
                    // Yes, true - use retained trees mortality (for years 1-5 and 6-10 after final felling)
                    return years < 5 ? _table.MortalityRetainedTreesYear1_5.SpeciesCollection : _table.MortalityRetainedTreesYear6_10.SpeciesCollection;
                }
            }

            // Null means retained-tree mortality does not apply, either because there was no
            // felling or because 10 or more years have passed.
            return null;
        }

        #endregion

    }
}
