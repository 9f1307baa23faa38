using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.HeurekaAPI.ConfigurationHandling;
using Teldevex.Heureka.HeurekaAPI.Calculators;
using Teldevex.Heureka.HeurekaAPI.Factories;
using Teldevex.Heureka.HeurekaAPI.Helpers;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using DomainCommon = Teldevex.Heureka.DomainLayer.CommonForestModels;
using DotSpatial.Projections;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    /// <summary>
    /// A compartment represents through site and stand data a specific coordinate and a regeneration model to describe the site
    /// For easier handling a statefull class is created that contains the relevant data
    /// </summary>
    public class ApiCompartment
    {
        private TreatmentUnitEngine _treatmentUnitEngine;

        /// <summary>
        /// Constructor for an object oriented model of a Heureka complient forest stand
        /// </summary>
        private ApiCompartment(DateTime startDate)
        {
            // The initial state is built before any site data exists; the public constructors fill
            // SiteData after this runs.
            InitialState = new ApiState(this,false)
                {
                    Date = startDate,
                    Description = "Initial state"
                };
            ProjectedStates = new List<ApiState>();

            CurrentProjectionDate = startDate;
        }



        public DateTime CurrentProjectionDate { get; set; }
    
        public GrowthCalculator GrowthCalculator { get; set; }

        public string Id { get; set; }

        public SiteData SiteData { get; set; }

        public TreatmentUnit TreatmentUnitObject { get; private set; }

        internal IList<ApiTree> ApiTrees { get; set; }

        public ApiState InitialState { get; set; }

        public IList<ApiState> ProjectedStates { get; set; }

        /// <summary>
        /// Constructor for an object oriented model of a Heureka complient forest stand
        /// </summary>
        public ApiCompartment(DateTime startDate,
            DomainCommon.AgeType evenAgedClass,
            DomainCommon.SoilMoistureType soilMoistureCode,
            DomainCommon.VegetationType vegetationType, 
            double eastCoordinate, 
            double northCoordinate, 
            double altitude,
            DomainCommon.SpeciesGroupCode siSpecies, 
            double siteIndex, 
            DomainCommon.SpeciesGroupCode? mainSpecies = null, 
            ProjectionInfo projection = null,
            DomainCommon.GroundLayerType? bottomFieldLayer = null,
            DomainCommon.SoilDepth? soilDepth = DomainCommon.SoilDepth.RatherShallow,
            bool ditch = false,
            bool peat = false,
            DomainCommon.TextureType? soilTexture = null,
            IList<ApiSpeciesInputData> speciesData = null,
            IControlCategory cc = null)
            : this(startDate)
        {
            // Without a control category the age-to-breast-height model is null and the factory
            // gets null.
            var ageModel = ((ProductionModelControlTable)cc?.GetControlTable(typeof(ProductionModelControlTable), true))
                ?.ConstructAgeToBreastHeightModel(cc);
            
            SiteData = HeurekaObjectFactory.CreateSiteDataObject(
                evenAgedClass, 
                soilMoistureCode, 
                vegetationType, 
                eastCoordinate, 
                northCoordinate, 
                altitude, 
                siSpecies,
                siteIndex, 
                mainSpecies ?? DomainCommon.SpeciesGroupCode.Unknown,
                bottomFieldLayer, 
                soilDepth, 
                soilTexture,
                ditch,
                peat,
                projection,
                ageModel);

            if (speciesData != null)
            {
                // Must run after SiteData is set, because adding layers reads
                // SiteData.RegenerationSpecies.
                AddTreeLayersFromSpeciesData(speciesData);
            }
        }

        /// <summary>
        /// Grow model for number of years regardless of schedule
        /// </summary>
        /// <param name="nbYears"></param>
        /// <param name="growthCalculator"> For non-initial values, if you want to force usage of a new growth calculator </param>
        /// <returns></returns>
        public ApiState Grow(int nbYears = 5, GrowthCalculator growthCalculator = null)
        {
            // A passed calculator replaces the stored one for this and later calls; otherwise the
            // stored one is reused, or a default one is created once.
            if (growthCalculator != null)
                GrowthCalculator = growthCalculator;
            else if (GrowthCalculator == null)
                GrowthCalculator = new GrowthCalculator(null);
            return GrowthCalculator.GrowStand(this, nbYears);
        }

        /// <summary>
        /// Run model until a specific date (untreated.Use the more detailed Grow method if you want to include treatments - see StandGrowthProjector )
        /// </summary>
        /// <param name="toDate"></param>
        /// <param name="growthCalculator"> For non-initial values, if you want to force usage of a new growth calculator </param>
        public ApiState Grow(DateTime toDate, GrowthCalculator growthCalculator = null)
        {
            if (growthCalculator != null)
                GrowthCalculator = growthCalculator;
            else if (GrowthCalculator == null)
                GrowthCalculator = new GrowthCalculator(null);
            return GrowthCalculator.GrowStand(this, toDate);
        }

        /// <summary>
        /// Progress from one specific state until another specific state (untreated.Use the more detailed Grow method if you want to include treatments - see StandGrowthProjector )
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="growthCalculator"> For non-initial values, if you want to force usage of a new growth calculator </param>
        public ApiState Grow(DateTime fromDate, DateTime toDate, GrowthCalculator growthCalculator = null)
        {
            if (growthCalculator != null)
                GrowthCalculator = growthCalculator;
            else if (GrowthCalculator == null)
                GrowthCalculator = new GrowthCalculator(null);
            return GrowthCalculator.GrowStand(this, fromDate, toDate);
        }

        /// <summary>
        /// Run model according to schedule
        /// </summary>
        /// <param name="treatments"></param>
        /// <param name="toDate"></param>
        /// <param name="growthCalculator"> For non-initial values, if you want to force usage of a new growth calculator </param>
        public ApiState Grow(ICollection<ApiTreatment> treatments, DateTime toDate,
            GrowthCalculator growthCalculator = null)
        {
            if (growthCalculator != null)
                GrowthCalculator = growthCalculator;
            else if (GrowthCalculator == null)
                GrowthCalculator = new GrowthCalculator(null);
            return GrowthCalculator.GrowStand(this, treatments, toDate);
        }
        /// <summary>
        /// Constructor for an object oriented model of a Heureka complient forest stand
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="speciesData"></param>
        /// <param name="siteData"></param>
        public ApiCompartment(DateTime startDate,
            SiteData siteData,
            IList<ApiSpeciesInputData> speciesData = null) : this(startDate)
        {
            SiteData = siteData;
            if (speciesData != null)
            {
                AddTreeLayersFromSpeciesData(speciesData);
            }
        }


        /// <summary>
        /// Add a tree layer to list of tree layers
        /// </summary>
        public void AddTreeLayersFromSpeciesData(IList<ApiSpeciesInputData> speciesData)
        {

            if (speciesData == null)
                return;
            foreach (var speciesInputData in speciesData)
            {
                var layer = new ApiTreeLayerData
                {
                    LayerSpeciesCode = speciesInputData.Species,
                    LayerMeanHeight = speciesInputData.MeanHeight,
                    LayerStemsPerHa = speciesInputData.StemsPerHa,
                    LayerMeanAge = speciesInputData.MeanAge,
                    LayerType = speciesInputData.LayerType

                };
                // Saplings carry no basal area or diameters; for them these are forced to 0
                // whatever the input holds.
                if (speciesInputData.LayerType == ApiLayerType.Saplings)
                {
                    layer.LayerBasalAreaPerHa = 0;
                    layer.LayerMeanDiameterDgv = 0;
                    layer.LayerMeanDiameterDg = 0;

                }
                else
                {
                    layer.LayerBasalAreaPerHa = speciesInputData.BasalAreaPerHa;
                    layer.LayerMeanDiameterDgv = speciesInputData.MeanDiameterDgv;
                }
                InitialState.AddTreeLayer(layer);
            }

            // SiteData is read here before the null check below, so a null SiteData throws on this
            // line.
            if (SiteData.RegenerationSpecies != DomainCommon.SpeciesGroupCode.Unknown)
                InitialState.MainSpecies = SiteData.RegenerationSpecies;
            
            if (SiteData != null)
                SiteData.SetInitialAgeManually(InitialState.MeanAge);

        }

        /// <summary>
        /// Add a tree layer to list of tree layers
        /// </summary>
        public void AddTreeLayer(IEnumerable<ApiTreeLayerData> layers)
        {
            foreach (var layer in layers)
            {
                InitialState.AddTreeLayer(layer);
            }

            if (SiteData.RegenerationSpecies != DomainCommon.SpeciesGroupCode.Unknown)
                InitialState.MainSpecies = SiteData.RegenerationSpecies;
            
            if (SiteData != null)
                SiteData.SetInitialAgeManually(InitialState.MeanAge);

        }

        /// <summary>
        /// Add a tree layer to list of tree layers
        /// </summary>
        public void AddTreeLayer(ApiTreeLayerData layer)
        {
            InitialState.AddTreeLayer(layer);

            if (SiteData.RegenerationSpecies != DomainCommon.SpeciesGroupCode.Unknown)
                InitialState.MainSpecies = SiteData.RegenerationSpecies;
            
            if (SiteData != null)
                SiteData.SetInitialAgeManually(InitialState.MeanAge);
        }


     

        /// <summary>
        /// Retrieves the state from a specific date
        /// </summary>
        /// <param name="date">The date</param>
        /// <param name="beforeTreatment">If there are several tree lists, return the one from before the treatment or after the treatment</param>
        /// <returns>The requested state</returns>
        public ApiState GetState(DateTime date, bool beforeTreatment=true )
        {
            // The initial state answers only while nothing has been projected; after that only
            // projected states are searched.
            if (ProjectedStates.Count == 0 && InitialState.Date.IsSameDate(date))
            {
                return InitialState;
            }

            // Prefers the state on that date with the requested before/after-treatment side,
            // taking the last if there are several; otherwise any state on that date, or null.
            if (ProjectedStates.Any(s => s.Date.IsSameDate(date) && s.Before == beforeTreatment))
                return ProjectedStates.LastOrDefault(s => s.Date.IsSameDate(date) && s.Before == beforeTreatment);

            return ProjectedStates.LastOrDefault(s => s.Date.IsSameDate(date));
        }


        /// <summary>
        /// Retrieves layer with a specific layerguid
        /// </summary>
        /// <param name="layerId">LayerGuid</param>
        /// <param name="period"> Optional incase state is not the initial state</param>
        /// <returns> ApiTreeLayerData represents the data on a layer level.</returns>
        public ApiTreeLayerData GetLayer(Guid layerId, int? period = null)
        {
            if (period == null)
                return InitialState.GetLayer(layerId);

            // The period is a plain index into ProjectedStates, so it must be within 0 to Count-1;
            // the initial state is reached with null.
            return ProjectedStates[period.Value].GetLayer(layerId);
        }

        /// <summary>
        /// Retrieves layer with a specific speciesCode
        /// </summary>
        /// <param name="speciesCode">SpeciesCode</param>
        /// <param name="period"> Optional incase state is not the initial state</param>
        /// <returns> ApiTreeLayerData represents the data on a layer level.</returns>
        public ApiTreeLayerData GetLayer(DomainCommon.SpeciesCode speciesCode, int? period =null)
        {
            if (period == null)
                return InitialState.GetLayer(speciesCode);

            return ProjectedStates[period.Value].GetLayer(speciesCode);
         
        }
        
        /// <summary>
        ///     Retrieves layers with a specific speciesCode
        /// </summary>
        /// <param name="speciesCode">SpeciesCode</param>
        /// <param name="period"> Optional incase state is not the initial state</param>
        /// <returns> ApiTreeLayerData represents the data on a layer level.</returns>
        public IList<ApiTreeLayerData> GetLayers(DomainCommon.SpeciesCode speciesCode, int? period = null)
        {
            if (period == null)
                return InitialState.GetLayers(speciesCode);

            return ProjectedStates[period.Value].GetLayers(speciesCode);
        }

        /// <summary>
        /// Retrieves layer with a specific species
        /// </summary>
        /// <param name="date">Date for the layer</param>
        /// <param name="spList"> List of species groups to aggregate the species from</param>
        /// <returns> ApiTreeLayerData represents the data on a layer level.</returns>
        public ApiTreeLayerData GetSpecies(DateTime date, IList<DomainCommon.SpeciesGroupCode> spList)
        {
            return new ApiTreeLayerData(GetTreeList(date, spList), spList);
        }

        /// <summary>
        /// Initializes a new Heureka treatment unit for this compartment
        /// </summary>
        /// <param name="controlCategory"> Control category </param>
        /// <returns> ApiState represents the initial state</returns>
        public ApiState Initialize(IControlCategory controlCategory = null, double heightCalibration=1.0)
        {
            ApiState initialState = null;
            // Runs only once per compartment; later calls return null. Reset clears
            // TreatmentUnitObject to allow a rerun.
            if (TreatmentUnitObject == null)
            {
                if (controlCategory == null)
                {
                    controlCategory = ApiControlTableManager.Instance.CreateControlCategory();
                }

                var siteData = SiteData;
                if (siteData == null)
                    throw new Exception("SiteData cannot be null");
                // Regeneration species or main species must be set to something reasonable.
                if (SiteData.RegenerationSpecies == DomainCommon.SpeciesGroupCode.Unknown)
                {
                    var mctbl = controlCategory.GetControlTable<TreatmentModelControlTable>();
                    // 800.0 is the conifer criterion used when the control category has no
                    // treatment model table.
                    var species = HeurekaObjectFactory.GetRegenerationSpecies(this, mctbl?.ConiferCriteria ?? 800);
                    SiteData.SetRegenerationSpecies(species);
                    InitialState.MainSpecies = species;
                }

                
                
                // If climate is applied we need a special treatment unit engine
                var climtbl = (ClimateModelControlTable)controlCategory.GetControlTable(typeof(ClimateModelControlTable), true);
                // Created before the factory, which builds the treatment unit with this engine.
                _treatmentUnitEngine = (climtbl.ApplyClimateResponse) ? 
                    new ClimateTreatmentUnitEngine(controlCategory) : new TreatmentUnitEngine(controlCategory);
                
                // Runs after the regeneration species is chosen, so the check compares the layers
                // with the final species.
                checkForUnreasonableUserData();
                

                var fact = new HeurekaObjectFactory(_treatmentUnitEngine);
                
                var newTU = fact.CreateTreatmentUnit(this, siteData, controlCategory, out var trees, heightCalibration);
                ApiTrees = trees;
               
               
                TreatmentUnitObject = newTU;
                
                var calculator = new InitialStateCalculator(controlCategory, heightCalibration);
                initialState = calculator.CalculateInitialState(this);
            }

            return initialState;
        }

        /// <summary>
        /// Retrieves a stands' state from the previous date
        /// </summary>
        /// <param name="date"></param>
        /// <returns>null if a state from a previous date doesn't exist</returns>
        public ApiState GetPreviousState(DateTime date)
        {
            // If no projections were performed then no state is available.
            if (ProjectedStates.Count == 0)
                return null;

            // If projections, return first date
            if (ProjectedStates.Count == 1)
                return InitialState;

            // Find state before the provided date
            for (var i = ProjectedStates.Count-1;i>=0;i--)
            {
                // Scans from the newest state and returns the first strictly earlier than the
                // date; this relies on states being stored in date order.
                if (ProjectedStates[i].Date.IsEarlierThan(date))
                    return ProjectedStates[i];
            }

            // If none is found, the initial state is the previous state if it is earlier
            return InitialState.Date.IsEarlierThan(date) ? InitialState : null;
        }

        /// <summary>
        /// Retrieve all trees in the treatment unit for a specific date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public IList<ApiTree> GetTreeList(DateTime date)
        {
            if (TreatmentUnitObject == null)
                return null;

            // Trees are only listed for dates that have a projected state; the initial date alone
            // gives null.
            if (ProjectedStates.All(s => !s.Date.IsSameDate(date)))
                return null;

            var period = GetState(date).HeurekaPeriod;

            var treeList = new List<ApiTree>();
            foreach(var pu in TreatmentUnitObject.PredictionUnits)
            {
                var tc = pu.Trees;
                // Trees are re-created from the prediction units for the chosen period on every
                // call.
                var chachedTrees = HeurekaObjectFactory.CreateApiTrees(period, tc);
                foreach (var chachedTree in chachedTrees)
                {
                    treeList.Add(chachedTree);                     
                }
            }
            
            return treeList;
        }

        public IList<ApiTree> GetTreeList(DateTime date, Guid layerId)
        {
            if (TreatmentUnitObject == null)
                return null;

            if (ProjectedStates.All(s => !s.Date.IsSameDate(date)))
                return null;

            var period = GetState(date).HeurekaPeriod;

            var treeList = new List<ApiTree>();
            foreach (var pu in TreatmentUnitObject.PredictionUnits)
            {
                var tc = pu.Trees;
                var chachedTrees = HeurekaObjectFactory.CreateApiTrees(period, tc);
                foreach (var chachedTree in chachedTrees.Where(s => s.LayerId == layerId))
                {
                    {
                        treeList.Add(chachedTree);
                    }
                }
            }
            
            return treeList;
        }
        public IList<ApiTree> GetTreeList(DateTime date, IList<DomainCommon.SpeciesGroupCode> speciesList)
        {
            if (TreatmentUnitObject == null)
                return null;

            if (ProjectedStates.All(s => !s.Date.IsSameDate(date)))
                return null;

            var period = GetState(date).HeurekaPeriod;

            var treeList = new List<ApiTree>();
            foreach (var pu in TreatmentUnitObject.PredictionUnits)
            {
                var tc = pu.Trees;
                var chachedTrees = HeurekaObjectFactory.CreateApiTrees(period, tc);
                foreach (var chachedTree in chachedTrees.Where(s => speciesList.Contains(s.SpeciesGroup)))
                {
                    {
                        treeList.Add(chachedTree);
                    }
                }
            }
            
            return treeList;
        }

        internal Guid LayerIdIngrownTrees => InitialState.IngrownTreesLayerID;

        internal IDictionary<Guid, Guid> LayerIdForTrees { get; set; }

        internal TreatmentUnitEngine TreatmentUnitEngine => _treatmentUnitEngine;

        private void checkForUnreasonableUserData()
        {
            checkForWrongMainSpecies();
        }

        private void checkForWrongMainSpecies()
        {
            var belowGreenWoodTreesPerSpecies = new SpeciesCollection();
            var overstoreyTreesPerSpecies = new SpeciesCollection();
            foreach (var layer in InitialState.TreeLayers)
            {
                var spGrCode = DomainCommon.SpeciesCodeConverter.GetSpeciesGroupCode(layer.LayerSpeciesCode);
                if (layer.LayerType == ApiLayerType.Saplings)
                {
                    belowGreenWoodTreesPerSpecies[spGrCode] += layer.LayerStemsPerHa ?? 0;
                }
                else if (layer.LayerType == ApiLayerType.Trees)
                {
                    overstoreyTreesPerSpecies[spGrCode] += layer.LayerStemsPerHa ?? 0;
                }
            }

            // Throws only when the stand has trees but none of the regeneration species; an empty
            // stand passes. Layers other than saplings and trees are not counted.
            if (belowGreenWoodTreesPerSpecies[SiteData.RegenerationSpecies] +
                overstoreyTreesPerSpecies[SiteData.RegenerationSpecies] < double.Epsilon &&
                belowGreenWoodTreesPerSpecies.GetTotal() + overstoreyTreesPerSpecies.GetTotal() > double.Epsilon)
            {
                throw new Exception(
                    $"Api Compartment has incorrect main species. There are no trees of species code '{SiteData.RegenerationSpecies}'");
            }
        }

        /// <summary>
        /// Reset the compartment projection back to initial state
        /// </summary>
        public void Reset(IControlCategory controlCategory = null, double heightCalibration = 1.0)
        {
            // Drops all projections and the treatment unit so Initialize builds a new one from the
            // initial state.
            ProjectedStates.Clear();
            this.TreatmentUnitObject = null;
            Initialize(controlCategory, heightCalibration);
        }
    }
}
