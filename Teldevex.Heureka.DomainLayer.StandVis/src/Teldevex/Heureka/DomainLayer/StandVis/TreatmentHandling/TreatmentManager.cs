/*
 * Runs an interactive simulation of one treatment unit for stand visualization. It holds a loaded
 * or passed-in unit and a working clone, picks a growth engine from the project's control tables,
 * and offers grow, back, reset and treatment commands plus availability checks that leave a
 * tooltip reason. Commands act on the clone through a TreatmentUnitEngine and raise
 * TreatmentUnitChanged with a results snapshot, while loading or re-cloning the unit raises
 * TreatmentUnitReplaced. Project, control-table and visual-setting change events flow back into
 * SetProject, getTreatmentUnit and initializeTreatmentEngine, so later edits rebuild the engine or
 * reload the unit. Treatments that need variant settings swap the engine's ISetting for one call,
 * and RestoreTreatmentEngine puts the project default back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.Interpolation;
using Teldevex.Heureka.DomainLayer.Forest.SpeciesClass;
using static Teldevex.Heureka.DomainLayer.Forest.TreeCollection;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Spatial;
using Teldevex.Heureka.DomainLayer.StandVis.Spatial;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.BaseLayer.Database.Common;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling
{
    public class TreatmentManager
    {
        private readonly IProjectService _projectService;
        /// <summary>
        /// True when the first constructor gets a fixed unit: getTreatmentUnit then only re-clones
        /// _originalTreatmentUnit and never reads the database. False for the constructor that
        /// follows the active project's selected unit.
        /// </summary>
        private readonly bool _alwaysUseOriginalTreatmentUnit;
        /// <summary>
        /// Last text written by outputMessage, used to suppress an immediate repeat of the same
        /// message.
        /// </summary>
        private String _lastMessage;
        private StandVisTreatmentControlTable _treatmentControlTable;
        private ProductionModelControlTable _productionModelControlTable;
        /// <summary>
        /// Set when a production-model setting changes after period 0. The next Back or
        /// ResetCurrentPeriod that would land on period 0 then calls Reset, so the unit is rebuilt
        /// under the new settings. Reset clears it.
        /// </summary>
        private bool _resetTreatmentUnitOnBackToPeriod0;
        private IProject _project;
        private AnalysisArea _analysisArea;
        private bool _useIngrowth;
        /// <summary>
        /// Spatial flag seen at the last getStandWiseSettings call. When the control table's value
        /// differs from it, _tUnit is replaced with a fresh clone.
        /// </summary>
        private bool _useSpatialGrowth;
        private SpatialModel _spatialModel;
        private VisualForestManager _vfManager;
        /// <summary>
        /// Unit as loaded or passed in; it is never grown or treated itself. _tUnit is a clone of
        /// it, so a fresh working copy can be taken whenever the unit must be replaced.
        /// </summary>
        private TreatmentUnit _originalTreatmentUnit;
        private TreatmentUnit _tUnit;
        private TreatmentUnitEngine _tUnitEngine;
        /// <summary>
        /// The tooltip fields hold the reason set by the matching Possible check and returned by
        /// the Get...ToolTipText methods. They stay null until a check sets them.
        /// </summary>
        private string _cleaningToolTipText;
        private string _fellingToolTipText;
        private string _intensiveFertilizationToolTipText;

        private string _fertilizationToolTipText;
        private string _userResultDefinitionsToolTipText;

        /// <summary>
        /// Raised after grow, back, reset and treatment commands, the latter only when the engine
        /// reports success for thinning, selection and cleaning.
        /// </summary>
        public event EventHandler<TreatmentUnitEventArgs> TreatmentUnitChanged
        {
            add { _treatmentUnitChanged += value; }
            remove { _treatmentUnitChanged -= value; }
        }

        /// <summary>
        /// Raised when _tUnit is swapped for a new clone, so listeners can rebind to TreatmentUnit.
        /// </summary>
        public event EventHandler TreatmentUnitReplaced
        {
            add { _treatmentUnitReplaced += value; }
            remove { _treatmentUnitReplaced -= value; }
        }

        /// <summary>
        /// Fixed-unit mode. _spatialModel and _originalTreatmentUnit must be set before SetProject,
        /// because SetProject hands the project to the spatial model and getTreatmentUnit clones
        /// the original. This constructor follows visual-setting changes but does not subscribe to
        /// active-project changes, so the project read here remains the one in use.
        /// </summary>
        public TreatmentManager(TreatmentUnit treatmentUnit, IProgressReporter progressReporter)
        {
            _alwaysUseOriginalTreatmentUnit = true;
            _spatialModel = new SpatialModel(progressReporter);
            _originalTreatmentUnit = treatmentUnit;
            _projectService = Service<IProjectService>.Get();
            SetProject(_projectService.ActiveProject);
            //Initially assume project is opened, update simulation parameters
            PeriodHandler.UpdateSimulationParametersStrategic(false);
            AppSettingsManager.Settings<AppSettingsVisual>().PropertyChanged += VisualSettingsChanged;
        }

        /// <summary>
        /// Constructor for standard viz tool
        /// </summary>
        /// <param name="progressReporter"></param>
        public TreatmentManager(IProgressReporter progressReporter)
        {
            _alwaysUseOriginalTreatmentUnit = false;
            _spatialModel = new SpatialModel(progressReporter);
            _projectService = Service<IProjectService>.Get();
            // Subscribing before SetProject means later project switches go through the same
            // SetProject path. In this mode the unit is read from the analysis area's selected
            // TreatmentUnitGuid.
            _projectService.ActiveProjectChanged += _projectService_ActiveProjectChanged;
            SetProject(_projectService.ActiveProject);
        }

        /// <summary>
        /// Must be called before Thin, which reads the selected trees from _vfManager. Passes the
        /// manager to the spatial model, then re-initializes _tUnit through the engine exactly as
        /// Reset does. Requires a project to have been set, because _tUnitEngine is only created
        /// when SetProject receives a non-null project.
        /// </summary>
        public void SetVisualForestManager(VisualForestManager vfManager)
        {
            _spatialModel.SetVisualForestManager(vfManager);
            _vfManager = vfManager;
            var regSpec = getRegenerationSpecification();
            _tUnitEngine.Initialize(_tUnit, regSpec, new double[] { 0 });
        }

        /// <summary>
        /// Reads the regeneration specification for _tUnit from the treatment-model table of the
        /// default control category. That category belongs to the project service's active project,
        /// which is looked up again here rather than taken from _project.
        /// </summary>
        private RegenerationSpecification getRegenerationSpecification()
        {
            TreatmentModelControlTable cc = (TreatmentModelControlTable)ControlCategory.GetDefault(Service<IProjectService>.Get().ActiveProject, ControlCategoryType.ControlCategory).GetControlTable(typeof(TreatmentModelControlTable));
            return cc.GetRegenerationSpecificationForTreatmentUnit(_tUnit);

        }

        internal IProject Project
        {
            get { return _project; }
        }

        internal TreatmentUnitEngine TreatmentUnitEngine
        {
            get
            {
                return _tUnitEngine;
            }
        }

        /// <summary>
        /// Passing the same project returns at once, so nothing is reloaded. Otherwise it detaches
        /// from the old project's PropertyChanged, then loads the unit and reads stand-wise,
        /// production-model and drawing settings. It subscribes last, so projectPropertyChanged
        /// only runs once loading is complete. A null project clears both units but leaves the
        /// previous engine in place.
        /// </summary>
        private void SetProject(IProject p)
        {
            if (p == _project)
                return;

            if (_project != null)
            {
                _project.PropertyChanged -= projectPropertyChanged;
            }
            _project = p;

            // With a null project the null-conditional yields null, and the Possible checks that
            // test _analysisArea return false.
            _analysisArea = ((AnalysisArea)p?.GetItem(typeof(AnalysisArea)));
            _spatialModel.SetProject(p);

            if (p != null)
            {
                // getTreatmentUnit builds the engine, and getStandWiseSettings builds it again.
                // _useSpatialGrowth starts false, so on the first call with a spatial project
                // getStandWiseSettings replaces the freshly loaded clone once more.
                getTreatmentUnit();
                getStandWiseSettings(p);
                getProductionModelSettings(p);
                getDrawingSettings(p);
                p.PropertyChanged += projectPropertyChanged;
            }
            else
            {
                _originalTreatmentUnit = null;
                _tUnit = null;
            }
        }

        /// <summary>
        /// In fixed-unit mode only the working clone is redone. Otherwise the unit named by
        /// TreatmentUnitGuid is read through the forest manager and filled. It is dropped with a
        /// message on a database error or when it is impediment only. Both units then get the
        /// template's first forest domain. The engine is rebuilt after _tUnit is set, because the
        /// climate branch of initializeTreatmentEngine inspects _tUnit's coordinates.
        /// </summary>
        private void getTreatmentUnit()
        {
            _tUnit = null;
            if (_alwaysUseOriginalTreatmentUnit)
            {
                if (_originalTreatmentUnit != null)
                {
                    _tUnit = _originalTreatmentUnit.Clone();
                }
            }
            else
            {
                // Loading needs a selected unit and a database with a known provider. Otherwise
                // the original is cleared and _tUnit stays null.
                if (_analysisArea.TreatmentUnitGuid.HasValue &&
                    _analysisArea.ForestDb != null &&
                    _analysisArea.ForestDb.Provider != DbProvider.Unknown)
                {
                    try
                    {
                        _originalTreatmentUnit = _analysisArea.GetForestManager()
                            .GetTreatmentUnit(_analysisArea.TreatmentUnitGuid.Value, _analysisArea.MaxPeriods);
                        if (_originalTreatmentUnit != null)
                        {
                            _originalTreatmentUnit.FillSingleTreatmentUnit();
                        }
                        //Update after treatmentunit has been read since simluated parameters may have
                        //been altered
                        PeriodHandler.UpdateSimulationParametersStrategic(false);
                    }
                    catch (System.Data.Common.DbException e)
                    {
                        outputMessage(string.Format("Failed to load treatment unit from database {0}, reason {1}", _analysisArea.ForestDb, e.Message));
                        _originalTreatmentUnit = null;
                    }

                    if (_originalTreatmentUnit != null)
                    {
                        if (_originalTreatmentUnit.IsImpedimentOnly)
                        {
                            outputMessage(
                                "Treatment unit cannot be loaded since it only consists of impediment");
                            _originalTreatmentUnit = null;
                        }
                        else
                        {
                            _tUnit = _originalTreatmentUnit.Clone();
                        }
                    }
                }
                else
                {
                    _originalTreatmentUnit = null;
                }
            }



            // Index 0 means the template must hold at least one forest domain. The working unit's
            // control category comes from that domain's first connection.
            var fdd = _project.GetItem< ForestDomainTemplate>().ForestDomains[0];
            if (_originalTreatmentUnit != null)
            {
                _originalTreatmentUnit.ForestDomain = fdd;
            }

            if (_tUnit != null)
            {
                _tUnit.ForestDomain = fdd;
                _tUnit.TreatmentControlCategory = fdd.ControlCategoryConnections.First().ControlCategory;
            }
            initializeTreatmentEngine(_project);
            // Raised even when both units ended up null, so listeners also learn that nothing is
            // loaded.
            OnTreatmentUnitReplaced();
        }

        /// <summary>
        /// IsChanged notifications from the project itself are ignored. Every other change re-reads
        /// the stand-wise settings, which also rebuilds the engine. A production-model table change
        /// also refreshes the ingrowth flag, and a new TreatmentUnitGuid on the analysis area loads
        /// that unit.
        /// </summary>
        private void projectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Project && e.PropertyName == "IsChanged")
                return;

            getStandWiseSettings(_project);
            if (sender is ProductionModelControlTable)
            {
                getProductionModelSettings(_project);
            }
            else if (sender is AnalysisArea && (e.PropertyName == "TreatmentUnitGuid"))
            {
                getTreatmentUnit();
            }
        }

        /// <summary>
        /// Subscribed only by the fixed-unit constructor. A change to MaxAreaPlotted or
        /// MaxStemsPlotted reloads the unit, giving a new clone and a TreatmentUnitReplaced event.
        /// Any other visual setting only re-reads the spatial model's radii.
        /// </summary>
        private void VisualSettingsChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "MaxAreaPlotted"
                || propertyChangedEventArgs.PropertyName == "MaxStemsPlotted")
            {
                getTreatmentUnit();
            }
            else
            {
                getDrawingSettings(_project);
            }
        }

        /// <summary>
        /// Throws when the default control category lacks a production-model table. Ingrowth is on
        /// for any model type other than None.
        /// </summary>
        private void getProductionModelSettings(IProject p)
        {
            var cc = (ProductionModelControlTable)ControlCategory.GetDefault(p, ControlCategoryType.ControlCategory).GetControlTable(typeof(ProductionModelControlTable));
            if (cc == null)
            {
                throw new ApplicationException("Invalid configuration");
            }
            _useIngrowth = cc.IngrowthModel != IngrowthModelType.None;
        }

        /// <summary>
        /// Rebuilds the engine first, then throws if either the StandVis or the Tpg table is
        /// missing. The clone is replaced only when an original exists and the spatial flag differs
        /// from the stored one. The flag is stored afterwards in every case, so each change
        /// triggers one replacement.
        /// </summary>
        private void getStandWiseSettings(IProject p)
        {
            initializeTreatmentEngine(p);
            ControlCategory cc = ControlCategory.GetDefault(p, ControlCategoryType.ControlCategory);
            var controlTable = (StandVisControlTable) cc.GetControlTable(typeof (StandVisControlTable));
            if (controlTable == null)
            {
                throw new ApplicationException("Invalid configuration");
            }
            if (cc.GetControlTable(typeof(Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable)) == null)
            {
                throw new ApplicationException("Invalid configuration");
            }
            if (controlTable.Spatial != _useSpatialGrowth && _originalTreatmentUnit != null)
            {
                //Spatial setting has been altered, replace treatment unit
                _tUnit = _originalTreatmentUnit.Clone();
                OnTreatmentUnitReplaced();
            }
            _useSpatialGrowth = controlTable.Spatial;
        }

        /// <summary>
        /// Picks the engine from the default control category. Spatial is chosen if the StandVis
        /// table asks for it. Otherwise climate is chosen when climate response is on, the scenario
        /// is valid and _tUnit, if present, has coordinates. Otherwise the plain engine is used. It
        /// also moves the production-model change handler from the previous table to the current
        /// one. It throws if the StandVis or Tpg table is missing. The domain-settings category
        /// goes to the spatial and plain engines, while the climate engine gets null and the
        /// current calendar year.
        /// </summary>
        private void initializeTreatmentEngine(IProject p)
        {
            var cc = ControlCategory.GetDefault(p, ControlCategoryType.ControlCategory);
            var cct = ControlCategory.GetDefault(p, ControlCategoryType.DomainSettingsCategory);
            _treatmentControlTable = (StandVisTreatmentControlTable)cc.GetControlTable(typeof(StandVisTreatmentControlTable));
            if (_productionModelControlTable != null)
            {
                _productionModelControlTable.PropertyChanged -= productionModelControlTableOnPropertyChanged;
            }
            _productionModelControlTable = (ProductionModelControlTable)cc.GetControlTable(typeof(ProductionModelControlTable));
            if (_productionModelControlTable != null)
            {
                // The handler is added each time the engine is initialized, after being removed
                // from the previous table, so it is subscribed only once.
                _productionModelControlTable.PropertyChanged += productionModelControlTableOnPropertyChanged;
            }

            var standVisTable = (StandVisControlTable)cc.GetControlTable(typeof(StandVisControlTable));
            if (standVisTable == null)
            {
                throw new ApplicationException("Invalid configuration");
            }
            if (cc.GetControlTable(typeof(Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable)) == null)
            {
                throw new ApplicationException("Invalid configuration");
            }
            var climateTable = (ClimateModelControlTable)cc.GetControlTable(typeof(ClimateModelControlTable));

            // Spatial takes precedence over climate response; the climate setting is reported and
            // ignored.
            if (standVisTable.Spatial)
            {
                //Spatial growth model
                if (climateTable.ApplyClimateResponse)
                {
                    outputMessage("Spatial model and apply climate response is selected, both models cannot be used at the same time, continuing with spatial model");
                }
                _tUnitEngine = new SpatialTreatmentUnitEngine(cc, cct, _spatialModel, _analysisArea.ForestDb);
            }
            else if (climateTable.ApplyClimateResponse)
            {
                if (climateTable.ClimateScenario == null ||
                    !climateTable.ClimateScenario.IsValid())
                {
                    outputMessage(
                        "Apply climate response is selected but no valid climate scenario is defined, continuing without climate model.");
                    _tUnitEngine = new TreatmentUnitEngine(cc, cct, _analysisArea.ForestDb);
                }
                else
                {
                    if (_tUnit != null)
                    {
                        // A coordinate below 1 on either axis counts as missing, so X = 0 gives
                        // the plain engine. When _tUnit is null this check is skipped and the
                        // climate engine is used.
                        if (_tUnit.SiteData.CoordinatesSweref99.Y < 1f || _tUnit.SiteData.CoordinatesSweref99.X < 1f)
                        {
                            outputMessage("Apply climate response is selected but the selected treatment unit has no coordinates, continuing without climate model.");
                            _tUnitEngine = new TreatmentUnitEngine(cc, cct, _analysisArea.ForestDb);
                            return;
                        }
                    }

                    _tUnitEngine = new ClimateTreatmentUnitEngine(cc, null ,_analysisArea.ForestDb, DateTime.Now.Year);
        
                }
            }
            else
            {
                _tUnitEngine = new TreatmentUnitEngine(cc, cct, _analysisArea.ForestDb);
            }
        }

        /// <summary>
        /// At period 0 the unit is re-initialized at once, so the new setting applies from the
        /// start. After period 0 the rebuild is deferred through the flag until the user returns to
        /// period 0, and the simulated periods are left as they are.
        /// </summary>
        private void productionModelControlTableOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (_tUnit != null && _tUnit.CurrentPeriod == 0)
            {
                _resetTreatmentUnitOnBackToPeriod0 = false;
                Reset();
            }
            else
            {
                _resetTreatmentUnitOnBackToPeriod0 = true;
            }
        }

        /// <summary>
        /// Only back-to-back repeats are suppressed: A, A writes A once, but A, B, A writes all
        /// three. Text goes to the General output pane as given.
        /// </summary>
        private void outputMessage(string msg)
        {
            if (msg != _lastMessage)
            {
                OutputWindowPane outputPane = Service<IEnvironmentService>.Get().OutputWindow.GetPane("General");
                outputPane.OutputString(msg);
                _lastMessage = msg;
            }
        }

        /// <summary>
        /// Copies the virtual plot size and the ingrowth-affecting radius from the StandVis table
        /// onto the spatial model. Throws if the table is missing.
        /// </summary>
        private void getDrawingSettings(IProject p)
        {
            var controlTable = (StandVisControlTable)ControlCategory.GetDefault(p, ControlCategoryType.ControlCategory).GetControlTable(typeof(StandVisControlTable));
            if (controlTable == null)
            {
                throw new ApplicationException("Invalid configuration");
            }
            _spatialModel.VirtualPlotRadius = controlTable.VirtualPlotSize;
            _spatialModel.IngrowthAffectingRadius = controlTable.IngrowthAffectingRadius;
        }

        /// <summary>
        /// Working clone that every grow and treatment acts on; null when no unit is loaded.
        /// </summary>
        public TreatmentUnit TreatmentUnit
        {
            get { return _tUnit; }
        } 
        
        /// <summary>
        /// Unit as loaded, kept untouched as the source for new clones.
        /// </summary>
        public TreatmentUnit OriginalTreatmentUnit
        {
            get { return _originalTreatmentUnit; }
        }
 


        /// <summary>
        /// Clears the storm configuration cache first. With oneYear the engine grows 1.0 with
        /// linear interpolation; otherwise it uses the engine's two-argument Grow. Without a unit
        /// nothing happens and no event is raised.
        /// </summary>
        public void Grow(bool oneYear)
        {
            StormConfigurationHandler.ClearCache();
            if (_tUnit != null)
            {
                if (!oneYear)
                {
                    _tUnitEngine.Grow(_tUnit, true);
                }
                else
                {
                    _tUnitEngine.Grow(_tUnit, 1.0, InterpolationMethod.Linear, true, true);
                }
                OnTreatmentUnitChanged(TreatmentType.None);
            }
        }

        /// <summary>
        /// Raises TreatmentUnitChanged without growing or treating, so listeners recompute from the
        /// unit's current results.
        /// </summary>
        public void TriggerChange()
        {
            if (_tUnit != null)
                OnTreatmentUnitChanged(TreatmentType.None);

        }

        /// <summary>
        /// Acts only in period 0, growing 2.5 with linear interpolation. PeriodMidthPossible adds
        /// the condition that Before and After are equal. Unlike Grow, this method does not clear
        /// the storm cache.
        /// </summary>
        public void GrowToPeriodMidth()
        {
            if (_tUnit != null && _tUnit.CurrentPeriod==0)
            {
                _tUnitEngine.Grow(_tUnit, 2.5, InterpolationMethod.Linear);
                OnTreatmentUnitChanged(TreatmentType.None);
            }
        }

        /// <summary>
        /// Marks the unit unmanaged, then grows one engine step at a time while CurrentPeriod + 1
        /// &lt; MaxPeriods. With MaxPeriods 5 and period 1, it stops at period 4. The loop relies
        /// on each Grow call advancing CurrentPeriod, and one change event is raised at the end.
        /// </summary>
        public void GrowToFinalPeriod()
        {
            StormConfigurationHandler.ClearCache();
            if (_tUnit != null)
            {
                _tUnit.ManagementSystem = TreatmentManagement.Unmanaged;
                while (_tUnit.CurrentPeriod + 1 < _analysisArea.MaxPeriods)
                {
                    _tUnitEngine.Grow(_tUnit, true);
                }
                OnTreatmentUnitChanged(TreatmentType.None);
            }
        }

        /// <summary>
        /// Runs a full even-aged program from the current state. The caller's category is cloned,
        /// so the overrides below stay local: regeneration model and year, CcDelayMax pinned to
        /// CcDelayMin, zero thinning and cleaning variation, and residue extraction. The first
        /// entry of a new RegenerationSettingsManager gets the retention felling type and the
        /// species to plant. The program generator then runs on _tUnit with the adjusted minimum
        /// final felling age.
        /// </summary>
        public void GrowToFinalPeriodWithEvenAgedTreatments(TreeRetention treeRetention, FinalFellingSpecification ffSpecification, ControlCategory cc, ThinningSpecification thinningSpecification,int noPlants,RegenerationMethodCode regenerationMethodCode, SpeciesGroupCode speciesToPlant, SoilPreparationTreatmentCode soilPreparationTreatmentCode, PlantModelType plantModel, int clearcutRest, BreedingSettings breeding)
        {
            if (_tUnit != null)
            {
                _tUnit.ManagementSystem = TreatmentManagement.EvenAged;
                var defaultCategory = ControlCategory.GetDefault(Project, ControlCategoryType.ControlCategory);
                var clonedCategory = (ControlCategory)cc.Clone();
                var controlTable = (TreatmentModelControlTable) clonedCategory.GetControlTable(typeof(TreatmentModelControlTable));
                controlTable.RegenerationModelType = plantModel;
                controlTable.RegenerationYear = clearcutRest;
                var tpgControlTable = (TpgControlTable)clonedCategory.GetControlTable(typeof(TpgControlTable));
                tpgControlTable.CcDelayMax = tpgControlTable.CcDelayMin; // set to min value for stability in applying spm
                tpgControlTable.ThinningVariation = 0;
                tpgControlTable.ThinningVariationGeneration2 = null;
                tpgControlTable.CleaningVariation = 0;
                tpgControlTable.ForestFuelExtractionFinalFelling = ffSpecification.ExtractHarvestResidues;
              
                //update RegenerationSettingsManager
                StormConfigurationHandler.ClearCache();
                var rsp = new RegenerationSettingsManager();
               
                    var ri = rsp.RegenerationInfos[0];
                    ri.FinalFelling = treeRetention.TypeOfFinalFelling;
                    // RetainDominantSpecies selects the dominant-species marker; otherwise the
                    // explicit retained species become the species to plant.
                    var sc = treeRetention.RetainDominantSpecies
                        ? new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.DominantSpecies)
                        : new SpeciesEnumContainer( treeRetention.RetainedSpecies);
                    ri.SpeciesToPlant = sc;
                
            
                controlTable.RegenerationSettingsManager = rsp;
               var specification = new RegenerationSpecification(_tUnit, noPlants, regenerationMethodCode, speciesToPlant, soilPreparationTreatmentCode, breeding: breeding);

                var regenerationAndRotationPeriod = MinimumFinalFellingAge.GetAdjustedMinimumFinalFellingAge(_tUnit, controlTable);
                TreatmentProgramGenerator.TreatmentProgramGenerator.GenerateEvenAgedTreatmentPrograms(false, _analysisArea.MaxPeriods,
                    false, TreatmentProgramGenerator.TreatmentProgramGenerator.MandatoryResultTypes, clonedCategory, defaultCategory, _tUnit, regenerationAndRotationPeriod,
                    1, specification, _analysisArea.ForestDb, thinningSpecification, null);

                // If the generator left the unit beyond the last period, it is stepped back to
                // MaxPeriods − 1, e.g. 4 when MaxPeriods is 5. Any shortfall is grown with
                // Grow(false), which raises a change event per step.
                if (_tUnit.CurrentPeriod > _analysisArea.MaxPeriods - 1)
                {
                    //Go back to last period
                    _tUnit.Back(_analysisArea.MaxPeriods - 1);
                }

                while (_tUnit.CurrentPeriod <_analysisArea.MaxPeriods-1)
                {
                        Grow(false);   
                    
                }
                // Puts the default category back on the engine before the final change event.
                RestoreTreatmentEngine();
                OnTreatmentUnitChanged(TreatmentType.None);
            }
        }

        /// <summary>
        /// Runs a continuous-cover program. SelectionVariation is zeroed directly on the caller's
        /// cc, not on a clone. If the generator returns null, the unit is grown unmanaged through
        /// GrowToFinalPeriod, which overwrites the Continuous setting made here. Otherwise the unit
        /// is only stepped back when it went past the last period, with no further growth.
        /// </summary>
        public void GrowToFinalPeriodWithContinuousTreatments(ControlCategory cc, ThinningSpecification selectionSpecification)
        {
            if (_tUnit != null)
            {
                _tUnit.ManagementSystem = TreatmentManagement.Continuous;


                var defaultCategory = ControlCategory.GetDefault(Project, ControlCategoryType.ControlCategory);
               var controlTable = (TpgControlTable) cc.GetControlTable( typeof (TpgControlTable));
                controlTable.SelectionVariation = 0;

                StormConfigurationHandler.ClearCache();
                if (
                    TreatmentProgramGenerator.TreatmentProgramGenerator.GenerateContinuousPrograms(_analysisArea.MaxPeriods, TreatmentProgramGenerator.TreatmentProgramGenerator.MandatoryResultTypes, cc, defaultCategory, _tUnit, 1, _analysisArea.ForestDb,
                        selectionSpecification, null) == null)
                {
                    GrowToFinalPeriod();
                }
                else
                {
                    if (_tUnit.CurrentPeriod >= _analysisArea.MaxPeriods)
                    {
                        //Go back to last period
                        _tUnit.Back(_analysisArea.MaxPeriods - 1);
                    }
                    RestoreTreatmentEngine();
                    OnTreatmentUnitChanged(TreatmentType.None);
                }
            }
        }

        /// <summary>
        /// Without a period it steps back one; with one it goes to that period, e.g. Back() from
        /// period 3 calls _tUnit.Back(2). Reaching period 0 either way, through Back() from period
        /// 1 or Back(0), calls Reset when a production-model change is pending. Otherwise it steps
        /// back as usual.
        /// </summary>
        public void Back(int? period = null)
        {
            if (_tUnit != null)
            {
                if ((!period.HasValue && _tUnit.CurrentPeriod == 1) ||
                    (period.HasValue && period.Value == 0))
                {
                    //Don't go back to period 0 since it only contains estimate
                    if (_resetTreatmentUnitOnBackToPeriod0)
                    {
                        Reset();
                    }
                    else
                    {
                        _tUnit.Back(period ?? _tUnit.CurrentPeriod - 1);
                    }
                }
                else
                {
                    _tUnit.Back(period ?? _tUnit.CurrentPeriod - 1);
                }
                // The back flag lets listeners tell a rewind from growth. When Reset ran,
                // listeners receive two events.
                OnTreatmentUnitChanged(TreatmentType.None, true);
            }
        }


        /// <summary>
        /// Calls _tUnit.Back with the current period itself, e.g. Back(2) in period 2. In period 0
        /// with a pending production-model change, it resets instead.
        /// </summary>
        public void ResetCurrentPeriod()
        {
            if (_tUnit != null)
            {
                if (_tUnit.CurrentPeriod == 0 && _resetTreatmentUnitOnBackToPeriod0)
                {
                    Reset();
                }
                else
                {
                    _tUnit.Back(_tUnit.CurrentPeriod);
                }

                OnTreatmentUnitChanged(TreatmentType.None, true);
            }
        }

        /// <summary>
        /// Re-initializes _tUnit through the engine with the current regeneration specification and
        /// a single 0 in the array argument. It then raises a back-flagged change event and clears
        /// the pending-reset flag.
        /// </summary>
        public void Reset()
        {
            if (_tUnit != null)
            {
                var regSpec = getRegenerationSpecification();
                _tUnitEngine.Initialize(_tUnit, regSpec, new double[] { 0 });

                OnTreatmentUnitChanged(TreatmentType.None, true);
                _resetTreatmentUnitOnBackToPeriod0 = false;
            }
        }

        /// <summary>
        /// Passes _tUnit straight through, so callers check that a unit is loaded.
        /// </summary>
        public double GetRecStemForCleaning()
        {
            return _tUnitEngine.GetRecStem(_tUnit);
        }

        /// <summary>
        /// Each selected visual tree becomes strip-road removal. One stem's worth is taken from its
        /// tree record and the tree leaves the view, and the summed basal area becomes
        /// StripRoadBasalArea on the caller's specification. Trees are then re-sorted and their
        /// After totals refreshed, so the engine thins the reduced stand. cc is the engine setting
        /// for this call only, and the event fires only when the engine reports a thinning.
        /// </summary>
        public void Thin(ControlCategory cc, ThinningSpecification thinningSpecification,
            bool updateSpecification)
        {
            if (_tUnit != null)
            {
                _tUnitEngine.ISetting = cc;
                
                //Any stems selected
                var treesToRemove = new List<VisualTree>();
                var strip = 0.0;
                foreach (var vt in _vfManager.VisualForest.VisualTrees)
                {
                    if (vt.Selected)
                    {
                        var tree = vt.Tree;
                        var pu = tree.PredictionUnit;
                        //Number of stems on the strip road
                        float sr = (float)(1.0 / (_tUnit.Area * pu.TreeExpansionFactor * pu.Weight));
                        if (sr > tree.StemsResidual)
                            sr = tree.StemsResidual;
                        tree.StemsResidual-= sr;
                        // sr times the same product equals 1 unless capped, so each tree adds its
                        // own BasalArea. With the cap it adds only the fraction actually removed.
                        strip += tree.BasalArea * sr * pu.TreeExpansionFactor*pu.Weight * _tUnit.Area;
                        treesToRemove.Add(vt);
                    }
                }

                // Removal happens after the scan, so the collection is not modified while the
                // first loop enumerates it.
                foreach (var vt in treesToRemove)
                {
                    
                    _vfManager.VisualForest.VisualTrees.Remove(vt);
                }

                // E.g. one tree of BasalArea 300 on Area 0.5: 300 × 0.0001 = 0.03, and divided by
                // 0.5 that gives 0.06 per hectare.
                strip *= 0.0001; // to m2
                strip /= _tUnit.Area; //per ha
                // With nothing selected, the specification keeps its own strip-road value.
                if (treesToRemove.Count > 0)
                {
                    //the specified basal area was used
                    thinningSpecification.StripRoadBasalArea = strip;
                }

                //Update for removed trees
                foreach (var pup in _tUnit.PredictionUnits)
                {
                    pup.Trees.Sort(SortType.After, false);
                    pup.Trees.UpdateAfter();
                    pup.Trees.UpdateVolumeAfter();
                }
                _tUnit.UpdateAfter();

                if (_tUnitEngine.Thin(_tUnit, thinningSpecification, null, updateSpecification:updateSpecification))
                {
                    OnTreatmentUnitChanged(TreatmentType.Thinning);
                }
                RestoreTreatmentEngine();
            }
        }

        /// <summary>
        /// Works like Thin without the strip-road step. cc applies for this call only, and the
        /// event is raised only when the engine reports a selection felling.
        /// </summary>
        public void Selection(ControlCategory cc, ThinningSpecification specification, bool updateSpecification)
        {
            if (_tUnit == null)
                return;
            _tUnitEngine.ISetting = cc;

            if (_tUnitEngine.SelectionFelling(_tUnit, specification, updateSpecification))
            {
                OnTreatmentUnitChanged(TreatmentType.Selection);
            }
            RestoreTreatmentEngine();
        }

        /// <summary>
        /// Cleans to recStem, which GetRecStemForCleaning can supply. cc applies for this call
        /// only, and the event is raised only when the engine reports a cleaning.
        /// </summary>
        public void Clean(ControlCategory cc, double recStem)
        {
            if (_tUnit != null)
            {
                _tUnitEngine.ISetting = cc;
                if (_tUnitEngine.Clean(_tUnit, recStem))
                {
                    OnTreatmentUnitChanged(TreatmentType.Cleaning);
                }
                RestoreTreatmentEngine();
            }
        }

        /// <summary>
        /// Runs under the engine's current setting without a swap, and always raises the change
        /// event.
        /// </summary>
        public void DoFinalFelling(FinalFellingSpecification specification)
        {
            if (_tUnit != null)
            {
                _tUnitEngine.DoFinalFelling(_tUnit, specification);
                OnTreatmentUnitChanged(TreatmentType.FinalFelling);
            }
        }

        public void DoFinalFellingSeedTrees(FinalFellingSpecification specification)
        {
            if (_tUnit != null)
            {
                _tUnitEngine.DoFinalFellingSeedTree(_tUnit, specification);
                OnTreatmentUnitChanged(TreatmentType.FinalFellingSeedTrees);
            }
        }

        /// <summary>
        /// setPlantModel gives the engine a cloned default category carrying the plant model and
        /// years. Regeneration is simulated with a new specification and a single 0 in the array,
        /// then the default is restored. The event is tagged SoilPreparation.
        /// </summary>
        public void Plant(int numberOfSaplings, RegenerationMethodCode typeOfRegeneration, SpeciesGroupCode speciesToPlant, SoilPreparationTreatmentCode soilPreparationTreatment, PlantModelType plantModel, int clearcutRest, int soilPreparationYears,BreedingSettings breeding)

        {
            if (_tUnit != null)
            {
                setPlantModel(plantModel, clearcutRest, soilPreparationYears);

                _tUnitEngine.SimulateRegeneration(_tUnit, 
                    new RegenerationSpecification(_tUnit, numberOfSaplings, 
                    typeOfRegeneration, speciesToPlant,
                    soilPreparationTreatment,breeding:breeding), new double[] { 0 });
                RestoreTreatmentEngine();
                OnTreatmentUnitChanged(TreatmentType.SoilPreparation);
            }
        }

        public void Fertilize()
        {
            if (_tUnit != null)
            {
                _tUnitEngine.Fertilize(_tUnit);
                OnTreatmentUnitChanged(TreatmentType.Fertilization);
            }
        }

        /// <summary>
        /// Always raises the change event after the engine call, whatever the engine did.
        /// </summary>
        public void FertilizeIntensive()
        {
            if (_tUnit != null)
            {
                _tUnitEngine.FertilizeIntensive(_tUnit, 5);
                OnTreatmentUnitChanged(TreatmentType.Fertilization);
            }
        }


        /// <summary>
        /// Checks run in order and the first failure sets _fellingToolTipText. They cover: no
        /// project, simulation not allowed, no unit, no After state, fewer stems than
        /// double.Epsilon, non-productive land, and a felling found by Treatments.Find. Then come
        /// fertilization within FertilizationInterval and, last, no prediction unit with trees.
        /// Success sets the tooltip to an empty string.
        /// </summary>
        public bool ThinAndClearcutPossible(IProject project)
        {
            if (project == null)
            {
                _fellingToolTipText = "Project has not been opened";
                return false;
            }
            if (!project.GetItem<AnalysisArea>().SimulationAllowed)
            {
                _fellingToolTipText = "Database is not upgraded. Treatments are not allowed";
                return false;
            }

            if (_tUnit == null)
            {
                _fellingToolTipText = "Treatment unit has not been opened";
                return false;
            }
            if (_tUnit.After == null)
            {
                _fellingToolTipText = "Treatment unit has not been initialized";
                return false;
            }
            if (_tUnit.After.NoOfStems < double.Epsilon)
            {
                _fellingToolTipText = "No stems on the treatment unit";
                return false;
            }
            if (_tUnit.CurrentLandUseCode == LandUseCode.ForestNonProductive)
            {
                _fellingToolTipText = "Treatment unit is non-productive. Felling can not be performed";
                return false;
            }
            // Find returns -1 when nothing matches; any other index blocks a second felling.
            int index = _tUnit.Treatments.Find(TreatmentCollection.Felling | TreatmentType.FinalFelling | TreatmentType.Thinning, 1, false);
            if (index > -1)
            {
                _fellingToolTipText = "A felling treatment has already been performed";
                return false;
            }

            //Disallow final fellings if fertilization has been performed within fertilization interval
            var interval=
                ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory)
                    .GetControlTable<TpgControlTable>().FertilizationInterval;
            // With no fertilization the value is null and the check passes. With interval 10 and 6
            // years since, felling is blocked.
            var yearsSinceFert = _tUnit.Treatments.GetYearsSinceLastTreatment(TreatmentType.Fertilization);
            if (yearsSinceFert.HasValue && yearsSinceFert.Value < interval)
            {
                _fellingToolTipText = "Fertilization performed within last ten years";
                return false;
            }

            // Saplings alone don't count; at least one prediction unit must hold trees.
            foreach (var pup in _tUnit.PredictionUnits)
            {
                if (pup.Trees.TreesOnly.Count > 0)
                {
                    _fellingToolTipText = string.Empty;
                    return true;
                }
            }
            _fellingToolTipText = "There are no trees on the treatment unit";
            return false;
        }

        /// <summary>
        /// Needs saplings in some prediction unit. Then the Before mean height of main saplings
        /// must lie within MeanHeightCleaning, and Before sapling stems must reach MinStemsCleaned.
        /// Before minus After stems must not exceed 0.1, since a larger drop counts as an earlier
        /// cleaning or harvest. The engine's Configuration is cast to PlanVisTreatmentControlTable,
        /// so it must be that type.
        /// </summary>
        public bool CleanPossible(IProject project)
        {
            bool possible = false;
            if (project == null || _tUnit == null || _tUnit.After == null)
            {
                // A missing project, unit or After state leaves the plain command name as tooltip.
                _cleaningToolTipText = "Clean";
                return false;
            }
            if (_tUnit.CurrentLandUseCode == LandUseCode.ForestNonProductive)
            {
                _cleaningToolTipText = "Cleaning can not be performed on non-productive treatment unit";
                return false;
            }
            foreach (var pup in _tUnit.PredictionUnits)
            {
                if (pup.Trees.SaplingsOnly.Count > 0)
                {
                    possible = true;
                    break;
                }
            }
            if (possible)
            {
                var h100 = _tUnit.Before.MeanHeightMainSaplings;
                var c = (PlanVisTreatmentControlTable)_tUnitEngine.Configuration;
                if (h100 < c.MeanHeightCleaning.Min)
                {
                    _cleaningToolTipText = "Cleaning cannot be performed. Mean height of stand is too low.";
                    return false;
                }
                if (h100 > c.MeanHeightCleaning.Max)
                {
                    _cleaningToolTipText = "Cleaning cannot be performed. Mean height of stand is too high.";
                    return false;
                }
                if (_tUnit.Before.NoOfStemsSaplings < c.MinStemsCleaned)
                {
                    _cleaningToolTipText = "Cleaning cannot be performed. Too few stems on treatment unit.";
                    return false;
                }
                if (_tUnit.Before.NoOfStems - _tUnit.After.NoOfStems > 0.1)
                {
                    _cleaningToolTipText = "Cleaning cannot be performed. A cleaning or harvesting treatment has already been performed.";
                    return false;
                }
                _cleaningToolTipText = "Clean";
            }
            else
            {
                _cleaningToolTipText = "Cleaning cannot be performed. No sapling on treatment unit, or saplings in waiting state \n(young stand plot has not reached activation time, only interpolated values are available).";
            }

            return possible;
        }

        public bool PlantPossible(IProject project)
        {
            // Planting needs a bare unit: After stems at or below zero, a later period to grow
            // into and productive land. Treatments.Find must also find no soil preparation, final
            // felling or seed-tree felling. No tooltip is set.
            bool possible = project != null && _tUnit != null && _tUnit.After != null && _tUnit.After.NoOfStems <= 0.0 && ForwardPossible(project) && !(_tUnit.CurrentLandUseCode == LandUseCode.ForestNonProductive);
            if (possible)
            {
                var mask = TreatmentType.SoilPreparation | TreatmentType.FinalFelling |
                           TreatmentType.FinalFellingSeedTrees;
                possible = _tUnit.Treatments.Find(mask, 1, false) == -1;
            }
            return possible;
        }

        /// <summary>
        /// The tooltip defaults to the command name and keeps it when there is no project, unit or
        /// stem. The checks then run in order: productive land, not the last period, and no
        /// fertilization in the current or previous period. Next, at least one prediction unit must
        /// be off peat. Last, Fertilizer.IsFertilizationApplicable is called with the treatment
        /// table's height, conifer, plot-proportion, site-index and soil-moisture limits.
        /// </summary>
        public bool FertilizationPossible(IProject project)
        {
            _fertilizationToolTipText = "Fertilize";
            if (project != null && _tUnit != null && _tUnit.After != null && _tUnit.After.NoOfStems > 0.0)
            {
                if (_tUnit.CurrentLandUseCode == LandUseCode.ForestNonProductive)
                {
                    _fertilizationToolTipText = "Fertilization can not be performed on non-productive treatment unit";
                    return false;
                }
                if (!ForwardPossible(project))
                {
                    _fertilizationToolTipText = "Fertilization cannot be performed in last period.";
                    return false;
                }
                // Period 3 checks periods 3 and 2, and period 0 checks only 0, so fertilizations
                // end up at least two periods apart.
                int startIndex = _tUnit.CurrentPeriod - 1 < 0 ? 0 : _tUnit.CurrentPeriod - 1;
                for (int i = _tUnit.CurrentPeriod; i >= startIndex; --i)
                {
                    foreach (var treatment in _tUnit.Treatments[i])
                    {
                        if (treatment.TreatmentType == TreatmentType.Fertilization)
                        {
                            _fertilizationToolTipText = "Fertilization cannot be performed, there must be at least two periods since last fertilization.";
                            return false;
                        }
                    }
                }
                //Are any PU's on land-wet?
                var noPeat = true;
                // noPeat stays true only when every prediction unit is on peat, or when there are
                // none. The first non-peat unit clears it and ends the loop.
                foreach (var pu in _tUnit.PredictionUnits)
                {
                    if (!pu.SiteData.Peat)
                    {
                        noPeat = false;
                        break;
                    }
                        
                }
                if (noPeat)
                {
                    _fertilizationToolTipText = "Fertilization cannot be performed on peat.";
                    return false;
                }

                //Is there any PUs that fall within fertilization restrictions?
                if (!Fertilizer.IsFertilizationApplicable(_tUnit, 
                    _treatmentControlTable.MeanHeightLimitFertilization, 
                    _treatmentControlTable.MinConiferProportion, 
                    _treatmentControlTable.IncludeContortaInConiferProportion, 
                    _treatmentControlTable.MinPropFertilizablePlots, 
                    _treatmentControlTable.SiteIndex, 
                    _treatmentControlTable.FertilizerSoilMoistCodes.SelectedItems))
                {
                    var msgBldr = new StringBuilder();
                    msgBldr.AppendLine("Fertilization cannot be performed.")
                        .AppendLine(
                            "No prediction unit falls within restrictions on Site Index Range, Min Conifer Proportion and Min Height.")
                        .Append("See ControlTable TreatmentModel, section Fertilization. ")
                        .AppendLine(
                            "Note that other settings than default settings are not recommended, other than for exploring.");
                    _fertilizationToolTipText = msgBldr.ToString();
                    return false;
                }

                //All done
                return true;

            }

            return false;
        }

        /// <summary>
        /// Same order as FertilizationPossible, with its own tooltip. It blocks when
        /// Treatments.Find returns an index for a fertilization against the soil-preparation and
        /// final-felling mask. It then applies the stand limits (spruce proportion, height, stem
        /// density) and afterwards the site-index limit.
        /// </summary>
        public bool IntensiveFertilizationPossible(IProject project)
        {
            _intensiveFertilizationToolTipText = "Fertilize Intensive";
            if (project != null && _tUnit != null && _tUnit.After != null && _tUnit.After.NoOfStems > 0.0)
            {
                if (_tUnit.CurrentLandUseCode == LandUseCode.ForestNonProductive)
                {
                    _intensiveFertilizationToolTipText = "Intensive fertilization can not be performed on non-productive treatment unit";
                    return false;
                }
                if (!ForwardPossible(project))
                {
                    _intensiveFertilizationToolTipText = "Intensive fertilization cannot be performed in last period.";
                    return false;
                }
                int index = _tUnit.Treatments.Find(TreatmentType.Fertilization, TreatmentType.SoilPreparation |
                                                                                TreatmentType.FinalFelling |
                                                                                TreatmentType.FinalFellingSeedTrees, false);
                if (index >= 0)
                {
                    _intensiveFertilizationToolTipText = "Intensive fertilization cannot be performed, since fertilization already has been made since last regeneration.";
                    return false;
                }
                if (!IntensiveFertilizer.CheckStandRestrictions(_tUnit, 
                    _treatmentControlTable.MinSpruceProportionIntensiveFertilization,
                    _treatmentControlTable.HeightIntensiveFertilization,
                    _treatmentControlTable.MinStemsIntensiveFertilization))
                {
                    var msgBldr = new StringBuilder();
                    msgBldr.AppendLine("Intensive fertilization cannot be performed.")
                        .AppendLine(
                            "Treatmentunit does not fall within restrictions on Min Spruce Proportion, Height Range and Min Stem Density.")
                        .Append("See ControlTable TreatmentModel, section Intensive Fertilization. ")
                        .AppendLine(
                            "Note that other settings than default settings are not recommended, other than for exploring.");
                    _intensiveFertilizationToolTipText = msgBldr.ToString();
                    return false;
                }
                if (!IntensiveFertilizer.CheckSiteRestrictions(_tUnit, _treatmentControlTable.SiteIndexIntensiveFertilization))
                {
                    _intensiveFertilizationToolTipText = "Intensive fertilization cannot be performed. Treatment unit does not fulfill basic site restrictions.";
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs a following period: with MaxPeriods 5, period 3 may grow and period 4 may not.
        /// SimulationAllowed must also hold.
        /// </summary>
        public bool ForwardPossible(IProject project)
        {
            return (project != null
                    && _analysisArea != null
                    && _tUnit != null
                    && _tUnit.CurrentPeriod + 1 < _analysisArea.MaxPeriods
                    && _analysisArea.SimulationAllowed);
        }

        /// <summary>
        /// Allowed from any period above 0 under the same project and simulation conditions.
        /// </summary>
        public bool BackPossible(IProject project)
        {
            return (project != null
                    && _analysisArea != null
                    && _tUnit != null
                    && _tUnit.CurrentPeriod > 0
                    && _analysisArea.SimulationAllowed);
        }
        public bool FirstPeriodPossible(IProject project)
        {
            return (project != null
                    && _analysisArea != null
                    && _tUnit != null
                    && _analysisArea.SimulationAllowed);
        }

        /// <summary>
        /// Sets a tooltip only when refusing because the unit is past period 0. With no project it
        /// returns false and keeps the previous text.
        /// </summary>
        public bool EditUserResultDefinitionsPossible(IProject project)
        {
            if (project == null)
            {
                return false;
            }
            if (_tUnit != null && _tUnit.CurrentPeriod > 0)
            {
                _userResultDefinitionsToolTipText = "Only available in period 0.";
                return false;
            }
            return true;
        }


        /// <summary>
        /// Matches GrowToPeriodMidth: period 0, and Before and After compare equal.
        /// </summary>
        public bool PeriodMidthPossible(IProject project)
        {
            return (project != null
                    && _tUnit != null
                    && _tUnit.CurrentPeriod == 0
                    && _tUnit.After == _tUnit.Before);
        }
        /// <summary>
        /// Is an treatment unit with the correct number of periods defined
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public bool TreatmentUnitDefined(Project project)
        {
            // Returns true whenever the project's analysis area has a TreatmentUnitGuid value.
            return project != null && ((AnalysisArea)project.GetItem(typeof(AnalysisArea))).TreatmentUnitGuid.HasValue;
        }
        
        /// <summary>
        /// Each getter returns the text left by the last call of the matching Possible method.
        /// </summary>
        public string GetCleaningTooltipText()
        {
            return _cleaningToolTipText;
        }
        public string GetFellingTooltipText()
        {
            return _fellingToolTipText;

        }
        public string GetFertilizationToolTipText()
        {
            return _fertilizationToolTipText;

        }
        public string GetUserResultDefinitionsToolTipText()
        {
            return _userResultDefinitionsToolTipText;
        }
        public string GetIntensiveFertilizationToolTipText()
        {
            return _intensiveFertilizationToolTipText;
        }
       

        
        /// <summary>
        /// Sent with TreatmentUnitChanged. It carries the live working unit reference, the
        /// treatment that caused the event, the list from CopyResults, and whether the event came
        /// from a rewind.
        /// </summary>
        public class TreatmentUnitEventArgs : EventArgs
        {
            private readonly TreatmentUnit _tUnit;
            private readonly TreatmentType _treatment;
            private readonly List<Result> _results;

            internal TreatmentUnitEventArgs(TreatmentUnit tUnit, TreatmentType treatment, List<Result> results, bool backEvent = false)
            {
                _tUnit = tUnit;
                _treatment = treatment;
                _results = results;
                BackEvent = backEvent;
            }

            public TreatmentUnit TreatmentUnit
            {
                get { return _tUnit; }
            }

            public TreatmentType Treatment
            {
                get { return _treatment; }
            }

            public List<Result> Results
            {

                get { return _results; }
            }

            public bool BackEvent { get; private set; }
        }

        /// <summary>
        /// Results are built only when someone is subscribed, with SpeciesClassData included. Every
        /// caller has already checked that _tUnit is not null.
        /// </summary>
        protected void OnTreatmentUnitChanged(TreatmentType treatment, bool back = false)
        {
            if (_treatmentUnitChanged != null)
            {
                var results = _tUnit.CopyResults(GetExpectedResultTypes(false));
                _treatmentUnitChanged(this, new TreatmentUnitEventArgs(_tUnit,treatment,results,back));
            }
        }

        /// <summary>
        /// Starts from the types marked with TreatmentUnitResultAttribute in the assembly
        /// containing this class. SpeciesClassData is added unless only result-database types are
        /// wanted. ValueData is dropped when there is no project or the final-felling price list is
        /// missing or not calculated. AlternativeSummaryData and HabitatData are removed whenever
        /// present.
        /// </summary>
        public IList<Type> GetExpectedResultTypes(bool onlyResultDbTypes = false)
        {
            var types = TreatmentUnitResultAttribute.GetTypes(Assembly.GetExecutingAssembly());
            if (!onlyResultDbTypes)
            {
                types.Add(typeof(SpeciesClassData));
            }

            if (_project != null)
            {
                var pricelist = ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory).GetPricelist(TreatmentType.FinalFelling, false);
                if (pricelist == null || !pricelist.IsPricelistCalculated())
                {
                    types.Remove(typeof(ValueData));
                }

            }
            else
            {
                //No project
                types.Remove(typeof (ValueData));
            }

            if (types.Contains(typeof(AlternativeSummaryData)))
            {
                types.Remove(typeof(AlternativeSummaryData));
            }
            if (types.Contains(typeof(HabitatData)))
            {
                types.Remove(typeof(HabitatData));
            }
            return types;
        }

        protected void OnTreatmentUnitReplaced()
        {
            if (_treatmentUnitReplaced != null)
            {
                _treatmentUnitReplaced(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clones the default category so the project's tables stay untouched, and sets the
        /// regeneration model and regeneration year on the clone. The soil-preparation year ends up
        /// as soilPreparationYear. The clone is then installed as the engine setting until
        /// RestoreTreatmentEngine.
        /// </summary>
        private void setPlantModel(PlantModelType plantModel, int clearcutRest, int soilPreparationYear)
        {
            IControlCategory temp = ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory).Clone();

            var controlTable =
                (TreatmentModelControlTable) temp.GetControlTable(typeof (TreatmentModelControlTable));
            controlTable.RegenerationModelType = plantModel;
            controlTable.SoilPreparationYear = 0; //Immediately
            controlTable.RegenerationYear = clearcutRest;
            controlTable.SoilPreparationYear = soilPreparationYear;
            
            _tUnitEngine.ISetting = temp;
        }

        /// <summary>
        /// Puts the project's default category back on the engine after a call that ran with a
        /// temporary one.
        /// </summary>
        private void RestoreTreatmentEngine()
        {
            _tUnitEngine.ISetting = ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory);
        }

        /// <summary>
        /// Backing delegates for the two events, invoked only when non-null.
        /// </summary>
        private EventHandler<TreatmentUnitEventArgs> _treatmentUnitChanged;
        private EventHandler _treatmentUnitReplaced;

        /// <summary>
        /// Subscribed only by the progress-reporter constructor; reloads everything for the newly
        /// active project.
        /// </summary>
        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            SetProject( _projectService.ActiveProject);
        }
    }
}
