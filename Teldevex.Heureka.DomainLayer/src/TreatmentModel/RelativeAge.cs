/*
 * Computes a stand's relative age, which is its age divided by 1.10 times the minimum
 * final-felling age. Every overload ends in the six-argument one. The shorter ones default the
 * period to the unit's current period, the stand age to the before-treatment mean total age
 * excluding overstorey, and the minimum age and regeneration species to that period's
 * before-treatment data. Example: a minimum of 80 gives ageMaxMAI 88, and a stand age of 66 then
 * gives 0.75.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public static class RelativeAge
    {
        public static double GetRelativeAge(TreatmentUnit t, int period)
        {
            double standAge = t.GetBefore(period).MeanAgeTotalExclOverstorey;
            double unneededAge;
            return GetRelativeAge(t, period, standAge, out unneededAge);
        }
        public static double GetRelativeAge(TreatmentUnit t)
        {
            double unneededAge;
            return GetRelativeAge(t, out unneededAge);
        }
        public static double GetRelativeAge(TreatmentUnit t, out double ageMaxMAI)
        {
            double standAge = t.Before.MeanAgeTotalExclOverstorey;
            return GetRelativeAge(t, standAge, out ageMaxMAI);
        }
        public static double GetRelativeAge(TreatmentUnit t, double standAge, out double ageMaxMAI)
        {
            return GetRelativeAge(t, t.CurrentPeriod, standAge, out ageMaxMAI);
        }
        public static double GetRelativeAge(TreatmentUnit t, int period, double standAge, out double ageMaxMAI)
        {
            ForestData fd = t.GetBefore(period);
            // MinFinalFellingAgeNoAdjustment may be null; the minimum is then worked out below
            // from the regeneration species.
            return GetRelativeAge(t, period, standAge, fd.MinFinalFellingAgeNoAdjustment, fd.RegenerationSpecies, out ageMaxMAI);
        }
        public static double GetRelativeAge(TreatmentUnit t, int period, double standAge, double? minFinalFellingAge, SpeciesGroupCode regenerationSpecies, out double ageMaxMAI)
        {            
            double min;
            // An explicit minimum is used first. Otherwise the unit's treatment-model control
            // table is used, and without a control category the base calculation runs with no
            // table.
            if (minFinalFellingAge.HasValue)
            {
                min = minFinalFellingAge.Value;
            }
            else if (t.TreatmentControlCategory != null)
            {
                TreatmentModelControlTable controlTable = t.TreatmentControlCategory.GetControlTable<TreatmentModelControlTable>();
                //definiera min ålder
                min = MinimumFinalFellingAge.GetBaseMinimumFinalFellingAge(t, controlTable, regenerationSpecies);
            }
            else
            {
                min = MinimumFinalFellingAge.GetBaseMinimumFinalFellingAge(t, regenerationSpecies, null, false, null);
            }
            //definiera max ålder
            ageMaxMAI = min * 1.10;
            return standAge / ageMaxMAI;
        }
    }
}
