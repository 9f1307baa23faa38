/*
 * The minimum final felling age of a treatment unit's regeneration species (total age, years):
 * ForestData stores it per before result, RelativeAge divides the stand age by it, the engine sets
 * the maturity class from it, and StandVis plans the rotation with it. The age comes from the
 * treatment model control table's Min Final Felling Ages for the species; the site index (or the
 * management site index, when the control table says so) selects no age here, because the legal
 * minimum ages by site index and region are not in the program. A species without an age in
 * the control table therefore stops with a model error that names what is missing, instead of
 * getting an invented age. The adjusted age multiplies the base age by the control table's
 * Rotation Age Adjust Factor.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public static class MinimumFinalFellingAge
    {
        public static double GetBaseMinimumFinalFellingAge(TreatmentUnit treatmentUnit)
        {
            return GetBaseMinimumFinalFellingAge(treatmentUnit,
                treatmentUnit.GetTreatmentModelControlTable(treatmentUnit.CurrentPeriod),
                treatmentUnit.GetBefore(treatmentUnit.CurrentPeriod).RegenerationSpecies);
        }

        public static double GetBaseMinimumFinalFellingAge(TreatmentUnit treatmentUnit, SpeciesGroupCode regenerationSpecies)
        {
            return GetBaseMinimumFinalFellingAge(treatmentUnit, regenerationSpecies, null, false, null);
        }

        public static double GetBaseMinimumFinalFellingAge(TreatmentUnit treatmentUnit, TreatmentModelControlTable controlTable,
            SpeciesGroupCode regenerationSpecies)
        {
            return GetBaseMinimumFinalFellingAge(treatmentUnit, regenerationSpecies, null,
                controlTable?.UseSIManagement ?? false, controlTable?.MinFinalFellingAges);
        }

        public static double GetBaseMinimumFinalFellingAge(TreatmentUnit treatmentUnit, SpeciesGroupCode regenerationSpecies,
            double? siteIndex, bool useSiteIndexManagement, SpeciesIntCollection minFinalFellingAges)
        {
            int period = treatmentUnit.CurrentPeriod;
            ForestData before = treatmentUnit.GetBefore(period);
            double setIndex = siteIndex ?? GetAdjustedSiteIndex(before.SiteIndexManagement, before.SiteIndex, useSiteIndexManagement);
            return GetBaseMinimumFinalFellingAge(treatmentUnit, regenerationSpecies, setIndex, before.SpeciesVolume,
                before.Volume, period, minFinalFellingAges).Value;
        }

        public static double? GetBaseMinimumFinalFellingAge(TreatmentUnit treatmentUnit, SpeciesGroupCode regenerationSpecies,
            double siteIndex, SpeciesCollection speciesVolume, double volume, int period, SpeciesIntCollection minFinalFellingAges)
        {
            if (minFinalFellingAges != null && minFinalFellingAges[regenerationSpecies] > 0)
                return minFinalFellingAges[regenerationSpecies];
            throw new HeurekaModelErrorException(string.Format(
                "No minimum final felling age for {0} (site index {1:0.0}) in {2}: the legal minimum ages are not available; set Min Final Felling Ages in the treatment model control table.",
                regenerationSpecies, siteIndex, treatmentUnit));
        }

        public static double GetAdjustedMinimumFinalFellingAge(TreatmentUnit treatmentUnit, TreatmentModelControlTable controlTable,
            SpeciesGroupCode? regenerationSpecies = null)
        {
            SpeciesGroupCode species = regenerationSpecies ?? treatmentUnit.GetBefore(treatmentUnit.CurrentPeriod).RegenerationSpecies;
            return CalculateAdjustedFellingAge(GetBaseMinimumFinalFellingAge(treatmentUnit, controlTable, species), controlTable);
        }

        public static double? GetAdjustedMinimumFinalFellingAge(TreatmentUnit treatmentUnit, TreatmentModelControlTable controlTable,
            SpeciesGroupCode regenerationSpecies, double siteIndex, SpeciesCollection speciesVolume, double volume, int period,
            SpeciesIntCollection minFinalFellingAges)
        {
            double? baseAge = GetBaseMinimumFinalFellingAge(treatmentUnit, regenerationSpecies, siteIndex, speciesVolume, volume,
                period, minFinalFellingAges);
            return baseAge == null ? null : CalculateAdjustedFellingAge(baseAge.Value, controlTable);
        }

        public static double CalculateAdjustedFellingAge(double minFinalFellingAge, TreatmentModelControlTable controlTable)
        {
            return controlTable == null ? minFinalFellingAge : minFinalFellingAge * controlTable.RotationAgeAdjustFactor;
        }

        /// <summary>
        /// The management site index replaces the site index only when the control table asks for it
        /// and the unit has one.
        /// </summary>
        public static double GetAdjustedSiteIndex(double? siteIndexManagement, double siteIndex, bool useSiteIndexManagement)
        {
            return useSiteIndexManagement && siteIndexManagement.HasValue ? siteIndexManagement.Value : siteIndex;
        }
    }
}
