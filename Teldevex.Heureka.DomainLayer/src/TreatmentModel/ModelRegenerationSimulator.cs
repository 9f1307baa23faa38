/*
 * Turns regeneration models into sapling lists and attaches them as saplings to prediction units,
 * with planting and soil preparation scheduled where it applies. The public GetPlantList overloads
 * set the regeneration type, build a ModelRegenerationTree and pass it to createSaplingList. That
 * method gives each species with a positive tree count a Weibull height distribution in
 * createSaplingsForSpecies. The two Simulate methods and the makeTreeList override all end in
 * assignSaplings, which creates Tree saplings, asks the production model for age, diameter and
 * volume, and then schedules planting unless the run is in Layer mode. The _simulationType field
 * is shared state and must be set before assignSaplings runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.Import;
using log4net;
using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Configuration, ProductionModel, SpeciesToPlant, NoOfPlants, RegenerationType,
    /// YearsToStartPeriod and the planting helpers used below are inherited members, not declared
    /// here.
    /// </summary>
    public class ModelRegenerationSimulator : RegenerationSimulatorBase
    {
        #region Private fields
        /// <summary>
        /// Synthetic uses ModelRegenerationSynthetic and Layer uses the stand's tree layers;
        /// getModelType only yields these two, while Tree is set only by the Simulate methods.
        /// </summary>
        private enum ModelRegenerationType { Synthetic, Tree, Layer }
        /// <summary>
        /// Read by assignSaplings, where only the Layer value changes behaviour: it skips
        /// InterpolateNewTrees and returns plant key 0.
        /// </summary>
        private ModelRegenerationType _simulationType;
        /// <summary>
        /// True gives one alias per Weibull class midpoint; false draws one random height per tree;
        /// the flag is also handed to every regeneration model.
        /// </summary>
        private readonly bool _deterministic;
        /// <summary>
        /// Seeded by the parameterless Random constructor, so stochastic heights and breeding draws
        /// can differ between runs; one instance is shared by all methods.
        /// </summary>
        private readonly Random _random;
        #endregion

        #region For testing!
        /// <summary>
        /// Set only by the test constructor; when _test is true, makeTreeList builds the synthetic
        /// model from these values and copies its parameters into the internal properties below.
        /// </summary>
        private readonly double _siteIndexTest;
        private readonly double _qTest;
        private RegenerationType _regenerationTypeTest;
        private readonly int _udimTest;
        private readonly bool _test;
        #endregion

        #region Internal Properties

        /// <summary>
        /// These properties are filled only in the test branch of makeTreeList; otherwise the
        /// doubles stay 0 and the collections stay null.
        /// </summary>
        internal double StemTotal { get; private set; }
        internal double ProportionOfConifer { get; private set; }
        internal double ProportionOfDeciduous { get; private set; }
        internal SpeciesCollection StemsPerSpecies { get; private set; }
        internal Dictionary<SpeciesGroupCode, double> ScaleParameters { get; private set; }
        internal Dictionary<SpeciesGroupCode, double> ShapeParameters { get; private set; }
        internal Dictionary<SpeciesGroupCode, double> HeightVariations { get; private set; }
        internal Dictionary<SpeciesGroupCode, double> SecondaryMeanHeights { get; private set; }

        /// <summary>
        /// Set by InitCommonVariables from the specification and read by makeTreeList to decide
        /// whether period-0 tree layers may drive regeneration.
        /// </summary>
        public bool UseTreeLayerInfo { get; private set; }
        #endregion
        #region Constructor

        #region 'Constructors for test purposes'
        /// <summary>
        /// Only the deterministic flag is taken from the production control table; the table is not
        /// kept.
        /// </summary>
        public ModelRegenerationSimulator(TreatmentModelControlTable configuration, Production production, ProductionModelControlTable productionModelControlTable)
            : base(configuration, production)
        {
            this._deterministic = productionModelControlTable.DeterministicSimulation;
            this._random = new Random();
        }

        /// <summary>
        /// Chains to the first constructor, so _deterministic and _random are set before the test
        /// values.
        /// </summary>
        public ModelRegenerationSimulator(TreatmentModelControlTable configuration, Production production, ProductionModelControlTable productionModelControlTable, double q, double siteIndex, int udim,  RegenerationType regenerationType)
            : this(configuration, production, productionModelControlTable)
        {
            _test = true;
            _qTest = q;
            _siteIndexTest = siteIndex;
            _udimTest = udim;
            _regenerationTypeTest = regenerationType;
        }

        #endregion
        #endregion

        #region Metods that create plant list.
        //By giving plotArea and the total stems and the actual proportion of trees created from layer...
        /// <summary>
        /// This metod creates a plantlist by using the information set in the second parameter
        /// </summary>
        /// <param name="plotArea">Hectar</param>
        /// <param name="stemsPerSpecies">Number of stems per species in one hectar</param>
        /// <param name="regenerationMetod">kod med metod för föryngringen (Små. Större)</param>
        /// <param name="regenerationSpecies">Species that should be regenerated</param>
        /// <param name="siteIndex">The site index for the species that should be regenerated</param>
        /// <param name="meanHeightMainSpecies">The mean height for the species that should be regenerated</param>
        /// <param name="soilMoistCode"></param>
        /// <param name="vegetationTypeCode"></param>
        /// <param name="maxNumberOfTypeTrees"></param>
        /// <returns>A list containing all the suggested regenerated trees</returns>
        public List<TreeAlias> GetPlantList(double plotArea, SpeciesCollection stemsPerSpecies, RegenerationMethodCode regenerationMetod, SpeciesGroupCode regenerationSpecies, double siteIndex,
                                             double meanHeightMainSpecies, SoilMoistureType soilMoistCode, VegetationType vegetationTypeCode, int maxNumberOfTypeTrees = 10)
        {
            // Delegates to the full overload with an empty collection of secondary-species mean
            // heights.
            return GetPlantList(plotArea, stemsPerSpecies, regenerationMetod, regenerationSpecies, siteIndex, meanHeightMainSpecies, soilMoistCode, vegetationTypeCode, new SpeciesCollection(), maxNumberOfTypeTrees);
        }

        /// <summary>
        /// This metod creates a plantlist by using the information set in the second parameter
        /// </summary>
        /// <param name="plotArea">Hectar</param>
        /// <param name="stemsPerSpecies">Number of stems per species in one hectar</param>
        /// <param name="regenerationMetod">kod med metod för föryngringen (Små. Större)</param>
        /// <param name="regenerationSpecies">Species that should be regenerated</param>
        /// <param name="siteIndex">The site index for the species that should be regenerated</param>
        /// <param name="meanHeightMainSpecies">The mean height for the species that should be regenerated</param>
        /// <param name="soilMoistCode"></param>
        /// <param name="vegetationTypeCode"></param>
        /// <param name="maxNumberOfTypeTrees"></param>
        /// <returns>A list containing all the suggested regenerated trees</returns>
        public List<TreeAlias> GetPlantList(double plotArea, SpeciesCollection stemsPerSpecies, RegenerationMethodCode regenerationMetod, SpeciesGroupCode regenerationSpecies, double siteIndex, 
                                            double meanHeightMainSpecies, SoilMoistureType soilMoistCode, VegetationType vegetationTypeCode, SpeciesCollection meanHeightsSecondarySpecies, int maxNumberOfTypeTrees = 10)
        {
            // RegenerationType is an inherited property, so this call changes it for later
            // makeTreeList runs, which use it as the key for the height targets.
            RegenerationType = getRegenerationType(regenerationSpecies, regenerationMetod);

            var regenerationModel = new ModelRegenerationTree(_deterministic, meanHeightMainSpecies, regenerationSpecies, regenerationMetod, RegenerationType, stemsPerSpecies, 
                                                                meanHeightsSecondarySpecies, vegetationTypeCode, soilMoistCode, siteIndex);

            // maxNumberOfTypeTrees limits the number of Weibull classes, and so aliases per
            // species, in deterministic mode only.
            return createSaplingList(regenerationModel, plotArea, maxNumberOfTypeTrees);
        }

        /// <summary>
        /// This metod creates a plantlist by using the information set in the second parameter
        /// </summary>
        /// <param name="plotArea">Hectar</param>
        /// <param name="userStems">Number of stems decided by user</param>
        /// <param name="regenerationMetod">kod med metod för föryngringen (Små. Större)</param>
        /// <param name="regenerationSpecies">To be planted/seeded tree species</param>
        /// <param name="siteIndex">The site index for the given regenerationspecies used for calculations of avgheright if not given</param>
        /// <param name="meanHeightMainSpecies">for use in cals for SubStubs</param>
        /// <param name="soilMoistCode"></param>
        /// <param name="vegetationTypeCode"></param>
        /// <param name="meanHeightUserSpecies">The mean height for the units sendt with</param>
        /// <param name="speciesCode">The species code, used when planted and a new species is added to the stand</param>
        /// <param name="maxNumberOfTypeTrees"></param>
        /// <returns>A list containing all the suggested regenerated trees</returns>
        public List<TreeAlias> GetPlantList(double plotArea, double userStems, RegenerationMethodCode regenerationMetod, SpeciesGroupCode regenerationSpecies, double siteIndex,
                                             double meanHeightMainSpecies, SoilMoistureType soilMoistCode, VegetationType vegetationTypeCode,
                                             double meanHeightUserSpecies, SpeciesCode speciesCode, int maxNumberOfTypeTrees = 10)
        {
            // Same type selection as the other overloads, but the model is built from one user
            // stem count instead of a per-species collection.
            RegenerationType = getRegenerationType(regenerationSpecies, regenerationMetod);

            var regenerationModel = new ModelRegenerationTree(_deterministic, meanHeightMainSpecies, regenerationSpecies, regenerationMetod, RegenerationType, userStems, meanHeightUserSpecies,
                                                                vegetationTypeCode, soilMoistCode, siteIndex, speciesCode);

            // Passing speciesCode stamps it on every alias this model produces.
            return createSaplingList(regenerationModel, plotArea, maxNumberOfTypeTrees, speciesCode);
        }

        #endregion

        #region Metods that simulate the regeneration
        /// <summary>
        /// Runs Tree-mode regeneration on each sapling or tree plot, builds a plant list per unit
        /// from the planted species alone, and keeps the plant and soil-preparation treatments of
        /// the unit with the earliest plant period for one final AddPlantTreatmentsAndAdjuster
        /// call.
        /// </summary>
        public void SimulateRegenerationForIntensiveFertilization(TreatmentUnit treatmentUnit, RegenerationSpecification specification, double meanHeightMainSpecies, IList<double> yearsToStartPeriod)
        {            
            YearsToStartPeriod = yearsToStartPeriod ?? new double[] { };
            _simulationType = ModelRegenerationType.Tree;
            // Runs before the empty-unit check, so UseTreeLayerInfo and base state are updated
            // even when the method returns at once.
            InitCommonVariables(specification);

            if (treatmentUnit.PredictionUnits.Count == 0)
            {
                return;
            }

            // int.MaxValue acts as "no planting"; assignSaplings also returns it when no saplings
            // were created, so if no unit yields a plant period, the sentinels and null treatments
            // are passed on unchanged.
            int minPlantPeriod = int.MaxValue;
            int minSoilPreparationPeriod = minPlantPeriod;
            IList<Treatment> minSoilPreparationTreatment = null;
            Treatment minPlantTreatments = null;

            Dictionary<Guid, int> plantCohortIdBePredictionUnitGuid = new Dictionary<Guid, int>();

            //Set breeding levels
            BreedingLevel breedingLevel = BreedingLevel.None;
            // The breeding level is drawn once per call and shared by all units; no random number
            // is consumed when breeding is off.
            if (Configuration.UseBreeding)
            {
                breedingLevel = Configuration.BreedingSpecifications.GetBreedingLevel(SpeciesToPlant, treatmentUnit.CurrentPeriod, _random.NextDouble());
            }

            for (int i = 0; i < treatmentUnit.PredictionUnits.Count; i++)
            {
                var unit = treatmentUnit.PredictionUnits[i];
                // Plain equality on PlotType: other plot types are skipped and get no entry in the
                // cohort dictionary.
                if (unit.Before.PlotType == PlotTypes.Saplings || unit.Before.PlotType == PlotTypes.Trees)
                {
                    int plantPeriod, soilPeriod;
                    IList<Treatment> soilTreatment;
                    Treatment plantTreatment;

                    SpeciesCollection stemsPerSpecies = new SpeciesCollection();
                    // Only the planted species is given a stem count, NoOfPlants from the
                    // specification.
                    stemsPerSpecies[specification.SpeciesToPlant] = specification.NoOfPlants;
                    List<TreeAlias> plantList = this.GetPlantList(unit.PlotArea, stemsPerSpecies, specification.RegenerationMethod, specification.SpeciesToPlant, unit.After.SiteIndex, meanHeightMainSpecies, unit.SiteData.SoilMoistCode, unit.SiteData.VegetationTypeCode);

                    // _simulationType was set to Tree above, so assignSaplings goes through
                    // InterpolateNewTrees; the key is -1 if the plant list came out empty.
                    int plantKeyId = assignSaplings(unit, breedingLevel, plantList, out plantPeriod, out plantTreatment, out soilPeriod, out soilTreatment);
                    // Pine and Contorta map to Pine as site index species; every other planted
                    // species maps to Spruce.
                    unit.After.SiteIndexSpecies = SpeciesToPlant == SpeciesGroupCode.Pine || SpeciesToPlant == SpeciesGroupCode.Contorta ? SpeciesGroupCode.Pine : SpeciesGroupCode.Spruce;
                    // Dictionary.Add throws ArgumentException if two units share the same
                    // OriginalPredictionUnitGuid.
                    plantCohortIdBePredictionUnitGuid.Add(unit.OriginalPredictionUnitGuid, plantKeyId);

                    // Strict comparison keeps the first unit on ties: periods 3, 2, 2 keep the
                    // second unit's treatments.
                    if (plantPeriod < minPlantPeriod)
                    {
                        minPlantPeriod = plantPeriod;
                        minPlantTreatments = plantTreatment;
                        minSoilPreparationPeriod = soilPeriod;
                        minSoilPreparationTreatment = soilTreatment;
                    }
                }
            }

            AddPlantTreatmentsAndAdjuster(treatmentUnit, minPlantPeriod, minSoilPreparationPeriod, minSoilPreparationTreatment, minPlantTreatments, plantCohortIdBePredictionUnitGuid);
        }

        /// <summary>
        /// Builds the initial regeneration of a stand from its register record: one stand-level
        /// mean height and stem set, a plant list per eligible unit, a joint stem adjustment, then
        /// sapling assignment and an adjuster.
        /// </summary>
        public void SimulateInitialRegenerationFromStandRegister(TreatmentUnit treatmentUnit, IList<double> yearsToStartPeriod)
        {            
            // InitCommonVariables is not called here, so SpeciesToPlant, UseTreeLayerInfo and the
            // other inherited values keep whatever they held before this call.
            YearsToStartPeriod = yearsToStartPeriod ?? new double[] { };
            _simulationType = ModelRegenerationType.Tree;

            if (treatmentUnit.PredictionUnits.Count == 0)
            {
                return;
            }

            Dictionary<Guid, int> plantCohortIdBePredictionUnitGuid = new Dictionary<Guid, int>();

            BreedingLevel breedingLevel = BreedingLevel.None;
            if (Configuration.UseBreeding)
            {
                breedingLevel = Configuration.BreedingSpecifications.GetBreedingLevel(SpeciesToPlant, treatmentUnit.CurrentPeriod, _random.NextDouble());
            }

            var so = treatmentUnit.StandObjectData;
            // The stand site index is required and checked before any unit is touched, so a
            // missing value leaves every unit unchanged.
            if (!so.SIS.HasValue)
            {
                throw new HeurekaModelErrorException(string.Format("SiteIndex is missing for plot '{0}'", so.StandId));
            }

            SpeciesGroupCode regSpecies = StandObjectCalculator.GetRegenerationSpecies(so);
            double si1;
            double si2;
            StandObjectCalculator.GetSiteIndexes(so, out si1, out si2);
            // A missing register age counts as 0 and becomes the start of the height search below.
            double meanAge = so.MeanAge ?? 0;
            // The search works on a copy, so meanAge keeps the register value that is later handed
            // to assignSaplings.
            double age = meanAge;

            double meanHeightMainSpecies = StandObjectCalculator.CalculateMeanHeight(regSpecies, age, si1, si2);
            // Raises the age one year at a time until the mean height reaches 1.5. The search
            // gives up once age passes 50 and the height computed at that age is still below 1.5.
            while (meanHeightMainSpecies < 1.5)
            {
                age++;
                meanHeightMainSpecies = StandObjectCalculator.CalculateMeanHeight(regSpecies, age, si1, si2);
                if (age > 50 && meanHeightMainSpecies < 1.5)
                {
                    throw new HeurekaModelErrorException(string.Format("Cannot calculate mean height for Species:{0}, SIPine:{1}, SISpruce{2}", regSpecies, si1, si2));
                }
            }
            // One stem set from the register is used for every unit's plant list.
            SpeciesCollection stemsPerSpecies = StandObjectCalculator.GetStemsPerSpecies(so);

            // Missing register codes fall back to Undefined method, Mesic soil moisture and
            // Grassland vegetation.
            RegenerationMethodCode method = so.RegenerationMethod.HasValue ? so.RegenerationMethod.Value : RegenerationMethodCode.Undefined;
            SoilMoistureType soilMoist = so.SoilMoistCode.HasValue ? so.SoilMoistCode.Value : SoilMoistureType.Mesic;
            VegetationType vegType = so.VegetationTypeCode.HasValue ? so.VegetationTypeCode.Value : VegetationType.Grassland;

            // Lists are collected first so that AdjustStems can treat them together before any of
            // them is turned into saplings.
            Dictionary<PredictionUnit, List<TreeAlias>> plantListsByUnit = new Dictionary<PredictionUnit, List<TreeAlias>>();
            foreach (var unit in treatmentUnit.PredictionUnits)
            {
                // Bitwise test: a unit qualifies if its plot type has the Trees or Saplings flag
                // set, which also admits combined flag values.
                if ((unit.Before.PlotType & (PlotTypes.Trees | PlotTypes.Saplings)) == 0)
                {
                    continue;
                }
                // Every unit uses the stand-level SIS value rather than its own site index.
                List<TreeAlias> plantList = GetPlantList(unit.PlotArea, stemsPerSpecies, method, regSpecies, so.SIS.Value, meanHeightMainSpecies, soilMoist, vegType);
                plantListsByUnit.Add(unit, plantList);
            }

            List<List<TreeAlias>> plantLists = plantListsByUnit.Values.ToList();
            // The plot area of the first prediction unit is used for all lists; it is read even if
            // that unit was skipped above.
            CommonFunctions.AdjustStems(stemsPerSpecies, plantLists, treatmentUnit.PredictionUnits[0].PlotArea, null, 1, 0, null);

            // The plant and soil periods returned below are discarded; only plant key ids are
            // gathered, and the method ends with AddAdjuster, not with planting treatments.
            foreach (var unit in plantListsByUnit.Keys)
            {
                //This index is used in the regeneration model in the afforestation simulator
                int plantPeriod;
                int soilPeriod;
                IList<Treatment> soilTreatment;
                Treatment plantTreatment;

                // The register age goes on to InterpolateNewTrees as meanAgeFromRegister.
                int plantKeyId = assignSaplings(unit, breedingLevel, plantListsByUnit[unit], out plantPeriod, out plantTreatment, out soilPeriod, out soilTreatment, meanAge);
                unit.After.SiteIndexSpecies = SpeciesToPlant == SpeciesGroupCode.Pine || SpeciesToPlant == SpeciesGroupCode.Contorta ? SpeciesGroupCode.Pine : SpeciesGroupCode.Spruce;

                plantCohortIdBePredictionUnitGuid.Add(unit.OriginalPredictionUnitGuid, plantKeyId);
            }

            //Add adjuster
            AddAdjuster(treatmentUnit, plantCohortIdBePredictionUnitGuid);

        }

        /// <summary>
        /// The base setup runs first; only the tree-layer flag is added here.
        /// </summary>
        protected override void InitCommonVariables(RegenerationSpecification specification)
        {
            base.InitCommonVariables(specification);
            this.UseTreeLayerInfo = specification.UseTreeLayersInPeriod0;
        }

        /// <summary>
        /// Chooses Synthetic or Layer mode for one unit, builds the matching sapling aliases, and
        /// hands them to assignSaplings, whose result is the plant key id.
        /// </summary>
        protected override int makeTreeList(PredictionUnit predictionUnit, BreedingLevel breedingLevel, out int plantPeriod, out Treatment plantTreatment, out int soilPreparationPeriod, out IList<Treatment> soilPreparationTreatments)
        {        
            // Stored in a field because assignSaplings reads it to decide whether planting is
            // scheduled. The Simulate methods set it themselves before calling assignSaplings.
            _simulationType = getModelType(predictionUnit, UseTreeLayerInfo);

            List<TreeAlias> plantAliases = new List<TreeAlias>();

            if (_simulationType == ModelRegenerationType.Synthetic)
            {
                double asinw = GetAsinw(predictionUnit, _deterministic);
                IModelRegeneration regenearationModel;
                // The test branch feeds the fixed test q, site index and udim to the model and
                // copies its fitted parameters out for inspection.
                if (_test)
                {
                    regenearationModel = new ModelRegenerationSynthetic(_deterministic, predictionUnit, asinw, Configuration.HeightTargetRegenerationModels[RegenerationType], SpeciesToPlant, RegenerationType, NoOfPlants,
                                                                            _qTest, _siteIndexTest, _udimTest, Configuration.RegenerationYear);
                    ScaleParameters = regenearationModel.ScaleParameters;
                    ShapeParameters = regenearationModel.ShapeParameters;
                    StemTotal = ((ModelRegenerationSynthetic)regenearationModel).StemTotal;
                    StemsPerSpecies = ((ModelRegenerationSynthetic)regenearationModel).StemsPerSpecies;
                    SecondaryMeanHeights = ((ModelRegenerationSynthetic)regenearationModel).SecondaryMeanHeights;
                    HeightVariations = ((ModelRegenerationSynthetic)regenearationModel).HeightVariations;
                    ProportionOfConifer = ((ModelRegenerationSynthetic)regenearationModel).ProportionOfConifer;
                    ProportionOfDeciduous = ((ModelRegenerationSynthetic)regenearationModel).ProportionOfDeciduous;
                }
                else
                {
                    // The normal branch passes YearsToStartPeriod in place of the test values.
                    regenearationModel = new ModelRegenerationSynthetic(_deterministic, predictionUnit, asinw, Configuration.HeightTargetRegenerationModels[RegenerationType], SpeciesToPlant, RegenerationType, NoOfPlants, YearsToStartPeriod, Configuration.RegenerationYear);
                }
                plantAliases.AddRange(createSaplingList(regenearationModel, predictionUnit.PlotArea));
            }
            else
            {
                // Only reached in Layer mode. Each main layer under 7 m adds its own aliases, so
                // two such layers give two concatenated Weibull sets.
                foreach (TreeLayer treeLayer in predictionUnit.TreeLayers)
                {
                    if (treeLayer.TreeLayerType == TreeLayerTypeCode.MainLayerOrOneLayer && treeLayer.MeanHeight < 7)
                    {
                        var regenerationModel = new ModelRegenerationLayer(_deterministic, treeLayer.Stems, treeLayer.Distribution, treeLayer.MeanHeight, RegenerationType);
                        plantAliases.AddRange(createSaplingList(regenerationModel, predictionUnit.PlotArea));
                    }
                }
            }
            return assignSaplings(predictionUnit, breedingLevel, plantAliases, out plantPeriod, out plantTreatment, out soilPreparationPeriod, out soilPreparationTreatments);
        }
       
        /// <summary>
        /// Turns aliases into saplings on the unit, lets the production model fill in age, diameter
        /// and volume, and, outside Layer mode, schedules new planting; returns the plant key id or
        /// -1 when there were no aliases.
        /// </summary>
        private int assignSaplings(PredictionUnit predictionUnit, BreedingLevel breedingLevel, List<TreeAlias> plantAliases, out int plantPeriod, out Treatment plantTreatment, out int soilPreparationPeriod, 
                                 out IList<Treatment> soilPreparationTreatments, double? meanAgeFromRegister = null)
        {            
            List<Tree> saplings = new List<Tree>();
            foreach (var sapAlias in plantAliases)
            {
                saplings.Add(Tree.CreateSapling(predictionUnit, sapAlias.SpeciesGroupCode, sapAlias.Height, sapAlias.Stems, sapAlias.TreeType, sapAlias.TreeCategoryType, false));
            }
            // The saplings must be on the unit before the production model calls, which work on
            // the unit.
            predictionUnit.Trees.AddSaplings(saplings);

            this.ProductionModel.AssignSaplingAge(predictionUnit, InitialSource.UseFunction);
            this.ProductionModel.AssignSaplingDiameter(predictionUnit);
            this.ProductionModel.AssignPlantVolume(predictionUnit);

            // With no aliases the unit's plot type is left unchanged and the outputs get the "no
            // planting" sentinels.
            if (saplings.Count > 0)
            {
                predictionUnit.After.PlotType = PlotTypes.Saplings;
                predictionUnit.After.EvenAged = AgeType.EvenAged;

                // The breeding level counts only when the regeneration treatment is Planting;
                // otherwise BreedingLevel.None is used.
                MainSaplingCalculator calc = GetMainSaplingCalculator(predictionUnit, RegenerationTreatmentType == TreatmentType.Planting ? breedingLevel : BreedingLevel.None);
                SetCropTreeProbabilityFromResidualValue(predictionUnit);

                int plantKeyId = 0;
                // Layer regeneration describes trees already standing, so no planting or soil
                // preparation is scheduled and the key stays 0.
                if (_simulationType == ModelRegenerationType.Layer)
                {
                    plantPeriod = int.MaxValue;
                    plantTreatment = null;
                    soilPreparationPeriod = plantPeriod;
                    soilPreparationTreatments = null;
                }
                else
                {
                    // The total age from the main sapling calculator becomes the age of the
                    // interpolated new trees.
                    double newAge = calc.GetTotalAge();
                    plantKeyId = InterpolateNewTrees(predictionUnit, newAge, NoOfPlants, out plantPeriod,
                                                    out plantTreatment, out soilPreparationPeriod, out soilPreparationTreatments, null, breedingLevel, meanAgeFromRegister);
                }

                // Runs in both modes, using key 0 in Layer mode.
                SetMainSaplingFunctionValues(predictionUnit, plantKeyId, calc);
                return plantKeyId;
            }
                            
            plantPeriod = int.MaxValue;
            plantTreatment = null;
            soilPreparationPeriod = plantPeriod;
            soilPreparationTreatments = null;
            return -1;
        }

        /// <summary>
        /// Only species with a positive count for the plot area get saplings; the model's scale and
        /// shape dictionaries must hold every included species, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private List<TreeAlias> createSaplingList(IModelRegeneration model, double plotArea, int maxNumberOfTypeTrees = 10, SpeciesCode? code = null)
        {
            List<TreeAlias> saplings = new List<TreeAlias>();            
            foreach(var species in model.SpeciesIncluded)
            {
                double noOfTrees = model.GetNrOfCurrentTreeSpecies(species, plotArea);
                if (noOfTrees > 0)
                { 
                    createSaplingsForSpecies(saplings, species, noOfTrees, model.ScaleParameters[species], model.ShapeParameters[species], code, maxNumberOfTypeTrees);
                }
            }
            return saplings;
        }

        /// <summary>
        /// Creates the saplings
        /// </summary>
        /// <param name="noOfTrees">Number of trees</param>
        /// <param name="scale">Scale parameter</param>
        /// <param name="shape">Shape parameter</param>        
        /// <param name="maxNumberOfTypeTrees">Max number of type trees. Default is 10</param>
        private void createSaplingsForSpecies(List<TreeAlias> saplings, SpeciesGroupCode species, double noOfTrees, double scale, double shape, SpeciesCode? code, int maxNumberOfTypeTrees = 10)
        {
            // The Weibull is set up for noOfTrees trees split into at most maxNumberOfTypeTrees
            // intervals.
            Weibull weibull = new Weibull(noOfTrees, maxNumberOfTypeTrees, scale, shape, Weibull.SimulatonType.NTrees, 0.09);

            if (_deterministic)
            {
                // Each class midpoint becomes one alias whose stems are that class's observation
                // count; a midpoint of 0.35 gives height 3.5 after the scaling below.
                var points = weibull.GetXFromClassMiddle();
                var observations = weibull.GetNumberOfObservations();
                for (int i = 0; i < weibull.NumberOfIntervals; i++)
                {
                    points[i] = points[i] * 10;
                    saplings.Add(new TreeAlias(species, (float)points[i], TreeCategoryType.Sapling, TreeType.Sapling, (float)observations[i], code));
                }
                return;
            }

            // The stochastic branch makes one alias per tree with one stem each. A fractional
            // count rounds up: 12.3 trees gives 13 aliases.
            for (int i = 0; i < noOfTrees; i++)
            {
                // A draw above MaxPercentile is redrawn once; the second draw is not checked and
                // can still exceed it.
                float height = (float)weibull.GetStochasticPercentile(_random);
                if (height > weibull.MaxPercentile)
                {
                    height = (float)weibull.GetStochasticPercentile(_random);
                }
                // Heights are scaled by 10 as in the deterministic branch, and each alias carries
                // one stem.
                saplings.Add(new TreeAlias(species, height * 10, TreeCategoryType.Sapling, TreeType.Sapling, 1f, code));
            }
        }

        /// <summary>
        /// Forces the tree-layer flag to true, so this tells whether a unit would be regenerated
        /// from layers regardless of the specification setting.
        /// </summary>
        internal static bool RegenerateFromLayer(PredictionUnit predictionUnit)
        {
            return getModelType(predictionUnit, true) == ModelRegenerationType.Layer;
        }

        /// <summary>
        /// Layer needs all of: period 0, the flag set, maturity class B2 or B3, arithmetic sapling
        /// mean height under 7, and a main layer under 7 m; any failed test gives Synthetic. Tree
        /// is never returned here.
        /// </summary>
        private static ModelRegenerationType getModelType(PredictionUnit predictionUnit, bool useTreeLayerInfo)
        {
            if (predictionUnit.TreatmentUnit.CurrentPeriod == 0)
            {
                if (useTreeLayerInfo)
                {
                    if (predictionUnit.SiteData.MaturityClass == MaturityClassRISType.B2_YoungStand
                        || predictionUnit.SiteData.MaturityClass == MaturityClassRISType.B3_YoungStand)
                    {
                        // Example: sapling mean height 5.2 but a single main layer at 8 m finds no
                        // qualifying layer and falls through to Synthetic.
                        if (predictionUnit.Trees.Before.MeanHeightArithmeticSaplings < 7)
                        {
                            foreach (TreeLayer treeLayer in predictionUnit.TreeLayers)
                            {
                                if (treeLayer.TreeLayerType == TreeLayerTypeCode.MainLayerOrOneLayer && treeLayer.MeanHeight < 7)
                                {
                                    return ModelRegenerationType.Layer;
                                }
                            }
                        }
                    }
                }
            }
            return ModelRegenerationType.Synthetic;
        }
        #endregion
    }
}
