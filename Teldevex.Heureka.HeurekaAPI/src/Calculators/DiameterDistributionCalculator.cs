/*
 * Builds a simulated tree list for a forest compartment from its per-species layer summaries and
 * returns it as API trees. GetTreeList prepares a treatment unit and a prediction unit, reusing
 * those passed in or creating them. It then handles four layer kinds in a fixed order: main trees,
 * retained trees, overstorey and saplings. For each kind with data it generates trees into the
 * shared prediction unit, and for main trees and overstorey it also computes height correction
 * factors. After each kind it tags the new trees with the layer id of their species, and the later
 * kinds only fill trees whose id is still Guid.Empty. LayerData condenses the compartment's layers
 * of one type into the dictionaries and means the simulators need, and ApiSaplingSimulator fixes
 * the choices that regeneration asks for.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreeListSimulation;
using Teldevex.Heureka.HeurekaAPI.Data;
using Teldevex.Heureka.HeurekaAPI.Factories;
using System;
using Distribution = Teldevex.Heureka.DomainLayer.TreeListSimulation.Distribution;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.HeurekaAPI.Calculators
{
    /// <summary>
    /// Holds one treatment engine, control category, production model table and Production for its
    /// lifetime, so repeated GetTreeList calls share these settings.
    /// </summary>
    internal class DiameterDistributionCalculator
    {
        private readonly TreatmentUnitEngine _tEngine;
        private IControlCategory _controlCategory;
        /// <summary>
        /// Read once from the control category in the constructor and passed to every
        /// tree-generation call.
        /// </summary>
        private ProductionModelControlTable _prodModel;
        /// <summary>
        /// Built from the same control category; supplies the age-to-breast-height function and
        /// drives sapling regeneration.
        /// </summary>
        private Production _prod;
        private SpeciesGroupCode _mainSpecies;

        internal DiameterDistributionCalculator(TreatmentUnitEngine tEngine,
                                                IControlCategory controlCategory = null)
        {
            _tEngine = tEngine;
            // With no category supplied, a new one is created, so ControlCategory is never null
            // after construction.
            _controlCategory = controlCategory ?? new DomainLayer.ProjectHandling.ControlCategory(null, ControlCategoryType.ControlCategory, true);
            // The cast throws InvalidCastException if the returned table is not a
            // ProductionModelControlTable.
            _prodModel = (ProductionModelControlTable)ControlCategory.GetControlTable(typeof(ProductionModelControlTable), true);
            _prod = new Production(ControlCategory);
        }

        public IControlCategory ControlCategory
        {
            get
            {
                return _controlCategory;
            }
        }

        /// <summary>
        /// Generates trees per layer kind into one prediction unit, sets the correction factors on
        /// the treatment unit, initializes the engine on that unit and converts all trees of the
        /// prediction unit, including any that were already there, into API trees.
        /// </summary>
        public IList<ApiTree> GetTreeList(ApiCompartment compartment,
                                          double heightCalibrationWeight,
                                          SiteData siteData,
                                          TreatmentUnit tu = null,
                                          PredictionUnit pu = null)
        {
            // The same plot area is given to a newly created prediction unit and to every
            // tree-generation call, so generated stem counts and the plot size match.
            double plotArea = 300;
            TreatmentUnit _tu = tu ?? new TreatmentUnit(1, 1, "Dummy");
            // The site's initial total age is forced onto the treatment unit before any trees are
            // created from it.
            _tu.SiteData.SetInitialAgeManually(siteData.InitialAgeTotal);
            _prod.AgeToBreastHeightFunction.AssignYears(siteData);


            PredictionUnit _pu;
            // Picks the prediction unit in this order: the argument, then the treatment unit's
            // first existing one, then a new one sized to plotArea.
            if (pu == null)
            {
                if (_tu.PredictionUnits != null && _tu.PredictionUnits.Count > 0)
                    _pu = tu.PredictionUnits[0];
                else
                {
                    _pu = new PredictionUnit(1, _tu, siteData) { PlotArea = plotArea };
                    _pu.SiteData.SetInitialAgeManually(siteData.InitialAgeTotal);

                    // Trees sets the plot type and Saplings is OR-ed in, so a compartment with
                    // both layer types gets both flags.
                    if (compartment.InitialState.TreeLayers.Any(s => s.LayerType == ApiLayerType.Trees))
                        _pu.BeforeArray[0].PlotType = PlotTypes.Trees;
                    if (compartment.InitialState.TreeLayers.Any(s => s.LayerType == ApiLayerType.Saplings))
                        _pu.BeforeArray[0].PlotType |= PlotTypes.Saplings;
                }
            }
            else
                _pu = pu;

            // A prediction unit that is not yet in the treatment unit is added, and the units are
            // re-initialized so the treatment unit knows about it before trees are generated.
            if (!_tu.PredictionUnits.Contains(_pu))
            {
                _tu.PredictionUnits.Add(_pu);
                _tu.InitializePredictionUnits(true);
            }

            EstablishedStandTreeSimulator tSimulator = new EstablishedStandTreeSimulator();

            var treeData = new LayerData(compartment, ApiLayerType.Trees);
            var saplingData = new LayerData(compartment, ApiLayerType.Saplings);
            var overstoreyData = new LayerData(compartment, ApiLayerType.Overstorey);
            // LayerData matches layer types by equality, so this picks only layers whose type is
            // exactly the combined Trees and RetainedTrees value, not plain tree layers.
            var retainedTreesData = new LayerData(compartment, ApiLayerType.Trees | ApiLayerType.RetainedTrees);

            // Species-to-layer-id maps that are later used to tag the generated trees with their
            // source layer.
            var layerIdsForTrees = new Dictionary<SpeciesCode, Guid>();
            var layerIdsForSaplings = new Dictionary<SpeciesCode, Guid>();
            var layerIdsForOverstorey = new Dictionary<SpeciesCode, Guid>();
            var layerIdsForRetainedTrees = new Dictionary<SpeciesCode, Guid>();
            foreach (var id in treeData.LayerIdForSpecies)
                layerIdsForTrees.Add(id.Key, id.Value);
            foreach (var id in saplingData.LayerIdForSpecies)
                layerIdsForSaplings.Add(id.Key, id.Value);
            foreach (var id in overstoreyData.LayerIdForSpecies)
                layerIdsForOverstorey.Add(id.Key, id.Value);
            foreach (var id in retainedTreesData.LayerIdForSpecies)
                layerIdsForRetainedTrees.Add(id.Key, id.Value);

            var initialState = compartment.InitialState;
            {
                if (treeData.HasData)
                {
                    // All species in the layer share one diameter distribution, the last value in
                    // DiamDistType; per-species basal area, stems and mean heights drive the
                    // generation.
                    tSimulator.CreateTreesAndAddToPredictionUnit(
                        _pu,
                        treeData.BasalAreaPerSpecies,
                        treeData.MeanAge, plotArea, 10, treeData.DiamDistType.Values.Last(),
                        TreeLayerTypeCode.MainLayerOrOneLayer,
                        treeData.StemsPerSpecies, treeData.MeanHeightPerSpecies,
                        ControlCategory, _prodModel, heightCalibrationWeight);

                    // Bestandskorrekturfaktoren berechnen
                    var calculator = new CorrectionFactorCalculator();
                    // Correction factors come from the layer's basal area per species group, the
                    // basal-area-weighted mean heights and the layer totals.
                    calculator.Calculate(_tEngine, _tu, heightCalibrationWeight,
                                         treeData.BasalAreaPerSpeciesCollection,
                                         treeData.MeanHeightPerSpeciesCollection,
                                         treeData.MeanHeight, treeData.BasalArea, false);
                    _tu.CorrectionFactors = new CorrectionFactorDictionary();
                    var corrFactors = calculator.CorrFactor[_tu.TreatmentUnitGuid];
                    // One factor is stored for every species group key, each under the species
                    // code that the group maps to; groups absent from the layer still get the
                    // value that corrFactors holds for them.
                    foreach (SpeciesGroupCode speciesGroup in SpeciesCollectionBase<double>.Keys)
                    {
                        var species = speciesGroup.GetSpeciesCode();
                        var newCorrFactor = new CorrectionFactor();
                        newCorrFactor.CorrFactorHeightCalculated = corrFactors[speciesGroup];
                        _tu.CorrectionFactors.Add(species, newCorrFactor);
                    }

                    // Every tree in the prediction unit gets a tree-layer id at this point,
                    // overwriting any id it already had.
                    foreach (Tree tree in _pu.Trees)
                        tree.LayerId = getLayerIdForTree(tree, layerIdsForTrees);
                }

                if (retainedTreesData.HasData)
                {
                    tSimulator.CreateTreesAndAddToPredictionUnit(
                        _pu,
                        retainedTreesData.BasalAreaPerSpecies,
                        retainedTreesData.MeanAge, plotArea, 10, retainedTreesData.DiamDistType.Values.Last(),
                        TreeLayerTypeCode.WaitingUnbreeded,
                        retainedTreesData.StemsPerSpecies, retainedTreesData.MeanHeightPerSpecies,
                        ControlCategory, _prodModel, heightCalibrationWeight);

                    // Only trees still at Guid.Empty are tagged, so trees already tagged by the
                    // main-tree step keep their ids.
                    foreach (Tree tree in _pu.Trees)
                        if (tree.LayerId == Guid.Empty)
                            tree.LayerId = getLayerIdForTree(tree, layerIdsForRetainedTrees);
                }

                if (overstoreyData.HasData)
                {
                    // Heights per species are passed as null here, although the overstorey's mean
                    // heights still feed the correction factors below.
                    tSimulator.CreateTreesAndAddToPredictionUnit(
                        _pu,
                        overstoreyData.BasalAreaPerSpecies,
                        overstoreyData.MeanAge, plotArea, 10, overstoreyData.DiamDistType.Values.Last(),
                        TreeLayerTypeCode.OverstoreyLayer,
                        overstoreyData.StemsPerSpecies, null,
                        ControlCategory, _prodModel, heightCalibrationWeight);

                    // Bestandskorrekturfaktoren berechnen
                    var calculator = new CorrectionFactorCalculator();
                    calculator.Calculate(_tEngine, _tu, heightCalibrationWeight,
                                         overstoreyData.BasalAreaPerSpeciesCollection,
                                         overstoreyData.MeanHeightPerSpeciesCollection,
                                         overstoreyData.MeanHeight, overstoreyData.BasalArea, false);
                    // Overstorey factors go into their own dictionary, so the main-layer factors
                    // set above stay untouched.
                    _tu.OverstoreyCorrectionFactors = new CorrectionFactorDictionary();
                    var corrFactors = calculator.CorrFactor[_tu.TreatmentUnitGuid];
                    foreach (SpeciesGroupCode speciesGroup in SpeciesCollectionBase<double>.Keys)
                    {
                        var species = speciesGroup.GetSpeciesCode();
                        var newCorrFactor = new CorrectionFactor();
                        newCorrFactor.CorrFactorHeightCalculated = corrFactors[speciesGroup];
                        _tu.OverstoreyCorrectionFactors.Add(species, newCorrFactor);
                    }

                    foreach (Tree tree in _pu.Trees)
                        if (tree.LayerId == Guid.Empty)
                            tree.LayerId = getLayerIdForTree(tree, layerIdsForOverstorey);
                }

                // Saplings
                if (saplingData.HasData)
                {
                    // Das gibt's _jetzt_ in der API (v2.24.0)
                    var realHeights = compartment.InitialState.TreeLayers.Where(l => l.LayerType == ApiLayerType.Saplings).ToDictionary(l => l.LayerSpeciesCode,
                                                                                       l => l.LayerMeanHeight.GetValueOrDefault());

                    ApiSaplingSimulator saplingSimulator = new ApiSaplingSimulator(_prod,
                                                                                   saplingData.StemsPerSpecies,
                                                                                   compartment.InitialState.MainSpecies,
                                                                                   realHeights);

                    // HACK In PRODEST, the initial heights are too high, and the heights are therefor adjusted downwards...
                    // ...which the mean height for saplings only indicates. This is a _hack_ to handle this...
                    double meanHeightSaplings = saplingData.MeanHeightPerSpeciesCollectionSaplings[compartment.InitialState.MainSpecies];
                    // A stem-weighted mean height of zero, for example when the main species has
                    // no sapling heights, is replaced by a stand mean height computed from the
                    // main species, mean age and the pine and spruce site indices.
                    if (meanHeightSaplings < double.Epsilon)
                        meanHeightSaplings = StandObjectCalculator.CalculateMeanHeight(compartment.InitialState.MainSpecies,
                                                                                       compartment.InitialState.MeanAge,
                                                                                       compartment.SiteData.SiteIndexPine,
                                                                                       compartment.SiteData.SiteIndexSpruce);

                    saplingSimulator.SimulateRegeneration(_tu, null, meanHeightSaplings);

                    // Before and after states of the prediction unit, and then the treatment unit,
                    // are refreshed so the regenerated saplings are counted.
                    _pu.UpdateBefore();
                    _pu.UpdateAfter();
                    _tu.UpdateAfter();

                    // Saplings and waiting saplings both take their ids from the sapling layers,
                    // overwriting whatever id they had.
                    foreach (Tree tree in _pu.Trees.SaplingsOnly)
                        tree.LayerId = getLayerIdForTree(tree, layerIdsForSaplings);
                    foreach (Tree tree in _pu.Trees.WaitingSaplingsOnly)
                        tree.LayerId = getLayerIdForTree(tree, layerIdsForSaplings);
                }

                // The engine is initialized only after all layers are generated and the correction
                // factors are set.
                _tEngine.Initialize(_tu, false, true);

                return HeurekaObjectFactory.CreateApiTrees(0, _pu.Trees);
            }
        }

        /// <summary>
        /// Resolves a layer id in three steps: an exact species match, then the first entry whose
        /// species falls in the tree's species group, then simply the first entry. For example,
        /// with only one spruce entry present, a tree of another species in the spruce group gets
        /// the spruce layer's id. An empty map makes First throw InvalidOperationException.
        /// </summary>
        private Guid getLayerIdForTree(Tree tree, IDictionary<SpeciesCode, Guid> codes)
        {
            if (codes.TryGetValue(tree.Species, out var layerId))
                return layerId;

            foreach (var pair in codes)
                if (pair.Key.GetSpeciesGroupCode() == tree.SpeciesGroup)
                    return pair.Value;

            return codes.First().Value;
        }


        /// <summary>
        /// Answers the regeneration simulator's questions with fixed choices: seed-tree
        /// regeneration, not breeded, the main species whatever the stem counts are, and the stem
        /// numbers given at construction.
        /// </summary>
        internal class ApiSaplingSimulator : RegenerationSimulatorUsingStandRegister
        {
            private readonly SpeciesDict _stemsPerSpecies;
            private readonly SpeciesGroupCode _mainSpecies;

            public ApiSaplingSimulator(Production production,
                                       SpeciesDict stemsPerSpecies,
                                       SpeciesGroupCode mainSpecies,
                                       IDictionary<SpeciesCode, double> targetHeightsPerSpecies)
                : base(production)
            {
                _stemsPerSpecies = stemsPerSpecies;
                _mainSpecies = mainSpecies;
                // Target heights per species are handed to the base simulator, so saplings are
                // steered toward the heights measured in the layers.
                TargetHeightsPerSpecies = targetHeightsPerSpecies;
            }

            /// <summary>
            /// Only the first constructor sets the stem counts and the main species; with this one
            /// GetStemsPerSpecies returns null and GetRegenerationSpecies returns the enum's
            /// default value.
            /// </summary>
            public ApiSaplingSimulator(TreatmentModelControlTable trmtModConfig,
                                       Production production,
                                       ProductionModelControlTable prodModConfig,
                                       IDictionary<SpeciesCode, double> targetHeightsPerSpecies)
                : base(trmtModConfig, production, prodModConfig)
            {
                TargetHeightsPerSpecies = targetHeightsPerSpecies;
            }

            protected override SpeciesDict GetStemsPerSpecies()
            {
                return _stemsPerSpecies;
            }

            protected override RegenerationMethodCode GetRegenerationMethod()
            {
                return RegenerationMethodCode.SeedTrees;
            }

            protected override SpeciesGroupCode GetRegenerationSpecies(SpeciesDict stemsPerSpecies)
            {
                return _mainSpecies;
            }

            protected override bool GetRegenerationBreeded()
            {
                return false;
            }
        }

        /// <summary>
        /// Collects every compartment layer of one exact layer type into per-species dictionaries,
        /// plus mean age, mean height and total basal area for the correction factors.
        /// </summary>
        private class LayerData
        {
            // converts initial state to HeurekaInput data
            public ApiLayerType LayerType { get; set; }

            // API properties
            public SpeciesDict BasalAreaPerSpecies { get; set; }

            public SpeciesDict StemsPerSpecies { get; set; }

            public SpeciesDict MeanHeightPerSpecies { get; set; }

            public IDictionary<SpeciesCode, Guid> LayerIdForSpecies { get; set; }

            /// <summary>
            /// The caller uses only Values.Last() of this map as the distribution for the whole
            /// layer.
            /// </summary>
            public IDictionary<SpeciesCode, Distribution> DiamDistType { get; set; }

            public IDictionary<SpeciesCode, ApiLayerType> PlotTypes { get; set; }

            /// <summary>
            /// True as soon as at least one matching layer exists, even if all of its values are
            /// missing.
            /// </summary>
            public bool HasData { get; set; }

            // Helper things
            public double MeanAge { get; set; }

            public double MeanHeight { get; set; }

            /// <summary>
            /// Sum of basal area per hectare, with missing values counted as 0.
            /// </summary>
            public double BasalArea { get; set; }

            public SpeciesCollection BasalAreaPerSpeciesCollection
            {
                get { return BasalAreaPerSpecies.ToSpeciesCollection(); }
            }

            /// <summary>
            /// Mean height per species group, weighted by basal area, looked up for every
            /// SpeciesCode value. Example: basal area 10 at 20 m and 30 at 12 m in one group gives
            /// (200 + 360) / 40 = 14 m.
            /// </summary>
            public SpeciesCollection MeanHeightPerSpeciesCollection
            {
                get
                {
                    var b = new SpeciesCollection();
                    var h = new SpeciesCollection();

                    foreach (SpeciesCode speciesCode in Enum.GetValues(typeof(SpeciesCode)))
                    {
                        var group = speciesCode.GetSpeciesGroupCode();
                        b[group] += BasalAreaPerSpecies[speciesCode];
                        h[group] += BasalAreaPerSpecies[speciesCode] * MeanHeightPerSpecies[speciesCode];
                    }

                    return h / b;
                }
            }

            /// <summary>
            /// Same as above but weighted by stem numbers. Example: 1000 stems at 2 m and 3000 at 1
            /// m give (2000 + 3000) / 4000 = 1.25 m.
            /// </summary>
            public SpeciesCollection MeanHeightPerSpeciesCollectionSaplings
            {
                get
                {
                    var s = new SpeciesCollection();
                    var h = new SpeciesCollection();

                    foreach (SpeciesCode speciesCode in Enum.GetValues(typeof(SpeciesCode)))
                    {
                        var group = speciesCode.GetSpeciesGroupCode();
                        s[group] += StemsPerSpecies[speciesCode];
                        h[group] += StemsPerSpecies[speciesCode] * MeanHeightPerSpecies[speciesCode];
                    }

                    return h / s;
                }
            }

            public LayerData(ApiCompartment compartment, ApiLayerType layerType)
            {
                LayerType = layerType;
                BasalAreaPerSpecies = new SpeciesDict();
                StemsPerSpecies = new SpeciesDict();
                MeanHeightPerSpecies = new SpeciesDict();
                LayerIdForSpecies = new Dictionary<SpeciesCode, Guid>();
                DiamDistType = new Dictionary<SpeciesCode, Distribution>();
                PlotTypes = new Dictionary<SpeciesCode, ApiLayerType>();

                HasData = false;
                // Despite its name, stems sums basal area, and it serves as the weight total for
                // the weighted means.
                double massAge = 0, stems = 0, massHeight = 0, totalHeight = 0;
                int w = 0;
                var valuesAvailable = true; // this doesn't check all values

                // Some redundancy in this but these values are used for Correction Factors...
                foreach (var layer in compartment.InitialState.TreeLayers.Where(s => s.LayerType == layerType))
                {
                    w++;
                    BasalAreaPerSpecies.Add(layer.LayerSpeciesCode, layer.LayerBasalAreaPerHa.GetValueOrDefault());
                    StemsPerSpecies.Add(layer.LayerSpeciesCode, layer.LayerStemsPerHa.GetValueOrDefault());
                    MeanHeightPerSpecies.Add(layer.LayerSpeciesCode, layer.LayerMeanHeight.GetValueOrDefault());
                    // LayerIdForSpecies is a standard Dictionary, so two layers with the same
                    // species and type throw ArgumentException here at the latest.
                    LayerIdForSpecies.Add(layer.LayerSpeciesCode, layer.LayerID);
                    DiamDistType.Add(layer.LayerSpeciesCode, layer.DiameterDistributionClass);
                    PlotTypes.Add(layer.LayerSpeciesCode, layer.LayerType);

                    // One layer without basal area turns off weighting for the whole layer type,
                    // although its values still count in the plain sums.
                    if (layer.LayerBasalAreaPerHa.HasValue)
                    {
                        massAge += layer.LayerMeanAge * layer.LayerBasalAreaPerHa.Value;
                        massHeight += layer.LayerMeanHeight.GetValueOrDefault() * layer.LayerBasalAreaPerHa.Value;
                        stems += layer.LayerBasalAreaPerHa.Value;
                    }
                    else
                        valuesAvailable = false;
                    // MeanAge only accumulates a plain sum here and is replaced by a mean after
                    // the loop.
                    MeanAge += layer.LayerMeanAge;
                    totalHeight += layer.LayerMeanHeight.GetValueOrDefault();
                    BasalArea += layer.LayerBasalAreaPerHa.GetValueOrDefault();
                    HasData = true;
                }

                // Basal-area-weighted means apply when all layers have basal area; otherwise plain
                // means are taken over the w layers. Example: ages 40 and 60 with basal areas 10
                // and 30 give 2200 / 40 = 55, but 50 if one basal area is missing. With no layers,
                // both means stay 0.
                if (valuesAvailable && stems > 0)
                {
                    MeanAge = massAge / stems;
                    MeanHeight = massHeight / stems;
                }
                else if (w > 0)
                {
                    MeanAge = MeanAge / w;
                    MeanHeight = totalHeight / w;
                }
            }
        }
    }
}
