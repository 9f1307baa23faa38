/*
 * Builds Heureka domain objects from API compartment data and turns simulated trees back into API
 * trees. Species selection sums the layers per species, using sapling stems for sapling plots and
 * tree volume otherwise, and prefers conifers when enough are present. CreateTreatmentUnit wraps a
 * single prediction unit in a treatment unit and sets its plot type from the layers. It then
 * passes both units to DiameterDistributionCalculator to produce the tree list. The site-data
 * overloads all funnel into one that derives missing latitude, climate, county and coast values
 * from the coordinates.
 */
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.HeurekaAPI.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.HeurekaAPI.Calculators;
using Teldevex.Heureka.HeurekaAPI.GIS;
using Teldevex.Heureka.BaseLayer.GIS;

namespace Teldevex.Heureka.HeurekaAPI.Factories
{
    public class HeurekaObjectFactory
    {
        #region Fields

        private readonly TreatmentUnitEngine _treatmentUnitEngine;
        /// <summary>
        /// Age-to-breast-height model, built once in the constructor from the engine's production
        /// model configuration and settings.
        /// </summary>
        private IAgeToBreastHeight _ageToBhFunc;

        #endregion

        #region c'tor

        /// <summary>
        /// treatmentUnitEngine must be non-null, because its configuration and settings are read
        /// here immediately.
        /// </summary>
        internal HeurekaObjectFactory(TreatmentUnitEngine treatmentUnitEngine)
        {
            _treatmentUnitEngine = treatmentUnitEngine;
            _ageToBhFunc = treatmentUnitEngine.ProductionModelConfiguration.ConstructAgeToBreastHeightModel(treatmentUnitEngine.ISetting);
        }

        #endregion

        #region Tree/compartment stuff

        /// <summary>
        /// Uses the same selection as GetDominantSpecies, but always ranks by sapling stems, even
        /// when tree layers hold more stems than saplings.
        /// </summary>
        internal static SpeciesGroupCode GetRegenerationSpecies(ApiCompartment compartment, int coniferCriteria)
        {
            return getDominantSpecies(compartment, coniferCriteria, true);
        }

        /// <summary>
        /// Ranks by sapling stems or by tree volume, depending on which layer type has more stems
        /// per hectare.
        /// </summary>
        internal static SpeciesGroupCode GetDominantSpecies(ApiCompartment compartment, int coniferCriteria)
        {
            return getDominantSpecies(compartment, coniferCriteria, false);
        }

        /// <summary>
        /// Example with coniferCriteria 200: sapling layers hold pine 300 and birch 500 stems, and
        /// there are no trees. This is a sapling plot, and conifer stems total 300, which is at
        /// least 200. Pine is therefore returned even though birch has more stems.
        /// </summary>
        private static SpeciesGroupCode getDominantSpecies(ApiCompartment compartment, int coniferCriteria, bool onlySaplings)
        {
            var saplingStems = new SpeciesCollection();
            var treeVolume = new SpeciesCollection();
            var treeBasalArea = new SpeciesCollection();
            var totalStemsPerSpecies = new SpeciesCollection();
            double stemsSaplings = 0, stems = 0, totalVol = 0;
            // Only layers whose type equals Saplings or Trees exactly feed the ranking sums.
            // Layers with any other type, such as Overstorey, count only toward
            // totalStemsPerSpecies.
            foreach (var layer in compartment.InitialState.TreeLayers)
            {
                if (layer.LayerType == ApiLayerType.Saplings)
                {
                    // A missing stem count adds zero.
                    saplingStems[layer.LayerSpeciesGroupCode] +=
                        layer.LayerStemsPerHa.GetValueOrDefault();
                    stemsSaplings += layer.LayerStemsPerHa.GetValueOrDefault();
                }
                else if (layer.LayerType == ApiLayerType.Trees)
                {
                    treeVolume[layer.LayerSpeciesGroupCode] +=
                        layer.LayerVolumePerHa;
                    treeBasalArea[layer.LayerSpeciesGroupCode] +=
                        layer.LayerBasalAreaPerHa.GetValueOrDefault();
                    totalVol += layer.LayerVolumePerHa;
                    stems += layer.LayerStemsPerHa.GetValueOrDefault();
                }
                // This sum covers every layer type and is used for the conifer threshold and for
                // the empty-plot fallback.
                totalStemsPerSpecies[layer.LayerSpeciesGroupCode] +=
                    layer.LayerStemsPerHa.GetValueOrDefault();
            }
            // Ties in stem count go to trees. Passing onlySaplings forces sapling ranking even
            // when there are no sapling stems, which then falls through to the stem-count fallback
            // below.
            var isSaplingPlot = onlySaplings || stemsSaplings > stems;
            var refValue = isSaplingPlot ? stemsSaplings : totalVol;
            var refSpecies = isSaplingPlot ? saplingStems : treeVolume;
            // if there is nothing, return the species with most stems
            if (Math.Abs(refValue) < double.Epsilon)
            {
                return totalStemsPerSpecies.GetSpeciesWithHighestValue();
            }
            // Counts conifer stems over all layers, not only the layer type being ranked.
            var totalStemsConifers = SpeciesCodeConverter.Conifers
                .Sum(sp => totalStemsPerSpecies[sp]);
            // Only the proportion set that matches isSaplingPlot is read. Its divisor is non-zero
            // because refValue passed the check above.
            var propSaplings = saplingStems.Clone(); propSaplings.Multiply(1 / stemsSaplings);
            var propTrees = treeVolume.Clone(); propTrees.Multiply(1 / totalVol);
            // This is the conifer share of the reference measure; for example, conifer volume 120
            // out of a total of 200 gives 0.6, which triggers the conifer branch.
            var propConifers = SpeciesCodeConverter.Conifers.Sum(sp => isSaplingPlot ? propSaplings[sp] : propTrees[sp]);
            var dom = SpeciesGroupCode.Unknown;
            // if we have sufficient amount of conifers in the plot, go for them
            if (totalStemsConifers >= Math.Max(1, coniferCriteria) ||
                propConifers >= .5)
            {
                dom = getHighestSpecies(refSpecies, SpeciesCodeConverter.Conifers);
                // On a sapling plot that has no conifer saplings, the code falls back to conifer
                // tree volume, and then to conifer basal area.
                if (dom == SpeciesGroupCode.Unknown && isSaplingPlot) dom = getHighestSpecies(treeVolume, SpeciesCodeConverter.Conifers);
                if (dom == SpeciesGroupCode.Unknown && isSaplingPlot) dom = getHighestSpecies(treeBasalArea, SpeciesCodeConverter.Conifers);
            }
            // otherwise go for the dominating species on the plot or proportion of not too many conifers are present
            if (dom == 0)
                dom = getHighestSpecies(refSpecies, SpeciesCodeConverter.All);
            // Returns Unknown when neither pass finds a species with a positive reference value.
            return dom;
        }

        /// <summary>
        /// Only values strictly above zero can win, and ties keep the species that comes first in
        /// speciesFilter. For example, the values {spruce 40, pine 40} with pine listed first
        /// return pine. If every value is zero, the result is Unknown.
        /// </summary>
        private static SpeciesGroupCode getHighestSpecies(SpeciesCollection col, System.Collections.Generic.IEnumerable<SpeciesGroupCode> speciesFilter)
        {
            SpeciesGroupCode res = SpeciesGroupCode.Unknown;
            double max = 0;
            foreach (var species in speciesFilter)
            {
                if (col[species] > max)
                {
                    res = species;
                    max = col[species];
                }
            }

            return res;
        }

        /// <summary>
        /// Side effect: when any layer has the Saplings flag, this method rewrites the
        /// compartment's Trees layers to Overstorey. A later getDominantSpecies call on the same
        /// compartment then no longer counts those layers as trees. The tree list is returned
        /// through trees, and the treatment unit is the return value.
        /// </summary>
        internal TreatmentUnit CreateTreatmentUnit(ApiCompartment compartment,
            SiteData siteData, IControlCategory controlCategory, out IList<ApiTree> trees, double heightCalibrationWeight = 1)
        {
            double plotArea = 300;
            TreatmentUnit treatmentUnit = new TreatmentUnit(10, 1, "Dummy");

            var predictionUnit = new PredictionUnit(10, treatmentUnit, siteData) { PlotArea = plotArea };
            // The initial age comes from siteData.InitialAgeTotal rather than from the layer ages.
            predictionUnit.SiteData.SetInitialAgeManually(siteData.InitialAgeTotal);
            var meanAgePerSpecies = new SpeciesDict();
            foreach (var layer in compartment.InitialState.TreeLayers)
            {
                // Keyed by LayerSpeciesCode, not by the species group code used in species
                // selection.
                meanAgePerSpecies[layer.LayerSpeciesCode] = layer.LayerMeanAge;
            }
            predictionUnit.InitialMeanAgePerSpecies = meanAgePerSpecies;
            // The saplings check runs first, so a mix of saplings and trees gives a sapling plot.
            // If neither flag appears, the plot type is left unchanged.
            if (compartment.InitialState.TreeLayers.Any(s => s.LayerType.HasFlag(ApiLayerType.Saplings)))
            {
                // SapingPlot anropas PlotType = 2
                predictionUnit.BeforeArray[0].PlotType = Teldevex.Heureka.DomainLayer.CommonForestModels.PlotTypes.Saplings;
                foreach (var tl in compartment.InitialState.TreeLayers.Where(s =>
                             s.LayerType.HasFlag(ApiLayerType.Trees)))
                    tl.LayerType = ApiLayerType.Overstorey;
            }
            else if (compartment.InitialState.TreeLayers.Any(s => s.LayerType.HasFlag(ApiLayerType.Trees)))
            {
                // inventeringsYta anropas PlotType = 1
                predictionUnit.BeforeArray[0].PlotType = Teldevex.Heureka.DomainLayer.CommonForestModels.PlotTypes.Trees;
            }

            Teldevex.Heureka.DomainLayer.Forest.PredictionUnitCollection predictionUnitCollection = new Teldevex.Heureka.DomainLayer.Forest.PredictionUnitCollection();
            predictionUnitCollection.Add(predictionUnit);

            // The prediction unit has to be attached here, before the calculator below receives
            // the treatment unit.
            treatmentUnit.InitializePredictionUnits(predictionUnitCollection);

            var distCalc = new DiameterDistributionCalculator(_treatmentUnitEngine, controlCategory);


            ProductionModelControlTable table = controlCategory.GetControlTable<ProductionModelControlTable>();
            // heightCalibrationWeight defaults to 1 and is passed through unchanged.
            trees = distCalc.GetTreeList(compartment, heightCalibrationWeight, siteData, treatmentUnit, predictionUnit);

            return treatmentUnit;
        }

        #endregion


        #region resulting objects

        /// <summary>
        /// Passes latitude, climate, county and coast indicator as null, so the core overload
        /// derives all four from the coordinates and projection.
        /// </summary>
        public static SiteData CreateSiteDataObject(AgeType evenAgedClass,
            SoilMoistureType soilMoistureCode,
            VegetationType vegetationType,
            double eastCoordinate,
            double northCoordinate,
            double altitude,
            SpeciesGroupCode siteIndexSpecies,
            double siteIndex,
            SpeciesGroupCode regenerationSpecies,
            GroundLayerType? bottomFieldLayer = null,
            SoilDepth? soilDepth = SoilDepth.Deep,
            TextureType? soilTexture = null,
            bool ditch = false,
            bool peat = false,
            ProjectionInfo projection = null,
            IAgeToBreastHeight ageToBhFunc = null)
        {
            return CreateSiteDataObject(evenAgedClass, soilMoistureCode, vegetationType,
                eastCoordinate, northCoordinate, altitude,
                null, null, null, null,
                siteIndexSpecies, siteIndex, regenerationSpecies,
                bottomFieldLayer, soilDepth, soilTexture, ditch, peat, projection, ageToBhFunc);
        }

        /// <summary>
        /// The caller supplies latitude and county, and the core overload derives the climate code
        /// and coast indicator.
        /// </summary>
        public static SiteData CreateSiteDataObject(AgeType evenAgedClass,
            SoilMoistureType soilMoistureCode,
            VegetationType vegetationType,
            double eastCoordinate,
            double northCoordinate,
            double altitude,
            double latitude,
            CountyCode county,
            SpeciesGroupCode siteIndexSpecies,
            double siteIndex,
            SpeciesGroupCode regenerationSpecies,
            GroundLayerType? bottomFieldLayer,
            SoilDepth? soilDepth = SoilDepth.Deep,
            TextureType? soilTexture = null,
            bool ditch = false,
            bool peat = false,
            ProjectionInfo projection = null,
            IAgeToBreastHeight ageToBhFunc = null)
        {
            return CreateSiteDataObject(evenAgedClass, soilMoistureCode, vegetationType,
                eastCoordinate, northCoordinate, altitude,
                latitude, null, county, null,
                siteIndexSpecies, siteIndex, regenerationSpecies,
                bottomFieldLayer, soilDepth, soilTexture, ditch, peat, projection, ageToBhFunc);
        }

        /// <summary>
        /// Any nullable location value left null is derived from the east and north coordinates,
        /// which must be in the given projection.
        /// </summary>
        public static SiteData CreateSiteDataObject(AgeType evenAgedClass,
            SoilMoistureType soilMoistureCode,
            VegetationType vegetationType,
            double eastCoordinate,
            double northCoordinate,
            double altitude,
            double? latitude,
            ClimateCode? climateCode,
            CountyCode? countyCode,
            bool? isCloseToCoast,
            SpeciesGroupCode siteIndexSpecies,
            double siteIndex,
            SpeciesGroupCode regenerationSpecies,
            GroundLayerType? bottomFieldLayer,
            SoilDepth? soilDepth = SoilDepth.Deep,
            TextureType? soilTexture = null,
            bool ditch = false,
            bool peat = false,
            ProjectionInfo projection = null,
            IAgeToBreastHeight ageToBhFunc = null)
        {
            // Without a projection, the coordinates are read as SWEREF99 TM.
            if (projection == null) projection = DotSpatial.Projections.KnownCoordinateSystems.Projected.NationalGridsSweden.SWEREF99TM;
            // This runs on both supplied and default projections, before any coordinate lookup
            // uses them.
            GISHelpers.UpdateAuthorityCodeForKnowCoordinateSystem(projection);

            if (!latitude.HasValue)
            {
                latitude = GISHelpers.LatitudeFromCoordinate(eastCoordinate, northCoordinate, projection);
            }

            // siteIndexSpecies is passed by ref, so the conversion may replace it, and SiteData
            // receives the replaced species.
            var siteIndexValue =
                ApiSiteIndexCalculator.ConvertToPineOrSpruce(ref siteIndexSpecies, siteIndex);
            var regenSpecies = regenerationSpecies;

            if (!climateCode.HasValue)
            {
                climateCode = HeurekaZones.GetClimateCode(eastCoordinate, northCoordinate, projection);
            }
            if (!countyCode.HasValue)
            {
                countyCode = HeurekaZones.GetCountyCode(eastCoordinate, northCoordinate, projection);
            }
            if (!isCloseToCoast.HasValue)
            {
                isCloseToCoast = HeurekaZones.GetCloseToCoastIndicator(eastCoordinate, northCoordinate, projection);
            }

            // This value is not the latitude, which is passed separately as latitude.Value; it
            // depends only on the coast indicator.
            var lat = isCloseToCoast.Value ? 20 : 100;

            // The county code also provides the region code through ToRegionCode2009.
            return new SiteData(
                siteIndexValue,
                siteIndexSpecies,
                regenSpecies,
                countyCode.Value,
                latitude.Value,
                altitude,
                vegetationType,
                ditch,
                countyCode.Value.ToRegionCode2009(),
                eastCoordinate,
                northCoordinate,
                null,
                peat,
                soilMoistureCode,
                lat,
                null,
                soilDepth,
                climateCode,
                "",
                soilTexture,
                false,
                bottomFieldLayer,
                null,
                CoordinateType.Actual,
                MaturityClassRISType.Unknown,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                ageToBhFunc);
        }

        /// <summary>
        /// Returns null when the tree's category for the period is InvalidTree or later in the
        /// enum, so callers must check for null. before chooses between the before and residual
        /// arrays for the category and the tree type.
        /// </summary>
        public static ApiTree CreateApiTree(Teldevex.Heureka.DomainLayer.Forest.Tree heuTree, Guid layerId, int heurekaPeriod = 0, bool before = true)
        {
            if ((before ? heuTree.TreeCategoryArray[heurekaPeriod] : heuTree.TreeCategoryResidualArray[heurekaPeriod]) >= TreeCategoryType.InvalidTree)
                return null;

            var predUnit = heuTree.PredictionUnit;
            var apiTree = new ApiTree
            {
                Diameter = heuTree.DiameterArray[heurekaPeriod],
                Species = heuTree.Species,
                SpeciesGroup = heuTree.SpeciesGroup,
                AgeBH = heuTree.AgeBHArray[heurekaPeriod],
                AgeTotal = heuTree.AgeTotalArray[heurekaPeriod],
                TreeType = before ? heuTree.TreeTypeArray[heurekaPeriod] : heuTree.TreeTypeResidualArray[heurekaPeriod],
                Height = heuTree.HeightArray[heurekaPeriod],
                Volume = heuTree.VolumeArray[heurekaPeriod],
                BarkThickness = heuTree.BarkThicknessArray[heurekaPeriod],
                StemsPerHa = heuTree.StemsArray[heurekaPeriod] * predUnit.TreeExpansionFactor,
                StemsOnPlot = heuTree.StemsArray[heurekaPeriod],
                Stems = heuTree.StemsArray[heurekaPeriod],
                StemsResidual = heuTree.StemsArray[heurekaPeriod],
                LayerId = heuTree.LayerId,
                TreeGuid = heuTree.TreeGuid,
            };

            // Biomass stays at its default unless the period has biomass data.
            if (heuTree.BiomassArray[heurekaPeriod] != null)
            {
                apiTree.Biomass = new ApiBiomass(heuTree.BiomassArray[heurekaPeriod]);

            }

            return apiTree;
        }

        /// <summary>
        /// Reads the before state of each tree for the period and drops trees that CreateApiTree
        /// rejects, so the list can be shorter than heuTrees.
        /// </summary>
        internal static IList<ApiTree> CreateApiTrees(int heurekaPeriod, TreeCollection heuTrees)
        {
            var apiTrees = new List<ApiTree>();
            foreach (Tree heuTree in heuTrees)
            {
                var apiTree =
                    CreateApiTree(heuTree, heuTree.LayerId, heurekaPeriod);
                if (apiTree != null) apiTrees.Add(apiTree);
            }

            return apiTrees;
        }

        #endregion
    }
}
