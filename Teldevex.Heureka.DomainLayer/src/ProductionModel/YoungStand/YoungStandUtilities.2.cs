using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand {

    public class YoungStandUtilities {
        private readonly TreatmentUnit _treatmentUnit;
        private readonly SpeciesGroupCode _speciesToPlant;
        double _siteIndexPine;
        double _siteIndexSpruce;

        /// <summary>
        /// Step A3 + A4
        /// </summary>
        public YoungStandUtilities(TreatmentUnit treatmentUnit, SpeciesGroupCode speciesToPlant, double? siteIndexPine, double? siteIndexSpruce) {
            _treatmentUnit = treatmentUnit;
            // A null argument falls back to the stand's site index before treatment.
            _siteIndexPine = siteIndexPine ?? treatmentUnit.Before.SiteIndexPine;
            _siteIndexSpruce = siteIndexSpruce ?? treatmentUnit.Before.SiteIndexSpruce;
            _speciesToPlant = speciesToPlant;
        }

        /// <summary>
        /// Step A4
        /// </summary>
        /// <param name="regenerationYear">Age in startt of current period</param>
        /// <param name="meanAgeMainSpecies">Target mean age of main species</param>
        /// <param name="meanAgeFromInputData">From xml-file</param>
        public ActivationYoungStand AdjustAgeToPeriodTimePoint(
            int currentPeriod,
            double regenerationYear,
            double meanAgeMainSpecies,
            double plantAge,
            double? meanAgeFromInputData,
            IList<double> yearsToStartPeriod) {
            // The remaining age gap is floored at zero before the plant age and regeneration year
            // are applied, and the total is floored at zero again, so activation is never in the
            // past.
            double nbYearsToActivation = Math.Max(0, Math.Max(0, meanAgeMainSpecies - (meanAgeFromInputData ?? 0)) - plantAge + regenerationYear);

            // 1. Find exact treatment year
            double treatmentYear = PeriodHandler.GetPeriodRange(currentPeriod).TreatmentYear;

            // 3. Find the closest period to this "time point" - the treatment is then performed at the beginning of that period
            int activationPeriod;
            // nbYearsDiff is the snapped period year minus the target year; it is negative when
            // the nearest period comes earlier than the target.
            double nbYearsDiff = getClosestPeriodYear(treatmentYear + nbYearsToActivation, out activationPeriod) - treatmentYear - nbYearsToActivation;

            // Age and delay are shifted by the same difference so that they stay consistent with
            // the snapped activation period.
            meanAgeMainSpecies += nbYearsDiff;
            nbYearsToActivation += nbYearsDiff;

            // The mean height is passed as -1 and is not derived here.
            return new ActivationYoungStand(activationPeriod, -1, meanAgeMainSpecies, plantAge, nbYearsToActivation);
        }

        /// <summary>
        /// Find closest period to target year, and return actual year for that target period, and the period index.
        /// </summary>
        double getClosestPeriodYear(double targetYear, out int activationPeriod) {
            var timePoint = PeriodHandler.GetPeriodClosestToTreatmentYear(targetYear);
            activationPeriod = timePoint.Period;
            return timePoint.TreatmentYear;
        }


        /// <summary>
        /// Choise based regeneration method
        /// </summary>
        public static RegenerationType GetRegenerationType(SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod) {
            if (regenerationMethod == RegenerationMethodCode.Planting) {
                if (speciesToPlant == SpeciesGroupCode.Pine || speciesToPlant == SpeciesGroupCode.Larch)
                    return RegenerationType.PinePlantation;
                if (speciesToPlant == SpeciesGroupCode.Contorta)
                    return RegenerationType.ContortaPlantation;
                if (speciesToPlant == SpeciesGroupCode.Spruce)
                    return RegenerationType.SprucePlantation;
                return RegenerationType.DeciduousPlantation;
            }
            if (regenerationMethod == RegenerationMethodCode.Sowing)
                return RegenerationType.Sown;
            if (regenerationMethod == RegenerationMethodCode.Extensive)
                return RegenerationType.Extensive;
            return RegenerationType.NaturalRegeneration;
        }

        /// <summary>
        /// Extensive regeneration maps to NaturalRegeneration here, while GetRegenerationType keeps
        /// it as its own type.
        /// </summary>
        public static TreatmentType GetTreatmentType(RegenerationMethodCode regenerationMethod) {
            if (regenerationMethod == RegenerationMethodCode.Planting)
                return TreatmentType.Planting;
            if (regenerationMethod == RegenerationMethodCode.Sowing)
                return TreatmentType.Sowing;
            return TreatmentType.NaturalRegeneration;
        }
    }

    /// <summary>
    /// Activation and corresponding growth intitiation
    /// </summary>
    public class ActivationYoungStand {
        double _plantAge;
        double _nbYearsToActivation;          
        int _activationPeriod;
        double _meanHeightMainSpecies;
        double _meanAgeMainSpecies;

        public ActivationYoungStand(int activationPeriod, double meanHeight, double age, double plantAge, double nbYearsToActivation) {
            _activationPeriod = activationPeriod;
            _meanHeightMainSpecies = meanHeight;
            _meanAgeMainSpecies = age;
            _plantAge = plantAge;
            _nbYearsToActivation = nbYearsToActivation;
        }

        public int ActivationPeriod {
            get { return _activationPeriod; }
            set { _activationPeriod = value; }
        }

        public double MeanHeightMainSpecies {
            get { return _meanHeightMainSpecies; }
        }

        /// <summary>
        /// Mean age of main species after delay
        /// </summary>
        public double MeanAgeMainSpecies {
            get { return _meanAgeMainSpecies; }
            set { _meanAgeMainSpecies = value; }
        }

        /// <summary>
        /// The period when the growth comes to a different stage, i,e after cutting (YEARSPASSED)
        /// </summary>
        public double YearsAfterPlantation {
            // This is the mean age minus the plant age, so it shifts whenever MeanAgeMainSpecies
            // is set or postponed.
            get { return _meanAgeMainSpecies - _plantAge; }
        }

        public double NbYearsToActivation {
            get { return _nbYearsToActivation; }
        }

        /// <summary>
        /// If target age is passed or corresponding time point gets in conflict with removal of ground vegetation
        /// </summary>
        public void PostPone5years() {
            _activationPeriod++;
            _nbYearsToActivation += 5;
            _meanAgeMainSpecies += 5;
        }
    }
}
