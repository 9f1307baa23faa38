using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.Treatment;
using static Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling
{
    public class FinalFellingSeedTrees {

        /// <summary>
        /// Performs a final felling that leaves seed trees
        /// </summary>
        /// <param name="tUnit">The treatment unit to consider</param>
        /// <param name="configuration">The treatment model configuration</param>
        /// <param name="finalFellingTreatment">The final felling treatment</param>
        /// <param name="retention">The retention to leave</param>
        /// <param name="removalPeriod">Period index in which the seedtrees are to be removed, if known</param>
        /// <returns>True, if the treatment was performed, otherwise false</returns>
        public static bool DoFinalFellingSeedTrees(TreatmentUnit tUnit, TreatmentModelControlTable configuration, Treatment finalFellingTreatment, TreeRetention retention, int? removalPeriod = null) {
            // The retained species is either the dominant species or the one configured in the
            // retention rule. The intensity is the share of that species' basal area to fell.
            var hts = new HuginThinningSimulator(configuration);
            var retainedSpecies = getRetainedSpecies(tUnit, retention);
            var retainIntensity = getIntensity(tUnit, retention, retainedSpecies);
            var result = hts.SeedTreeFinalFelling(tUnit, finalFellingTreatment.CuttingDetails.MinDiameter, retainIntensity, finalFellingTreatment, retainedSpecies);
            if (result) {
                // Absolute year of seed tree removal, e.g. unit year 2020, felling offset 2 and
                // removal time 10 give 2032. The year is used only when no removal period is
                // given.
                var treatmentYear = tUnit.Year + finalFellingTreatment.YearOffset + retention.RemovalTime;
                // Removal is scheduled only when the felling was carried out.
                OverstoreyRemover.ConfigureRemovalSeedTrees(tUnit, removalPeriod, treatmentYear, finalFellingTreatment);
            }
            return result;
        }

        private static double getIntensity(TreatmentUnit treatmentUnit, TreeRetention retention, SpeciesGroupCode retainedSpecies) {
            var retainedBasalArea = getRetainedBasalArea(treatmentUnit, retention, retainedSpecies);
            var totalSpeciesBa = treatmentUnit.Before.SpeciesBasalArea[retainedSpecies];
            // A species with no basal area gives intensity 0, which avoids dividing by zero.
            return totalSpeciesBa < double.Epsilon ? 0: (totalSpeciesBa - retainedBasalArea) / totalSpeciesBa;
        }

        public static bool IsFinalFellingApplicable(TreatmentUnit treatmentUnit, TreeRetention retention) {
            // Uses the same species choice as the felling, so the check and the felling refer to
            // the same basal area.
            return treatmentUnit.Before.SpeciesBasalArea[getRetainedSpecies(treatmentUnit, retention)] >= retention.MinimumRetainedBasalArea;
        }

        private static SpeciesGroupCode getRetainedSpecies(TreatmentUnit treatmentUnit, TreeRetention retention) {
            return retention.RetainDominantSpecies ? treatmentUnit.Before.DominantSpecies: retention.RetainedSpecies;
        }

        /// <summary>
        /// Calculates the basal area to retain
        /// </summary>
        /// <param name="treatmentUnit">The treatment unit</param>
        /// <param name="retention">The current retention rule</param>
        /// <param name="retainedSpecies">The species to retain</param>
        /// <returns>The resulting basal area to retain</returns>
        private static double getRetainedBasalArea(TreatmentUnit treatmentUnit, TreeRetention retention, SpeciesGroupCode retainedSpecies) {
            // E.g. mean height 20 with ratio 0.2 retains 4. With a species basal area of 16, that
            // gives intensity (16 - 4) / 16 = 0.75.
            return treatmentUnit.Before.MeanHeightExclOverstorey * retention.BasalAreaToHgvRatio;
        }

        public object Clone() {
            return MemberwiseClone();
        }
    }
}
