/*
 * Builds regeneration saplings for a prediction unit by drawing sapling heights from a Weibull
 * height distribution per species and turning them into tree aliases, then into saplings and a
 * regeneration treatment. MakeTreeList picks the source distribution through getModelType: a
 * Nystrom synthetic model by default, or a sapling distribution taken from a low main tree layer
 * in period 0. Every path, including the public GetPlantList overloads, fills aliases through
 * generateSaplingAliasesFromHeightDistribution. AddSaplingsAndTreatments then creates the
 * saplings, fixes their ages, heights and breeding settings, and builds the final treatment. The
 * instance fields shared across these steps include Random, _deterministic, RegenerationType,
 * SpeciesToPlant, _simulationType and PlantAliases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using static Teldevex.Heureka.BaseLayer.HeurekaMath.Weibull;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    public class RegenerationSimulatorUsingHeightModel : RegenerationSimulatorBase
    {
        /// <summary>
        /// Set at the start of each MakeTreeList call and read later by AddSaplingsAndTreatments to
        /// pick how the final treatment is built; until then it holds the enum default, Synthetic.
        /// </summary>
        private ModelRegenerationType _simulationType;
        /// <summary>
        /// Chooses between one alias per Weibull class, using class midpoints and class counts, and
        /// one single-stem alias per randomly drawn tree.
        /// </summary>
        private readonly bool _deterministic;
        /// <summary>
        /// One random stream per project, obtained with a salt specific to this simulator; it is
        /// used for stochastic heights and for breeding-level draws, so the order of calls changes
        /// the values drawn.
        /// </summary>
        protected readonly Random Random;
        /// <summary>
        /// These test values are set only by the test constructors; when _test is true,
        /// MakeTreeList builds the model through modelParameter_forTest with the given q, site
        /// index and udim.
        /// </summary>
        private readonly double _siteIndexTest;
        private readonly double _qTest;
        private RegenerationType _regenerationTypeTest;
        private readonly int _udimTest;
        private readonly bool _test;
        /// <summary>
        /// This property and the ones below it are filled only by modelParameter_forTest, so they
        /// keep their defaults outside test mode and expose the parameters of the last test model
        /// built.
        /// </summary>
        internal double StemTotal { get; private set; }
        internal double ProportionOfConifer { get; private set; }
        internal double ProportionOfDeciduous { get; private set; }

        internal SpeciesCollection StemsPerSpecies { get; private set; }

        internal Dictionary<SpeciesGroupCode, double> ScaleParameters { get; private set; }
        internal Dictionary<SpeciesGroupCode, double> ShapeParameters { get; private set; }

        internal Dictionary<SpeciesGroupCode, double> HeightVariations { get; private set; }
        /// <summary>
        /// Copied from the specification in InitCommonVariables; together with period 0, a final
        /// felling and a young-stand maturity class, it allows the layer-based distribution.
        /// </summary>
        public bool UseTreeLayerInfo { get; private set; }

        public RegenerationSimulatorUsingHeightModel(Production production) : base(production)
        {
            // Copied once at construction, so later changes to the control table do not affect
            // this instance.
            _deterministic = production.ProdModControlTable.DeterministicSimulation;
            Random = AnalysisArea.GetRandomFromCurrentProject(RandomSeedSalt.RegenerationSimulatorUsingHeightModel);
        }

        public RegenerationSimulatorUsingHeightModel(TreatmentModelControlTable trmtModConfig, Production production,
            ProductionModelControlTable prodModConfig)
            : this(production)
        {
        }

        // --- Test Constructors ---
        public RegenerationSimulatorUsingHeightModel(Production production, double q, double siteIndex, int udim,
            RegenerationType regenerationType) : this(production)
        {
            _test = true;
            _qTest = q;
            _siteIndexTest = siteIndex;
            _udimTest = udim;
            _regenerationTypeTest = regenerationType;
        }

        public RegenerationSimulatorUsingHeightModel(TreatmentModelControlTable trmtModConfig, Production production,
            ProductionModelControlTable prodModConfig,
            double q, double siteIndex, int udim,
            RegenerationType regenerationType) : this(production, q,
            siteIndex, udim, regenerationType)
        {
        }

        /// <summary>
        /// Builds aliases from stand data for a dictionary of stems per species code, and sets the
        /// RegenerationType property as a side effect. Only codes with a positive stem count are
        /// passed on, each code is converted to its species group, and every resulting alias
        /// carries its code.
        /// </summary>
        public List<TreeAlias> GetPlantList(double plotArea, SpeciesDict stemsPerSpecies,
            SpeciesGroupDict<TreeOrigin?> treeOrigins, RegenerationMethodCode regenerationMetod,
            SpeciesGroupCode regenerationSpecies,
            double siteIndex, double meanHeightMainSpecies,
            SoilMoistureType soilMoistCode, VegetationType vegetationTypeCode,
            SpeciesCollection meanHeightsSecondarySpecies, PredictionUnit predictionUnit, double? meanAgeTotal,
            bool? calibrateHeight)
        {
            RegenerationType = RegenerationMethodsConverter.GetRegenerationType(regenerationSpecies, regenerationMetod);

            // generate heights
            var img = new SaplingHeightDistributionUsingStandData(Random, _deterministic, meanHeightMainSpecies,
                regenerationSpecies, regenerationMetod, RegenerationType, stemsPerSpecies,
                meanHeightsSecondarySpecies ?? new SpeciesCollection(),
                vegetationTypeCode, soilMoistCode, siteIndex);
            // Deferred query; it is enumerated once, inside the alias generation, while the
            // dictionary is read.
            var codes = from s in stemsPerSpecies where s.Value > 0 select s.Key;
            var plants = generateSaplingAliasesFromHeightDistribution(img, treeOrigins, regenerationSpecies, plotArea,
                codes);

            // Height calibration is used only when it is requested and the main species is taller
            // than 1.5; a null request counts as false.
            bool calibrate = calibrateHeight.GetValueOrDefault() && meanHeightMainSpecies > 1.5;
            // if not enough time has passed for a saplings to grow to a registered height use alt method
            if (predictionUnit != null && meanAgeTotal != null | calibrate)
                plants = AdjustSaplingsToTargetState(predictionUnit, plants, regenerationSpecies, meanAgeTotal,
                    calibrate ? (double?)meanHeightMainSpecies : null);

            return plants;
        }

        /// <summary>
        /// Same flow as the dictionary overload, but species come from the model's SpeciesIncluded
        /// rather than from positive stem counts, and the aliases carry no species code.
        /// </summary>
        public List<TreeAlias> GetPlantList(double plotArea, SpeciesCollection stemsPerSpecies,
            SpeciesGroupDict<TreeOrigin?> treeOrigins, RegenerationMethodCode regenerationMetod,
            SpeciesGroupCode regenerationSpecies,
            double siteIndex, double meanHeightMainSpecies,
            SoilMoistureType soilMoistCode, VegetationType vegetationTypeCode,
            SpeciesCollection meanHeightsSecondarySpecies, PredictionUnit predictionUnit, double? meanAgeTotal,
            bool? calibrateHeight)
        {
            RegenerationType = RegenerationMethodsConverter.GetRegenerationType(regenerationSpecies, regenerationMetod);

            // generate heights
            var img = new SaplingHeightDistributionUsingStandData(Random, _deterministic, meanHeightMainSpecies,
                regenerationSpecies, regenerationMetod, RegenerationType, stemsPerSpecies,
                meanHeightsSecondarySpecies ?? new SpeciesCollection(),
                vegetationTypeCode, soilMoistCode, siteIndex);
            var plants =
                generateSaplingAliasesFromHeightDistribution(img, treeOrigins, regenerationSpecies, plotArea);

            bool calibrate = calibrateHeight.GetValueOrDefault() && meanHeightMainSpecies > 1.5;
            // if not enough time has passed for a saplings to grow to a registered height use alt method
            if (predictionUnit != null && meanAgeTotal != null | calibrate)
                plants = AdjustSaplingsToTargetState(predictionUnit, plants, regenerationSpecies, meanAgeTotal,
                    calibrate ? (double?)meanHeightMainSpecies : null);

            return plants;
        }

        /// <summary>
        /// Single-species variant for a user-given stem count and mean height. The speciesCode is
        /// attached to each alias, and no age or height adjustment follows.
        /// </summary>
        public List<TreeAlias> GetPlantList(double plotArea, double userStems,
            SpeciesGroupDict<TreeOrigin?> treeOrigins, RegenerationMethodCode regenerationMetod,
            SpeciesGroupCode regenerationSpecies,
            double siteIndex, double meanHeightMainSpecies,
            SoilMoistureType soilMoistCode, VegetationType vegetationTypeCode,
            double meanHeightUserSpecies, SpeciesCode speciesCode)
        {
            RegenerationType = RegenerationMethodsConverter.GetRegenerationType(regenerationSpecies, regenerationMetod);

            // generate heights
            var img = new SaplingHeightDistributionUsingStandData(Random, _deterministic, meanHeightMainSpecies,
                regenerationSpecies, regenerationMetod, RegenerationType, userStems, meanHeightUserSpecies,
                vegetationTypeCode, soilMoistCode, siteIndex, speciesCode);
            return generateSaplingAliasesFromHeightDistribution(img, treeOrigins, regenerationSpecies, plotArea,
                speciesCode);
        }

        protected override void InitCommonVariables(RegenerationSpecification specification)
        {
            // The base initialisation runs first, and the tree-layer flag is read from the same
            // specification after it.
            base.InitCommonVariables(specification);
            UseTreeLayerInfo = specification.UseTreeLayersInPeriod0;
        }

        /// <summary>
        /// Fills PlantAliases from the distribution chosen by getModelType and hands over to
        /// AddSaplingsAndTreatments. The incoming meanHeightMainSpecies is set to null here, so
        /// only a Nystrom activation can supply a target height.
        /// </summary>
        protected override RegenerationTreatment MakeTreeList(PredictionUnit predictionUnit,
            BreedingSettings breedingSetting,
            double? meanHeightMainSpecies = null, double? meanAgeRegister = null)
        {
            _simulationType = getModelType(predictionUnit, UseTreeLayerInfo);
            PlantAliases = new List<TreeAlias>();
            double? yearsAfterPlantation = null;
            meanHeightMainSpecies = null;

            // Synthetic path: one distribution for the whole unit, driven by asinw and the height
            // target model configured for the current RegenerationType.
            if (_simulationType == ModelRegenerationType.Synthetic) //Main method
            {
                double asinw = GetAsinw(predictionUnit, _deterministic);
                SpeciesGroupDict<TreeOrigin?> treeOrigins;

                ISaplingHeightDistribution model;
                // In test mode no activation is read, so yearsAfterPlantation and the target
                // height stay null.
                if (_test)
                {
                    model = modelParameter_forTest(predictionUnit, asinw);
                }
                else
                {
                    SaplingHeightDistributionModelNystrom model2 = new SaplingHeightDistributionModelNystrom(
                        Random, _deterministic, predictionUnit, asinw, Configuration.HeightTargetRegenerationModels[RegenerationType],
                        SpeciesToPlant, Configuration.RegenerationYear, RegenerationType, NoOfPlants, YearsToStartPeriod);

                    // An activation from the model supplies the years since planting and the
                    // target mean height, and both are passed on to AddSaplingsAndTreatments.
                    if (model2.Activation != null)
                    {
                        yearsAfterPlantation = model2.Activation.YearsAfterPlantation;
                        meanHeightMainSpecies = model2.Activation.MeanHeightMainSpecies;
                    }
                    // The model may change the species to plant; it is stored before the tree
                    // origins are looked up, because those origins depend on it.
                    SpeciesToPlant = model2.SpeciesToPlant;
                    model = model2;
                }

                treeOrigins = GetTreeOriginForEachSpecies(RegenerationType, SpeciesToPlant);

                foreach (var plant in generateSaplingAliasesFromHeightDistribution(model, treeOrigins, SpeciesToPlant,
                    predictionUnit.PlotArea))
                {
                    PlantAliases.Add(plant);
                }
            }
            else
            {
                // Calculate for each layer in tree list
                foreach (var layer in predictionUnit.TreeLayers)
                {
                    if (layer.TreeLayerType == TreeLayerTypeCode.MainLayerOrOneLayer && layer.MeanHeight < 7)
                    {
                        // Origins are looked up with the current SpeciesToPlant, which may already
                        // have been changed by an earlier layer.
                        SpeciesGroupDict<TreeOrigin?> treeOrigins = GetTreeOriginForEachSpecies(RegenerationType, SpeciesToPlant);

                        ISaplingHeightDistribution model = new SaplingHeightDistributionFromRISLayer(Random,
                            _deterministic,
                            layer.Stems, layer.Distribution, layer.MeanHeight, RegenerationType);

                        foreach (var plant in generateSaplingAliasesFromHeightDistribution(model, treeOrigins,
                            SpeciesToPlant, predictionUnit.PlotArea))
                        {
                            PlantAliases.Add(plant);
                        }
                        // After a layer is used, SpeciesToPlant may be replaced, and the next
                        // qualifying layer and the later treatment steps see the new value.
                        SpeciesToPlant = adjustMainSpecies(layer, SpeciesToPlant);
                    }
                }
            }

            // In the layer path and in test mode, yearsAfterPlantation reaches this call as null.
            return AddSaplingsAndTreatments(predictionUnit, breedingSetting, meanHeightMainSpecies,
                meanAgeRegister, yearsAfterPlantation);
        }

        /// <summary>
        /// Keeps speciesToPlant if the layer has stems of it. Otherwise it returns the species with
        /// the most stems among SpeciesCollection.Keys, regardless of its kind, and the earlier key
        /// wins a tie because the comparison is strict. It returns Unknown when no species has
        /// stems.
        /// </summary>
        private SpeciesGroupCode adjustMainSpecies(TreeLayer layer, SpeciesGroupCode speciesToPlant)
        {
            bool found = false;

            SpeciesGroupCode deciduousInLayer = SpeciesGroupCode.Unknown;
            double deciduousStemsInLayer = 0;

            foreach (SpeciesGroupCode code in SpeciesCollection.Keys)
            {
                var stems = layer.Distribution[code];
                // The loop stops as soon as the planted species is found with stems, so the
                // largest-count tracking matters only when it is absent.
                if (stems > 0 && code == speciesToPlant)
                {
                    found = true;
                    break;
                }
                if (layer.Distribution[code] > deciduousStemsInLayer)
                {
                    deciduousStemsInLayer = stems;
                    deciduousInLayer = code;
                }
            }
            if (found)
                return speciesToPlant;
            return deciduousInLayer;

        }

        /// <summary>
        /// Builds the Nystrom model from the test q, site index and udim, then copies its scale,
        /// shape, stem and proportion values into the properties so tests can inspect them.
        /// </summary>
        private ISaplingHeightDistribution modelParameter_forTest(PredictionUnit predictionUnit, double asinw)
        {
            ISaplingHeightDistribution model = new SaplingHeightDistributionModelNystrom(
                Random, _deterministic, predictionUnit, asinw, Configuration.HeightTargetRegenerationModels[RegenerationType],
                SpeciesToPlant, Configuration.RegenerationYear, RegenerationType, NoOfPlants, _qTest, _siteIndexTest, _udimTest);
            ScaleParameters = model.ScaleParameters;
            ShapeParameters = model.ShapeParameters;
            StemTotal = ((SaplingHeightDistributionModelNystrom)model).StemTotal;

            StemsPerSpecies = ((SaplingHeightDistributionModelNystrom)model).StemsPerSpecies;
            HeightVariations = ((SaplingHeightDistributionModelNystrom)model).HeightVariations;
            ProportionOfConifer = ((SaplingHeightDistributionModelNystrom)model).ProportionOfConifer;
            ProportionOfDeciduous = ((SaplingHeightDistributionModelNystrom)model).ProportionOfDeciduous;
            return model;
        }

        /// <summary>
        /// Creates the saplings, then, only if any exist, sets the after-state, ages, heights,
        /// breeding level and final treatment. The sapling calculator is fetched again after each
        /// step that changes state, so later reads see the effects of earlier steps.
        /// </summary>
        protected RegenerationTreatment AddSaplingsAndTreatments(PredictionUnit predictionUnit,
            BreedingSettings breedingSetting,
            double? meanHeightMainSpeciesTarget,
            double? meanAgeFromRegister = null, double? yearsAfterPlantation = null)
        {
            CreateAndInitializeSaplings(predictionUnit, breedingSetting);

            // Extensive regeneration uses its own configured year; every other treatment type uses
            // the normal regeneration year.
            var regenYear = RegenerationTreatmentType == TreatmentType.ExtensiveRegeneration
                ? Configuration.RegenerationYearExtensive
                : Configuration.RegenerationYear;
            // A YearOffset already set on the specification is left as it is.
            if (Specification != null && Specification.YearOffset == null)
                Specification.YearOffset = regenYear;

            if (predictionUnit.Trees.SaplingsOnly.Count > 0)
            {
                predictionUnit.After.PlotType = PlotTypes.Saplings;
                predictionUnit.After.EvenAged = AgeType.EvenAged;
                predictionUnit.After.RegenerationSpecies = SpeciesToPlant;

                var mainSaplingCalculator = GetMainSaplingCalculator(predictionUnit, breedingSetting);

                // Make sure that the crop trees have a minimum crop tree probability
                SetCropTreeProbabilityFromResidualValue(predictionUnit); // Initialize the prediction unit's crop tree probability property
                
                float seedlingAge = GetSeedlingAgeWhenPlanted(RegenerationTreatmentType, RegenerationType, SpeciesToPlant);

                // A register age replaces the planting age only when it is positive and younger.
                // For example, with a planting age of 2, a register age of 1.5 gives 1.5, while 3
                // or 0 leaves 2.
                if (meanAgeFromRegister != null && meanAgeFromRegister > 0 & meanAgeFromRegister < seedlingAge)
                    seedlingAge = (float)meanAgeFromRegister.Value;

                // Adjust to the target age of the main species
                SpeciesGroupCode mainSpecies = SpeciesToPlant == SpeciesGroupCode.Unknown
                    ? predictionUnit.SiteData.RegenerationSpecies
                    : SpeciesToPlant;

                // The age of the main species before AdjustToActivationPeriod runs, which is
                // passed into that adjustment.
                double currentMainSpeciesAge = mainSaplingCalculator.GetAgePlantedSpecies(mainSpecies);

                var treatment = new RegenerationTreatment(predictionUnit, regenYear, seedlingAge, meanAgeFromRegister);

                ActivationYoungStand activation = AdjustToActivationPeriod(
                    predictionUnit, currentMainSpeciesAge,
                    treatment.PlantAge, treatment.RegenerationYear, meanAgeFromRegister);


                // Fetched anew so that the age read next reflects the state after the activation
                // adjustment.
                mainSaplingCalculator = GetMainSaplingCalculator(predictionUnit, breedingSetting);
                
                var saplingStateMainSpeciesAtTargetAge = mainSaplingCalculator.GetAgePlantedSpecies(mainSpecies);

                // If the heights are more reliable than the ages, calibrate the age values to match target mean height
                if (meanHeightMainSpeciesTarget != null)
                    AdjustTreeHeights(predictionUnit, meanHeightMainSpeciesTarget.Value, mainSaplingCalculator);

                // Retrieve the sapling states to attach to each tree record
                CalculateSaplingAgesDiametersAndVolumes(predictionUnit, false);

                // Applied only for a positive target age, rounded to one decimal, so 4.26 becomes
                // 4.3.
                if (saplingStateMainSpeciesAtTargetAge > 0)
                    AdjustAgeOfMainSaplings(predictionUnit, Math.Round(saplingStateMainSpeciesAtTargetAge, 1));

                // Set breeding parameters
                if (breedingSetting == null)
                {
                    var breedingSpec = Configuration.BreedingSpecifications.GetBreedingSpecification(SpeciesToPlant);
                    breedingSetting = new BreedingSettings(Configuration.UseBreeding, breedingSpec);
                }

                breedingSetting.GetBreedingLevel(
                    Configuration, predictionUnit.TreatmentUnit.CurrentPeriod, SpeciesToPlant, Random.NextDouble());

                // Fetched again so that the main sapling function values use the breeding settings
                // just established.
                mainSaplingCalculator = GetMainSaplingCalculator(predictionUnit, breedingSetting);

                RegenerationTreatment finalTreatment;
                // Only non-layer runs use the activation's years after planting and NoOfPlants,
                // and interpolate the state up to the activation period; a layer run gets a plain
                // treatment for the regeneration year.
                if (_simulationType != ModelRegenerationType.Layer)
                {
                    double yearsAfter = activation.YearsAfterPlantation;

                    finalTreatment = new RegenerationTreatment(predictionUnit, regenYear,
                        NoOfPlants, yearsAfter, treatment.PlantAge, meanAgeFromRegister);

                    // The initial regeneration treatment is kept when a historic regeneration year
                    // exists and no earlier final felling is recorded on the unit.
                    if (finalTreatment.HistoricRegenerationYear != null &&
                        predictionUnit.PreviousTreatments.Find(TreatmentType.FinalFelling) == 0)
                    {
                        SaveInitialRegenerationTreatment = true;
                    }

                    finalTreatment = AddTreatmentsAndInterpolateStateUntilActivationPeriod(
                        predictionUnit, finalTreatment, null, breedingSetting);
                }
                else
                {
                    finalTreatment = new RegenerationTreatment(predictionUnit, regenYear);
                }

                SetMainSaplingFunctionValues(predictionUnit, finalTreatment.ActivationPeriod, mainSaplingCalculator);

                return finalTreatment;
            }

            // Without any saplings, only a plain treatment for the regeneration year is returned,
            // and the unit's after-state is not touched.
            return new RegenerationTreatment(predictionUnit, regenYear);
        }

        /// <summary>
        /// Converts each entry of PlantAliases into a sapling tree. The breeding-based origin goes
        /// only to aliases flagged as planted saplings of SpeciesToPlant, and only when the
        /// treatment is not natural regeneration; every other alias is Natural.
        /// </summary>
        protected override IList<Tree> CreateSaplingList(PredictionUnit predictionUnit, BreedingSettings breedingSettings)
        {
            var ret = new List<Tree>();

            var treatmentType = GetRegerationTreatmentType(RegenerationTreatmentType, RegenerationType);

            // This is a flag test, so a treatment type that includes NaturalRegeneration together
            // with other flags still counts as not planted.
            bool plantTree = (treatmentType & TreatmentType.NaturalRegeneration) == 0;

            if (breedingSettings == null)
            {
                var breedingSpec = Configuration.BreedingSpecifications.GetBreedingSpecification(SpeciesToPlant);
                breedingSettings = new BreedingSettings(Configuration.UseBreeding, breedingSpec);
            }

            // Draws one value from Random, so this call shifts later stochastic heights.
            BreedingLevel breedingLevel =
                breedingSettings.GetBreedingLevel(
                    Configuration, predictionUnit.TreatmentUnit.CurrentPeriod, SpeciesToPlant, Random.NextDouble());


            var origin = GetTreeOriginFromTreatmentType(treatmentType, breedingLevel);

            foreach (var alias in PlantAliases)
            {
                TreeOrigin aliasOrigin = plantTree && alias.TreeType.HasFlag(TreeType.PlantedSapling) &&
                                         alias.SpeciesGroupCode == SpeciesToPlant
                    ? origin
                    : TreeOrigin.Natural;

                ret.Add(
                    Tree.CreateSapling(predictionUnit, alias.SpeciesGroupCode, alias.Height, alias.Stems,
                        alias.TreeType, alias.TreeCategoryType,
                        aliasOrigin)
                );
            }
            return ret;
        }

        /// <summary>
        /// Builds aliases for the given species codes, each converted to its group key, and
        /// attaches the code to every alias of that species. If two codes map to the same group,
        /// each of them gets the group's full tree count from the model.
        /// </summary>
        private List<TreeAlias> generateSaplingAliasesFromHeightDistribution(ISaplingHeightDistribution model,
            SpeciesGroupDict<TreeOrigin?> treeOrigins,
            SpeciesGroupCode regenerationSpecies, double plotArea,
            IEnumerable<SpeciesCode> codes)
        {
            var aliases = new List<TreeAlias>();

            foreach (var code in codes)
            {
                var key = SpeciesCodeConverter.GetSpeciesGroupCode(code);
                double noOfTrees = model.GetNrOfCurrentTreeSpecies(key, plotArea);

                // A NaN count skips the species and goes on with the next one, as the overload
                // without codes does.
                if (double.IsNaN(noOfTrees))
                    continue;
                // A species with zero or negative trees yields no aliases.
                if (noOfTrees <= 0)
                    continue;

                // An origin is passed on only when the dictionary exists and holds a value above
                // zero for the species; otherwise null, which lets the tree type follow from the
                // species alone.
                TreeOrigin? to = treeOrigins?[key] != null && treeOrigins[key] > 0 ? treeOrigins[key] : null;
                // Shape and scale are looked up per group key, so the model must hold both for
                // every species it reports trees for.
                var wparams = new WeibullParameters(model.ShapeParameters[key], model.ScaleParameters[key], 0.09);

                aliases.AddRange(generateSaplingAliasesFromHeightDistrubutionForSpecies(key, regenerationSpecies,
                    noOfTrees,
                    wparams, code, to));
            }
            return aliases;
        }

        /// <summary>
        /// Walks the species the model includes and skips any whose count is NaN or not positive.
        /// The same optional code is attached to every alias, or null if none is given.
        /// </summary>
        private List<TreeAlias> generateSaplingAliasesFromHeightDistribution(ISaplingHeightDistribution model,
            SpeciesGroupDict<TreeOrigin?> treeOrigins,
            SpeciesGroupCode regenerationSpecies, double plotArea,
            SpeciesCode? code = null)
        {
            var aliases = new List<TreeAlias>();
            foreach (var key in model.SpeciesIncluded)
            {
                double noOfTrees = model.GetNrOfCurrentTreeSpecies(key, plotArea);
                if (double.IsNaN(noOfTrees) || noOfTrees <= 0)
                    continue;

                TreeOrigin? to = treeOrigins?[key] != null && treeOrigins[key] > 0 ? treeOrigins[key] : null;
                var wparams = new WeibullParameters(model.ShapeParameters[key], model.ScaleParameters[key], 0.09);

                aliases.AddRange(generateSaplingAliasesFromHeightDistrubutionForSpecies(key, regenerationSpecies,
                    noOfTrees,
                    wparams, code, to));
            }
            return aliases;
        }

        /// <summary>
        /// Turns one species' tree count into aliases, either one per Weibull class or one per
        /// drawn tree, and then removes every alias taller than 120.
        /// </summary>
        private List<TreeAlias> generateSaplingAliasesFromHeightDistrubutionForSpecies(SpeciesGroupCode species,
            SpeciesGroupCode regenerationSpecies, double noOfTrees,
            WeibullParameters wparams, SpeciesCode? code, TreeOrigin? treeOrigin = null)
        {
            var aliases = new List<TreeAlias>();

            // Planted if no origin is given and this is the regeneration species, or if a given
            // origin has its lowest bit clear; otherwise secondary. For example, origin value 2
            // counts as planted and 3 as secondary.
            TreeType tt = treeOrigin == null && species == regenerationSpecies ||
                          treeOrigin != null && ((int)treeOrigin & 1) <= 0
                ? TreeType.Sapling | TreeType.PlantedSapling
                : TreeType.Sapling | TreeType.Secondary;

            // With no given origin, the origin is Natural.
            TreeOrigin to = treeOrigin ?? TreeOrigin.Natural;

            // The distribution is split into MaxNbTypeTrees intervals of equal width in height,
            // with noOfTrees spread over them.
            var wd = new Weibull(noOfTrees, MaxNbTypeTrees, wparams, SimulatonType.EqualXintervals);

            if (_deterministic)
            {
                var xVals = wd.GetXFromClassMiddle();
                var nbs = wd.GetNumberOfObservations();
                for (int i = 0; i < wd.NumberOfIntervals; i++)
                {
                    // Heights are multiplied by 10 to give alias units, in which 120 stands for 12
                    // m, as the removal warning below states.
                    xVals[i] *= 10;
                    if (double.IsNaN(xVals[i]))
                    {
                        throw new HeurekaModelErrorException(
                            "Assigned sapling tree height is NaN in RegenerationSimulatorUsingHeightModel.");
                    }

                    // Each class gives one alias at its midpoint height, carrying the class count
                    // as its stem number, so the stem numbers can be fractional.
                    aliases.Add(new TreeAlias(species, (float)xVals[i], TreeCategoryType.Sapling, tt, to,
                        (float)nbs[i], code));
                }
            }
            else
            {
                // In stochastic mode one alias is drawn per tree, so the loop runs ceil(noOfTrees)
                // times. For example, 3.2 trees gives four aliases, each with one stem.
                for (int i = 0; i < noOfTrees; i++)
                {
                    float height = (float)wd.GetStochasticPercentile(Random);
                    if (float.IsNaN(height))
                    {
                        throw new HeurekaModelErrorException(
                            "Assigned sapling tree height is NaN in RegenerationSimulatorUsingHeightModel.");
                    }

                    // A draw above the distribution's maximum percentile is redrawn once, and the
                    // second draw is kept as drawn.
                    if (height > wd.MaxPercentile)
                        height = (float)wd.GetStochasticPercentile(Random);

                    // Stochastic aliases always carry one stem and no species code.
                    aliases.Add(new TreeAlias(species, height * 10, TreeCategoryType.Sapling, tt, to, 1));
                }
            }

            // The loop runs backwards so RemoveAt does not shift entries not yet checked. An alias
            // of exactly 120 is kept, and the warning is shown at most once per call.
            bool plantsWithHeight120gtRemoved = false;
            for (int i = aliases.Count - 1; i >= 0; i--)
            {
                if (aliases[i].Height > 120)
                {
                    aliases.RemoveAt(i);
                    if (!plantsWithHeight120gtRemoved)
                    {
                        OutputWindow.OutputWarning("Saplings with height > 12 m removed");
                        plantsWithHeight120gtRemoved = true;
                    }
                }
            }

            return aliases;
        }

        /// <summary>
        /// Moves the given fraction of stems of every planted-sapling alias into a new natural,
        /// secondary alias appended to the same list. For example, 100 stems with a fraction of 0.2
        /// calls SplitTree with 20. A fraction of zero or less leaves the list unchanged.
        /// </summary>
        internal static void changeFractionOfTreesToIngrown(IList<TreeAlias> trees, float fraction)
        {
            if (fraction <= 0)
                return;

            // A snapshot is iterated so the list can grow during the loop, and the new aliases are
            // never split again.
            foreach (var plant in trees.ToList()
                         .Where(plant => plant.TreeType.HasFlag(TreeType.PlantedSapling)))
            {
                // split the stems into two different TreeRecords, one for natural the other for advanced regen
                var advancedTree = plant.SplitTree(plant.Stems * fraction);
                advancedTree.TreeType = TreeType.Sapling | TreeType.Secondary;
                advancedTree.TreeOrigin = TreeOrigin.Natural;
                trees.Add(advancedTree);
            }
        }

        /// <summary>
        /// Checks the layer conditions with tree-layer use forced on, whatever the specification
        /// says.
        /// </summary>
        internal static bool RegenerateFromLayer(PredictionUnit predictionUnit)
        {
            return getModelType(predictionUnit, true) == ModelRegenerationType.Layer;
        }

        private enum ModelRegenerationType
        {
            /// <summary>
            /// Main setting
            /// </summary>
            Synthetic = 0,
            /// <summary>
            /// getModelType never returns this value; it returns only Synthetic or Layer.
            /// </summary>
            Tree = 1,
            /// <summary>
            /// Use one of the layers in the tree list to create the distribution.
            /// </summary>
            Layer = 2
        }

        /// <summary>
        /// Returns Layer only when every condition holds: period 0, tree-layer use enabled, a final
        /// felling or seed-tree final felling among the unit's treatments, maturity class B2 or B3,
        /// an arithmetic mean sapling height before treatment below 7, and at least one main or
        /// single layer lower than 7. In all other cases it returns Synthetic.
        /// </summary>
        private static ModelRegenerationType getModelType(PredictionUnit predictionUnit, bool useTreeLayerInfo)
        {
            bool finalfelling = predictionUnit.TreatmentUnit.Treatments.Find(
                TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees) != 0;

            if (predictionUnit.TreatmentUnit.CurrentPeriod == 0 && useTreeLayerInfo && finalfelling)
            {
                if (predictionUnit.SiteData.MaturityClass == MaturityClassRISType.B2_YoungStand |
                    predictionUnit.SiteData.MaturityClass == MaturityClassRISType.B3_YoungStand)
                {
                    if (predictionUnit.Trees.Before.MeanHeightArithmeticSaplings < 7)
                    {
                        foreach (var layer in predictionUnit.TreeLayers)
                        {
                            // The same height-7 layer test that MakeTreeList uses, so a Layer
                            // result always has at least one layer to build saplings from.
                            if (layer.TreeLayerType == TreeLayerTypeCode.MainLayerOrOneLayer && layer.MeanHeight < 7)
                            {
                                return ModelRegenerationType.Layer;
                            }
                        }
                    }
                }
            }
            return ModelRegenerationType.Synthetic;
        }
    }
}
