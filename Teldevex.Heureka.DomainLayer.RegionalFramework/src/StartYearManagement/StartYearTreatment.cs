/*
 * Represents one planned treatment in a start-year treatment unit, built either from a
 * StartYearDataSet row or from a treatment-model Treatment. The row constructor maps nullable
 * columns to nullable properties and gathers per-reference-unit plot ids from child rows. The
 * other constructor fills only the detail fields whose flag is set in the treatment type and whose
 * details object is present, leaving the rest null or false.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement.DB;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement {
    public class StartYearTreatment {
        public int TreatmentNo { get; private set; }
        public TreatmentType Treatment { get; private set; }
        public int Period { get; private set; }
        public double Year { get; private set; }
        public double? ThinningIntensity { get; private set; }
        public bool EnforcedTreatment { get; set; }
        public bool IntensiveFertilization { get; set; }
        public int? NoOfPlants { get; set; }
        public RegenerationMethodCode? RegenerationMethod { get; set; }
        public SpeciesGroupCode? SpeciesToPlant { get; set; }
        public SoilPreparationTreatmentCode? SoilPreparationMethod { get; set; }
        public Dictionary<Guid, int> PlotId { get; private set; } // Key: ReferenceUnit Guid, Value: plot id
        public StartYearTreatment(StartYearDataSet.StartYearTreatmentRow datarow) {
            TreatmentNo = datarow.TreatmentNo;
            // The stored integer is cast directly to the flags enum without checking it.
            Treatment = (TreatmentType)datarow.TreatmentType;
            Year = datarow.Year;
            Period = datarow.Period;

            // Each nullable column is tested with its Is...Null method first, because reading a
            // null column from a typed row throws.
            ThinningIntensity = datarow.IsThinningIntensityNull() ? new double?() : datarow.ThinningIntensity;

            EnforcedTreatment = datarow.EnforcedTreatment;
            IntensiveFertilization = datarow.IntensiveFertilization;

            NoOfPlants = datarow.IsNoOfPlantsNull() ? new int?() : datarow.NoOfPlants;
            RegenerationMethod = datarow.IsRegenerationMethodNull() ? new RegenerationMethodCode?() : (RegenerationMethodCode)datarow.RegenerationMethod;
            SpeciesToPlant = datarow.IsSpeciesToPlantNull() ? new SpeciesGroupCode?() : (SpeciesGroupCode)datarow.SpeciesToPlant;
            SoilPreparationMethod = datarow.IsSoilPreparationMethodNull() ? new SoilPreparationTreatmentCode?() : (SoilPreparationTreatmentCode)datarow.SoilPreparationMethod;
            var referenceTreatmentUnitRows = datarow.GetStartYearReferenceUnitTreatmentRows();
            // PlotId stays null when there are no reference-unit rows, so callers treat null as
            // meaning no plots.
            if(referenceTreatmentUnitRows.Length > 0) {
                PlotId = new Dictionary<Guid, int>();
            }
            foreach (StartYearDataSet.StartYearReferenceUnitTreatmentRow plot in referenceTreatmentUnitRows) {
                // Adding the same reference-unit Guid twice throws ArgumentException.
                PlotId.Add(plot.ReferenceUnitGuid, plot.PlotId);
            }
        }

        /// <summary>
        /// Year comes from the treatment's YearOffset, while Period is passed in separately.
        /// </summary>
        public StartYearTreatment(int treatmentNo, int period, Treatment treatment, Dictionary<Guid, int> plotId, SoilPreparationTreatmentCode soilPreparationMethod = SoilPreparationTreatmentCode.None) {
            TreatmentNo = treatmentNo;
            Period = period;
            Year = treatment.YearOffset;
            Treatment = treatment.TreatmentType;
            EnforcedTreatment = treatment.Enforced;

            // This is a bitwise flag test. For example, Thinning|Planting passes because the
            // Planting bit is set, and the thinning block below also runs for it.
            if ((treatment.TreatmentType & ((TreatmentType.Planting | TreatmentType.Sowing) | TreatmentType.Cleaning | TreatmentType.NaturalRegeneration)) > 0
                && treatment.RegenerationDetails != null) {
                NoOfPlants = treatment.RegenerationDetails.NumberOfSaplings;
                RegenerationMethod = RegenerationMethodsConverter.GetRegenerationMethod(treatment.RegenerationDetails.RegenerationType);
                SpeciesToPlant = RegenerationMethodsConverter.GetRegenerationSpecies(treatment.RegenerationDetails.RegenerationType, treatment.RegenerationDetails.SpeciesGroup);
                // The soil-preparation method and plot ids are set only for regeneration
                // treatments; otherwise SoilPreparationMethod stays null even though the parameter
                // defaults to None.
                SoilPreparationMethod = soilPreparationMethod;
                // An empty dictionary is normalized to null, which matches the row constructor's
                // null for no plots.
                PlotId = (plotId == null || plotId.Count == 0) ? null : plotId;
            }

            if ((treatment.TreatmentType & TreatmentType.Thinning) > 0 && treatment.CuttingDetails != null) {
                // ThinningIntensity remains null unless the Thinning flag is set and cutting
                // details are present.
                ThinningIntensity = treatment.CuttingDetails.ThinningIntensity;
            }

            if ((treatment.TreatmentType & TreatmentType.Fertilization) > 0 && treatment.FertilizationDetails != null) {
                // IntensiveFertilization is left false when the Fertilization flag or its details
                // are missing.
                IntensiveFertilization = treatment.FertilizationDetails.Intensive;
            }
        }
    }
}
