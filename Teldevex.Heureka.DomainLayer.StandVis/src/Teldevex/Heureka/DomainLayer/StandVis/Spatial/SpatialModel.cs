using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.Interpolation;
using static Teldevex.Heureka.DomainLayer.Forest.TreeCollection;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.Spatial;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;
using System.Drawing;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using NetTopologySuite.Geometries;
using DataFeature = DotSpatial.Data.Feature;
namespace Teldevex.Heureka.DomainLayer.StandVis.Spatial
{
    public class SpatialModel : Teldevex.Heureka.DomainLayer.Spatial.ISpatialModel
    {
        private readonly IProjectService _projectService;
        private readonly OutputWindowPane _outputPane;
        private readonly IProgressReporter _progressReporter;
        /// <summary>
        /// A single generator is shared by all instances, so consecutive draws across growth
        /// periods come from one sequence.
        /// </summary>
        private static readonly Random Random = new Random();
        private VisualForest _visualForest;
        private VisualForestManager _vfManager;
        private IProject _project;
        private StandVisControlTable _drawingSettings;
        /// <summary>
        /// Holds each tree's starting age by original guid, so a reload can restore the ages after
        /// the trees have been grown.
        /// </summary>
        private readonly Dictionary<Guid, double> _initialTreeAges = new Dictionary<Guid, double>();

        /// <summary>
        /// The area fields must stay equal to pi times the square of their radius. The setters
        /// below keep them in step; for example, 10 m gives about 314.16 m2.
        /// </summary>
        private int _virtualPlotRadius = 10;                // [m]
        private double _virtualPlotArea = 314.15;           // [m2]
        private int _ingrowthAffectingRadius = 5;           // [m]
        private double _ingrowthAffectingArea = 78.5;       // [m2]
        private const float SmallestDistanceToOtherTreeDuringIngrowth = 0.05f;    //[m]
        private const int MaxNrTreeDiamClasses = 10;

        /// <summary>
        /// Guid.Empty means no unit has been placed yet, so the first Initialize always places
        /// trees.
        /// </summary>
        private Guid _loadedPredictionUnit = Guid.Empty;

        public SpatialModel(IProgressReporter progressReporter)
        {
            _progressReporter = progressReporter;
            _projectService = Service<IProjectService>.Get();
            _projectService.ActiveProjectChanged += _projectService_ActiveProjectChanged;
            _outputPane = Service<IEnvironmentService>.Get().OutputWindow.GetPane("General");
            SetProject(_projectService.ActiveProject);
        }

        /// <summary>
        /// Sets up the spatial model to use a VisualForestManager
        /// </summary>
        /// <param name="vfManager"></param>
        public void SetVisualForestManager(VisualForestManager vfManager)
        {
            _visualForest = vfManager.VisualForest;
            _vfManager = vfManager;
        }

        /// <summary>
        /// Sets the visual forest that is connected to the model.
        /// </summary>
        public VisualForest VisualForest
        {
            set
            {
                _visualForest = value;
            }
        }

        public int IngrowthAffectingRadius
        {
            get { return _ingrowthAffectingRadius; }
            set 
            {
                if (value < 1)
                {
                    // Unlike VirtualPlotRadius, which raises values below 1 to 1, this setter
                    // rejects them.
                    throw new ArgumentOutOfRangeException("Radius must be at least 1 meter");
                }
                _ingrowthAffectingRadius = value;
                // The area is recomputed together with the radius. For example, 5 m gives about
                // 78.54 m2.
                _ingrowthAffectingArea = Math.Pow(_ingrowthAffectingRadius, 2) * Math.PI;            
            }
        }

        /// <summary>
        /// gets/sets the radius of the virtual plot that is laid out around each tree.
        /// If the assigned value is less than one then a radius of 1 will be used instead.
        /// </summary>
        public int VirtualPlotRadius
        {
            get { return _virtualPlotRadius; }
            set
            {
                if (value < 1)
                {
                    _virtualPlotRadius = 1;
                    _virtualPlotArea = _virtualPlotRadius * _virtualPlotRadius * Math.PI;
                }
                else
                {
                    _virtualPlotRadius = value;
                    _virtualPlotArea = _virtualPlotRadius * _virtualPlotRadius * Math.PI;
                }
            }
        }

        /// <summary>
        /// Initializes the spatial model for the given treatment unit.
        /// Requires that a VisualForest has been defined.
        /// </summary>
        /// <param name="pModel">The production model used to assign age and growth to the trees</param>
        /// <param name="t">The treatment unit whose trees are placed and initialized</param>
        public void Initialize(ProductionModel.Production pModel, TreatmentUnit t)
        {
            // Tree placement and the neighbourhood lookups below need the polygon and raster of
            // the visual forest.
            if (_visualForest == null)
                throw new InvalidOperationException("Visual Forest has not been initialized");
            try
            {
                // Only place trees if there are no trees (i.e. if unit has not been loaded before)
                if (t.PredictionUnits.Count != 1 || t.PredictionUnits[0].PredictionUnitGuid != _loadedPredictionUnit)
                {
                    // Ages are assigned before being recorded, so that _initialTreeAges holds the
                    // ages at the start of the simulation.
                    new AgeInitializer(pModel).AssignAge(t);

                    _initialTreeAges.Clear();
                    foreach (PredictionUnit p in t.PredictionUnits)
                        foreach (Tree tree in p.Trees)
                            if (!_initialTreeAges.ContainsKey(tree.OriginalTreeGuid))
                                _initialTreeAges.Add(tree.OriginalTreeGuid, tree.AgeBH);

                    var p0 = TreatmentUnitTreePlacer.placeTreesInSingleUnit(t, _visualForest.PolygonBoundary, _progressReporter, _drawingSettings.SmallestDistanceBetweenTrees, _visualForest.Raster);
                    // Recording the placed unit lets a later call for the same unit skip placement
                    // and take the reset branch.
                    _loadedPredictionUnit = p0.PredictionUnitGuid;
                }
                else
                {
                    // If the Trees are already initialized only the age of the trees must be resetted
                    foreach (PredictionUnit p in t.PredictionUnits)
                    {
                        foreach (Tree tree in p.Trees)
                        {
                            // Every tree present on a reload must have been recorded at first
                            // placement. Otherwise the dictionary indexer throws
                            // KeyNotFoundException.
                            float age = (float)_initialTreeAges[tree.OriginalTreeGuid];
                            tree.CalculationAgeBH = age;
                            tree.AgeBH = age;
                        }
                        // The before-state is recomputed after ages change, so that derived stand
                        // values match the reset ages.
                        p.Trees.UpdateBefore();
                    }
                }
                foreach (var p in t.PredictionUnits) addVisualTrees(p);

                // The visual trees are updated before the loop below, which looks up each tree's
                // visual representation.
                _vfManager.UpdateVisualTrees(t, false);

                foreach (PredictionUnit p in t.PredictionUnits)
                {
                    bool reportProgress = false;
                    // Progress is reported only for units with more than 500 trees. The reporter
                    // is started with Count / 100 steps, and one step is added roughly every 102
                    // counted trees.
                    if (p.Trees.Count > 500 && _progressReporter != null)
                    {
                        reportProgress = true;
                        _progressReporter.Message("Initializing trees...");
                        _progressReporter.Start(p.Trees.Count / 100);
                    }
                    int treesSinceProgress = 0;
                    foreach (Tree tree in p.Trees.TreesAndIngrownTrees)
                    {
                        // Trees that are cut or worse, or that have no remaining stems, are
                        // skipped entirely.
                        if (tree.TreeCategoryResidual < TreeCategoryType.RemovedTree && tree.StemsResidual > 0)
                        {
                            PointF pos = new PointF((float)tree.GPSEast, (float)tree.GPSNorth);
                            List<VisualTree> treeList = _visualForest.VisualTrees.GetVisualTrees(tree);
                            //If the tree is not a part of the SVdrawset, exclude it and record this in outputpane
                            if (treeList.Count > 0)
                            {
                                //Creation of a virtual, moving window, PredictionUnitGuid
                                PredictionUnit p2 = CreateMovingWindowPredictionUnit(treeList[0], p, pos, _virtualPlotArea, _virtualPlotRadius, _visualForest.Raster);
                                if (p2 == null)
                                {
                                    _outputPane.OutputString("The tree in position[" + tree.GPSEast + "," + (float)tree.GPSNorth + "] is not inside the the polygon");
                                    // Cut the tree from the prediction unit
                                    tree.TreeCategory = TreeCategoryType.RemovedTree;
                                    tree.Stems = 0;
                                }
                                else
                                {
                                    assignGrowth(pModel, p2, tree);
                                }
                            }
                            else
                            {
                                _outputPane.OutputString("The tree in position[" + tree.GPSEast + "," + (float)tree.GPSNorth + "] has no visual representation");
                            }

                            // Report progress
                            if (reportProgress)
                            {
                                if (treesSinceProgress > 100)
                                {
                                    _progressReporter.IncreaseProgress();
                                    treesSinceProgress = 0;
                                }
                                else
                                    treesSinceProgress++;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Report progress has now ended
                if (_progressReporter != null)
                { 
                    _progressReporter.Stop();
                    _progressReporter.Message("Spatial Model Loaded");
                }
            }
        }

        /// <summary>
        /// Prognoses the growth for the treatmentUnit
        /// </summary>
        /// <param name="tModelSettings">The treatment model control table containining information about mortality and ingrowth</param>
        /// <param name="pModel">The production model containing a growth model capable of proessing the growth of trees in the prediction unit.</param>
        /// <param name="t">The treatment unit</param>
        public void PrognosGrowth(TreatmentModelControlTable tModelSettings, ProductionModel.Production pModel, TreatmentUnit t)
        {
            try
            {
                foreach (PredictionUnit pU in t.PredictionUnits)
                {
                    // Report progress 
                    bool reportProgress = false;
                    if (pU.Trees.Count > 500 && _progressReporter != null)
                    {
                        _progressReporter.Message("Calculating growth...");
                        _progressReporter.Start(pU.Trees.Count / 100);
                        reportProgress = true;
                    }

                    // Sort the list of trees in diameter order, to make sure planted trees grow last, esp when checking for height driven ingrowth.
                    pU.Trees.Sort(SortType.Before, true);

                    // Add visual trees, if needed
                    addVisualTrees(pU);

                    double[] cumulativeTreeVolumeFractions = new double[pU.Trees.TreesAndIngrownTrees.Count];
                    double[] mortality = new double[pU.Trees.TreesAndIngrownTrees.Count];
                    Dictionary<Tree, int> normalTreeIndex = new Dictionary<Tree, int>();
                    int normalTreeCount = 0;
                    int progressStep = 0;

                    foreach (Tree tree in pU.Trees.Valid)
                    {
                        if (tree.TreeCategoryResidual < TreeCategoryType.RemovedTree && tree.StemsResidual > 0f)
                        {
                            VisualTree vTree = _visualForest.VisualTrees.GetVisualTrees(tree)[0];
                            
                            // Creation of a virtual, moving window, PredictionUnitGuid
                            PointF pos = new PointF((float)tree.GPSEast, (float)tree.GPSNorth);
                            PredictionUnit tempPredictionUnit = CreateMovingWindowPredictionUnit(vTree, pU, pos, _virtualPlotArea, _virtualPlotRadius, _visualForest.Raster);
                            if (tempPredictionUnit == null)
                            {
                                _outputPane.OutputString("The tree in position[" + tree.GPSEast + "," + (float)tree.GPSNorth + "] is not inside the the polygon");
                                // Cut the tree from the prediction unit
                                tree.TreeCategory = TreeCategoryType.RemovedTree;
                                tree.Stems = 0f;
                            }
                            else if (tree.TreeCategoryResidual == TreeCategoryType.Tree)
                            {
                                // The after-state of the whole unit is refreshed before each
                                // tree's growth. The growth functions read after-values that
                                // earlier trees in this loop have just changed.
                                pU.Trees.UpdateAfter();
                                // Assign the growth to the tree
                                assignGrowth(pModel, tempPredictionUnit, tree);
                                // Reset mortality so it does not affect calculations
                                tree.Mortality = 0;
                                // Calculate relative mortality rate
                                double mt, ms, mh;
                                pModel.GetMortality(tempPredictionUnit, tree, out mt, out ms, out mh);

                                // Each normal tree adds mt * ms times the basal area of its own
                                // neighbourhood plot. The entries are filled in the order of
                                // pU.Trees.Valid, but only for Normal trees, so normalTreeCount can
                                // be smaller than the number of trees.
                                cumulativeTreeVolumeFractions[normalTreeCount] = mt * ms * tempPredictionUnit.Trees.After.BasalArea;
                                mortality[normalTreeCount] = mh;
                                normalTreeIndex[tree] = normalTreeCount;
                                normalTreeCount++;
                            }
                            else if (tree.TreeCategoryResidual == TreeCategoryType.Sapling)
                            {
                                tempPredictionUnit.Trees.UpdateAfter();
                                pModel.PlantHeightGrowthFunction.AssignSaplingHeightGrowth(tempPredictionUnit, null, tree, 5);
                                // A planted tree gets its mortality drawn with a flat 2 % chance
                                // of 1. It is not part of the basal-area-driven removal below.
                                tree.Mortality = Random.NextDouble() < 0.02 ? 1 : 0;
                            }
                            // Report progress
                            if (reportProgress)
                            {
                                if (progressStep > 100)
                                {
                                    _progressReporter.IncreaseProgress();
                                    progressStep = 0;
                                }
                                else
                                    progressStep++;
                            }
                        }
                    }

                    if (pModel.UseMortality)
                    {
                        // Mortality relates to trees only, thus normalise to 1 and add accumulated probablities as mortality array value.
                        double sumMnRel = 0d;
                        // The array is sized to all trees and follows the order of pU.Trees.
                        // Trees that are not normal add nothing to the cumulative value.
                        double[] mortality_pTreeRel = new double[pU.Trees.Count];
                        double sumMortality = 0d;
                        int drawableTrees = 0;
                        foreach (var mort in mortality)
                        {
                            sumMortality += mort;
                            if (mort > 0)
                                drawableTrees++;
                        }

                        for (int i = 0; i < normalTreeCount; i++)
                        {
                            sumMnRel += cumulativeTreeVolumeFractions[i];
                        }

                        for (int i = 0; i < pU.Trees.Count; i++)
                        {
                            // Each tree's mh is divided by the sum of all mh, so the
                            // distribution ends at 1. For example, mh values of 1, 1
                            // and 2 give 0.25, 0.5 and 1.0.
                            int k;
                            double previous = i == 0 ? 0d : mortality_pTreeRel[i - 1];
                            if (normalTreeIndex.TryGetValue(pU.Trees[i], out k))
                                mortality_pTreeRel[i] = previous + mortality[k] / sumMortality;
                            else
                                mortality_pTreeRel[i] = previous;
                        }

                        // Basal area of trees should have no mortality during the time-step (the 5 year mortality is subtracted)
                        double mortalityBasalArea;
                        // The summed fractions are averaged over normalTreeCount trees. With a
                        // single tree or none, the sum is used as it is.
                        if (normalTreeCount > 1)
                            mortalityBasalArea = sumMnRel / normalTreeCount;
                        else
                            mortalityBasalArea = sumMnRel;  // One tree or less
                        // The averaged basal area is scaled by the treatment unit area times
                        // 10000. For example, 0.002 * 1.5 * 10000 gives a target of 30.
                        double sumBasalAreaToRemove = mortalityBasalArea * pU.TreatmentUnit.Area * 10000;
                        double sumBasalAreaRemoved = 0;
                        // Find the next tree to remove
                        double diffBefore;
                        double diffAfter;
                        double basalAreaOfNextTreeToRemove;
                        int nextTree = findNextTreeToRemove(pU, mortality_pTreeRel, Random, sumBasalAreaToRemove, sumBasalAreaRemoved, out diffBefore, out diffAfter, out basalAreaOfNextTreeToRemove);
                        // Trees are drawn repeatedly and marked dead until the next draw would
                        // overshoot the target more than it would leave undershot. A tree drawn
                        // again after it is already dead is not counted a second time, and the
                        // drawing ends once every drawable tree is dead.
                        int treesRemoved = 0;
                        while (diffBefore > diffAfter && treesRemoved < drawableTrees) // find previous tree based on mortality distribution until the two differences changes place
                        {
                            if (pU.Trees[nextTree].Mortality < 1f)
                            {
                                pU.Trees[nextTree].Mortality = 1f;
                                sumBasalAreaRemoved += basalAreaOfNextTreeToRemove;
                                treesRemoved++;
                            }
                            nextTree = findNextTreeToRemove(pU, mortality_pTreeRel, Random, sumBasalAreaToRemove, sumBasalAreaRemoved, out diffBefore, out diffAfter, out basalAreaOfNextTreeToRemove);
                        }
                    }

                    // Grow the stand increment as a whole according to a growth model if it is wanted
                    double thinningEffect = pModel.GetThinningEffect(pU);

                    if (pModel.UseStandGrowth || thinningEffect > 0)
                    {
                        // Calibrate each tree
                        foreach (Tree tree in pU.Trees.TreesAndIngrownTrees)
                        {
                            // Mortality < 0.5 leaves out trees just marked dead (1) by the removal
                            // step, so only surviving trees are calibrated.
                            if (tree.TreeCategory != TreeCategoryType.InvalidTree &&
                                            tree.TreeCategoryResidual < TreeCategoryType.RemovedTree &&
                                            tree.StemsResidual > double.Epsilon && tree.Mortality < 0.5)
                            {
                                // The plot reused here is the one cached on the visual tree during
                                // the growth loop above. It is not rebuilt around the tree's
                                // current position.
                                VisualTree vTree = _visualForest.VisualTrees.GetVisualTrees(tree)[0];
                                PredictionUnit tempPredictionUnit = vTree.PredictionUnit;
                                tempPredictionUnit.Trees.UpdateAfter();
                                tempPredictionUnit.Trees.UpdateVolumeAfter();
                                // Whole-stand calibration needs trees and a positive basal area in
                                // the plot. It is also skipped for low-productive units.
                                if (pModel.UseStandGrowth && !NystromCoefficients.IsLowProductive(t) && tempPredictionUnit.Trees.After.BasalArea > 0 && tempPredictionUnit.Trees.TreesOnly.Count > 0)
                                {
                                    pModel.CalibrateTreeGrowthWithWholeStandModel(tempPredictionUnit, vTree.Tree);
                                }

                                if (thinningEffect > 0)
                                {
                                    Production.AdjustTreeGrowthWithAdjustmentFactors(tempPredictionUnit, thinningEffect, pModel.ProdModControlTable.AdjustmentFactors.BasalAreaGrowthFactorsSettings);
                                }
                            }
                        }
                    }
                }
                // Ingrowth is judged only from the first prediction unit. It is blocked while
                // planted trees are waiting, while saplings exist, or when the mean
                // diameter is 4 or less.
                if (t.PredictionUnits.Count > 0 && pModel.UseIngrowth && t.PredictionUnits[0].Trees.After.NoOfStems > 0
                    && t.PredictionUnits[0].Trees.After.MeanAgeTotalExclOverstorey > 0
                    && t.PredictionUnits[0].Trees.After.MeanDiameterDG > 4
                    //Ingrowth not allowed if new trees have been planted.
                    && t.PredictionUnits[0].Trees.WaitingTreesAndWaitingSaplings.Count == 0
                    && t.PredictionUnits[0].Trees.SaplingsOnly.Count == 0)
                {
                    PerformIngrowth(pModel, t);
                }
                // The visual trees are refreshed after growth, mortality and ingrowth, so that the
                // view shows the new state.
                _vfManager.UpdateVisualTrees(t, false);
            }
            finally
            {
                if (_progressReporter != null)
                {
                    _progressReporter.Stop();
                    _progressReporter.Message("Growth prognosis complete");
                }
            }

        }

        private void addVisualTrees(PredictionUnit p)
        {
            foreach (Tree t in p.Trees.Valid)
            {
                // Only living trees without a visual representation are added, so the method can
                // be called repeatedly without creating duplicates.
                if (t.TreeCategoryResidual < TreeCategoryType.RemovedTree && t.StemsResidual > 0 && _visualForest.VisualTrees.GetVisualTrees(t).Count == 0)
                    _vfManager.AddVisualTree(t);
            }
        }

        /// <summary>
        /// Helper method for drawing the next tree to remove from a cumulative mortality distribution.
        /// Returns the index of the drawn tree together with the differences between the basal area to remove
        /// and the basal area removed, before and after removing that tree.
        /// </summary>
        /// <param name="p">The prediction unit containing all trees</param>
        /// <param name="mortality_pTreeRel">Array containing the cumulative mortality distribution</param>
        /// <param name="rnd">random object used to draw a tree from the distribution</param>
        /// <param name="sumBasalAreaToRemove">Total basal area that should be removed</param>
        /// <param name="sumBasalAreaRemoved">Current sum of basal area removed thus far</param>
        /// <param name="diffBefore">difference between basal area to remove and removed before removing the drawn tree</param>
        /// <param name="diffAfter">difference between basal area to remove and removed after removing the drawn tree</param>
        /// <param name="basalAreaOfNextTreeToRemove">basal area of the drawn tree</param>
        /// <returns>the index of the tree to be removed</returns>
        private static int findNextTreeToRemove(PredictionUnit p, double[] mortality_pTreeRel, Random rnd, double sumBasalAreaToRemove, double sumBasalAreaRemoved, out double diffBefore, out double diffAfter, out double basalAreaOfNextTreeToRemove)
        {
            //Make sure that the list include one tree in the interval from 0-1
            int lastIndex = 0;
            // Draws one tree by inverse sampling of the cumulative distribution. The first index
            // whose cumulative value reaches the draw is chosen. For example, with values [0.2,
            // 0.5, 1.0] and a draw of 0.6, index 2 is chosen. If no value reaches the draw, the
            // walk stops at the last index.
            double rndBasalArea = rnd.NextDouble();
            while (mortality_pTreeRel[lastIndex] < rndBasalArea && mortality_pTreeRel.Length > lastIndex + 1)
            {
                lastIndex++;
            }
            // The index addresses pU.Trees directly. It therefore relies on the distribution
            // having been built in the same order as the sorted tree list.
            basalAreaOfNextTreeToRemove = p.Trees[lastIndex].BasalArea;
            //The optimal solution is to keep the smallest difference between before range: |sumBasalAreaToRemove - sumBasalAreaRemoved|
            diffBefore = Math.Abs(sumBasalAreaToRemove - sumBasalAreaRemoved);
            //after range: |sumBasalAreaRemoved - sumBasalAreaToRemove + BasalAreaOfNextTreeToRemove|
            diffAfter = Math.Abs(sumBasalAreaRemoved + basalAreaOfNextTreeToRemove - sumBasalAreaToRemove);
            return lastIndex;
        }

        public void Thin(ProductionModel.Production pModel, TreatmentUnit tUnit, double strength, bool firstThin, SpatialTreatmentUnitEngine tUnitEngine)
        {
            throw new InvalidOperationException("This type of thinning is not supported");
        }

        /// <summary>
        /// Thinning according to a thinning specification; not supported by the spatial model
        /// </summary>
        /// <param name="pModel">The Production mode</param>
        /// <param name="tUnit">The treatment unit</param>
        /// <param name="specification">Thinning specification holding formulated gaol to thin according to</param>
        /// <param name="tUnitEngine">treatment unit engine</param>
        public bool Thin(ProductionModel.Production pModel, TreatmentUnit tUnit, ThinningSpecification specification, SpatialTreatmentUnitEngine tUnitEngine)
        {
            throw new NotImplementedException("Thinning in Spatial model not implemented according to new thinning configurations");
        }

        public void Plant(TreatmentUnit treatmentUnit)
        {
            TreatmentUnitTreePlacer.placePlantedTrees(treatmentUnit, _visualForest.PolygonBoundary, _drawingSettings.SmallestDistanceBetweenTrees, _visualForest.Raster);
            _vfManager.UpdateVisualTrees(treatmentUnit, false);
        }

        public void Clean(TreatmentUnit treatmentUnit)
        {
            _vfManager.UpdateVisualTrees(treatmentUnit, false);
        }

        public void DoFinalFelling(TreatmentUnit treatmentUnit)
        {
            _vfManager.UpdateVisualTrees(treatmentUnit, false);
        }

        /// <summary>
        /// Fertilizes the treatment unit. The unit is grown without ingrowth and mortality until the volume
        /// including the fertilization effect is reached, after which the periods are interpolated.
        /// </summary>
        /// <param name="treatmentUnit">The treatment unit</param>
        /// <param name="treatmentUnitEngine">treatment unit engine</param>
        /// <param name="ageSetting">Age setting used when interpolating periods</param>
        public void Fertilize(TreatmentUnit treatmentUnit, SpatialTreatmentUnitEngine treatmentUnitEngine, AgeSettingType ageSetting)
        {
            // Fertilization grows the unit forward with changed settings, records when the
            // fertilized volume targets are reached, rewinds to this period, and interpolates. The
            // original settings are put back only at the end.
            int startPeriod = treatmentUnit.CurrentPeriod;
            TreatmentUnitEngine engine = (TreatmentUnitEngine)treatmentUnitEngine;
            IControlCategory originalSettings = engine.ISetting;
            TreatmentModelControlTable treatmentSettings = (TreatmentModelControlTable)originalSettings.GetControlTable(typeof(TreatmentModelControlTable), true);

            // Grow without ingrowth and mortality during the fertilization calculation
            IControlCategory fertilizationSettings = originalSettings.Clone();
            ProductionModelControlTable productionSettings = (ProductionModelControlTable)fertilizationSettings.GetControlTable(typeof(ProductionModelControlTable), true);
            productionSettings.IngrowthModel = IngrowthModelType.None;
            productionSettings.MortalityModel = MortalityImplementationType.None;
            engine.ISetting = fertilizationSettings;

            // At least three periods of headroom are kept past the current period, because growth
            // steps and interpolation reach up to startPeriod + 3.
            if (treatmentUnit.CurrentPeriod >= treatmentUnit.MaxPeriod - 3)
            {
                treatmentUnit.IncreaseMaxPeriod(treatmentUnit.CurrentPeriod + 3);
            }

            // Two periods are grown first, so that the before-volumes at startPeriod + 1 and + 2
            // exist for the targets.
            for (int step = 0; step < 2; step++)
            {
                engine.Grow(treatmentUnit, true);
            }

            // Target volumes including the fertilization effect
            Dictionary<Guid, double> firstTargetVolumes = new Dictionary<Guid, double>();
            Dictionary<Guid, double> secondTargetVolumes = new Dictionary<Guid, double>();
            int fertilizedUnits = 0;
            foreach (PredictionUnit pU in treatmentUnit.PredictionUnits)
            {
                // Only units with trees and no saplings are fertilized. The others get no target
                // and are skipped by the loops below.
                if (pU.Trees.SaplingsOnly.Count <= 0 && pU.Trees.Valid.Count > 0)
                {
                    fertilizedUnits++;
                    // At period 0 there is no earlier after-state, so the growth between periods 0
                    // and 1 is used instead. For example, startPeriod 0 compares before(1) with
                    // after(0).
                    int period = startPeriod == 0 ? startPeriod + 1 : startPeriod;
                    double volumeGrowth = pU.Trees.GetBefore(period).Volume - pU.Trees.GetAfter(period - 1).Volume;
                    double firstEffect = 0d;
                    double secondEffect = 0d;
                    double totalEffect = new FertilizationGrowth().GetTotalGrowthEffect(pU, startPeriod, treatmentSettings.FertilizerSubstance, treatmentSettings.FertilizerAmount, volumeGrowth, ref firstEffect, ref secondEffect);
                    firstTargetVolumes.Add(pU.OriginalPredictionUnitGuid, pU.Trees.GetBefore(startPeriod + 1).Volume + firstEffect);
                    // The first target is the volume at startPeriod + 1 plus the first-period
                    // effect. The second target is the volume at startPeriod + 2 plus the total
                    // effect.
                    secondTargetVolumes.Add(pU.OriginalPredictionUnitGuid, pU.Trees.GetBefore(startPeriod + 2).Volume + totalEffect);
                }
            }

            // Grow until every prediction unit has reached its target volumes
            Dictionary<Guid, int> firstReachedPeriods = new Dictionary<Guid, int>();
            Dictionary<Guid, int> secondReachedPeriods = new Dictionary<Guid, int>();
            int firstReached = 0;
            int secondReached = 0;
            // Growth continues until every fertilized unit has reached both targets. The period in
            // which each target is first reached is recorded per unit.
            while (firstReached < fertilizedUnits || secondReached < fertilizedUnits)
            {
                if (treatmentUnit.CurrentPeriod == treatmentUnit.MaxPeriod - 1)
                {
                    // When the last period is reached, more periods are added, ten at a time.
                    treatmentUnit.IncreaseMaxPeriod(treatmentUnit.MaxPeriod + MaxNrTreeDiamClasses);
                }
                engine.Grow(treatmentUnit, true);
                foreach (PredictionUnit pU in treatmentUnit.PredictionUnits)
                {
                    Guid guid = pU.OriginalPredictionUnitGuid;
                    if (firstTargetVolumes.ContainsKey(guid))
                    {
                        if (pU.Trees.Before.Volume >= firstTargetVolumes[guid] && !firstReachedPeriods.ContainsKey(guid))
                        {
                            firstReachedPeriods.Add(guid, treatmentUnit.CurrentPeriod);
                            firstReached++;
                        }
                        if (pU.Trees.Before.Volume >= secondTargetVolumes[guid] && !secondReachedPeriods.ContainsKey(guid))
                        {
                            secondReachedPeriods.Add(guid, treatmentUnit.CurrentPeriod);
                            secondReached++;
                        }
                    }
                }
            }

            // The unit is rewound to the start period before the recorded periods are interpolated
            // back into it.
            treatmentUnit.Back(startPeriod);
            int interpolationEndPeriod = startPeriod + 3;
            Treatment fertilization = new Treatment(TreatmentType.Fertilization, new Treatment.FertilizationTreatmentDetails(false));
            foreach (PredictionUnit pU in treatmentUnit.PredictionUnits)
            {
                Guid guid = pU.OriginalPredictionUnitGuid;
                if (firstTargetVolumes.ContainsKey(guid))
                {
                    // The interpolation is done only for periods that exist within MaxPeriod.
                    if (startPeriod + 1 < treatmentUnit.MaxPeriod)
                    {
                        LinearPeriodInterpolation.Interpolate(pU, firstReachedPeriods[guid], startPeriod + 1, firstTargetVolumes[guid], interpolationEndPeriod, ageSetting);
                    }
                    if (startPeriod + 2 < treatmentUnit.MaxPeriod)
                    {
                        LinearPeriodInterpolation.Interpolate(pU, secondReachedPeriods[guid], startPeriod + 2, secondTargetVolumes[guid], interpolationEndPeriod, ageSetting);
                    }
                }
                pU.UpdateAfter(fertilization);
            }
            treatmentUnit.Treatments.Add(fertilization);
            treatmentUnit.UpdateAfter();
            // The original settings are restored after the fertilization has been recorded.
            engine.ISetting = originalSettings;
        }

        public void AssignAgeAndDiameterToPlants(ProductionModel.Production pModel, PredictionUnit predictionUnit)
        {

            try
            {
                // Report progress 
                bool reportProgress = false;
                // Progress here counts saplings only, with the same 500-tree threshold as
                // elsewhere.
                if (predictionUnit.Trees.SaplingsOnly.Count > 500 && _progressReporter != null)
                {
                    _progressReporter.Message("Calculating age and diameter for plants...");
                    _progressReporter.Start(predictionUnit.Trees.SaplingsOnly.Count / 100);
                    reportProgress = true;
                }

                // Sort the list of trees in age order
                predictionUnit.Trees.Sort(SortType.AgeStand, true);
                // Add visual trees, if needed
                addVisualTrees(predictionUnit);
                int progressStep = 0;

                foreach (Tree tree in predictionUnit.Trees.SaplingsOnly)
                {
                    if (tree.TreeCategoryResidual < TreeCategoryType.RemovedTree && tree.StemsResidual > 0f)
                    {
                        VisualTree vTree = _visualForest.VisualTrees.GetVisualTrees(tree)[0];

                        // Creation of a virtual, moving window, PredictionUnitGuid
                        PointF pos = new PointF((float)tree.GPSEast, (float)tree.GPSNorth);
                        PredictionUnit tempPredictionUnit = CreateMovingWindowPredictionUnit(vTree, predictionUnit, pos, _virtualPlotArea, _virtualPlotRadius, _visualForest.Raster);
                        if (tempPredictionUnit == null)
                        {
                            _outputPane.OutputString("The tree in position[" + tree.GPSEast + "," + (float)tree.GPSNorth + "] is not inside the the polygon");
                            // Cut the tree from the prediction unit
                            tree.TreeCategory = TreeCategoryType.RemovedTree;
                            tree.Stems = 0;
                        }
                        else
                        {
                            // The before-state of the plot must be current before the sapling
                            // diameter and age functions read it.
                            tempPredictionUnit.UpdateBefore();

                            // Assign diameter
                            pModel.PlantDiameterFunction.AssignSaplingDiameter(tempPredictionUnit, tree);
                            // Assign age
                            pModel.AssignSaplingAge(tempPredictionUnit, tree, null);
                        }
                        // Report progress
                        if (reportProgress)
                        {
                            if (progressStep > 100)
                            {
                                _progressReporter.IncreaseProgress();
                                progressStep = 0;
                            }
                            else
                                progressStep++;
                        }
                    }
                }
            }
            finally
            {
                // Report progress has now ended
                if (_progressReporter != null)
                {
                    _progressReporter.Stop();
                    _progressReporter.Message("Growth prognosis complete");
                }
            }
        }

        public void AssignHeightAndVolume(ProductionModel.Production pModel, PredictionUnit predictionUnit)
        {

            try
            {
                // Report progress 
                bool reportProgress = false;
                if (predictionUnit.Trees.Count > 500 && _progressReporter != null)
                {
                    _progressReporter.Message("Assigning height and volume...");
                    _progressReporter.Start(predictionUnit.Trees.Count / 100);
                    reportProgress = true;
                }

                // Sort the list of trees in age order
                predictionUnit.Trees.Sort(SortType.AgeStand, true);
                // Add visual trees, if needed
                ITreeHeight heightFunction = predictionUnit.TreatmentUnit.CurrentPeriod == 0 ? pModel.InitialHeightFunction : pModel.GrowthHeightFunction;

                addVisualTrees(predictionUnit);
                int progressStep = 0;

                pModel.VolumeFunction.SetupForPredictionUnit(predictionUnit);
                // Both functions are prepared for the whole unit once, before the per-tree calls.
                heightFunction.SetupForPredictionUnit(predictionUnit);

                foreach (Tree tree in predictionUnit.Trees.Valid)
                {
                    if (tree.TreeCategoryResidual < TreeCategoryType.RemovedTree && tree.StemsResidual > 0f)
                    {
                        VisualTree vTree = _visualForest.VisualTrees.GetVisualTrees(tree)[0];

                        // Creation of a virtual, moving window, PredictionUnitGuid
                        PointF pos = new PointF((float)tree.GPSEast, (float)tree.GPSNorth);
                        PredictionUnit tempPredictionUnit = CreateMovingWindowPredictionUnit(vTree, predictionUnit, pos, _virtualPlotArea, _virtualPlotRadius, _visualForest.Raster);
                        if (tempPredictionUnit == null)
                        {
                            _outputPane.OutputString("The tree in position[" + tree.GPSEast + "," + (float)tree.GPSNorth + "] is not inside the the polygon");
                            // Cut the tree from the prediction unit
                            tree.TreeCategory = TreeCategoryType.RemovedTree;
                            tree.Stems = 0;
                        }
                        else
                        {
                            // The plot's before-state is refreshed so that the height, diameter
                            // and volume functions see current neighbours.
                            tempPredictionUnit.UpdateBefore();
                            if (tree.TreeCategory == TreeCategoryType.Tree)
                            {
                                // Assign height
                                tree.Height = (float)heightFunction.GetTreeHeight(tree, 5);
                                // Assign volume
                                tree.Volume = (float)pModel.VolumeFunction.GetTreeVolume(tree);
                            }
                            else if (tree.TreeCategory == TreeCategoryType.Sapling)
                            {
                                //Assign diameter
                                pModel.PlantDiameterFunction.AssignSaplingDiameter(tempPredictionUnit, tree);
                                //Assign volume
                                pModel.AssignSaplingVolume(tree);
                            }
                        }
                        // Report progress
                        if (reportProgress)
                        {
                            if (progressStep > 100)
                            {
                                _progressReporter.IncreaseProgress();
                                progressStep = 0;
                            }
                            else
                                progressStep++;
                        }
                    }
                }
            }
            finally
            {
                // Report progress has now ended
                if (_progressReporter != null)
                {
                    _progressReporter.Stop();
                    _progressReporter.Message("Growth prognosis complete");
                }
            }
        }

        private void PerformIngrowth(ProductionModel.Production pModel, TreatmentUnit tu)
        {
            if (_progressReporter != null)
            {
                _progressReporter.Message("Estimating ingrowth...");
            }
            if (_visualForest == null)
                throw new InvalidOperationException("Visual Forest has not been initialized");

            // Each raster cell is treated as its own small stand when estimating ingrowth.
            int numStands = _visualForest.Raster.Columns * _visualForest.Raster.Rows;
            // Array to hold species collection of probabilities for ingrowth
            SpeciesCollection[] ingrowthProbabilities = new SpeciesCollection[numStands];
            // Array to hold species collection of number of ingrowth trees
            SpeciesCollection[] ingrowthTrees = new SpeciesCollection[numStands];
            // Array to hold species collection of size of ingrowth trees
            SpeciesCollection[] ingrowthSizes = new SpeciesCollection[numStands];

            // Start progress report
            if (_progressReporter != null)
            {
                _progressReporter.Start(numStands / 100);
            }
            int progressStep = 0;
            // Calculate ingrowth tree and ingrowth probability for each cell
            for (int n = 0; n < numStands; n++)
            {
                Cell treeDominatedCell = _visualForest.Raster[n];
                // Cells with no more than 1 % of their area inside the boundary get empty
                // collections, so they contribute no ingrowth.
                if (treeDominatedCell.Inside > 0.01d)
                {
                    // The circle is created from the cell centre
                    PointF pos = new PointF(treeDominatedCell.X, treeDominatedCell.Y);
                    // A point plot is built with no visual tree, so it is rebuilt for every cell
                    // and never cached.
                    PredictionUnit tempPredictionUnit = CreateMovingWindowPredictionUnit(null, tu.PredictionUnits[0], pos, _ingrowthAffectingArea, _ingrowthAffectingRadius, _visualForest.Raster);

                    if (tempPredictionUnit == null)
                    {
                        ingrowthProbabilities[n] = new SpeciesCollection();
                        ingrowthTrees[n] = new SpeciesCollection();
                        ingrowthSizes[n] = new SpeciesCollection();
                    }
                    else
                    {
                        tempPredictionUnit.UpdateBefore();
                        // Extract ingrowthtree information in the temporary PredictionUnitGuid
                        pModel.GetIngrowth(tempPredictionUnit, out ingrowthProbabilities[n], out ingrowthTrees[n], out ingrowthSizes[n]);
                    }
                }
                else
                {
                    ingrowthProbabilities[n] = new SpeciesCollection();
                    ingrowthTrees[n] = new SpeciesCollection();
                    ingrowthSizes[n] = new SpeciesCollection();
                }
                // End estimate each step
                if (_progressReporter != null)
                {
                    if (progressStep > 100)
                    {
                        _progressReporter.IncreaseProgress();
                        progressStep = 0;
                    }
                    else
                        progressStep++;
                }
            }
            foreach (SpeciesGroupCode treeSpecies in SpeciesCollectionBase<double>.Keys)
            {
                // Calculate mean number of ingrowthtrees over all stands
                double sumIngrowthHa = 0d;
                double meanIngrowthHa = 0d;

                for (int n = 0; n < numStands; n++)
                {
                    // Ingrowth probability
                    double ip = ingrowthProbabilities[n][treeSpecies];
                    // number of ingrowth trees per raster cell
                    double it = ingrowthTrees[n][treeSpecies];
                    // Probabilities above 1 and more than 10000 trees per cell are rejected with
                    // an ArgumentException.
                    if (ip > 1)
                    {
                        throw new ArgumentException("The probability for ingrowth is more than 1.0 (" + ip + ")");
                    }

                    if (it > 10000)
                    {
                        throw new ArgumentException("The amount of ingrowth trees in one raster cell is more than 10000(" + it + ")");
                    }

                    sumIngrowthHa += Math.Min(ip, 1) * it;
                }
                // The mean is taken over all cells, including those outside the boundary, which
                // count as zero.
                meanIngrowthHa = sumIngrowthHa / numStands;
                double[] cumulativeIngrowth = new double[numStands];
                for (int n = 0; n < numStands; n++)
                {
                    // Insert to array
                    if (n == 0)
                    {
                        // This builds the cumulative share of expected ingrowth per cell, ending
                        // at 1 when the sum is positive. For example, cell expectations of 1, 3
                        // and 0 give 0.25, 1.0 and 1.0.
                        cumulativeIngrowth[n] = ingrowthProbabilities[n][treeSpecies] * ingrowthTrees[n][treeSpecies] / sumIngrowthHa;
                    }
                    else
                    {
                        cumulativeIngrowth[n] = cumulativeIngrowth[n - 1] + ingrowthProbabilities[n][treeSpecies] * ingrowthTrees[n][treeSpecies] / sumIngrowthHa;
                    }
                }

                // Calculate the total size for stands
                double totalIngrowth = meanIngrowthHa * tu.Area;
                Random rnd = Random;
                tu.PredictionUnits[0].Trees.BeginInit();
                for (int i = 0; i < RandomRound.getRandomRound(totalIngrowth, rnd); i++)
                {
                    double r = rnd.NextDouble();
                    int chosenSize = 0;
                    // chosenSize is a cell index drawn from the cumulative distribution. It
                    // selects both the ingrowth size and the cell where the tree is placed.
                    while (cumulativeIngrowth[chosenSize] < r && cumulativeIngrowth.Length > chosenSize + 1)
                    {
                        chosenSize++;
                    }
                    int currentPeriod = tu.CurrentPeriod + 1;
                    // The tree is created in the next period as ingrowth, and its residual
                    // category for that period is set to Normal, so that it grows on as a normal
                    // tree.
                    Tree tree = Tree.CreateTree(tu.PredictionUnits[0], treeSpecies, ingrowthSizes[chosenSize][treeSpecies], 1, TreeType.Tree, TreeCategoryType.IngrownTree, currentPeriod);
                    tree.TreeCategoryResidualArray[currentPeriod] = TreeCategoryType.Tree;
                    tu.PredictionUnits[0].Trees.Add(tree);

                    // The ring repeats its first corner at the end, because a closed LinearRing
                    // needs matching first and last coordinates. The corners span one cell around
                    // the cell centre.
                    List<Coordinate> coordinates = new List<Coordinate>(5);
                    Cell temp = _visualForest.Raster[chosenSize];
                    coordinates.Add(new Coordinate(temp.X - _visualForest.Raster.CellSize / 2, temp.Y - _visualForest.Raster.CellSize / 2));
                    coordinates.Add(new Coordinate(temp.X - _visualForest.Raster.CellSize / 2, temp.Y + _visualForest.Raster.CellSize / 2));
                    coordinates.Add(new Coordinate(temp.X + _visualForest.Raster.CellSize / 2, temp.Y + _visualForest.Raster.CellSize / 2));
                    coordinates.Add(new Coordinate(temp.X + _visualForest.Raster.CellSize / 2, temp.Y - _visualForest.Raster.CellSize / 2));
                    coordinates.Add(new Coordinate(temp.X - _visualForest.Raster.CellSize / 2, temp.Y - _visualForest.Raster.CellSize / 2));
                    // The new tree is placed randomly within the chosen cell while keeping the
                    // minimum distance to other trees.
                    PointF newTreePosition = TreatmentUnitTreePlacer.getRandomIngrowthTreePosition(new DataFeature(new Polygon(new LinearRing(coordinates.ToArray()))), SpatialModel.SmallestDistanceToOtherTreeDuringIngrowth, _visualForest.Raster);
                    tree.GPSEast = newTreePosition.X;
                    tree.GPSNorth = newTreePosition.Y;
                }
                tu.PredictionUnits[0].Trees.EndInit();
            }
        }

        private static double distanceBetween(float x, float y, PointF p)
        {
            return Math.Sqrt(Math.Pow(x - p.X, 2) + Math.Pow(y - p.Y, 2));
        }

        private static double distanceBetween(PointF p, VisualTree t)
        {
            return Math.Sqrt(Math.Pow(p.X - t.X, 2) + Math.Pow(p.Y - t.Y, 2));
        }

        /// <summary>
        /// Returns the neighbourhood plot for a tree or point. When a visual tree already holds a
        /// plot, that cached plot is returned as it is and only its period arrays are widened, so
        /// it is not rebuilt around the current position. Otherwise a new plot is built and, when
        /// vt is given, cached on vt. The result is null when the position lies outside the current
        /// polygon, or when no measurable part of the circle lies inside it.
        /// </summary>
        private static PredictionUnit CreateMovingWindowPredictionUnit(VisualTree vt, PredictionUnit p, PointF position, double plotArea, float plotRadius, StandRaster raster)
        {
            if (vt != null && vt.PredictionUnit != null)
            {
                // The cached plot may have been built before the treatment unit gained more
                // periods. Widening it here keeps period-indexed access on the cached plot within
                // its arrays.
                if (p.BeforeArray.Length > vt.PredictionUnit.BeforeArray.Length)
                {
                    vt.PredictionUnit.IncreaseMaxPeriod(p.BeforeArray.Length);
                }
                return vt.PredictionUnit;
            }

            if (!VisualForestManager.CurrentPolygon.IsPointInside(new PointD(position.X, position.Y)))
                return null;
            // This is the fraction of the circle that lies inside the stand polygon, from 0 to 1.
            // It is used below to scale the plot area and to set the Split flag.
            double percentageInside = VisualForestManager.CurrentPolygon.PercentageOfCircleInside(new CircleF(position, plotRadius));
            if (percentageInside <= double.Epsilon)
                return null;
            // The clone carries the site and period data but no trees. The trees added below are
            // the same Tree objects as in p, so growth assigned through this plot lands on the
            // stand's own trees.
            PredictionUnit newPu = p.CloneNoTrees();
            // The plot is marked as split whenever any part of the circle falls outside the stand
            // boundary.
            newPu.SiteData.Split = (percentageInside < 1);
            // The plot area is cut to the part inside the polygon. For example, radius 10 gives an
            // area of 314.15 m2; with 0.5 of the circle inside, the area becomes 157.07 m2.
            newPu.PlotArea = plotArea * percentageInside;
            newPu.Trees.BeginInit();
            foreach (Cell temp in TreatmentUnitTreePlacer.GetNeighborhoodCells(position, plotRadius, raster))
            {
                // When all four corners of a cell lie within the radius, the whole cell is inside
                // the circle. Its trees are then added without checking each one's distance. Cells
                // that are only partly covered fall through to the per-tree test below.
                if (distanceBetween(temp.Left, temp.Top, position) < plotRadius && distanceBetween(temp.Right, temp.Top, position) < plotRadius && distanceBetween(temp.Left, temp.Bottom, position) < plotRadius && distanceBetween(temp.Right, temp.Bottom, position) < plotRadius)
                {
                    foreach (VisualTree vt2 in temp.Trees)
                    {
                        Tree t2 = vt2.Tree;
                        newPu.Trees.Add(t2);
                    }
                }
                else
                {
                    foreach (VisualTree vt2 in temp.Trees)
                    {
                        // A tree counts as inside only when its distance is strictly less than the
                        // radius. A tree exactly on the circle is left out.
                        if (distanceBetween(position, vt2) < plotRadius)
                        {
                            Tree t2 = vt2.Tree;
                            newPu.Trees.Add(t2);
                        }
                    }
                }
            }
            newPu.Trees.EndInit();
            if (vt != null)
            {
                vt.PredictionUnit = newPu;
            }
            return newPu;
        }

        private static void assignGrowth(Production pModel, PredictionUnit p, Tree t)
        {
            // The after-state must be updated before the after basal area is read by the growth
            // assignment.
            p.Trees.UpdateAfter();
            //Must Update TreeAfter before getting after Basal Area

            p.Trees.UpdateTrees(false);
            pModel.AssignTreeGrowth(p, t);
        }

        internal void SetProject(IProject project)
        {
            // Setting the same project again does nothing, which avoids subscribing to its events
            // twice.
            if (project == _project)
                return;
            if (_project != null)
            {
                // The handler is unsubscribed from the previous project, so that its changes no
                // longer reload the settings.
                _project.PropertyChanged -= projectPropertyChanged;
            }
            _project = project;
            if (project != null)
            {
                getControlTables();
                _project.PropertyChanged += projectPropertyChanged;
            }
            else
            {
                // Without a project there are no drawing settings. Placing or planting trees then
                // fails when it reads _drawingSettings.
                _drawingSettings = null;
            }
        }

        private void getControlTables()
        {
            _drawingSettings = (StandVisControlTable)ControlCategory.GetDefault(_project, ControlCategoryType.ControlCategory).GetControlTable(typeof(StandVisControlTable), true);
            // A missing visualization table is treated as a configuration error.
            if (_drawingSettings == null)
                throw new ApplicationException("Invalid configuration");
        }

        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            SetProject(_projectService.ActiveProject);
        }

        private void projectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes raised by a control category cause the drawing settings to be reloaded.
            if (sender is ControlCategory)
            {
                getControlTables();
            }
        }
    }
}
