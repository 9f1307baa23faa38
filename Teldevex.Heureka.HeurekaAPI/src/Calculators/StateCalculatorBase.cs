/*
 * Turns a Heureka treatment unit's trees and simulation results into API states.
 * GetTreeCollectionList groups the unit's trees into one collection per layer id.
 * GetPrognosisResultsPerLayer sums each collection for one or two periods into prognosis results.
 * CreateApiStateResult combines such layer results with the stand-level ForestData of one period
 * into an ApiState. The constructor fixes the control category, and later calls read it through
 * ControlCategory and GetControlTable. A layer's type and dominant species come from the tree
 * types and basal area found in its collection for the requested period.
 */
using System;
using Distribution = Teldevex.Heureka.DomainLayer.TreeListSimulation.Distribution;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreeListSimulation;
using Teldevex.Heureka.HeurekaAPI.ConfigurationHandling;
using Teldevex.Heureka.HeurekaAPI.Data;

namespace Teldevex.Heureka.HeurekaAPI.Calculators {
    
    /// <summary>
    /// Shared base for calculators that build ApiState objects from Heureka prognosis output; it
    /// keeps a control category and a domain category for the whole life of the instance.
    /// </summary>
    public abstract class StateCalculatorBase {

        /// <summary>
        /// Control category used for model settings; it is either the one passed to the constructor
        /// or a fresh one with Norway ingrowth.
        /// </summary>
        protected BaseLayer.ConfigurationHandling.IControlCategory _controlCategory;
        /// <summary>
        /// Domain category, always created fresh in the constructor from the ApiControlTableManager
        /// singleton.
        /// </summary>
        protected BaseLayer.ConfigurationHandling.IControlCategory _domainCategory;
        
        /// <summary>
        /// Weight used to calibrate forest height. 0 <= HeightCalibrationWeight <= 1
        /// with 0 as no weighting and 1 as complete weighting (which doesn't work)
        /// 
        /// Setting this weight will not force height to be within +/-  0.0001 of the
        /// given treeheight
        /// </summary>
        internal double HeightCalibrationWeight { get; set; }

        private IDictionary<Guid, TreatmentCollection> _treatmentCollectionList = new Dictionary<Guid, TreatmentCollection>();

        /// <summary>
        /// With no control category given, a new one is made and its production model table is
        /// switched to the Norway ingrowth model; a given category is used as it is. The height
        /// calibration weight defaults to 1.
        /// </summary>
        protected StateCalculatorBase(BaseLayer.ConfigurationHandling.IControlCategory controlCategory = null, double heightCalibrationWeight = 1D) {
            HeightCalibrationWeight = heightCalibrationWeight;
            if (controlCategory != null) {
                _controlCategory = controlCategory;
            }
            else {
                _controlCategory = ApiControlTableManager.Instance.CreateControlCategory();
                ((ProductionModelControlTable)_controlCategory.GetControlTable(typeof(ProductionModelControlTable), true)).
                    IngrowthModel = IngrowthModelType.Norway;
            }

            _domainCategory = ApiControlTableManager.Instance.CreateDomainCategory();

        }

        public BaseLayer.ConfigurationHandling.IControlCategory ControlCategory {
            get { return _controlCategory; }
        }

        /// <summary>
        /// Looks up the table by the runtime type of T and casts it, so the returned object must
        /// really be a T or the cast throws InvalidCastException.
        /// </summary>
        public T GetControlTable<T>() where T : BaseLayer.ConfigurationHandling.ControlTable {
            return (T)_controlCategory.GetControlTable(typeof(T), true);
        }



        /// <summary>
        /// Creates an ApiState
        /// </summary>
        /// <param name="date"></param>
        /// <param name="compartment"></param>
        /// <param name="results"></param>
        /// <param name="resultsFromHeureka"></param>
        /// <param name="heurekaPeriod"></param>
        /// <param name="before"></param>
        /// <returns></returns>
        internal ApiState CreateApiStateResult(DateTime date, ApiCompartment compartment,
            HeurekaPrognosisResult results, IList<Result> resultsFromHeureka, int heurekaPeriod, bool before = true) {
            
            // Uses the state at the date, or else the previous state, only to seed the
            // ingrown-trees flag; the loop below can set that flag but never clear it.
            ApiState state = compartment.GetState(date, true) ?? compartment.GetPreviousState(date);
            bool hasIngrownTreesLayer = state.HasIngrownTreesLayer;

            //  Add Tree layer data
            var layerData = new List<ApiTreeLayerData>();
            // Layers with zero stems per hectare are left out, so a layer that was emptied during
            // the period does not appear in the new state.
            foreach (var t in results.Values.Where(r => r.StemsPerHa > 0)) {
                var layer = new ApiTreeLayerData(t.SpeciesCode, t.MeanHeurekaAge, t.MeanTreeDiameterDgv, t.MeanTreeDiameterDg,
                    t.MeanTreeHeight, t.BasalAreaPerHa, t.StemsPerHa, t.VolumePerHa, Distribution.CONSTANT, t.LayerType);
                layer.SetLayerID(t.LayerGuid);
                if (layer.LayerType == ApiLayerType.IngrownTrees) {
                    hasIngrownTreesLayer = true;
                }
                if (t.BiomassPerHa != null) {
                    layer.LayerBiomass = t.BiomassPerHa;
                }
                layerData.Add(layer);
            }
            
            // Stand-level values come from the first ForestData entry of the given period, from
            // the before-treatment or after-treatment side as the before flag selects;
            // heurekaPeriod must be a valid index into resultsFromHeureka.
            ForestData pd = before ? (ForestData)resultsFromHeureka[heurekaPeriod].Before(typeof(ForestData))[0] :
                (ForestData)resultsFromHeureka[heurekaPeriod].After(typeof(ForestData))[0];
            var s = new ApiState(compartment, hasIngrownTreesLayer) {
                Date = date,
                HeurekaPeriod = heurekaPeriod,
                Before = before,
                MeanDiameterDgvExclOverstorey = pd.MeanDiameterDGVExclOverstorey,
                MeanHeightAllSpeciesExclOverstorey = pd.MeanHeightExclOverstorey,
                MeanAge = pd.MeanAgeTotalExclOverstorey,
                VolumeHa = pd.VolumeExclOverstorey,
                TreesPerHa = pd.NoOfStems,
                MainSpecies = pd.DominantSpecies
            };

            // Only period 0 before treatment is labelled "Initial state"; period 0 after
            // treatment, for example, gets "State in " followed by the short date.
            s.Description = (heurekaPeriod == 0 & before) ? "Initial state" : "State in " + date.ToShortDateString();
            s.AddTreeLayers(layerData);
            return s;
        }

        /// <summary>
        /// Returns a copy of the result list from tree unit
        /// </summary>
        /// <param name="tUnit"></param>
        /// <returns></returns>
        internal IList<Result> GetHeurekaResults(TreatmentUnit tUnit) {
            // These six result types are the ones copied out of the treatment unit; other result
            // types the unit holds are not part of the returned list.
            IList<Type> resultList = new List<Type>();
            resultList.Add(typeof(ForestData));
            resultList.Add(typeof(TreatmentData));
            resultList.Add(typeof(SpeciesData));
            resultList.Add(typeof(MortalityData));
            resultList.Add(typeof(GrowthData));
            resultList.Add(typeof(DomainLayer.Biomass.BiomassData));
            return tUnit.CopyResults(resultList);             
        }


        /// <summary>
        /// Returns one TreeCollection per layer id. Height calibration trees always go to the given
        /// ingrown layer guid, and trees without a layer id share a guid created anew on each call.
        /// A layer's collection is bound to the first prediction unit in which a tree of that layer
        /// appears, and trees of later units with the same layer id join that collection.
        /// </summary>
        protected IDictionary<Guid, TreeCollection> GetTreeCollectionList(TreatmentUnit tUnit, Guid ingrownTreesLayerGuid) {
            var collections = new Dictionary<Guid, TreeCollection>();
            var defaultLayerId = Guid.NewGuid();

            // Updates layerIds in treeCollection so that layerTypes are used for tree objects AND
            // only overstory layers are using set _layerGuid.
            foreach (PredictionUnit predictionUnit in tUnit.PredictionUnits) {
                var newPlotType = DomainLayer.CommonForestModels.PlotTypes.Valid; // Default if no plotType
                // The test and the reset act on the first prediction unit's Before period on every
                // pass of the loop. A plot type that carries the Overstorey flag is kept; any
                // other plot type becomes Valid.
                if (!tUnit.PredictionUnits[0].Before.PlotType.HasFlag(DomainLayer.CommonForestModels.PlotTypes.Overstorey)) {
                    //  If overstorey is set as plotType on predictionunit, the plottype for the whole unit is kept
                    //  as this gives results for the overstorey layer even if there are other trees
                    //  Obviously works badly if UnitInfo has multiple PredictionUnits with different plottypes and should
                    //  be changed if we use more plot types in the future.
                    tUnit.PredictionUnits[0].Before.PlotType = newPlotType;
                }
                
                // The unit's tree list is bracketed by BeginInit/EndInit while its trees get new
                // layer ids.
                predictionUnit.Trees.BeginInit();
                foreach (Tree tree in predictionUnit.Trees) {
                    if (tree.TreeCategory == TreeCategoryType.HeightCalibration) {
                        tree.LayerId = ingrownTreesLayerGuid;
                    }
                    else if (tree.LayerId == Guid.Empty) {
                        tree.LayerId = defaultLayerId;
                    }

                    if (!collections.ContainsKey(tree.LayerId)) {
                        var tCol = new TreeCollection(predictionUnit);
                        // Each new collection stays in init mode until every tree has been added;
                        // the loop after this one ends init for all of them.
                        tCol.BeginInit();
                        collections.Add(tree.LayerId, tCol);
                    }

                    collections[tree.LayerId].Add(tree);
                }
                predictionUnit.Trees.EndInit();
            }

            // End init for all collections
            foreach (var entry in collections) {
                entry.Value.EndInit();
            }

            return collections;
        }

        /// <summary>
        /// Builds one result set for firstPeriodIndex, plus a second only when endPeriodIndex is
        /// greater. For example, first 0 and end 3 give two sets, while an end of null, 0 or less
        /// gives one. Each set gets one HeurekaLayerResult per layer id.
        /// </summary>
        protected IList<HeurekaPrognosisResult> GetPrognosisResultsPerLayer(List<Treatment> treatmentList, IDictionary<Guid, TreeCollection> treeCollectionList, List<ApiTreeLayerData> layerDatas, 
            int firstPeriodIndex, int? endPeriodIndex = null, bool before = true) {


            var resultStart = new HeurekaPrognosisResult() {
                ResultPeriod = firstPeriodIndex,
            };

                // Create one result set for each needed period
            var resultSetForPeriods = new List<HeurekaPrognosisResult>() {
                resultStart
            };
            if (endPeriodIndex.HasValue && endPeriodIndex.Value > firstPeriodIndex) {
                resultSetForPeriods.Add(new HeurekaPrognosisResult {
                    ResultPeriod = endPeriodIndex.Value,
                });
            }

            var treatmentResults = new List<PeriodResults>();
            foreach (var kvp in treeCollectionList) {
                // For each layer
                var lyrId = kvp.Key;
                var col = kvp.Value;
                // The sort key follows the before flag: before-treatment or after-treatment basal
                // area per hectare.
                col.Sort(before ? TreeCollection.SortType.BeforeBasalAreaPerHa : TreeCollection.SortType.AfterBasalAreaPerHa, true);

                foreach (var resultSet in resultSetForPeriods) {
                    // check trees type
                    var layerType = col.IngrownTreesOnly.Count == col.Count
                        ? ApiLayerType.IngrownTrees
                        : getLayerTypeFromTreesInCollection(col, resultSet.ResultPeriod);

                    SpeciesCode spCode = getDominantSpecies(col, resultSet.ResultPeriod, before);
                    var aggrValues = before ? col.GetBefore(resultSet.ResultPeriod) : col.GetAfter(resultSet.ResultPeriod);
                    PredictionUnit.Period period = before ? col.PredictionUnit.BeforeArray[resultSet.ResultPeriod] : col.PredictionUnit.AfterArray[resultSet.ResultPeriod];
                    
                    // Existing layer data with the same id supplies the species code. Otherwise an
                    // EmptyLayer carries the dominant species computed above and a layer type
                    // derived from the period's plot type.
                    ApiTreeLayerData layerData = layerDatas.Any(s => s.LayerID == lyrId)
                        ? layerDatas.First(s => s.LayerID == lyrId)
                        : new EmptyLayer {
                            LayerSpeciesCode = spCode,
                            LayerType = LayerTypeConverter.ToApiPlotType(period.PlotType)
                        };

                    // When the period's plot type is exactly Overstorey, the arithmetic mean
                    // height and the main age of saplings are used; any other plot type uses the
                    // all-tree mean height and the total mean age. Volume and age are each passed
                    // twice, and the value after them is 0.
                    var result = new HeurekaLayerResult(lyrId,
                        aggrValues.MeanDiameterDGV,
                        aggrValues.MeanDiameterDG,
                        aggrValues.BasalArea,
                        aggrValues.NoOfStems,
                        period.PlotType == DomainLayer.CommonForestModels.PlotTypes.Overstorey
                            ? aggrValues.MeanHeightArithmeticSaplings
                            : aggrValues.MeanHeightAll,
                        aggrValues.Volume,
                        period.PlotType == DomainLayer.CommonForestModels.PlotTypes.Overstorey
                            ? aggrValues.MeanAgeMainSaplings
                            : aggrValues.MeanAgeTotal,
                        aggrValues.Volume,
                        period.PlotType == DomainLayer.CommonForestModels.PlotTypes.Overstorey
                            ? aggrValues.MeanAgeMainSaplings
                            : aggrValues.MeanAgeTotal,
                        0,
                        new ApiBiomass(aggrValues.Biomass),
                        layerData.LayerSpeciesCode,
                        layerType);

                    resultSet[lyrId] = result;
                    // Every result set receives the same list instance, and this method adds
                    // nothing to it.
                    resultSet.ResultsBeforeAfterList = treatmentResults;
                }
            }

            return resultSetForPeriods;
        }

        /// <summary>
        /// Return the dominant layerType from a treeCollection
        /// </summary>
        /// <param name="col"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        private ApiLayerType getLayerTypeFromTreesInCollection(TreeCollection col, int period) {

            // Count number of each treetypes present
            var counter = new Dictionary<TreeType, int>();
            // Counts how many trees of the collection have each tree type in the given period.
            foreach (var tree in col) {
                TreeType type = tree.TreeTypeArray[period];
                if (!counter.ContainsKey(type)) {
                    counter[type] = 0;
                }
                counter[type]++;
            }

            // Currently only one layerType for card is supported
            TreeType resType = counter.GetKeyWithHighestValue();
            // Sapling-like types are checked first, so a type that also carries the Overstorey
            // flag still maps to Saplings. Generated maps to the combined Trees and RetainedTrees
            // flags.
            if (((TreeType.New_Saplings | TreeType.Potential_Trees | TreeType.Sapling) & resType)>0) return ApiLayerType.Saplings;
            if (resType.HasFlag(TreeType.Overstorey))
                return ApiLayerType.Overstorey;
            if (resType.HasFlag(TreeType.Generated))
                return ApiLayerType.Trees | ApiLayerType.RetainedTrees;
            // If no other specified layer return Tree
            return ApiLayerType.Trees;
        }

        private SpeciesCode getDominantSpecies(TreeCollection treecol, int period, bool before) {
            IDictionary<SpeciesCode, double> speciesDictionary = new Dictionary<SpeciesCode, double>();

            // Only look at valid trees
            foreach (Tree tree in treecol.Valid) {
                // Each tree's basal area is its stem count times its per-tree basal area, with
                // residual stems used for the after-treatment side. For example, 120 stems × 0.02
                // adds 2.4 to that species.
                float cBA = (before ? tree.StemsArray[period] : tree.StemsResidualArray[period])*
                               tree.BasalAreaArray[period];
                if (speciesDictionary.ContainsKey(tree.Species)) {
                    speciesDictionary[tree.Species] += cBA;
                }
                else {
                    speciesDictionary[tree.Species] = cBA;
                }
            }

            //  Failback if no trees return empty, works with Card
            if (speciesDictionary.Any() == false) return SpeciesCode.Empty;

            //  Return species with highest BvPerHA

            return speciesDictionary.GetKeyWithHighestValue();
        }

        /// <summary>
        /// Store layerId and treeIds, assume all layerIds curr state tree to have layerId 0
        /// Thus tree guids are stored in dictionary with layerGuid as value
        /// </summary>
        /// <param name="compartment"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        protected IDictionary<Guid, Guid> GetLayerIdsForTreesDictionary(ApiCompartment compartment, DateTime date) {
            // Maps each tree guid at the date to its layer id. If a guid appears more than once,
            // the first layer id is kept.
            var treeList = compartment.GetTreeList(date);
            var TreeGuidToLayerGuid = new Dictionary<Guid, Guid>();
            foreach (var tree in treeList) {
                if (!TreeGuidToLayerGuid.ContainsKey(tree.TreeGuid)) {
                    TreeGuidToLayerGuid.Add(tree.TreeGuid, tree.LayerId);
                }
            }
            return TreeGuidToLayerGuid;
        }
    }
}
