/*
 * Draws a forest analysis area's treatment units as a coloured "Stands" polygon layer on a
 * DotSpatial map, next to file layers the user adds and web background layers from plug-ins.
 * UpdateResultReader starts a background worker that calls MapSettings.GetPolygons in a loop until
 * no newer request is pending, storing the latest list in _polygons. The completion handler then
 * calls DrawPolygons, which rebuilds the stands layer, colours it through createScheme and raises
 * SimulationChanged. The map's Projection and the projection combo are kept in step by
 * setOrAddProjection and reproject, which detach each other's handlers while they run. Every
 * change to the layer list is saved to the project configuration, and the constructor restores it.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Symbology;
using IPolygon = NetTopologySuite.Geometries.Polygon;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.GIS;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

#endregion Using

namespace Teldevex.Heureka.DomainLayer.GIS2
{
    /// <summary>
    /// Serves as its own IMapComponent control, so a host can place it directly and drive it
    /// through ButtonPressed, DrawPolygons and the events below.
    /// </summary>
    public class HeurekaMap : Map, IMapComponent
    {
        #region Fields

        /// <summary>
        /// The scheme from the most recent createScheme call, applied to the current stands layer.
        /// </summary>
        private PolygonScheme _lastPolygonScheme;
        /// <summary>
        /// The single layer built from the treatment unit polygons. It is null before the first
        /// draw and after a draw with no polygons, so every method that uses it checks for null
        /// first.
        /// </summary>
        private MapPolygonLayer _standsLayer;
        /// <summary>
        /// Found by name on the web map plug-in in ConfigureHeurekaWebMapPlugin. addLayerToMap
        /// calls it, when it was found, around the reprojection prompt.
        /// </summary>
        private MethodInfo heurekaWebMapSuspendProjectionChanged = null;
        private MethodInfo heurekaWebMapResumeProjectionChanged = null;
        /// <summary>
        /// Held so that onWebmapChanged and the reflected suspend and resume methods can be invoked
        /// on the plug-in instance.
        /// </summary>
        private Extension _heurekaWebMapPlugin;
        private Extension _bufferZonePlugin;

        /// <summary>
        /// Column names of the stands feature table. SelectFeature's filter, the label expression
        /// and the Guid lookups all depend on them.
        /// </summary>
        private const string POLYGON_STANDID_COLUMN_NAME = "StandId";
        private const string POLYGON_GUID_COLUMN_NAME = "Guid";

        /// <summary>
        /// Set when a load finishes while the map is hidden. onVisibleChanged then runs the
        /// completion step once the map is shown again.
        /// </summary>
        private bool _drawOnNextVisible;
        /// <summary>
        /// The list last handed to DrawPolygons. reproject updates each entry's CurrentProjection
        /// so that a later draw reprojects from the right source.
        /// </summary>
        private IList<TreatmentUnitPolygon> _loadedPolygons;
        /// <summary>
        /// Period of the last draw, updated in DrawPolygons' finally block; periodHasChanged
        /// compares MapSettings.Period against it.
        /// </summary>
        private int _prevPeriod;

        private ToolStripButton _addLayerToolStripButton;
        private ToolStripComboBox _projectionComboBox;
        private ToolStripTextBox _foregroundTransparencyTextBox;
        private ToolStripTextBox _backgroundTransparencyTextBox;
        private ToolStripLabel _tranparencyLabel;

        /// <summary>
        /// True while a worker is looping. It is read and written under _cancelLock, so at most one
        /// worker is started from UpdateResultReader at a time.
        /// </summary>
        private bool _resultReaderUpdating;
        /// <summary>
        /// Set by every UpdateResultReader call and cleared by the worker before each load. While
        /// it is set, the worker keeps making passes.
        /// </summary>
        private bool _updateCalled;
        private object _cancelLock = new object();
        /// <summary>
        /// The cancel flag handed to the GetPolygons call that is running now. A newer
        /// UpdateResultReader call sets Cancel on it, and the completion step clears it.
        /// </summary>
        private CancelEventArgs _cancelPolygonLoad;
        /// <summary>
        /// The newest polygon list from the worker. It is written on the worker thread and read on
        /// the UI thread, always under _polygonsLock.
        /// </summary>
        private IList<TreatmentUnitPolygon> _polygons;
        private object _polygonsLock = new object();
        private MapAppSettings _mapAppSettings;
        /// <summary>
        /// The user's last answer in the reproject dialog, used as the default choice. It is reset
        /// to null when a draw finds no stands.
        /// </summary>
        private ReprojectDialogResult? _lastReprojectChoice;
        /// <summary>
        /// True until the first draw that has stands. While it is true, the draw zooms to fit and
        /// skips restoring the selection.
        /// </summary>
        private bool _noStandsSelected = true;
        private IContainer components;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gives IMapComponent users the control itself.
        /// </summary>
        public Control Map
        {
            get { return this; }
        }

        /// <summary>
        /// Set by the host. The worker reads it off the UI thread through GetPolygons, and
        /// DrawPolygons and updateTreatmenUnitInfo read it on the UI thread.
        /// </summary>
        public MapSettings MapSettings { get; set; }

        [TypeConverter(typeof(PercentTypeConverter))]
        [DefaultValue(1.0)]
        private double _opacityLevel { get; set; }

        #endregion Properties

        #region Events

        /// <summary>
        /// Raised after the polygons from a finished load have been drawn, carrying the current
        /// MapSettings.
        /// </summary>
        public event MapSettingsEventHandler SimulationChanged;

        /// <summary>
        /// Raised on every selection change of the stands layer, only when a subscriber exists. It
        /// carries MapSettings with SelectedTreatmentUnit set to the single selected stand, or
        /// null.
        /// </summary>
        public event MapSettingsEventHandler TreatmentUnitSelected;

        /// <summary>
        /// The map does not fit the view to its stands itself in these paths. It asks the host
        /// through this event, and the host can then call ZoomMapToFitWindow with the width it
        /// leaves visible.
        /// </summary>
        public event EventHandler ZoomToFitRequested;

        /// <summary>
        /// Raised by the context menu items with the Guids of the selected stands. The menu does
        /// not open without a selection.
        /// </summary>
        public event EventHandler<EventArgs<IList<Guid>>> CreateDomainClicked;

        public event EventHandler<EventArgs<IList<Guid>>> AddToDomainClicked;

        public event EventHandler<EventArgs<IList<Guid>>> RemoveFromDomainClicked;

        /// <summary>
        /// Raised with the buffer zone plug-in's result paths once the user has agreed to import
        /// them.
        /// </summary>
        public event EventHandler<string[]> OnNewBufferZoneResults;

        #endregion Events

        #region Constructors

        /// <summary>
        /// The order matters here. The combo and transparency boxes must exist before Projection is
        /// set, because setting it reaches setOrAddProjection through OnProjectionChanged. The
        /// project service must be resolved before loadLayersFromProjectConfig reads the project,
        /// and the layer handlers are attached before the restore, which relies on _layersLoading
        /// to keep them from saving.
        /// </summary>
        public HeurekaMap(bool allowForestDomainEditing)
        {
            // Map_onPaint draws the scale bar. DrawToolTip is attached later, so the tool tip is
            // painted after the scale bar.
            Paint += Map_onPaint;
            ZoomOutFartherThanMaxExtent = true;
            _addLayerToolStripButton = new ToolStripButton(Properties.Resources.add2);
            _addLayerToolStripButton.ToolTipText = Properties.Resources.MapControl_Add_Layer;
            _addLayerToolStripButton.Click += addLayerClicked;
            initProjectionCombo();
            initTransparencyBox();
            // Setting the text fires TextChanged. The value "0%" parses to 0, which is applied as
            // no transparency, and the box is then rewritten as "0".
            _foregroundTransparencyTextBox.Text = "0%";
            _backgroundTransparencyTextBox.Text = "0%";
            _mapAppSettings = AppSettingsManager.Settings<MapAppSettings>();
            // The active project is read once here. Both loading and saving the layer
            // configuration use this same project for the map's lifetime.
            _projectService = Service<IProjectService>.Get();
            _project = (Project)_projectService.ActiveProject;
            // Attached before Projection is assigned, so the default projection is selected in the
            // combo, or added to it.
            addProjectionChanged();
            var projInfo = _mapAppSettings.DefaultProjectionInfo;
            // The authority code is refreshed before the projection is compared, as is done for
            // each combo item and each added layer.
            projInfo.UpdateAuthorityCodeForKnowCoordinateSystem();
            Projection = projInfo;
            // Starts empty so that reproject can loop over it before anything has been drawn.
            _loadedPolygons = new List<TreatmentUnitPolygon>();
            Paint += DrawToolTip;
            VisibleChanged += onVisibleChanged;
            // Without forest domain editing, no context menu is set, and the domain events are
            // never raised.
            if (allowForestDomainEditing)
            {
                initToolStrip();
            }

            // Each add, remove or move of a layer rewrites the saved layer list in the project
            // configuration.
            Layers.LayerAdded += layerAdded;
            Layers.LayerRemoved += layerRemoved;
            Layers.LayerMoved += layerMoved;

            // Restores the saved projection and file layers. It runs last so that the combo, the
            // handlers and the settings are all ready.
            loadLayersFromProjectConfig();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Paired with removeProjectionChanged. Callers detach the handler around steps that set
        /// Projection themselves.
        /// </summary>
        private void addProjectionChanged()
        {
            ProjectionChanged += OnProjectionChanged;
        }

        private void removeProjectionChanged()
        {
            ProjectionChanged -= OnProjectionChanged;
        }

        /// <summary>
        /// Keeps the combo on the map's projection whenever Projection changes, whether through
        /// this class or through DotSpatial.
        /// </summary>
        private void OnProjectionChanged(object sender, EventArgs eventArgs)
        {
            setOrAddProjection(Projection);
        }

        /// <summary>
        /// The combo starts with two fixed Swedish projections given by EPSG code. Any other
        /// projection the map takes on is appended by setOrAddProjection.
        /// </summary>
        private void initProjectionCombo()
        {
            _projectionComboBox = new ToolStripComboBox();
            _projectionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            var projInfo25 = GISHelpers.GetSwedishProjection("EPSG:3006");
            var projInfo30 = GISHelpers.GetSwedishProjection("EPSG:3021");
            _projectionComboBox.Items.Add(projInfo25);
            _projectionComboBox.Items.Add(projInfo30);
            // Picking an entry reprojects every layer and the stands to that projection.
            _projectionComboBox.SelectedIndexChanged += _projectionComboBox_SelectedIndexChanged;
        }

        /// <summary>
        /// Builds the label and the two percentage boxes shown in the toolbar. MaxLength 4 leaves
        /// room for "100%".
        /// </summary>
        private void initTransparencyBox()
        {
            _tranparencyLabel = new ToolStripLabel(Properties.Resources.HeurekaMap_transparencyLabel);
            _foregroundTransparencyTextBox = new ToolStripTextBox();
            _foregroundTransparencyTextBox.AutoSize = false;
            _foregroundTransparencyTextBox.Width = 32;
            _foregroundTransparencyTextBox.AcceptsReturn = true;
            _foregroundTransparencyTextBox.MaxLength = 4;
            // Return re-applies the value and collapses the text selection. TextChanged applies
            // the value on each edit as well.
            _foregroundTransparencyTextBox.KeyDown += transparencyToolStripButtonKeyDown;
            _foregroundTransparencyTextBox.KeyPress += InputHelper.KeyPress_ensureInteger;
            _foregroundTransparencyTextBox.TextChanged += transparencyToolStripButtonTextChanged;
            _foregroundTransparencyTextBox.ToolTipText = Properties.Resources.HeurekaMap_Foreground_Transparency;
            _backgroundTransparencyTextBox = new ToolStripTextBox();
            _backgroundTransparencyTextBox.AutoSize = false;
            _backgroundTransparencyTextBox.Width = 32;
            _backgroundTransparencyTextBox.AcceptsReturn = true;
            _backgroundTransparencyTextBox.MaxLength = 4;
            _backgroundTransparencyTextBox.KeyDown += transparencyToolStripButtonKeyDown;
            _backgroundTransparencyTextBox.KeyPress += InputHelper.KeyPress_ensureInteger;
            _backgroundTransparencyTextBox.TextChanged += transparencyToolStripButtonTextChanged;
            _backgroundTransparencyTextBox.ToolTipText = Properties.Resources.HeurekaMap_Background_Transparency;
        }

        /// <summary>
        /// Both boxes share this handler, and the sender decides which set of layers is updated.
        /// </summary>
        private void transparencyToolStripButtonTextChanged(object sender, EventArgs e)
        {
            if (sender == _backgroundTransparencyTextBox)
            {
                updateBackgroundTransparencyFromTextbox();
                return;
            }
            if (sender == _foregroundTransparencyTextBox)
            {
                updateForegroundTransparencyFromTextbox();
            }
        }

        /// <summary>
        /// Only Return does anything here. Other keys are left to the KeyPress integer filter and
        /// TextChanged.
        /// </summary>
        private void transparencyToolStripButtonKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return)
            {
                return;
            }
            if (sender == _backgroundTransparencyTextBox)
            {
                updateBackgroundTransparencyFromTextbox();
                _backgroundTransparencyTextBox.Select(0, 0);
                return;
            }
            if (sender == _foregroundTransparencyTextBox)
            {
                updateForegroundTransparencyFromTextbox();
                _foregroundTransparencyTextBox.Select(0, 0);
            }
        }

        /// <summary>
        /// Null when the combo has no selection or the selected item is not a ProjectionInfo.
        /// </summary>
        protected ProjectionInfo currentProjectionInfo()
        {
            return _projectionComboBox.SelectedItem as ProjectionInfo;
        }

        private void _projectionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var proj = currentProjectionInfo();
            reproject(proj);
        }

        /// <summary>
        /// Moves the stand polygons and every layer to proj while keeping the visible area, then
        /// makes proj the map's Projection. A null proj does nothing.
        /// </summary>
        private void reproject(ProjectionInfo proj)
        {
            if (proj != null)
            {
                // The handler is detached so that setting Projection below does not call back into
                // setOrAddProjection and change the combo selection again while it is being
                // handled.
                removeProjectionChanged();
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    var reprojected = false;

                    // The polygon objects keep their own CurrentProjection, which
                    // initializeFeatureSet uses as the source on the next draw.
                    if (_loadedPolygons != null)
                    {
                        foreach (var p in _loadedPolygons)
                        {
                            p.CurrentProjection = proj;
                        }
                    }

                    // The flag becomes true whenever there is at least one layer, even if
                    // reprojectMapLayer left that layer unchanged.
                    foreach (var layer in Layers)
                    {
                        reprojectMapLayer(layer, proj);
                        reprojected = true;
                    }
                    if (reprojected)
                    {
                        // Reprojecting the current view extents keeps the visible area the same in
                        // the new coordinate system; a map zoomed to max extent asks the host to
                        // fit instead.
                        if (IsZoomedToMaxExtent)
                        {
                            requestZoomToFit();
                        }
                        else
                        {
                            // This reads the old extents while Projection still holds the old
                            // system, which the Reproject call below needs as its source.
                            var viewExtents = ViewExtents;
                            ViewExtents = viewExtents.Reproject(Projection, proj);
                        }
                    }
                    // Set while the handler is detached. The combo already shows proj, so no
                    // resync is needed.
                    Projection = proj;
                }
                finally
                {
                    addProjectionChanged();
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Reprojects one layer to targetProjection when it differs and can be reprojected, then
        /// updates the cached shape extents of polygon layers to match.
        /// </summary>
        private void reprojectMapLayer(IMapLayer layer, ProjectionInfo targetProjection)
        {
            // Captured before Reproject replaces layer.Projection, because the extent corners
            // below are transformed from this old system.
            var oldProjInfo = layer.Projection;
            if (!layer.Projection.IsSameProjection(targetProjection) && layer.CanReproject)
            {
                layer.Reproject(targetProjection);
                // The data set projection is set by hand after the layer is reprojected.
                layer.DataSet.Projection = targetProjection;
                var polygonLayer = layer as IMapPolygonLayer;
                if (polygonLayer != null)
                {
                    var polygons = (IMapPolygonLayer)polygonLayer;
                    // One extent per shape index is updated. Vertices are not visited again here.
                    var numShapes = polygons.DataSet.ShapeIndices.Count;

                    for (int shape = 0; shape < numShapes; shape++)
                    {
                        var range = polygons.DataSet.ShapeIndices[shape];
                        var extent = range.Extent;
                        // Only the two corners of each shape extent are reprojected (2 points:
                        // MinX,MinY and MaxX,MaxY), so the cached extents match the new
                        // coordinates without touching every vertex.
                        double[] xy = { extent.MinX, extent.MinY, extent.MaxX, extent.MaxY };

                        // ReprojectPoints needs a Z array with one entry per point.
                        var z = new double[2]; //not interested in Z values
                        Reproject.ReprojectPoints(xy, z, oldProjInfo, targetProjection, 0, 2);

                        // The Extent array constructor takes MinX, MinY, MaxX and MaxY in that
                        // order, which matches how xy was filled and reprojected.
                        range.Extent = new Extent(xy);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the combo entry equal to projInfo and returns that entry, or appends projInfo,
        /// selects it and returns it. For example, a projection matching EPSG:3006 selects index 0
        /// and returns the combo's own instance, while an unknown one becomes index 2. Callers
        /// assign the returned instance to Projection.
        /// </summary>
        private ProjectionInfo setOrAddProjection(ProjectionInfo projInfo)
        {
            if (projInfo == null)
            {
                return null;
            }

            try
            {
                // The handler is detached while the selection changes so that syncing the combo to
                // a projection does not start a reprojection.
                _projectionComboBox.SelectedIndexChanged -= _projectionComboBox_SelectedIndexChanged;
                for (var i = 0; i < _projectionComboBox.Items.Count; i++)
                {
                    var currProj = _projectionComboBox.Items[i] as ProjectionInfo;
                    // This call runs before the null check, so every item in the combo is expected
                    // to be a ProjectionInfo.
                    currProj.UpdateAuthorityCodeForKnowCoordinateSystem();
                    if (currProj != null && currProj.IsSameProjection(projInfo))
                    {
                        // Both returns pass through the finally block, so the selection handler is
                        // attached again on every path.
                        _projectionComboBox.SelectedIndex = i;
                        return currProj;
                    }
                }
                _projectionComboBox.Items.Add(projInfo);
                _projectionComboBox.SelectedIndex = _projectionComboBox.Items.Count - 1;
                return projInfo;
            }
            finally
            {
                _projectionComboBox.SelectedIndexChanged += _projectionComboBox_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Paints the Value of the stand under the cursor as a boxed label, only in Info mode.
        /// Every repaint rebuilds the bitmap.
        /// </summary>
        private void DrawToolTip(object sender, PaintEventArgs e)
        {
            string textToDraw = getStringFromCurrentPolygon();
            if (string.IsNullOrEmpty(textToDraw) || FunctionMode != FunctionMode.Info)
            {
                return;
            }

            SizeF size = e.Graphics.MeasureString(textToDraw, DefaultFont);
            // The bitmap is 10 pixels larger than the text, which leaves 5 pixels of padding on
            // each side, matching the DrawString offset.
            using (var bm = new Bitmap((int)size.Width + 10, (int)size.Height + 10))
            {
                using (var gr = Graphics.FromImage(bm))
                using (Pen pen = new Pen(Color.Black))
                using (var brush = new SolidBrush(Color.Black))
                {
                    gr.Clear(Color.PapayaWhip);
                    gr.DrawRectangle(pen, 0, 0, bm.Width - 1, bm.Height - 1);
                    gr.DrawString(textToDraw, DefaultFont, brush, 5, 5);
                }
                System.Drawing.Point p = PointToClient(Cursor.Position);

                // The box sits 20 pixels below the cursor and is kept inside the control. For
                // example, on an 800 pixel wide map a 100 pixel box with the cursor at x 750 is
                // drawn at x 700.
                int x = HMath.MinMax(0, p.X, Width - bm.Width);
                int y = HMath.MinMax(0, p.Y + 20, Height - bm.Height);

                e.Graphics.DrawImage(bm, x, y);
            }
        }

        /// <summary>
        /// Hit-tests the cursor against the stands layer and returns the stand's Value text, or
        /// null. Value is only filled for stands that createScheme coloured and that have a
        /// PropertyValue.
        /// </summary>
        private string getStringFromCurrentPolygon()
        {
            System.Drawing.Point p = PointToClient(Cursor.Position);
            if (Layers.Count == 0)
            {
                return null;
            }

            // A local copy is used because DrawPolygons can replace _standsLayer between calls.
            var layer = _standsLayer;
            if (layer != null)
            {
                // Converts the cursor's pixel position to map coordinates in the map's current
                // projection, which is the system the stand geometries are held in.
                var projCoord = PixelToProj(new System.Drawing.Point(p.X, p.Y));
                var point = new NetTopologySuite.Geometries.Point(projCoord.X, projCoord.Y);
                // A linear scan over all stands. Where stands overlap, the first one in feature
                // order wins.
                var poly = layer.FeatureSet.Features.FirstOrDefault(f => f.Geometry.Contains(point));
                if (poly != null && poly.DataRow.Table.Columns.Contains("Value"))
                {
                    var value = poly.DataRow["Value"];
                    // An empty Value cell holds DBNull, not null. DBNull.ToString gives an empty
                    // string, and DrawToolTip then draws nothing.
                    if (value != null)
                    {
                        return value.ToString();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finishes a load that arrived while the map was hidden, as soon as the map is shown.
        /// </summary>
        private void onVisibleChanged(object sender, EventArgs e)
        {
            if (Visible && _drawOnNextVisible)
            {
                updateResultsReaderComplete();
            }
        }

        /// <summary>
        /// Maps the host's tool buttons onto DotSpatial function modes. SelectItem and SelectArea
        /// both use Info mode, which also enables the tool tip; values not listed leave the mode
        /// unchanged.
        /// </summary>
        public void ButtonPressed(MapOperations operation)
        {
            switch (operation)
            {
                case MapOperations.SelectItem:
                    FunctionMode = FunctionMode.Info;
                    break;

                case MapOperations.Pan:
                    FunctionMode = FunctionMode.Pan;
                    break;

                case MapOperations.ZoomIn:
                    FunctionMode = FunctionMode.ZoomIn;
                    break;

                case MapOperations.ZoomOut:
                    FunctionMode = FunctionMode.ZoomOut;
                    break;

                case MapOperations.None:
                    FunctionMode = FunctionMode.None;
                    break;

                case MapOperations.SelectArea:
                    FunctionMode = FunctionMode.Info;
                    break;
            }
        }

        public void ZoomMapToFitWindow()
        {
            ZoomMapToFitWindow(Width);
        }

        /// <summary>
        /// Fits the stands, or the maximum extent when there are none, and then moves the centre so
        /// the content is centred in the left targetWidth pixels. For example, with Width 1000 and
        /// targetWidth 800, percentDiff is 0.2, and the centre moves right by 0.1 of the view
        /// width.
        /// </summary>
        public void ZoomMapToFitWindow(int targetWidth)
        {
            // Called from other threads, this re-enters itself on the UI thread through Invoke and
            // waits until it is done.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => ZoomMapToFitWindow(targetWidth)));
            }
            else
            {
                if (_standsLayer != null)
                {
                    ViewExtents = _standsLayer.Extent;
                }
                else
                {
                    ZoomToMaxExtent();
                }

                var percentDiff = (Width - targetWidth) / (double)Width;
                var vew = ViewExtents;
                Coordinate newCenter = new Coordinate(ViewExtents.Center.X + percentDiff * vew.Width * 0.5, ViewExtents.Center.Y);
                ViewExtents.SetCenter(newCenter);
                // Cleared so that a later reproject keeps this view instead of asking the host to
                // fit again.
                IsZoomedToMaxExtent = false;
                this.Refresh();
            }
        }

        private void zoomMapToFitLayer(IMapFeatureLayer activeLayer)
        {
            var polyLayer = activeLayer as MapPolygonLayer;
            if (polyLayer == null)
            {
                ZoomToMaxExtent();
                return;
            }

            MapFrame.ViewExtents = polyLayer.FeatureSet.Extent;
        }

        /// <summary>
        /// Static, so draws on every HeurekaMap instance are serialised on this one lock.
        /// </summary>
        private static object _polygonReadLock = new object();
        /// <summary>
        /// Set while DrawPolygons rebuilds the layers and cleared in its finally block. The
        /// re-entry check reads it.
        /// </summary>
        private bool _drawingPolygons;

        /// <summary>
        /// Replaces the stands layer with one built from polys, coloured by category, and restores
        /// the previous selection. It must run on the UI thread, and polys must not be null because
        /// the finally block reads its Count.
        /// </summary>
        public void DrawPolygons(IList<TreatmentUnitPolygon> polys, RedrawCause cause)
        {
            lock(_polygonReadLock)
            {
                // This guard stops nested redraws, for example when adding the layer triggers
                // UpdateResultReader through reprojection while a draw is already in progress.
                if (_drawingPolygons)
                {
                    return;
                }

                if (cause == RedrawCause.PeriodChanged && _standsLayer != null)
                {
                    // When only the period changed and no property list is set, the colours stay
                    // the same, so only the selected treatment unit info is refreshed and the
                    // layer is not rebuilt.
                    if (MapSettings.MapPropertyList == null || MapSettings.MapPropertyList.Count == 0)
                    {
                        updateTreatmenUnitInfo(_standsLayer);
                        return;
                    }
                }

                // The layer is rebuilt from scratch, so the selection is remembered by Guid and
                // reapplied afterwards.
                var previouslySelected = new HashSet<Guid>();
                if (_standsLayer != null)
                {
                    foreach (var feature in _standsLayer.Selection.ToFeatureList())
                    {
                        previouslySelected.Add((Guid)feature.DataRow[POLYGON_GUID_COLUMN_NAME]);
                    }
                }

                try
                {
                    // Layer collection events are held back while the stands layer is swapped, and
                    // the finally block resumes them.
                    Layers.SuspendEvents();
                    Cursor.Current = Cursors.WaitCursor;
                    _drawingPolygons = true;

                    // The index is not decremented after RemoveAt, so a stands layer that directly
                    // follows a removed one is skipped in the same pass.
                    for (var index = 0; index < Layers.Count; index++)
                    {
                        var layer = Layers[index];
                        // Only the current stands layer and layers whose data set name starts with
                        // "Stands" are removed. User layers stay.
                        if (layer != _standsLayer && (layer.DataSet?.Name == null || !layer.DataSet.Name.StartsWith("Stands")))
                        {
                            continue;
                        }

                        Layers.RemoveAt(index);
                    }
                    // The old layer's SelectionChanged handler is detached before _standsLayer is
                    // replaced. addLayerListeners attaches the handler to the new layer.
                    removeLayerListeners();
                    _loadedPolygons = polys;

                    // This return still runs the finally block, which reads MapSettings.Period only
                    // when MapSettings is set.
                    if (MapSettings == null || MapSettings.AnalysisArea == null)
                    {
                        return;
                    }

                    if (polys.Count > 0)
                    {
                        // Gives all stands one projection and fills the attribute row of each
                        // feature.
                        var featureSet = initializeFeatureSet(polys);

                        if (featureSet.ShapeIndices.Count == 0)
                        {
                            // Nulling ShapeIndices and then reading the property back forces the
                            // feature set to rebuild its shape index from the features, so an
                            // empty index list does not stay empty when features exist.
                            featureSet.ShapeIndices = null;
                            _ = featureSet.ShapeIndices;
                        }

                        // This name is what the removal loop above matches on the next draw.
                        featureSet.Name = "Stands";
                        _standsLayer = new MapPolygonLayer(featureSet)
                        {
                            SelectionSymbolizer = NormalSelectedPolygon,
                            Symbolizer = NormalPolygon,
                            LegendText = featureSet.Name,
                            LegendItemVisible = true
                        };
                        
                        // createScheme writes CurrentCategory and Value into the rows that
                        // initializeFeatureSet created, so it must come after that call.
                        _lastPolygonScheme = createScheme(polys);
                        _standsLayer.Symbology = _lastPolygonScheme;
                        _standsLayer.ApplyScheme(_lastPolygonScheme);
                        // Runs before the layer is added to Layers, so when the user chooses to
                        // reproject the map, only the other layers move, and the prompt appears
                        // before the stands show.
                        var reproj = reprojectIfUserRequire(_standsLayer, polys);

                        Layers.Add(_standsLayer);

                        // The stand projections changed, so a new load is queued. Its draw comes
                        // later, after the worker completes.
                        if (reproj)
                        {
                            UpdateResultReader();
                        }

                        // Removing DotSpatial's Remove Layer item keeps the user from removing the
                        // stands layer through its legend menu.
                        if (_standsLayer.ContextMenuItems.Any(s => s.Name == "Remove Layer"))
                        {
                            var removeLayerMenu = _standsLayer.ContextMenuItems.First(s => s.Name == "Remove Layer");
                            _standsLayer.ContextMenuItems.Remove(removeLayerMenu);
                        }
                    }
                    else
                    {
                        // With nothing drawn, the next non-empty draw zooms to fit again and asks
                        // about reprojection again.
                        _noStandsSelected = true;
                        _lastReprojectChoice = null;
                        _standsLayer = null;
                    }

                    // Does nothing when no stands layer was built.
                    addLayerListeners();

                    // && binds tighter than ||, so a zoom to fit happens on the first non-empty
                    // draw or on any PolygonsChanged redraw, even when no stands are left.
                    if (_standsLayer != null && _noStandsSelected && polys.Count > 0 || cause == RedrawCause.PolygonsChanged)
                    {
                        requestZoomToFit();
                    }
                }
                finally
                {
                    // Runs on every path, including the early return for a missing analysis area,
                    // so the events, the re-entry flag and the cursor are always restored.
                    Layers.ResumeEvents();
                    _drawingPolygons = false;
                    Cursor.Current = Cursors.Default;
                    if (_standsLayer != null)
                    {
                        // Each rebuilt layer gets the current label setting. Labels are shown
                        // again only if they were on before.
                        _standsLayer.EditMode = false;
                        SetShowLabels(_showLabels);
                    }
                    if (polys.Count > 0)
                    {
                        try
                        {
                            Envelope ignore;
                            var rect = new Envelope(0, 0, 1, 1);
                            SelectionEnabled = true;
                            // Selecting with a tiny envelope in the corner of the map is done only
                            // for its side effects on the selection state, and an
                            // IndexOutOfRangeException from it is swallowed on purpose.
                            Select(rect, rect, DotSpatial.Symbology.SelectionMode.Intersection, out ignore);
                        }
                        catch (IndexOutOfRangeException)
                        {
                            //well we tried
                        }
                    }
                    // Reassigning ViewExtents to itself makes the map frame re-apply the current
                    // extent and redraw with the new stands layer.
                    ViewExtents = ViewExtents;
                    // Keeps the old value when MapSettings is null.
                    _prevPeriod = MapSettings?.Period ?? _prevPeriod;
                    // On the first draw with stands, nothing is restored and the flag is cleared.
                    // Later draws either clear the selection or reselect the stands that were
                    // selected before the layers were rebuilt, matched by their Guid.
                    if (_standsLayer != null && _noStandsSelected && polys.Count > 0)
                    {
                        _noStandsSelected = false;
                    }
                    else if (previouslySelected.Count == 0)
                    {
                        Envelope ignore;
                        ClearSelection(out ignore);
                    }
                    else
                    {
                        foreach (var uuid in previouslySelected)
                        {
                            SelectFeature(uuid, false, false);
                        }
                    }
                }
            }
        }

        private bool periodHasChanged()
        {
            return MapSettings.Period != _prevPeriod;
        }

        /// <summary>
        /// Asks the user only when the layer's projection differs from the map's. It returns true
        /// when something was reprojected and stores the answer for the next call, and nothing
        /// changes when the dialog is cancelled.
        /// </summary>
        private bool reprojectIfUserRequire(IMapLayer layer, IList<TreatmentUnitPolygon> polys = null)
        {
            var reprojected = false;
            if (Projection == null)
            {
                return false;
            }
            // The default only matters when no dialog is shown; queryUserReprojection overwrites
            // the choice with what the user picked.
            var reprojChoice = _lastReprojectChoice.GetValueOrDefault(ReprojectDialogResult.ReprojectMap);
            // queryUserReprojection is only reached when the projections differ, thanks to the
            // short-circuit evaluation.
            if (layerRequiresReprojection(layer) && queryUserReprojection(layer, out reprojChoice))
            {
                if (reprojChoice == ReprojectDialogResult.ReprojectMap)
                {
                    // With ReprojectMap, the whole map moves to the new layer's projection and the
                    // combo follows it. Otherwise only this layer is brought into the map's
                    // projection.
                    setOrAddProjection(layer.Projection);
                    // Only layers already in Layers move here. A layer from addLayerToMap already
                    // has the target projection, so it is skipped.
                    reprojected = reprojectMapLayers(layer.Projection);
                    Projection = layer.Projection;
                    //reproject all
                    if (layer == _standsLayer && polys != null)
                    {
                        foreach (var p in polys)
                        {
                            p.CurrentProjection = layer.Projection;
                        }
                    }
                }
                else
                {
                    layer.Reproject(Projection);
                    if (layer == _standsLayer && polys != null)
                    {
                        foreach (var p in polys)
                        {
                            p.CurrentProjection = Projection;
                        }
                    }
                    reprojected = true;
                }

                // The choice is stored only after the user confirmed the dialog.
                _lastReprojectChoice = reprojChoice;
            }
            return reprojected;
        }

        /// <summary>
        /// Returns true when at least one layer was reprojected, and false for an empty map or when
        /// all layers already match.
        /// </summary>
        private bool reprojectMapLayers(ProjectionInfo targetProj)
        {
            if (Layers.Count == 0)
            {
                return false;
            }

            var reprojected = false;
            foreach (var l in Layers)
            {
                if (l.CanReproject && !l.Projection.IsSameProjection(targetProj))
                {
                    l.Reproject(targetProj);
                    reprojected = true;
                }
            }

            return reprojected;
        }

        /// <summary>
        /// The caller checks Projection for null before calling this.
        /// </summary>
        private bool layerRequiresReprojection(IMapLayer layer)
        {
            return !Projection.IsSameProjection(layer.Projection);
        }

        /// <summary>
        /// Returns true only when the dialog ends with OK. reprojChoice is filled even on cancel,
        /// but the caller ignores it then.
        /// </summary>
        private bool queryUserReprojection(IMapLayer layer, out ReprojectDialogResult reprojChoice)
        {
            if (InvokeRequired)
            {
                var result = false;
                var reprojChoice2 = ReprojectDialogResult.ReprojectArea;
                // The dialog must run on the UI thread. Locals are used because an out parameter
                // cannot be captured inside a lambda.
                Invoke((MethodInvoker)(() => { result = queryUserReprojection(layer, out reprojChoice2); }));
                reprojChoice = reprojChoice2;
                return result;
            }
            // The dialog offers the layer's projection and the map's, and SelectedOption says
            // which one wins.
            using (var dialog = new ReprojectDialog(layer.Projection, Projection))
            {
                var shouldReproject = dialog.ShowDialog(this);
                reprojChoice = dialog.SelectedOption;
                return shouldReproject == DialogResult.OK;
            }
        }

        /// <summary>
        /// Default look of stands: white fill with a 1 pixel black outline. It is also used for
        /// category -1, the stands that are not selected.
        /// </summary>
        private static PolygonSymbolizer NormalPolygon = new PolygonSymbolizer(Color.White, Color.Black, 1);
        /// <summary>
        /// Selection look for the layer: white fill with a 4 pixel red outline.
        /// </summary>
        private static PolygonSymbolizer NormalSelectedPolygon = new PolygonSymbolizer(Color.White, Color.Red, 4);
        /// <summary>
        /// The fill for category 0, selected stands that have no property colour.
        /// </summary>
        private static readonly PolygonSymbolizer ActivePolygon = new PolygonSymbolizer(Color.FromArgb(115, 183, 115), Color.Black, 1);

        /// <summary>
        /// Category 0 marks selected stands that have no colour, -1 marks stands that are not
        /// selected, and 1 and up mark one category per distinct PropertyColor. For example, red,
        /// blue and red give categories 1, 2 and 1.
        /// </summary>
        private PolygonScheme createScheme(IList<TreatmentUnitPolygon> polys)
        {
            // One category per colour. colorDict gives each colour's category number, which is
            // written into CurrentCategory and matched by the category's filter expression.
            var categoryList = new Dictionary<Color, PolygonCategory>();
            var colorDict = new Dictionary<Color, int>();

            var inactiveCategory = new PolygonCategory();
            inactiveCategory.FilterExpression = string.Format("[CurrentCategory] = {0}", 0);
            inactiveCategory.Symbolizer = ActivePolygon;

            // The two fixed categories are keyed by their own colours. A property colour equal to
            // one of them reuses that category's index instead of getting a new one.
            colorDict.Add(inactiveCategory.GetColor(), 0);
            categoryList.Add(inactiveCategory.GetColor(), inactiveCategory);

            var offCategory = new PolygonCategory();
            offCategory.FilterExpression = string.Format("[CurrentCategory] = {0}", -1);
            offCategory.Symbolizer = NormalPolygon;
            colorDict.Add(offCategory.GetColor(), -1);
            categoryList.Add(offCategory.GetColor(), offCategory);

            // The foreground transparency box applies to every category, so the fixed categories
            // get it as well as the property colours.
            applyTransparencyToCategory(inactiveCategory);
            applyTransparencyToCategory(offCategory);

            var c = 1;

            for (var i = 0; i < polys.Count; i++)
            {
                TreatmentUnitPolygon p = polys[i];
                if (p.Selected)
                {
                    if (p.PropertyColor != null)
                    {
                        Color currColor = p.PropertyColor.Value;
                        if (!categoryList.ContainsKey(currColor))
                        {
                            var newCategory = new PolygonCategory(currColor, Color.Black, 1);
                            newCategory.FilterExpression = string.Format("[CurrentCategory] = {0}", c);
                            colorDict.Add(currColor, c);
                            categoryList.Add(currColor, newCategory);
                            c++;
                            applyTransparencyToCategory(newCategory);
                        }
                        // A repeated colour reuses the number from the first stand that had it, so
                        // the categories stay one per colour.
                        p.Polygon.DataRow["CurrentCategory"] = colorDict[currColor];
                        if (p.PropertyValue != null)
                        {
                            // Only written when a value exists. Otherwise the Value cell stays
                            // empty, and the tool tip shows nothing for that stand.
                            p.Polygon.DataRow["Value"] = p.PropertyValue;
                        }
                    }
                    else
                    {
                        p.Polygon.DataRow["CurrentCategory"] = 0;
                    }
                }
                else
                {
                    p.Polygon.DataRow["CurrentCategory"] = -1;
                }
            }

            var scheme = new PolygonScheme();
            // Cleared so that only the categories built here are in the scheme.
            scheme.Categories.Clear();
            foreach (var kvp in categoryList)
            {
                kvp.Value.LegendItemVisible = false;
                scheme.AddCategory(kvp.Value);
                // A selected stand keeps its category fill and gets a 3 pixel red outline.
                var changeSymbol = new PolygonSymbolizer(kvp.Value.GetColor(), Color.Red, 3);
                kvp.Value.SelectionSymbolizer = changeSymbol;
            }
            return scheme;
        }

        /// <summary>
        /// Sets the fill opacity of one category from the foreground box. It does nothing when the
        /// box does not parse to an integer or the first pattern is not a SimplePattern.
        /// </summary>
        private void applyTransparencyToCategory(PolygonCategory pc)
        {
            if (pc == null)
            {
                return;
            }
            int? transparencyInPercent = null;
            if (_foregroundTransparencyTextBox.Text != null)
            {
                transparencyInPercent = getTransparency(_foregroundTransparencyTextBox.Text);
            }
            if (transparencyInPercent == null)
            {
                return;
            }
            if (pc.Symbolizer.Patterns[0] is SimplePattern)
            {
                var fillPattern = pc.Symbolizer.Patterns[0] as SimplePattern;
                if (fillPattern != null)
                {
                    // Transparency is stored as a percentage and opacity as a fraction, so 30%
                    // transparency gives an opacity of 0.7.
                    fillPattern.Opacity = 1 - transparencyInPercent.Value / 100f;
                }
            }
        }

        /// <summary>
        /// Strips "%", applies the value, and rewrites the box with the clamped number. For
        /// example, "45%" becomes 45 and is applied, and the box shows "45". Non-integer text
        /// clears the box, and empty text leaves it unchanged.
        /// </summary>
        private void updateForegroundTransparencyFromTextbox()
        {
            string txtBoxContent = _foregroundTransparencyTextBox.Text.Replace("%", string.Empty);
            if (!string.IsNullOrWhiteSpace(txtBoxContent))
            {
                var transparency = getTransparency(txtBoxContent);
                if (transparency != null)
                {
                    // applyTransparencyToTopLayer reads the box again through
                    // applyTransparencyToCategory, and getTransparency handles any "%" still in
                    // the text.
                    applyTransparencyToTopLayer();
                }
                // The handler is detached so that writing the cleaned value, for example "150"
                // becoming "100", does not start another update.
                _foregroundTransparencyTextBox.TextChanged -= transparencyToolStripButtonTextChanged;
                _foregroundTransparencyTextBox.Text = transparency == null ? string.Empty : transparency.ToString();
                _foregroundTransparencyTextBox.TextChanged += transparencyToolStripButtonTextChanged;
            }
        }

        /// <summary>
        /// Same flow as the foreground box, for all layers that are not polygon layers.
        /// </summary>
        private void updateBackgroundTransparencyFromTextbox()
        {
            string txtBoxContent = _backgroundTransparencyTextBox.Text.Replace("%", string.Empty);
            if (!string.IsNullOrWhiteSpace(txtBoxContent))
            {
                var transparency = getTransparency(txtBoxContent);
                if (transparency != null)
                {
                    applyTransparencyToBackgroundLayers();
                }
                _backgroundTransparencyTextBox.TextChanged -= transparencyToolStripButtonTextChanged;
                _backgroundTransparencyTextBox.Text = transparency == null ? string.Empty : transparency.ToString();
                _backgroundTransparencyTextBox.TextChanged += transparencyToolStripButtonTextChanged;
            }
        }

        /// <summary>
        /// Returns the percentage from text with or without "%", clamped to 0..100, or null for
        /// empty or non-integer text.
        /// </summary>
        private int? getTransparency(string text)
        {
            text = text.Replace("%", string.Empty);
            if (!string.IsNullOrWhiteSpace(text))
            {
                // Text that is not an integer gives null. The KeyPress filter and
                // MaxLength of 4 limit what can be typed, but pasted text is not filtered.
                int opasity;
                if (!int.TryParse(text, out opasity))
                {
                    return null;
                }
                // The value is clamped to 0..100.
                return HMath.MinMax(0, opasity, 100);
            }
            return null;
        }

        /// <summary>
        /// Uses the first PolygonLayer in layer order, which is not necessarily the stands layer
        /// when the user has added polygon files.
        /// </summary>
        private void applyTransparencyToTopLayer()
        {
            PolygonLayer polygonLayer = Layers.OfType<PolygonLayer>().FirstOrDefault();
            if (polygonLayer != null)
            {
                foreach (var c in polygonLayer.Symbology.Categories)
                {
                    applyTransparencyToCategory(c as PolygonCategory);
                }
            }
            Refresh();
        }

        /// <summary>
        /// Applies the background box to every layer that is not a PolygonLayer, such as image and
        /// web layers. It does nothing when the box is not an integer.
        /// </summary>
        private void applyTransparencyToBackgroundLayers()
        {
            int? transparencyInPercent = getTransparency(_backgroundTransparencyTextBox.Text);
            if (transparencyInPercent == null)
            {
                return;
            }
            foreach (var l in Layers)
            {
                if (l is PolygonLayer)
                {
                    continue;
                }

                // Background layer types expose Transparency as int, double or float, so it is set
                // through reflection. Int takes the percentage, and the floating-point types take
                // a fraction, so 40 becomes 0.4.
                var transparencyProp = l.GetType().GetProperty("Transparency");
                if (transparencyProp != null)
                {
                    if (transparencyProp.PropertyType == typeof(int))
                    {
                        transparencyProp.SetValue(l, transparencyInPercent.Value);
                    }
                    else if (transparencyProp.PropertyType == typeof(double))
                    {
                        transparencyProp.SetValue(l, transparencyInPercent.Value * 0.01);
                    }
                    else if (transparencyProp.PropertyType == typeof(float))
                    {
                        transparencyProp.SetValue(l, transparencyInPercent.Value * 0.01f);
                    }
                }
            }

            Refresh();
        }

        /// <summary>
        /// Paired with addLayerListeners, so that a replaced stands layer no longer reports
        /// selection changes.
        /// </summary>
        private void removeLayerListeners()
        {
            if (_standsLayer == null)
            {
                return;
            }
            _standsLayer.SelectionChanged -= OnSelectionChanged;
        }

        private void addLayerListeners()
        {
            if (_standsLayer == null)
            {
                return;
            }

            _standsLayer.SelectionChanged += OnSelectionChanged;
        }

        /// <summary>
        /// Builds one polygon feature set from the stands, in the projection most of them use, with
        /// Guid, stand id, description, selected flag, category and value columns.
        /// </summary>
        private IFeatureSet initializeFeatureSet(IList<TreatmentUnitPolygon> polys)
        {
            var featureSet = new FeatureSet(FeatureType.Polygon);
            var majorityProj = getMajorityProjection(polys);
            if (majorityProj != null)
            {
                foreach (var t in polys)
                {
                    // Stands not in the most common projection are reprojected into it, so the
                    // single feature set has one coordinate system. Stands with no projection are
                    // not counted.
                    if (!t.CurrentProjection.IsSameProjection(majorityProj) && t.Polygon != null && t.Polygon.Geometry is IPolygon)
                    {
                        t.Polygon.Geometry = ((IPolygon)t.Polygon.Geometry).Reproject(t.CurrentProjection, majorityProj);
                        t.CurrentProjection = majorityProj;
                    }
                }
            }

            featureSet.DataTable.Columns.AddRange(new[]
            {
                new DataColumn(POLYGON_GUID_COLUMN_NAME, typeof (Guid)),
                new DataColumn(POLYGON_STANDID_COLUMN_NAME, typeof (String)),
                new DataColumn("AreaDescription", typeof (String)),
                new DataColumn("Selected", typeof (Boolean)),
                new DataColumn("CurrentCategory", typeof (Int32)),
                new DataColumn("Value", typeof (object))
            });
            // The feature set takes the majority projection, and reprojectIfUserRequire later
            // compares it with the map's.
            featureSet.Projection = majorityProj;
            foreach (var p in polys)
            {
                // The feature's row is filled right after the feature is added to the set.
                featureSet.Features.Add(p.Polygon);
                // The order of the values must match the columns added above. CurrentCategory
                // starts at -1 (not selected) until createScheme assigns it.
                p.Polygon.DataRow.ItemArray = new object[] { p.TreatmentUnitGuid, p.StandId, p.AreaDescription, p.Selected, -1, null };
            }
            return featureSet;
        }

        /// <summary>
        /// Counts the stands per projection, using ProjectionInfoEqualityComparer so equal
        /// projections share a count, and returns the most used one. For example, three stands in
        /// one system and one in another give the first system.
        /// </summary>
        private ProjectionInfo getMajorityProjection(IList<TreatmentUnitPolygon> polys)
        {
            var projectionCount = new Dictionary<ProjectionInfo, int>(new ProjectionInfoEqualityComparer());
            foreach (var poly in polys)
            {
                if (poly.CurrentProjection != null)
                {
                    int numProj;
                    // A projection seen for the first time starts at zero and is incremented on
                    // the next line.
                    if (!projectionCount.TryGetValue(poly.CurrentProjection, out numProj))
                    {
                        projectionCount[poly.CurrentProjection] = 0;
                    }
                    projectionCount[poly.CurrentProjection] = projectionCount[poly.CurrentProjection] + 1;
                }
            }
            return projectionCount.GetKeyWithHighestValue();
        }

        /// <summary>
        /// Requests a reload of the polygons from MapSettings. It cancels any load in progress, and
        /// starts a worker only when none is looping; otherwise the looping worker makes another
        /// pass.
        /// </summary>
        public void UpdateResultReader()
        {
            _updateCalled = true;

            // Stops the GetPolygons call that is running now. _updateCalled is already set above,
            // so the loop makes one more pass with fresh settings.
            if (_cancelPolygonLoad != null)
            {
                lock (_cancelLock)
                {
                    _cancelPolygonLoad.Cancel = true;
                }
            }

            // When a worker is already looping, this call only sets _updateCalled, and that worker
            // picks it up on its next pass instead of a second worker being started.
            lock (_cancelLock)
            {
                if (_resultReaderUpdating)
                {
                    return;
                }
                _resultReaderUpdating = true;
            }
            //initiate the threaded call
            var loopWorker = new BackgroundWorker();
            loopWorker.DoWork += (o, e) =>
            {
                updateResultsReaderLoop();
            };
            loopWorker.RunWorkerCompleted += (o, e) =>
            {
                updateResultsReaderComplete();
            };
            loopWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. Each pass clears _updateCalled, gives the load a new cancel
        /// flag and stores the polygons, and the loop ends under the lock on a pass where no new
        /// request came.
        /// </summary>
        private void updateResultsReaderLoop()
        {
            _resultReaderUpdating = true;
            // _updateCalled is reset before each load, so calls that arrive during a load cause
            // one more pass and only the newest polygon list is kept in _polygons.
            while (true)
            {
                lock (_cancelLock)
                {
                    if (!_updateCalled)
                    {
                        _resultReaderUpdating = false;
                        break;
                    }
                    _updateCalled = false;
                }
                // With no settings there is nothing to load. The request is already cleared, so
                // the next check ends the loop unless a newer request arrived.
                if (MapSettings == null)
                {
                    continue;
                }

                IList<TreatmentUnitPolygon> polygons;
                lock (_cancelLock)
                {
                    // A new flag per pass, so a cancel aimed at an earlier pass does not stop this
                    // one.
                    _cancelPolygonLoad = new CancelEventArgs();
                }

                // A cancelled call returns a partial list. It is stored anyway, but the pass that
                // follows the cancel replaces it.
                polygons = MapSettings.GetPolygons(_cancelPolygonLoad);

                lock (_polygonsLock)
                {
                    _polygons = polygons;
                }
            }
        }

        /// <summary>
        /// Draws the newest polygons and raises SimulationChanged. It is skipped when the last load
        /// was cancelled, and deferred while the map is hidden. The cancel flag is cleared in all
        /// cases.
        /// </summary>
        private void updateResultsReaderComplete()
        {
            try
            {
                //means that update has been called after this thread was started, thus
                //we should scrap it since it is outdated.
                if (_cancelPolygonLoad != null && _cancelPolygonLoad.Cancel)
                {
                    return;
                }

                // Drawing is postponed until the map becomes visible, and onVisibleChanged then
                // calls this method again.
                if (!Visible)
                {
                    _drawOnNextVisible = true;
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;

                // Holding the lock keeps the worker from swapping _polygons while the draw reads
                // it.
                lock (_polygonsLock)
                {
                    DrawPolygons(_polygons, RedrawCause.PolygonsChanged);
                }

                if (SimulationChanged != null)
                {
                    SimulationChanged(this, new MapSettingsEventArgs(MapSettings));
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                lock (_cancelLock)
                {
                    // Cleared so that the next UpdateResultReader call has no finished load to
                    // cancel.
                    _cancelPolygonLoad = null;
                }
            }
        }

        /// <summary>
        /// Items the host places in its toolbar, in this order: add layer, projection, transparency
        /// label, foreground box, background box.
        /// </summary>
        public IEnumerable<ToolStripItem> GetCustomToolStripItems()
        {
            return new ToolStripItem[] { _addLayerToolStripButton, _projectionComboBox, _tranparencyLabel, _foregroundTransparencyTextBox, _backgroundTransparencyTextBox };
        }

        /// <summary>
        /// AddLayer shows DotSpatial's open-file dialog and returns null when nothing is added.
        /// </summary>
        private void addLayerClicked(object sender, EventArgs e)
        {
            // Automatic reprojection is turned off during AddLayer so that addLayerToMap can ask
            // the user through the reproject dialog instead.
            var currProj = ProjectionModeReproject;
            ProjectionModeReproject = ActionMode.Never;
            var layer = AddLayer();
            ProjectionModeReproject = currProj;
            if (layer != null)
            {
                addLayerToMap(layer);
            }
        }

        /// <summary>
        /// Called with a layer that is already in Layers. It offers reprojection, syncs the combo
        /// for the first layer, moves image layers to the bottom, and asks the host to fit for
        /// other layers.
        /// </summary>
        private void addLayerToMap(IMapLayer l)
        {
            l.Projection.UpdateAuthorityCodeForKnowCoordinateSystem();
            // The map's and the web map plug-in's projection handlers are paused while the user
            // decides, because reprojectIfUserRequire may change Projection itself.
            ProjectionChanged -= OnProjectionChanged;
            if (heurekaWebMapSuspendProjectionChanged != null)
            {
                heurekaWebMapSuspendProjectionChanged.Invoke(_heurekaWebMapPlugin, null);
            }

            reprojectIfUserRequire(l);
            if (heurekaWebMapResumeProjectionChanged != null)
            {
                heurekaWebMapResumeProjectionChanged.Invoke(_heurekaWebMapPlugin, null);
            }
            ProjectionChanged += OnProjectionChanged;
            // The first layer added to an empty map decides the projection shown in the combo.
            if (Layers.Count == 1)
            {
                setOrAddProjection(l.Projection);
            }

            // Automatic reprojection and define prompts are turned off for the remove and insert,
            // then restored to what they were.
            if (l is IMapImageLayer)
            {
                var currModeReproject = ProjectionModeReproject;
                var currModeDefine = ProjectionModeDefine;
                ProjectionModeReproject = ActionMode.Never;
                ProjectionModeDefine = ActionMode.Never;
                // LockDispose keeps the layer from being disposed while it is removed and inserted
                // again at index 0, which puts image layers underneath the vector layers.
                l.LockDispose();
                Layers.Remove(l);
                Layers.Insert(0, l);
                l.UnlockDispose();
                ProjectionModeReproject = currModeReproject;
                ProjectionModeDefine = currModeDefine;
            }
            else
            {
                // Vector layers ask the host to fit the view. Image layers keep the current view.
                requestZoomToFit();
            }
        }

        private IProjectService _projectService;
        private Project _project;

        /// <summary>
        /// Restores the saved projection and the file layers in their saved order, with their
        /// projection and symbology. Automatic projection prompts are off while the layers are
        /// loaded, but addLayerToMap can still show the reproject dialog.
        /// </summary>
        private void loadLayersFromProjectConfig()
        {
            var proj = (ProjectConfiguration)_project.GetItem(typeof(ProjectConfiguration));
            if (proj == null)
                return;

            if (proj.LastProjection != null)
            {
                // Assigns the combo's own instance, so the map and the combo hold the same object.
                Projection = setOrAddProjection(proj.LastProjection);
            }
            var currModeReproject = ProjectionModeReproject;
            var currModeDefine = ProjectionModeDefine;
            ProjectionModeReproject = ActionMode.Never;
            ProjectionModeDefine = ActionMode.Never;
            // _layersLoading stops the LayerAdded handlers from saving the configuration again
            // halfway through the restore.
            _layersLoading = true;
            try
            {
                foreach (var dataLayer in proj.GetFileLayerData())
                {
                    try
                    {
                        if (File.Exists(dataLayer.Filename))
                        {
                            // The saved projection is set on the layer before addLayerToMap
                            // compares it with the map's.
                            IMapLayer layer = AddLayer(dataLayer.Filename);
                            layer.Projection = dataLayer.Projection;
                            var featLayer = layer as IFeatureLayer;
                            if (featLayer != null && dataLayer.Scheme != null)
                            {
                                featLayer.Symbology = dataLayer.Scheme;
                            }
                            addLayerToMap(layer);
                        }
                    }
                    catch (IOException)
                    {
                        //might fail, doesn't matter though
                    }
                }
            }
            finally
            {
                ProjectionModeReproject = currModeReproject;
                ProjectionModeDefine = currModeDefine;
                _layersLoading = false;
            }
        }

        private bool _layersLoading;

        /// <summary>
        /// Layers with symbology get a change handler, so style edits in the legend are saved too.
        /// </summary>
        private void layerAdded(object sender, LayerEventArgs e)
        {
            var featLayer = e.Layer as IFeatureLayer;
            if (featLayer != null)
            {
                featLayer.Symbology.ItemChanged += symbologyChanged;
            }
            saveLayersToProjectConfig();
        }

        private void layerRemoved(object sender, LayerEventArgs e)
        {
            var featLayer = e.Layer as IFeatureLayer;
            if (featLayer != null)
            {
                featLayer.Symbology.ItemChanged -= symbologyChanged;
            }
            saveLayersToProjectConfig();
        }

        private void layerMoved(object sender, LayerMovedEventArgs e)
        {
            saveLayersToProjectConfig();
        }

        private void symbologyChanged(object sender, EventArgs e)
        {
            saveLayersToProjectConfig();
        }

        /// <summary>
        /// Writes Projection and every file-backed layer, with its projection and feature scheme,
        /// to the project configuration. Nothing is written during a restore or when the project
        /// has no configuration.
        /// </summary>
        private void saveLayersToProjectConfig()
        {
            if (_layersLoading)
            {
                return;
            }
            var proj = (ProjectConfiguration)_project.GetItem(typeof(ProjectConfiguration));
            if (proj == null)
                return;
            proj.LastProjection = Projection;
            // The saved list is rebuilt from scratch in layer order. Only layers backed by a file
            // are kept, so the stands layer and web layers are not saved.
            proj.ClearFileLayerData();
            foreach (var layer in Layers)
            {
                if (!string.IsNullOrWhiteSpace(layer.DataSet?.Filename))
                {
                    IFeatureScheme scheme = null;
                    if (layer is IFeatureLayer)
                    {
                        scheme = ((IFeatureLayer)layer).Symbology;
                    }
                    proj.AddFileLayerData(new ProjectConfiguration.FileLayerData(layer.DataSet.Filename, layer.Projection, scheme));
                }
            }
        }

        /// <summary>
        /// Draws a scale bar of at least 120 pixels in the top-left corner. scaleFactor is map
        /// units per pixel, and the label treats those units as metres. For example, 7.3 per pixel
        /// gives 876, a step of 10, a start of 860, and growth to 880, which spans 120 pixels and
        /// is labelled "880 m".
        /// </summary>
        private void drawScale(double scaleFactor, Graphics graphics)
        {
            // Very coarse scales and NaN skip drawing, which also keeps Log10 away from a zero
            // width.
            if (Double.IsNaN(scaleFactor) || scaleFactor > 10000000)
                return;
            // The bar aims at 120 pixels. The length is rounded to a round number of metres, then
            // enlarged until it spans at least 120 pixels. For example, a scale of 3 m/px gives
            // 360, which rounds to 300 and grows to 360 m over 120 px.
            int targetWidth = (int)(scaleFactor * 120);
            int originalTargetWidth = targetWidth;
            // For a width of 12345, Log10 gives 4, so the rounding step is 1000. Widths under 100
            // use a step of 1, or 5 when the scale is above 0.05.
            int numOfDigitsInWidth = (int)Math.Log10(originalTargetWidth);
            int nDigitsToRemove = 1;
            for (int i = numOfDigitsInWidth; i > 1; i--)
            {
                nDigitsToRemove *= 10;
            }
            if (nDigitsToRemove == 1 && scaleFactor > .05)
            {
                nDigitsToRemove = 5;
            }
            // The start is one step below the rounded-down width because the loop adds a step
            // before its first test. For 876 with a step of 10, the first width tested is 870.
            targetWidth = (originalTargetWidth / nDigitsToRemove) * nDigitsToRemove - nDigitsToRemove;
            int scaledWidth;
            do
            {
                targetWidth += nDigitsToRemove;
                scaledWidth = (int)(targetWidth / scaleFactor);
            } while (scaledWidth < 120);
            // The left 48 pixels hold the label, followed by the bar and a 2 pixel margin, in an
            // 18 pixel high strip.
            using (Bitmap bm = new Bitmap(scaledWidth + 48 + 2, 18))
            using (Graphics image = Graphics.FromImage(bm))
            using (var redBrush = new SolidBrush(Color.Red))
            using (var blackBrush = new SolidBrush(Color.Black))
            using (var pen = new Pen(Color.Black))
            using (var font = new Font("Ariel", 8))
            {
                image.Clear(Color.White);
                // The right half of the bar is filled, and the remainder pixel goes to it for odd
                // widths, so the two halves add up to scaledWidth.
                image.FillRectangle(redBrush, (48 + scaledWidth / 2), 5, scaledWidth / 2 + scaledWidth % 2, 12);
                // The outline spans the full bar, and the ticks mark its start, middle and end.
                image.DrawRectangle(pen, 48, 5, scaledWidth, 12);
                image.DrawLine(pen, 48, 2, 48, 5);
                image.DrawLine(pen, 48 + (scaledWidth / 2), 2, 48 + scaledWidth / 2, 17);
                image.DrawLine(pen, 48 + scaledWidth, 2, 48 + scaledWidth, 5);
                // The label shows targetWidth, the rounded length the bar stands for, not the raw
                // pixel width.
                image.DrawString(getScaleString(targetWidth), font, blackBrush, 1, 5);
                graphics.DrawImage(bm, 10, 10);
            }
        }

        /// <summary>
        /// Lengths of 1000 and up are shown in kilometres with one decimal in the current culture,
        /// for example 1500 as "1.5 km". Smaller lengths are whole metres.
        /// </summary>
        private string getScaleString(int scaleInMeters)
        {
            if (scaleInMeters >= 1000)
                return string.Format("{0:N1} km", scaleInMeters / 1000d);
            return scaleInMeters.ToString() + " m";
        }

        /// <summary>
        /// Draws the scale bar only when stands are loaded. A NaN extent height or a non-positive
        /// control height skips the division.
        /// </summary>
        private void Map_onPaint(object sender, PaintEventArgs e)
        {
            // A local copy is used because a draw may replace _standsLayer while painting.
            var standsLayer = _standsLayer;
            bool layerHasBeenLoaded = standsLayer != null && standsLayer.FeatureSet != null && standsLayer.FeatureSet.ShapeIndices.Count > 0;
            if (double.IsNaN(MapFrame.ViewExtents.Height))
            {
                return;
            }

            if (Height <= 0)
            {
                return;
            }

            double scaleFactor = MapFrame.ViewExtents.Height / Height;
            if (layerHasBeenLoaded)
                drawScale(scaleFactor, e.Graphics);
        }

        private void OnSelectionChanged(object sender, EventArgs eventArgs)
        {
            updateTreatmenUnitInfo(sender as MapPolygonLayer);
        }

        /// <summary>
        /// Invalidate repaints the selection and the tool tip. The event then reports the single
        /// selected stand, or null.
        /// </summary>
        private void updateTreatmenUnitInfo(MapPolygonLayer layer)
        {
            Invalidate();
            Guid? selectedGuid = null;
            // A Guid is only reported when exactly one stand is selected. Any other count sends
            // null.
            if (layer != null && layer.Selection.Count == 1)
            {
                selectedGuid = (Guid)layer.Selection.ToFeatureList().First().DataRow[POLYGON_GUID_COLUMN_NAME];
            }

            if (TreatmentUnitSelected != null)
            {
                // MapSettings is only updated when there is a subscriber, and it must be non-null
                // at that point.
                MapSettings.SelectedTreatmentUnit = selectedGuid;
                TreatmentUnitSelected(this, new MapSettingsEventArgs(MapSettings));
            }
        }

        private void requestZoomToFit()
        {
            if (ZoomToFitRequested != null)
            {
                ZoomToFitRequested(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Finds stands whose StandId contains text, using case-sensitive ordinal matching. It
        /// returns new TreatmentUnitPolygon objects built from the row values, with null as their
        /// second constructor argument, and an empty list when there is no stands layer.
        /// </summary>
        public IList<TreatmentUnitPolygon> SearchPolygon(string text)
        {
            var polyList = new List<TreatmentUnitPolygon>();
            if (_standsLayer != null && _standsLayer.FeatureSet != null)
            {
                // The filter casts StandId to string, so a DBNull stand id would throw here.
                foreach (var poly in _standsLayer.FeatureSet.Features.Where(f => ((string)f.DataRow[POLYGON_STANDID_COLUMN_NAME]).Contains(text)))
                {
                    var uuid = (Guid)poly.DataRow[POLYGON_GUID_COLUMN_NAME];
                    var standid = (string)poly.DataRow[POLYGON_STANDID_COLUMN_NAME];
                    var name = (string)poly.DataRow["AreaDescription"];
                    var treatmentUnit = new TreatmentUnitPolygon(uuid, null, standid, name);
                    polyList.Add(treatmentUnit);
                }
            }
            return polyList;
        }

        /// <summary>
        /// Selects the first stand with the given Guid. With deselectOthers false, the stand is
        /// added to the existing selection, and with zoomToFit the view is set to that stand's
        /// bounding box. An unknown Guid or a missing layer does nothing.
        /// </summary>
        public void SelectFeature(Guid tUnitGuid, bool zoomToFit, bool deselectOthers)
        {
            if (_standsLayer == null)
            {
                return;
            }
            var table = _standsLayer.FeatureSet;
            // SelectByAttribute uses a filter expression with the Guid quoted as text.
            var features = table.SelectByAttribute(POLYGON_GUID_COLUMN_NAME + " = '" + tUnitGuid.ToString() + "'").ToList();
            if (features.Count > 0)
            {
                if (deselectOthers)
                {
                    _standsLayer.UnSelectAll();
                }
                _standsLayer.Select(features[0]);
                if (zoomToFit)
                {
                    var selectedFeatureEnvelope = features[0].Geometry.EnvelopeInternal;
                    var extent = selectedFeatureEnvelope.ToExtent();
                    ViewExtents = extent;
                }
            }
        }

        /// <summary>
        /// Replaces the control's context menu with the domain menu and wires its three items.
        /// </summary>
        private void initToolStrip()
        {
            ContextMenuStrip = ForestDomainForTreatmentUnitsCreator.GetContextMenuStrip();
            ContextMenuStrip.Opening += contextMenuStrip1_Opening;
            // The click handlers are tied to the menu items by position, so the creator's menu
            // must list create, add and remove in that order.
            ContextMenuStrip.Items[0].Click += _createDomainToolStripMenuItem_OnClick;
            ContextMenuStrip.Items[1].Click += _addToDomainToolStripMenuItem_OnClick;
            ContextMenuStrip.Items[2].Click += _removeFromDomainToolStripMenuItem_OnClick;
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // The menu is not opened when no stands are selected, so the handlers always receive a
            // non-empty list.
            if (!getSelectedTreatmentUnitGuids().Any())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so an unsubscription between
        /// the check and the call cannot leave a null to invoke.
        /// </summary>
        private void _createDomainToolStripMenuItem_OnClick(object sender, EventArgs e)
        {
            var evt = CreateDomainClicked;
            if (evt != null)
            {
                evt(this, new EventArgs<IList<Guid>>(getSelectedTreatmentUnitGuids()));
            }
        }

        private void _addToDomainToolStripMenuItem_OnClick(object sender, EventArgs e)
        {
            var evt = AddToDomainClicked;
            if (evt != null)
            {
                evt(this, new EventArgs<IList<Guid>>(getSelectedTreatmentUnitGuids()));
            }
        }

        private void _removeFromDomainToolStripMenuItem_OnClick(object sender, EventArgs e)
        {
            var evt = RemoveFromDomainClicked;
            if (evt != null)
            {
                evt(this, new EventArgs<IList<Guid>>(getSelectedTreatmentUnitGuids()));
            }
        }

        /// <summary>
        /// The Guids of the currently selected stands, or an empty list when there is no stands
        /// layer.
        /// </summary>
        private IList<Guid> getSelectedTreatmentUnitGuids()
        {
            var ret = new List<Guid>();
            if (_standsLayer != null && _standsLayer.FeatureSet != null)
            {
                foreach (IFeature feature in _standsLayer.Selection.ToFeatureList())
                {
                    ret.Add((Guid)feature.DataRow[POLYGON_GUID_COLUMN_NAME]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Remembered so that DrawPolygons can apply the same label setting to each rebuilt stands
        /// layer.
        /// </summary>
        private bool _showLabels;

        /// <summary>
        /// The setting is stored even when there is no stands layer yet, and the next draw applies
        /// it.
        /// </summary>
        public void SetShowLabels(bool show = true)
        {
            _showLabels = show;
            if (_standsLayer == null)
            {
                return;
            }
            if (show)
            {
                showLabels();
            }
            else
            {
                removeLabels();
            }
        }

        private void removeLabels()
        {
            if (_standsLayer == null)
            {
                return;
            }
            _standsLayer.ShowLabels = false;
        }

        /// <summary>
        /// Replaces the label layer each time, with centred stand ids in a bordered box with a
        /// background colour.
        /// </summary>
        private void showLabels()
        {
            if (_standsLayer == null)
            {
                return;
            }
            // A new label layer is built on every call, and its text is the StandId column.
            var mapLabels = new MapLabelLayer(_standsLayer.FeatureSet);
            var category = mapLabels.Symbology.Categories[0];
            category.Expression = string.Format("[{0}]", POLYGON_STANDID_COLUMN_NAME);
            category.Symbolizer.Orientation = ContentAlignment.MiddleCenter;
            category.Symbolizer.BorderVisible = true;
            category.Symbolizer.BackColorEnabled = true;
            category.Symbolizer.Alignment = StringAlignment.Center;
            _standsLayer.ShowLabels = true;
            _standsLayer.LabelLayer = mapLabels;
            _showLabels = true;
        }

        /// <summary>
        /// Wires the web map plug-in through reflection, as its type is only known at run time. It
        /// stores the projection suspend and resume methods and passes service keys. It restores
        /// the background map by name or by index according to the settings, and subscribes
        /// onWebmapChanged. Without a SetApiKeys method, it stops after storing the suspend and
        /// resume methods.
        /// </summary>
        public void ConfigureHeurekaWebMapPlugin(Extension plugin)
        {
            if (plugin == null || !plugin.Name.Contains("HeurekaWebMap"))
            {
                return;
            }

            _heurekaWebMapPlugin = plugin;
            var heurekaWebMapType = plugin.GetType();
            heurekaWebMapSuspendProjectionChanged = heurekaWebMapType.GetMethod("SuspendProjectionChanged");
            heurekaWebMapResumeProjectionChanged = heurekaWebMapType.GetMethod("ResumeProjectionChanged");

            MethodInfo setApiKeysMethod = heurekaWebMapType.GetMethod("SetApiKeys");
            if (setApiKeysMethod == null)
            {
                return;
            }

            var apiKeys = new Dictionary<string, string>
            {
                { "Topowebb", "YOUR_TOPOWEBB_API_KEY" }
            };

            setApiKeysMethod.Invoke(_heurekaWebMapPlugin, new object[] { apiKeys });

            if (_mapAppSettings.AutoBackgroundLayer == WebMapSetting.RememberPrevious &&
                !string.IsNullOrWhiteSpace(_mapAppSettings.PreviousBackgroundLayerName))
            {
                // The string overload is chosen by its parameter type, so the remembered name is
                // restored rather than an index.
                heurekaWebMapType.GetMethod("SetCurrentWebMap", new Type[] { typeof(string) }).Invoke(_heurekaWebMapPlugin, new object[] { _mapAppSettings.PreviousBackgroundLayerName });
            }
            if (_mapAppSettings.AutoBackgroundLayer == WebMapSetting.UseSpecific)
            {
                // The int overload selects the background map by its position in the plug-in's
                // list.
                heurekaWebMapType.GetMethod("SetCurrentWebMap", new Type[] { typeof(int) }).Invoke(_heurekaWebMapPlugin, new object[] { _mapAppSettings.SpecificBackgroundLayerIndex });
            }

            // Reflection is used to find the private handler by name. Renaming onWebmapChanged or
            // onNewBufferZoneResults makes CreateDelegate fail at runtime.
            var onHeurekaWebMapChangedMethodInfo = this.GetType().GetMethod("onWebmapChanged", BindingFlags.NonPublic | BindingFlags.Instance);

            //hook up w eventhandler from heurekawebmap dll
            var heurekaWebMapChangedEvent = heurekaWebMapType.GetEvent("WebMapChanged");

            // Binds the private handler to this instance with the event's own delegate type.
            // CreateDelegate fails if the signatures do not match.
            var handler = Delegate.CreateDelegate(heurekaWebMapChangedEvent.EventHandlerType, this, onHeurekaWebMapChangedMethodInfo);
            heurekaWebMapChangedEvent.AddEventHandler(plugin, handler);
        }

        /// <summary>
        /// Subscribes onNewBufferZoneResults to the buffer zone plug-in's OnNewResult event through
        /// reflection, matching the plug-in by name.
        /// </summary>
        public void ConfigureBufferZoneTool(Extension plugin)
        {
            if (plugin == null || !plugin.Name.Contains("BufferZones"))
            {
                return;
            }

            _bufferZonePlugin = plugin;
            var bufferZoneType = plugin.GetType();

            var onNewBufferzoneResults = this.GetType().GetMethod("onNewBufferZoneResults", BindingFlags.NonPublic | BindingFlags.Instance);

            var onNewResultMethodEvent = bufferZoneType.GetEvent("OnNewResult");
            var handler2 = Delegate.CreateDelegate(onNewResultMethodEvent.EventHandlerType, this, onNewBufferzoneResults);
            onNewResultMethodEvent.AddEventHandler(plugin, handler2);

            // The plugin's own prompt is turned off, because onNewBufferZoneResults asks the user
            // and raises OnNewBufferZoneResults instead.
            bufferZoneType.GetProperty("PromptAddNewLayer").SetValue(plugin, false);
        }

        /// <summary>
        /// Saves the name of the web map now in use, or an empty string, so the RememberPrevious
        /// setting can restore it the next time the plug-in is configured.
        /// </summary>
        private void onWebmapChanged(object sender, EventArgs e)
        {
            var currentWebMapName = _heurekaWebMapPlugin.GetType().GetMethod("GetCurrentWebMap").Invoke(_heurekaWebMapPlugin, null);
            _mapAppSettings.PreviousBackgroundLayerName = currentWebMapName == null ? string.Empty : currentWebMapName.ToString();
        }

        /// <summary>
        /// Asks whether to import the buffer zone results, and passes the paths on to subscribers
        /// only when the user answers Yes.
        /// </summary>
        private void onNewBufferZoneResults(object sender, string[] e)
        {
            // The first element must contain a path. Empty results are ignored without asking.
            if (e != null && e.Length > 0 && !string.IsNullOrWhiteSpace(e[0]))
            {
                const string title = "Import?";
                const string text = "Import new stand register and forest map?";
                if (MessageBox.Show(text, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes
                    && OnNewBufferZoneResults != null)
                {
                    OnNewBufferZoneResults(this, e);
                }
            }
        }

        #endregion Methods
    }
}
