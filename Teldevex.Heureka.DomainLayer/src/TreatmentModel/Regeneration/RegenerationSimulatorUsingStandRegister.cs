/*
 * Simulates regeneration of a treatment unit from its stand register data. SimulateRegeneration
 * takes stem counts, species, method and breeding flag from the stand object data, and builds a
 * plant list for each prediction unit with sapling or tree plots. For each such unit it sets
 * PlantAliases and calls AddSaplingsAndTreatments, collecting the activation periods that are
 * passed to the regeneration adjuster. SimulateRegenerationFromSpecification does the same for one
 * prediction unit from a given specification. The protected virtual getters read the stand object
 * data that SimulateRegeneration stores, so they depend on that call having run first.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using System.Collections.Generic;
using System;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    public class RegenerationSimulatorUsingStandRegister : RegenerationSimulatorUsingHeightModel
    {
        /// <summary>
        /// Set at the start of SimulateRegeneration and read by the virtual getters;
        /// SimulateRegenerationFromSpecification does not set it.
        /// </summary>
        private StandObjectData _so;
        private SiteData _siteData;
        public RegenerationSimulatorUsingStandRegister(Production production) : base(production)
        { }

        public RegenerationSimulatorUsingStandRegister(TreatmentModelControlTable trmtModConfig,
            Production production, ProductionModelControlTable prodModConfig)
            : base(trmtModConfig, production, prodModConfig) { }

        public override void SimulateRegeneration(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit treatmentUnit, RegenerationSpecification specification,
            double meanHeightMainSpecies, IList<double> yearsToStartPeriod)
        {
            _siteData = treatmentUnit.SiteData;
            _so = treatmentUnit.StandObjectData;
            this.YearsToStartPeriod = yearsToStartPeriod;

            // Returns before anything is booked, but after the fields and YearsToStartPeriod have
            // been assigned.
            if (treatmentUnit.PredictionUnits.Count == 0) return;

            var activationPeriodDict = new Dictionary<Guid, int>();

            SpeciesDict stemsPerSpecies = GetStemsPerSpecies();
            // The plant count is the register's total stem count, rounded to an int by
            // Convert.ToInt32.
            NoOfPlants = Convert.ToInt32(stemsPerSpecies.GetTotal());
            SpeciesToPlant = GetRegenerationSpecies(stemsPerSpecies);
            Specification = specification;

            // A missing initial age becomes 0.
            var age = _siteData.InitialAgeTotal ?? 0;
            var regenMethod = GetRegenerationMethod();


            RegenerationTreatmentType = RegenerationMethodsConverter.GetTreatmentType(regenMethod);
            RegenerationType = RegenerationMethodsConverter.GetRegenerationType(SpeciesToPlant, regenMethod);

            var soilMoist = _siteData.SoilMoistCode;
            var vegType = _siteData.VegetationTypeCode;
            var siteIndex = _siteData.SiteIndex;

            var plantLists = new Dictionary<PredictionUnit, List<TreeAlias>>();
            for(int i= 0; i< treatmentUnit.PredictionUnits.Count; i++)
            {
                PredictionUnit pu = treatmentUnit.PredictionUnits[i];

                // Units without a sapling or tree plot type get no plant list, so no saplings or
                // treatments are added for them below.
                if (pu.Before.PlotType.HasFlag(PlotTypes.Saplings) ||
                    pu.Before.PlotType.HasFlag(PlotTypes.Trees))
                {
                    SpeciesGroupDict<TreeOrigin?> originForEachSpecies =
    GetTreeOriginForEachSpecies(RegenerationType, SpeciesToPlant);
                    List<TreeAlias> trees = GetPlantList(pu.ProductivePlotArea, stemsPerSpecies, originForEachSpecies, regenMethod, SpeciesToPlant, siteIndex, Configuration.HeightTargetRegenerationModels[RegenerationType],
                        soilMoist, vegType, null, null, null, null);
                    plantLists.Add(pu, trees);
                }
            }

            // Breeding settings from the specification are kept, but their UseBreeding flag is
            // overwritten by the register value. With no specification or no breeding settings,
            // new settings are built from that flag.
            var breedingSettings = specification?.Breeding;
            var regenBreeded = GetRegenerationBreeded();

            if (breedingSettings == null)
                breedingSettings = new BreedingSettings(regenBreeded);
            else
                breedingSettings.UseBreeding = regenBreeded;

            // PlantAliases is shared state read by AddSaplingsAndTreatments, so it must be set to
            // this unit's list just before each call.
            foreach (PredictionUnit fireOrigpu in plantLists.Keys)
            {
                PlantAliases = plantLists[fireOrigpu];

                PredictionUnit pu;
                    pu = fireOrigpu;
                    RegenerationSimulatorBase.RegenerationTreatment treatmentAndPU = this.AddSaplingsAndTreatments(pu, breedingSettings, meanHeightMainSpecies, age);
                // Dictionary.Add throws if two units share the same original prediction unit guid.
                activationPeriodDict.Add(fireOrigpu.OriginalPredictionUnitGuid, treatmentAndPU.ActivationPeriod);
            }

            // The breeding settings are attached to the regeneration treatment found on the unit,
            // if there is one.
            Treatment regenerationTreatment = treatmentUnit.Treatments.FindTreatment(TreatmentType.Planting | TreatmentType.NaturalRegeneration |
                TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration);
            if (regenerationTreatment != null)
            {
                regenerationTreatment.RegenerationDetails.BreedingSettings = breedingSettings;
            }
            RegenerationSimulatorBase.AddAdjuster(treatmentUnit, activationPeriodDict);
        }

        /// <summary>
        /// Uses a stem dictionary holding only the specification's species and plant count, plus
        /// the unit's site data and its current sapling mean height and age. A null
        /// yearsToStartPeriod becomes an empty array, and no breeding settings are passed.
        /// </summary>
        public void SimulateRegenerationFromSpecification(PredictionUnit p, RegenerationSpecification specification, RegenerationType regType,
            IList<double> yearsToStartPeriod)
        {
            this.Specification = specification;
            this.YearsToStartPeriod = yearsToStartPeriod ?? new double[0];
            var origins = GetTreeOriginForEachSpecies(regType, specification.SpeciesToPlant);
            SpeciesDict spec = new SpeciesDict();
            spec[specification.SpeciesToPlant.GetSpeciesCode()] = specification.NoOfPlants;
            var siteData = p.SiteData;
            var meanHeight = p.Trees.Before.MeanHeightArithmeticSaplings;
            var meanAge = p.Trees.Before.MeanAgeMainSaplings;
            List<TreeAlias> list = GetPlantList(p.ProductivePlotArea, spec, origins,
                specification.RegenerationMethod, specification.SpeciesToPlant, siteData.SiteIndex,
                Configuration.HeightTargetRegenerationModels[regType],
                siteData.SoilMoistCode, siteData.VegetationTypeCode, null, null, null, null);

            this.PlantAliases = list;
            this.AddSaplingsAndTreatments(p,null,meanHeight, meanAge);
        }

        /// <summary>
        /// Steps the age forward from the register age, recomputing the mean height each time,
        /// until the height reaches 1.8. The first step uses the first YearsToStartPeriod entry if
        /// it is positive; later steps are five years. For example, age 10 with a first entry of 3
        /// tries 13, 18, 23 and so on. A height already at 1.8 or more is returned unchanged, and
        /// stepping past age 50 throws.
        /// </summary>
        private double getMeanHeightOfMainSpeciesAtActivationPeriod(double meanHeightMainSpecies, double meanAgeFromRegister, SpeciesGroupCode regenerationSpecies, double siPine, double siSpruce)
        {
            double ageStep = this.YearsToStartPeriod != null && this.YearsToStartPeriod.Count > 0 ? this.YearsToStartPeriod[0] : 0;
            double age = meanAgeFromRegister;
            while (meanHeightMainSpecies < 1.8)
            {
                age += ageStep > 0 && age <= meanAgeFromRegister + double.Epsilon ? ageStep : 5;
                meanHeightMainSpecies = StandObjectCalculator.CalculateMeanHeight(regenerationSpecies, age,
                    siPine, siSpruce);
                if (age > 50)
                    throw new HeurekaModelErrorException(
                        $"Cannot calculate mean height for Species:{regenerationSpecies}, SIPine:{siPine}, SISpruce{siSpruce}");
            }

            return meanHeightMainSpecies;
        }

        protected virtual SpeciesDict GetStemsPerSpecies()
        {
            return StandObjectCalculator.GetStemsPerSpecies(this._so);
        }

        protected virtual SpeciesGroupCode GetRegenerationSpecies(SpeciesDict stemsPerSpecies)
        {
            return StandObjectCalculator.GetRegenerationSpeciesFromSpeciesCode(this._so, Configuration.ConiferCriteria, stemsPerSpecies);
        }

        /// <summary>
        /// When the register has no regeneration method, planting is assumed.
        /// </summary>
        protected virtual RegenerationMethodCode GetRegenerationMethod()
        {
            if (!this._so.RegenerationMethod.HasValue)
                return RegenerationMethodCode.Planting;
            return this._so.RegenerationMethod.Value;
        }

        protected virtual bool GetRegenerationBreeded()
        {
            return this._so.RegenerationBreeded;
        }

    }
}
