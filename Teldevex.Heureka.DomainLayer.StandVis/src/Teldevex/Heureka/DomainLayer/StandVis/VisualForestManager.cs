/*
 * Builds and keeps current a 2D and a 3D visual forest for the treatment unit held by a
 * TreatmentManager, rebuilding both when the active project, the treatment unit or the visual
 * settings change. changeVisualForest resets the unit's area, shrinking it when the stand is too
 * large to plot, then builds a boundary through ReadPolyBoundary, creates both forests and their
 * plots, and hands itself to the treatment manager. UpdateVisualTrees makes each tree's number of
 * visual copies match its residual stems, adding through AddVisualTree and taking away, or marking
 * dead, as counts drop. Copies removed from the 2D collection are cached by period and tree guid,
 * so that a later add can reuse them with their old positions. Listeners learn of every change
 * through VisualForestChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.SpeciesClass;
using Teldevex.Heureka.DomainLayer.GIS;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.StandVis.Spatial;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using SlimDX;
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class VisualForestManager
    {
        /// <summary>
        /// One shared generator, used to round fractional stem counts up or down at random in
        /// UpdateVisualTrees.
        /// </summary>
        private Random _random = new Random();
        private IProjectService _projectService;
        private VisualForest _vforest = null;
        private Visual3D.VisualForest3D _vforest3D = null;
        /// <summary>
        /// These three are filled by updateDrawingSettings; only _smallestDistanceBetweenTrees is
        /// read again here, as the spacing given to random tree placement.
        /// </summary>
        private  int _ingrowthRasterCellsize;
        private  int _ingrowthAffectingRadius;
        private  double _smallestDistanceBetweenTrees;
        /// <summary>
        /// Maps species groups to colours; it is null without a project, and then GetTreeColor
        /// returns black.
        /// </summary>
        private  SpeciesClassControlTable _scConfig;

        private IProject _project = null;
        private AnalysisArea _analysisArea = null;

        /// <summary>
        /// Cache of removed 2D trees: period, then tree guid, then the removed copies. It is filled
        /// by VisualTrees_VisualTreeRemoved, drawn from by AddVisualTree and pruned by
        /// handleTreatmentUnit.
        /// </summary>
        private Dictionary<int, Dictionary<Guid, List<VisualTree>>> _removedVisualTrees = null;

        private TreatmentManager _treatmentManager = null;

        private IProgressReporter _progressReporter;
        /// <summary>
        /// Set by ReadPolyBoundary; false when the boundary is a made-up rectangle, which makes
        /// AddVisualTree ignore GPS positions and place every tree at random.
        /// </summary>
        private bool _useTreeCoordinates;
        /// <summary>
        /// True when changeVisualForest swapped the unit's area for 1.0; ReadPolyBoundary then
        /// skips the stored polygon and builds a boundary from that area.
        /// </summary>
        private bool _areaIsReduced = false;
        /// <summary>
        /// Raised by any visual setting change and cleared once the settings dialog closes, so a
        /// whole dialog session causes a single rebuild.
        /// </summary>
        private bool _updateOnSettingsClosed;
        /// <summary>
        /// Subscribes to the treatment manager, the project service and the settings before
        /// SetProject, which builds the first forest at once.
        /// </summary>
        public VisualForestManager(TreatmentManager treatmentManager, IProgressReporter progressReporter)
        {
            _progressReporter = progressReporter;
            _treatmentManager = treatmentManager;
            if (treatmentManager != null)
            {
                _treatmentManager.TreatmentUnitChanged += OnTreatmentUnitChanged;
                _treatmentManager.TreatmentUnitReplaced += treatmentManager_TreatmentUnitReplaced;
            }
            _projectService = Teldevex.Heureka.BaseLayer.Services.Service<IProjectService>.Get();
            _projectService.ActiveProjectChanged += _projectService_ActiveProjectChanged;
            SetProject(_projectService.ActiveProject);
            Teldevex.Heureka.BaseLayer.AppSettings.AppSettingsManager.Settings<AppSettingsVisual>().PropertyChanged += VisualSettingsChanged;
            AppSettingsManager.AppSettingsDialogClosed += AppSettingsManagerOnAppSettingsDialogClosed;
        }

        /// <summary>
        /// A replaced treatment unit needs a full rebuild, not just a tree update.
        /// </summary>
        void treatmentManager_TreatmentUnitReplaced(object sender, EventArgs e)
        {
            changeVisualForest();
        }

        /// <summary>
        /// Copies strip-road and raster settings into the current forest and raises
        /// VisualForestChanged. With no forest it does nothing, and the fields keep their earlier
        /// values.
        /// </summary>
        private void updateDrawingSettings(StandVisControlTable drawSettings, StandVisTreatmentControlTable treatmentSettings)
        {
            if (_vforest != null)
            {
                // The strip-road width and distance are read through a cast to
                // TreatmentModelControlTable.
                _vforest.StripRoadWidth = Convert.ToSingle(((TreatmentModelControlTable)treatmentSettings).StripRoadWidth);
                _vforest.StripRoadAutoDistance = Convert.ToSingle(((TreatmentModelControlTable)treatmentSettings).DistanceBetweenStripRoads);
                _vforest.StripRoadAutoDirection = treatmentSettings.StripRoadDirection;
                _ingrowthRasterCellsize = drawSettings.IngrowthRasterCellsize;
                _vforest.RasterCellSize = drawSettings.IngrowthRasterCellsize;
                _ingrowthAffectingRadius = drawSettings.IngrowthAffectingRadius;
                _smallestDistanceBetweenTrees = drawSettings.SmallestDistanceBetweenTrees;
                VisualForestHasChanged();
            }
        }

        /// <summary>
        /// Throws away the current forests and builds new ones for the current treatment unit. Only
        /// the boundary and plots are set here; trees are added later through UpdateVisualTrees.
        /// </summary>
        private void changeVisualForest()
        {
            if (_vforest != null)
            {
                // Detaching from the old forest keeps its later removals from reaching the new
                // cache.
                _vforest.VisualTrees.VisualTreeRemoved -= VisualTrees_VisualTreeRemoved;
            }

            // With no project or no treatment unit, both forests and the cache are cleared and
            // listeners get a null forest.
            if (_project == null || _treatmentManager.TreatmentUnit == null)
            {
                _vforest = null;
                _vforest3D = null;
                _removedVisualTrees = null;
                VisualForestHasChanged();
                return;
            }
            _areaIsReduced = false;
            AppSettingsVisual settings = AppSettingsManager.Settings<AppSettingsVisual>();
            // The original area is restored before the limit checks, so a reduction made by an
            // earlier rebuild is not carried over.
            _treatmentManager.TreatmentUnit.Area = _treatmentManager.TreatmentUnit.OriginalArea;
            // For example an area of 20 with 500 stems gives 10000 total stems, which is compared
            // against MaxStemsPlotted.
            double totalstems = _treatmentManager.TreatmentUnit.Area * _treatmentManager.TreatmentUnit.Before.NoOfStems;
            if (_treatmentManager.TreatmentUnit.Area > settings.MaxAreaPlotted ||
                totalstems > settings.MaxStemsPlotted)
            {
                // If either limit is exceeded, only an area of 1.0 is drawn; tree copies in
                // UpdateVisualTrees scale with this area.
                _treatmentManager.TreatmentUnit.Area = 1.0;
                _areaIsReduced = true;
            }

            // This must come after _areaIsReduced is set, because ReadPolyBoundary reads that flag
            // to choose the boundary.
            IFeature polyboundary = ReadPolyBoundary(_treatmentManager.TreatmentUnit);


            // A new forest gets an empty removal cache, so copies from the old forest are never
            // reused.
            _vforest = new VisualForest(polyboundary, 5000, _progressReporter);
            _removedVisualTrees = new Dictionary<int, Dictionary<Guid, List<VisualTree>>>();
            _vforest.VisualTrees.VisualTreeRemoved += VisualTrees_VisualTreeRemoved;
            // The 3D ground takes the boundary envelope's width and height, cut down to whole
            // numbers.
            _vforest3D = new Visual3D.VisualForest3D(new Size((int)polyboundary.Geometry.EnvelopeInternal.Width,
                (int)polyboundary.Geometry.EnvelopeInternal.Height));

            foreach (PredictionUnit pu in _treatmentManager.TreatmentUnit.PredictionUnits)
            {
                // A prediction unit without coordinates is placed at 0, 0 before the shift.
                double predictionUnitEastCoordinate = pu.SiteData.EastCoordinate ?? 0;
                double predictionUnitNorthCoordinate = pu.SiteData.NorthCoordinate ?? 0;
                // Shifts to the envelope's top-left corner and flips north so y grows downward.
                // The radius gives a circle of PlotArea: a PlotArea of 314.16 gives a radius of
                // 10.
                VisualPredictionUnit plot = new VisualPredictionUnit((float)(predictionUnitEastCoordinate - polyboundary.Geometry.EnvelopeInternal.MinX),
                                                                      (float)(polyboundary.Geometry.EnvelopeInternal.MaxY - predictionUnitNorthCoordinate),
                                                                      (float)Math.Sqrt(pu.PlotArea / Math.PI));
                _vforest.AddPredictionUnit(plot);
            }

            // The manager is given this instance before TriggerChange is called.
            _treatmentManager.SetVisualForestManager(this);
            _treatmentManager.TriggerChange();
        }

        /// <summary>
        /// Keeps the 3D forest in step with 2D removals and caches the removed copy under the
        /// current period and its tree guid; nothing is cached without a treatment unit.
        /// </summary>
        private void VisualTrees_VisualTreeRemoved(object sender, VisualTreeCollection.VisualTreeRemovedEventArgs e)
        {
            VisualTree visTree = e.VisualTree;
            _vforest3D.VisualTrees.Remove(visTree.Tree3D);

            if (_treatmentManager.TreatmentUnit == null)
                return;

            int period = _treatmentManager.TreatmentUnit.CurrentPeriod;
            if (!_removedVisualTrees.ContainsKey(period))
            {
                _removedVisualTrees.Add(period, new Dictionary<Guid, List<VisualTree>>());
            }
            Dictionary<Guid, List<VisualTree>> treeGuidReps = _removedVisualTrees[period];
            Guid guid = visTree.Tree.TreeGuid;
            if (!treeGuidReps.ContainsKey(guid))
            {
                treeGuidReps.Add(guid, new List<VisualTree>());
            }
            treeGuidReps[guid].Add(visTree);
        }

        public TreatmentUnit CurrentTreatmentUnit
        {
            get { return _treatmentManager.TreatmentUnit; }
        }

        /// <summary>
        /// Explicit add and remove around the private delegate field _vForestChangedEvent.
        /// </summary>
        public event VisualForestChangedHandler VisualForestChanged
        {
            add
            {
                _vForestChangedEvent += value;
            }
            remove
            {
                _vForestChangedEvent -= value;
            }
        }

        /// <summary>
        /// Does nothing while there are no subscribers.
        /// </summary>
        protected void OnVisualForestChanged(VisualForestEventArgs e)
        {
            if (_vForestChangedEvent != null)
            {
                _vForestChangedEvent(this, e);
            }
        }
        /// <summary>
        /// Recolours the trees from the current species colours, then sends out the current forest,
        /// which can be null after a clear.
        /// </summary>
        public void VisualForestHasChanged()
        {
            updateVisualTreesColor(_treatmentManager.TreatmentUnit);
            VisualForestEventArgs e = new VisualForestEventArgs(_vforest);
            OnVisualForestChanged(e);
        }

        public VisualForest VisualForest
        {
            get { return _vforest; }
        }

        public Visual3D.VisualForest3D VisualForest3D
        {
            get { return _vforest3D; }
        }

        public bool AreaIsReduced
        {
            get { return _areaIsReduced; }
        }

        /// <summary>
        /// BackEvent is passed on as the back flag of UpdateVisualTrees.
        /// </summary>
        private void OnTreatmentUnitChanged(object sender, TreatmentManager.TreatmentUnitEventArgs e)
        {
            handleTreatmentUnit(e.TreatmentUnit, e.BackEvent);
        }


        /// <summary>
        /// Clears strip roads, brings the trees up to date, drops cached removals from periods
        /// after the current one, then applies drawing settings again, which also raises
        /// VisualForestChanged.
        /// </summary>
        private void handleTreatmentUnit(TreatmentUnit tmUnit, bool back)
        {
            if (tmUnit != null)
            {
                _vforest.VisualStripRoads.Clear();
                UpdateVisualTrees(tmUnit, back);

                // The keys are copied first because entries are removed from the dictionary inside
                // the loop.
                int[] periods = new int[_removedVisualTrees.Count];
                _removedVisualTrees.Keys.CopyTo(periods, 0);
                foreach (int period in periods)
                {
                    if (period > tmUnit.CurrentPeriod)
                    {
                        _removedVisualTrees.Remove(period);
                    }
                }

                ControlCategory cat = ControlCategory.GetDefault(_project);
                updateDrawingSettings(
                    (StandVisControlTable)cat.GetControlTable(typeof(StandVisControlTable)),
                    (StandVisTreatmentControlTable)cat.GetControlTable(typeof(StandVisTreatmentControlTable)));
            }
        }

        /// <summary>
        /// For each tree in the unit, adds or removes visual copies until their count matches the
        /// rounded residual stems. Trees removed in this period lose all their copies. The 3D list
        /// of dead trees is rebuilt from scratch on each call.
        /// </summary>
        public void UpdateVisualTrees(TreatmentUnit tUnit, bool back = false)
        {
            if (tUnit != null)
            {
                _vforest3D.DeadTrees.Clear();

                foreach (PredictionUnit pu in tUnit.PredictionUnits)
                {
                    foreach (Tree t in pu.Trees)
                    {
                        // This depends on the enum's order: any category below RemovedTree counts
                        // as a standing tree.
                        if (t.TreeCategoryResidual < TreeCategoryType.RemovedTree)
                        {
                            // The crown diameter comes from the crown model, using the latitude of
                            // the unit's first prediction unit for every tree.
                            double stemDiam = t.Diameter / 100;
                            double crownDiam = 0.1 * TreeCrownDiameter.CrownDiameter(t.SpeciesGroup, t.Diameter,
                                _treatmentManager.TreatmentUnit.PredictionUnits[0].SiteData.Latitude);

                            // Copies scale with area, residual stems, expansion factor and weight:
                            // 1.0 × 2 × 1.3 × 1.0 gives 2.6 stems.
                            double stems = tUnit.Area * t.StemsResidual * pu.TreeExpansionFactor * pu.Weight;
                            // Counts of 1 or more are rounded, so 2.6 gives 3. Below 1, one copy
                            // is drawn with that chance, so 0.3 gives one copy about 30 percent of
                            // the time.
                            int reps = stems >= 1 ? (int)Math.Round(stems, 0) : _random.NextDouble() < stems ? 1 : 0;


                            List<VisualTree> repList = _vforest.VisualTrees.GetVisualTrees(t);

                            if (repList.Count < reps)
                            {
                                // New copies go through AddVisualTree, so cached copies are reused
                                // before new positions are drawn.
                                for (int rep = repList.Count; rep < reps; rep++)
                                {
                                    AddVisualTree(t, stemDiam, crownDiam);
                                }
                            }
                            else
                            {
                                if (repList.Count > reps)
                                {
                                    // Takes away one copy per pass until the count reaches reps;
                                    // TakeVisualTreeFrom may return null, and then that pass
                                    // removes nothing.
                                    for (int rep = repList.Count; rep > reps; rep--)
                                    {
                                        VisualTree visualTree = _vforest.VisualTrees.TakeVisualTreeFrom(t);
                                        if (visualTree != null)
                                        {
                                            Visual3D.VisualTree3D visualTree3D = visualTree.Tree3D;
                                            _vforest3D.VisualTrees.Remove(visualTree3D);

                                            // A copy is kept as a dead 3D tree when a period has
                                            // passed, the tree's stems equal its residual stems,
                                            // and the tree was not removed in the period before.
                                            if (tUnit.CurrentPeriod > 0 &&
                                                t.Stems == t.StemsResidual &&
                                                t.TreeCategoryArray[tUnit.CurrentPeriod - 1] != TreeCategoryType.RemovedTree)
                                            {
                                                visualTree3D.Dead = true;
                                                _vforest3D.DeadTrees.Add(visualTree3D);
                                            }
                                        }
                                    }
                                }
                            }


                            // Sizes are refreshed on every copy each pass, both those just added
                            // and those already there, since diameter and height change between
                            // periods.
                            foreach (VisualTree visualTree in _vforest.VisualTrees.GetVisualTrees(t))
                            {
                                visualTree.Crown = new CircleF(visualTree.Crown.Center.X,
                                    visualTree.Crown.Center.Y,
                                    (float)crownDiam / 2);

                                visualTree.Stem = new CircleF(visualTree.Stem.Center.X,
                                    visualTree.Stem.Center.Y,
                                    (float)stemDiam / 2);

                                Visual3D.VisualTree3D tree3D = visualTree.Tree3D;
                                tree3D.CrownDiameter = (float)crownDiam;
                                // Height is divided by 10, as in AddVisualTree.
                                tree3D.Height = t.Height / 10;
                            }
                        }
                        else
                        {
                            // A tree removed in this period loses all its copies; they go into the
                            // dead list only when its stems equal its residual stems.
                            foreach (VisualTree visualTree in _vforest.VisualTrees.TakeAllVisualTreesFrom(t))
                            {
                                Visual3D.VisualTree3D tree3D = visualTree.Tree3D;
                                _vforest3D.VisualTrees.Remove(tree3D);

                                if (t.Stems == t.StemsResidual &&
                                    t.TreeCategoryResidual == TreeCategoryType.RemovedTree)
                                {
                                    tree3D.Dead = true;
                                    _vforest3D.DeadTrees.Add(tree3D);
                                }
                            }
                        }
                    }
                }
                // Remove invalidated trees
                for (int i = _vforest.VisualTrees.Count - 1; i >= 0; i--)
                {
                    VisualTree tree = _vforest.VisualTrees[i];
                    // When stepping back, trees whose TreeCategory is RemovedTree are dropped as
                    // well.
                    if (tree.Tree.TreeCategoryResidual == TreeCategoryType.RemovedTree ||
                        (back && tree.Tree.TreeCategory == TreeCategoryType.RemovedTree))
                    {
                        Visual3D.VisualTree3D visualTree3D = _vforest.VisualTrees[i].Tree3D;
                        _vforest.VisualTrees.RemoveAt(i);
                        _vforest3D.VisualTrees.Remove(visualTree3D);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike UpdateVisualTrees, this overload uses the tree's own CrownDiameter instead of the
        /// crown model.
        /// </summary>
        public VisualTree AddVisualTree(Tree t)
        {
            double stemDiam = t.Diameter / 100;
            double crownDiam = 0.1 * t.CrownDiameter;
            return AddVisualTree(t, stemDiam, crownDiam);
        }

        /// <summary>
        /// Reuses a cached removed copy of the tree if one exists; otherwise it picks a position
        /// and creates new 2D and 3D trees, adding both to their forests.
        /// </summary>
        private VisualTree AddVisualTree(Tree t, double stemDiam, double crownDiam)
        {
            // If tree is dead check if we have any in the temporary dead tree cache.
            if (_treatmentManager.TreatmentUnit != null)
            {
                int period = _treatmentManager.TreatmentUnit.CurrentPeriod;
                // Looks only at periods at or after the current one; the first match in dictionary
                // order is used, and within it the most recently removed copy.
                foreach (int storedPeriod in _removedVisualTrees.Keys)
                {
                    if (storedPeriod >= period)
                    {
                        Dictionary<Guid, List<VisualTree>> treeGuidReps = _removedVisualTrees[storedPeriod];
                        if (treeGuidReps.ContainsKey(t.TreeGuid))
                        {
                            // Found tree in the tree cache, reuse it
                            List<VisualTree> treeList = treeGuidReps[t.TreeGuid];
                            if (treeList.Count > 0)
                            {
                                int lastIndex = treeList.Count - 1;
                                VisualTree visTree = treeList[lastIndex];
                                treeList.RemoveAt(lastIndex);

                                // Add tree to 2D view
                                visTree.Selected = false;
                                // A reused copy keeps its old X and Y but gets fresh sizes,
                                // colour, height and an unselected state.
                                visTree.Crown = new CircleF(visTree.X, visTree.Y, (float)crownDiam / 2);
                                visTree.Stem = new CircleF(visTree.X, visTree.Y, (float)stemDiam / 2);
                                visTree.TreeColor = GetTreeColor(t.SpeciesGroup);
                                // Add tree to the 3D view
                                Visual3D.VisualTree3D visTree3D = visTree.Tree3D;
                                visTree3D.Height = t.Height / 10;
                                visTree3D.CrownDiameter = (float)crownDiam;
                                visTree3D.Dead = false;
                                // A cached copy may have no raster cell; if so, it is registered
                                // in the cell under its position.
                                if (visTree.Cell == null)
                                {
                                    Cell cell = _vforest.Raster.GetCell(new PointF(visTree.X, visTree.Y));
                                    visTree.Cell = cell;
                                    cell.Trees.Add(visTree);
                                }
                                _vforest.VisualTrees.Add(visTree);
                                _vforest3D.VisualTrees.Add(visTree3D);
                                return visTree;
                            }
                        }
                    }
                }
            }
            // Uses GPS coordinates only when the boundary allows it and both are present;
            // otherwise the position is random within the boundary.
            PointF position;
            if (_useTreeCoordinates && !t.IsGPSEastNull() && !t.IsGPSNorthNull())
            {
                // When both coordinates are below 10000 while the envelope's MinX is above 10000,
                // the coordinates are used as they are, without the shift to the envelope.
                if (t.GPSEast < 10000 && t.GPSNorth < 10000 && _vforest.PolygonBoundary.Geometry.EnvelopeInternal.MinX > 10000 )
                {
                    position = new PointF((float) (t.GPSEast),
                        (float) (t.GPSNorth));
                }
                else
                {
                    // Trees outside the envelope get a random position instead.
                    if (t.GPSEast < _vforest.PolygonBoundary.Geometry.EnvelopeInternal.MinX ||
                        t.GPSEast > _vforest.PolygonBoundary.Geometry.EnvelopeInternal.MaxX ||
                        t.GPSNorth < _vforest.PolygonBoundary.Geometry.EnvelopeInternal.MinY ||
                        t.GPSNorth > _vforest.PolygonBoundary.Geometry.EnvelopeInternal.MaxY)
                    {
                        position = TreatmentUnitTreePlacer.getRandomTreePosition(_vforest.PolygonBoundary,
                            _smallestDistanceBetweenTrees - 0.0001,
                            _vforest.Raster);
                    }
                    else
                    {
                        // The same shift and north flip as the plot centres: east 105, MinX 100
                        // gives x 5; north 480, MaxY 500 gives y 20.
                        position = new PointF((float) (t.GPSEast - _vforest.PolygonBoundary.Geometry.EnvelopeInternal.MinX),
                            (float) (_vforest.PolygonBoundary.Geometry.EnvelopeInternal.MaxY - t.GPSNorth));
                    }
                }
            }
            else
            {
                position = TreatmentUnitTreePlacer.getRandomTreePosition(_vforest.PolygonBoundary,
                    _smallestDistanceBetweenTrees - 0.0001,
                    _vforest.Raster);
            }
            Cell cell2 = _vforest.Raster.GetCell(position);

            Visual3D.VisualTree3D visTree3D2 = new Visual3D.VisualTree3D(t);
            VisualTree visTree2 = new VisualTree(
                visTree3D2, t,
                position.X, position.Y, (float)(crownDiam / 2), (float)(stemDiam / 2),
                GetTreeColor(t.SpeciesGroup), cell2);
            _vforest.VisualTrees.Add(visTree2);
            _vforest3D.VisualTrees.Add(visTree3D2);
            // 3D positions are centred on the ground, so a 2D x of 0 on a ground 200 wide becomes
            // -100.
            visTree3D2.Position = new Vector3(position.X - _vforest3D.Ground.Size.Width / 2, 0,
            position.Y - _vforest3D.Ground.Size.Height / 2);
            visTree3D2.Height = t.Height / 10;
            visTree3D2.CrownDiameter = (float)crownDiam;
            visTree3D2.StemColor = GetTreeColor(t.SpeciesGroup);
            return visTree2;
        }

        /// <summary>
        /// Does nothing without both a unit and a forest.
        /// </summary>
        private void updateVisualTreesColor(TreatmentUnit tmUnit)
        {
            if (tmUnit != null && _vforest != null)
            {

                foreach (PredictionUnit pu in tmUnit.PredictionUnits)
                {
                    foreach (Tree t in pu.Trees)
                    {
                        List<VisualTree> repList = _vforest.VisualTrees.GetVisualTrees(t);
                        foreach (VisualTree visualTree in repList)
                        {
                            visualTree.TreeColor = GetTreeColor(t.SpeciesGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The species group picks a colour group, and that group picks the colour; with no config
        /// every tree is black.
        /// </summary>
        public Color GetTreeColor(SpeciesGroupCode sgc)
        {
            if (_scConfig == null)
                return Color.Black;

            return _scConfig.Colors[_scConfig.Groups[(int)sgc]];
        }

        /// <summary>
        /// Returns the treatment unit's stored polygon unless the area was reduced or there is
        /// none. Otherwise it builds a circle or a rectangle from the unit's area. The result is
        /// also stored in the static CurrentPolygon.
        /// </summary>
        private IFeature ReadPolyBoundary(TreatmentUnit tu)
        {
            TreatmentUnitPolygon originalPolygon = new ForestManager(_analysisArea.ForestDb).GetPolygon(tu.OriginalTreatmentUnitGuid);
            // Reset on every call; only the rectangle fallbacks below turn it off.
            _useTreeCoordinates = true;
            if (!_areaIsReduced && originalPolygon != null)
            {
                CurrentPolygon = originalPolygon.Polygon;
            }
            else
            {
                // The unit's area times 10000 is used as the boundary's area in coordinate units.
                double area = tu.Area * 10000;
                // A circle is used for circular sample plots, or for a unit with one prediction
                // unit that has both coordinates and an area under 1000.
                if (tu.IsSamplePlot && tu.IsCircular ||
                    (area < 1000 && tu.PredictionUnits.Count == 1 &&
                     tu.PredictionUnits[0].SiteData.EastCoordinate != null &&
                     tu.PredictionUnits[0].SiteData.NorthCoordinate != null))
                {

                    // Without coordinates the circle is centred at 0, 0.
                    float cx = 0.0f;
                    float cy = 0.0f;
                    if (tu.PredictionUnits[0].SiteData.EastCoordinate != null &&
                        tu.PredictionUnits[0].SiteData.NorthCoordinate != null)
                    {
                        cx = (float) tu.PredictionUnits[0].SiteData.EastCoordinate;
                        cy = (float) tu.PredictionUnits[0].SiteData.NorthCoordinate;
                    }
                    // The radius gives a circle of the area, but never less than 10: an area of
                    // 500 gives about 12.6, and 200 gives 10.
                    float radius = (float)Math.Max(Math.Sqrt(area / Math.PI), 10);

                    IList<Coordinate> coordinates = new List<Coordinate>(72);
                    // Seventy-two points, one every 5 degrees, measured from north.
                    for (int angle = 0; angle < 360; angle += 5)
                    {
                        double rAngle = angle * Math.PI / 180;
                        coordinates.Add(new Coordinate(cx + Math.Sin(rAngle) * radius, cy + Math.Cos(rAngle) * radius));
                    }
                    // The first point is added again to close the ring.
                    coordinates.Add(coordinates[0]);
                    CurrentPolygon =
                        new Feature(
                                    new Polygon(new LinearRing(coordinates.ToArray())));
                }
                else
                {
                    // Finds the bounding box of all trees that have both GPS coordinates.
                    bool anyCoords = false;
                    float minx = Single.MaxValue;
                    float maxx = Single.MinValue;
                    float miny = Single.MaxValue;
                    float maxy = Single.MinValue;
                    foreach (PredictionUnit pu in tu.PredictionUnits)
                    {
                        foreach (Tree t in pu.Trees)
                        {
                            if (!t.IsGPSEastNull() && !t.IsGPSNorthNull())
                            {
                                anyCoords = true;
                                if (t.GPSEast < minx)
                                {
                                    minx = (float) t.GPSEast;
                                }
                                if (t.GPSEast > maxx)
                                {
                                    maxx = (float) t.GPSEast;
                                }
                                if (t.GPSNorth < miny)
                                {
                                    miny = (float) t.GPSNorth;
                                }
                                if (t.GPSNorth > maxy)
                                {
                                    maxy = (float) t.GPSNorth;
                                }
                            }
                        }
                    }

                    float w;
                    float h;
                    // A box with no north-south extent, such as a single tree, falls to the
                    // rectangle below.
                    if (anyCoords && maxy != miny)
                    {
                        h = maxy - miny;
                        w = maxx - minx;
                        // If the box is more than 10 percent larger than the area, the trees are
                        // taken not to belong to it.
                        if (w*h > area*1.1)
                        {
                            // Trees do not fit, fit rectangle instead
                            minx = 0;
                            miny = 0;
                            // A 4:3 rectangle of the area at the origin: an area of 1200 gives h
                            // 30 and w 40.
                            h = (float) Math.Sqrt(3*(area)/4);
                            w = 4*h/3;
                            _useTreeCoordinates = false;
                        }
                    }
                    else
                    {
                        // no coordinates, fit rectangle at 0-point instead
                        minx = 0;
                        miny = 0;
                        h = (float)Math.Sqrt(3 * (area) / 4);
                        w = 4 * h / 3;
                        _useTreeCoordinates = false;
                    }

                    // The box is widened by 2 on each side, so trees on its edge lie inside it.
                    int border = 2;
                    CurrentPolygon = new Feature(new Polygon(new LinearRing(new List<Coordinate>
                            {
                                new Coordinate(minx - border, miny - border),
                                new Coordinate(minx + w + border, miny - border),
                                new Coordinate(minx + w + border, miny + h + border),
                                new Coordinate(minx - border, miny + h + border),
                                new Coordinate(minx - border, miny - border),
                            }.ToArray())));
                }
            }
            

            return CurrentPolygon;
        }
        /// <summary>
        /// Static, so it holds the boundary most recently built by any instance.
        /// </summary>
        public static IFeature CurrentPolygon { get; private set; }

        /// <summary>
        /// Picks its action by the sender's type. A project change reloads the species colours; a
        /// change in either stand-vis table applies drawing settings again, with the other table
        /// read from the default category.
        /// </summary>
        private void projectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ControlCategory category = ControlCategory.GetDefault(_project);
            if (sender is Project)
            {
                _scConfig = (SpeciesClassControlTable)category.GetControlTable(typeof(SpeciesClassControlTable));
            }
            else if (sender is StandVisControlTable)
            {
                updateDrawingSettings((StandVisControlTable)sender,(StandVisTreatmentControlTable)category.GetControlTable(typeof(StandVisTreatmentControlTable)));
            }
            else if (sender is StandVisTreatmentControlTable)
            {
                updateDrawingSettings((StandVisControlTable)category.GetControlTable(typeof(StandVisControlTable)), (StandVisTreatmentControlTable)sender);
            }
        }

        /// <summary>
        /// Only marks a rebuild; the work waits for the settings dialog to close.
        /// </summary>
        private void VisualSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            _updateOnSettingsClosed = true;
        }
        /// <summary>
        /// Applies drawing settings to the old forest, then rebuilds, and clears the mark.
        /// </summary>
        private void AppSettingsManagerOnAppSettingsDialogClosed(object sender, EventArgs eventArgs)
        {
            if (_updateOnSettingsClosed)
            {
                ControlCategory category = ControlCategory.GetDefault(_project);
                updateDrawingSettings((StandVisControlTable)category.GetControlTable(typeof(StandVisControlTable)), (StandVisTreatmentControlTable)category.GetControlTable(typeof(StandVisTreatmentControlTable)));
                changeVisualForest();
                _updateOnSettingsClosed = false;
            }
        }

        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            SetProject(_projectService.ActiveProject);
        }

        /// <summary>
        /// Detaches from the old project, loads the analysis area and species colours, rebuilds,
        /// then attaches to the new project, so no change event runs during the rebuild.
        /// </summary>
        private void SetProject(IProject project)
        {
            if (_project != null)
                _project.PropertyChanged -= projectPropertyChanged;
            _project = project;
            _analysisArea = _project == null ? null : (AnalysisArea)_project.GetItem(typeof(AnalysisArea));
            _scConfig = _project == null ? null : (SpeciesClassControlTable)ControlCategory.GetDefault(_project).GetControlTable(typeof(SpeciesClassControlTable));
            changeVisualForest();
            if (_project != null)
                _project.PropertyChanged += projectPropertyChanged;
        }

        public delegate void VisualForestChangedHandler(object sender, VisualForestEventArgs e);

        VisualForestChangedHandler _vForestChangedEvent;

    }
}
