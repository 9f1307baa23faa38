/*
 * Extends the DotSpatial map with a stands layer built from TreatmentUnitPolygon lists and
 * coloured through per-category filter expressions, plus toolbar items for adding layers, choosing
 * a projection and setting foreground and background transparency. Polygons are fetched on a
 * BackgroundWorker through MapSettings.GetPolygons, where a newer request cancels an older one,
 * and DrawPolygons then rebuilds the stands layer while keeping the prior selection. The combo
 * box, the Projection property and per-layer reprojection unhook each other's handlers while they
 * run, so only one of them drives a change at a time. Added, moved or restyled file layers are
 * written to the project configuration and reloaded at construction, and plugins are bound by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Symbology;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Logging;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.GIS;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Properties;
using MapSettings = Teldevex.Heureka.DomainLayer.GIS.UI.MapSettings;
using Point = System.Drawing.Point;

namespace Teldevex.Heureka.DomainLayer.GIS2
{
    /// <summary>
    /// A map control that can show vector layers.
    /// </summary>
    public partial class HeurekaMap : DotSpatial.Controls.Map, IMapComponent
    {
        /// <summary>
        /// Guards _cancelPolygonLoad, which the background loop replaces each pass while
        /// UpdateResultReader flags it and the completion handler clears it.
        /// </summary>
        object _cancelLock = new object();
        /// <summary>
        /// Guards _polygons between the worker that stores a fresh list and the completion handler
        /// that draws it.
        /// </summary>
        object _polygonsLock = new object();
        /// <summary>
        /// Static, so DrawPolygons is serialized across every HeurekaMap instance, not just within
        /// one.
        /// </summary>
        private static object _polygonReadLock = new object();
        
        private MapPolygonLayer _standsLayer;
        /// <summary>
        /// Shared by all instances: NormalPolygon styles unselected stands (category -1) and is the
        /// layer default, NormalSelectedPolygon is the layer's selection style, and ActivePolygon
        /// styles selected stands that have no property colour (category 0).
        /// </summary>
        private static PolygonSymbolizer NormalPolygon = new PolygonSymbolizer(Color.White, Color.Black, 1.0);
        private static PolygonSymbolizer NormalSelectedPolygon = new PolygonSymbolizer(Color.White, Color.Red, 4.0);
        private static PolygonSymbolizer ActivePolygon = new PolygonSymbolizer(Color.FromArgb(115, 183, 115), Color.Black, 1.0);
        /// <summary>
        /// Handles to the web map plugin's SuspendProjectionChanged and ResumeProjectionChanged,
        /// found by name in ConfigureHeurekaWebMapPlugin; they stay null until then, and
        /// addLayerToMap skips the calls while they are null.
        /// </summary>
        private MethodInfo heurekaWebMapSuspendProjectionChanged;
        private MethodInfo heurekaWebMapResumeProjectionChanged;
        /// <summary>
        /// Plugin instances kept so reflected methods can be invoked on them; null until a
        /// Configure method accepts a plugin whose name matches.
        /// </summary>
        private Extension _heurekaWebMapPlugin;
        private Extension _bufferZonePlugin;

        /// <summary>
        /// Column names of the stands feature table; SelectFeature filters on the Guid column by
        /// its literal name, so a rename here must be matched there.
        /// </summary>
        private const string POLYGON_STANDID_COLUMN_NAME = "StandId";
        private const string POLYGON_GUID_COLUMN_NAME = "Guid";

        /// <summary>
        /// Set when a finished load arrives while the control is hidden, so onVisibleChanged draws
        /// it once the map becomes visible.
        /// </summary>
        private bool _drawOnNextVisible;
        /// <summary>
        /// Polygons last handed to DrawPolygons; reproject keeps their CurrentProjection in step
        /// with the map.
        /// </summary>
        private IList<TreatmentUnitPolygon> _loadedPolygons;
        /// <summary>
        /// Period of the last draw, stored at the end of DrawPolygons and compared by
        /// periodHasChanged.
        /// </summary>
        private int _prevPeriod;
        private ToolStripButton _addLayerToolStripButton;
        private ToolStripComboBox _projectionComboBox;
        private ToolStripTextBox _foregroundTransparencyTextBox;
        private ToolStripTextBox _backgroundTransparencyTextBox;
        private ToolStripLabel _tranparencyLabel;

        /// <summary>
        /// _resultReaderUpdating is true while updateResultsReaderLoop runs; _updateCalled marks a
        /// request the loop has not yet served, so a request made mid-load causes one more pass
        /// instead of a second worker.
        /// </summary>
        private bool _resultReaderUpdating;
        private bool _updateCalled;
        /// <summary>
        /// Cancellation args of the load in progress, replaced each pass and cleared when loading
        /// completes.
        /// </summary>
        private CancelEventArgs _cancelPolygonLoad;
        /// <summary>
        /// Latest polygon list produced by the worker, read by updateResultsReaderComplete under
        /// _polygonsLock.
        /// </summary>
        private IList<TreatmentUnitPolygon> _polygons;
        private MapAppSettings _mapAppSettings;
        /// <summary>
        /// Scheme built by the most recent non-empty DrawPolygons for the stands layer.
        /// </summary>
        private PolygonScheme _lastPolygonScheme;
        /// <summary>
        /// Answer from the last accepted reprojection dialog; reset to null when a draw has no
        /// polygons.
        /// </summary>
        private ReprojectDialogResult? _lastReprojectChoice;
        /// <summary>
        /// True until the first non-empty stands draw; while true, DrawPolygons asks for a zoom to
        /// fit and does not restore an earlier selection.
        /// </summary>
        private bool _noStandsSelected = true;
        /// <summary>
        /// True while loadLayersFromProjectConfig adds layers, so the layer event handlers do not
        /// rewrite the configuration that is being read.
        /// </summary>
        private bool _layersLoading;
        private IProjectService _projectService;
        private Project _project;

        ///<summary>
        ///Initializes an instance of the HeurekaMap user control.
        ///</summary>
        public HeurekaMap(bool allowForestDomainEditing)
        {
            // Paint handlers run in subscription order, so the scale bar is drawn first and
            // DrawToolTip, added below, paints over it.
            Paint += Map_onPaint;
            ZoomOutFartherThanMaxExtent = true;
            _addLayerToolStripButton = new ToolStripButton(Resources.add2);
            _addLayerToolStripButton.ToolTipText = Resources.MapControl_Add_Layer;
            _addLayerToolStripButton.Click += addLayerClicked;
            // The combo box and transparency boxes must exist before their Text is set below and
            // before Projection is assigned, because OnProjectionChanged selects an entry in the
            // combo box.
            initProjectionCombo();
            initTransparencyBox();
            _foregroundTransparencyTextBox.Text = "0%";
            _backgroundTransparencyTextBox.Text = "0%";
            _mapAppSettings = AppSettingsManager.Settings<MapAppSettings>();
            _projectService = Service<IProjectService>.Get();
            _project = (Project)_projectService.ActiveProject;
            // Subscribed before the default projection is assigned so that the combo box shows it;
            // the projection from MapAppSettings first passes through
            // UpdateAuthorityCodeForKnowCoordinateSystem, as the combo entries do when they are
            // compared.
            addProjectionChanged();
            ProjectionInfo proj = _mapAppSettings.DefaultProjectionInfo;
            GISHelpers.UpdateAuthorityCodeForKnowCoordinateSystem(proj);
            Projection = proj;
            _loadedPolygons = new List<TreatmentUnitPolygon>();
            Paint += DrawToolTip;
            VisibleChanged += onVisibleChanged;
            // The domain context menu is only attached when the caller allows editing.
            if (allowForestDomainEditing)
                initToolStrip();
            // Layer events are hooked before the saved layers load; _layersLoading keeps those
            // additions from triggering saves.
            Layers.LayerAdded += layerAdded;
            Layers.LayerRemoved += layerRemoved;
            Layers.LayerMoved += layerMoved;
            loadLayersFromProjectConfig();
        }

        /// <summary>
        /// Paired with removeProjectionChanged around code that sets Projection itself, so the
        /// combo box is not re-synced halfway through a change.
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
        /// Keeps the combo box in step when Projection is changed from outside, by selecting or
        /// appending the matching entry.
        /// </summary>
        private void OnProjectionChanged(object sender, EventArgs eventArgs)
        {
            setOrAddProjection(Projection);
        }

        

        /// <summary>
        /// Offers two Swedish projections looked up by EPSG code, plus Web Mercator, which gets a
        /// display name and its authority and code set explicitly before it is listed.
        /// </summary>
        private void initProjectionCombo()
        {
            _projectionComboBox = new ToolStripComboBox();
            _projectionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            ProjectionInfo projectInfo1 = GISHelpers.GetSwedishProjection("EPSG:3006");
            ProjectionInfo projectInfo2 = GISHelpers.GetSwedishProjection("EPSG:3021");
            _projectionComboBox.Items.Add(projectInfo1);
            _projectionComboBox.Items.Add(projectInfo2);
            ProjectionInfo webMercator = KnownCoordinateSystems.Projected.World.WebMercator;
            webMercator.Name = "Web Mercator";
            webMercator.Authority = "EPSG";
            webMercator.AuthorityCode = 3857;
            _projectionComboBox.Items.Add(webMercator);
            // Picking an entry reprojects the whole map; setOrAddProjection unhooks this handler
            // while it changes the selection in code.
            _projectionComboBox.SelectedIndexChanged += _projectionComboBox_SelectedIndexChanged;
        }

        /// <summary>
        /// This method is responsible creating a transparency box to set the transparency of the map.
        /// </summary>
        private void initTransparencyBox()
        {
            // Both boxes are 32 pixels wide, take at most four characters, admit only digits
            // through KeyPress_ensureInteger, and apply their value on each text change as well as
            // on Enter.
            _tranparencyLabel = new ToolStripLabel(Resources.HeurekaMap_transparencyLabel);
            _foregroundTransparencyTextBox = new ToolStripTextBox();
            _foregroundTransparencyTextBox.AutoSize = false;
            _foregroundTransparencyTextBox.Width = 32;
            _foregroundTransparencyTextBox.AcceptsReturn = true;
            _foregroundTransparencyTextBox.MaxLength = 4;
            _foregroundTransparencyTextBox.KeyDown += transparencyToolStripButtonKeyDown;
            _foregroundTransparencyTextBox.KeyPress += InputHelper.KeyPress_ensureInteger;
            _foregroundTransparencyTextBox.TextChanged += transparencyToolStripButtonTextChanged;
            _foregroundTransparencyTextBox.ToolTipText = Resources.HeurekaMap_Foreground_Transparency;
            
            _backgroundTransparencyTextBox = new ToolStripTextBox();
            _backgroundTransparencyTextBox.AutoSize = false;
            _backgroundTransparencyTextBox.Width = 32;
            _backgroundTransparencyTextBox.AcceptsReturn = true;
            _backgroundTransparencyTextBox.MaxLength = 4;
            _backgroundTransparencyTextBox.KeyDown += transparencyToolStripButtonKeyDown;
            _backgroundTransparencyTextBox.KeyPress += InputHelper.KeyPress_ensureInteger;
            _backgroundTransparencyTextBox.TextChanged += transparencyToolStripButtonTextChanged;
            _backgroundTransparencyTextBox.ToolTipText = Resources.HeurekaMap_Background_Transparency;
        }


        /// <summary>
        /// Routes an edit to the matching layer group: the background box drives non-polygon layers
        /// and the foreground box drives the stands categories.
        /// </summary>
        private void transparencyToolStripButtonTextChanged(object sender, EventArgs e)
        {
            if (sender == _backgroundTransparencyTextBox)
                updateBackgroundTransparencyFromTextbox();
            else if (sender == _foregroundTransparencyTextBox)
                updateForegroundTransparencyFromTextbox();
        }

        /// <summary>
        /// On Enter, re-applies and normalizes the text, then collapses the text selection to the
        /// start of the box.
        /// </summary>
        private void transparencyToolStripButtonKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (sender == _backgroundTransparencyTextBox)
                {
                    updateBackgroundTransparencyFromTextbox();
                    _backgroundTransparencyTextBox.Select(0, 0);
                }
                else if (sender == _foregroundTransparencyTextBox)
                {
                    updateForegroundTransparencyFromTextbox();
                    _foregroundTransparencyTextBox.Select(0, 0);
                }
            }
        }


        /// <summary>
        /// Null when nothing is selected or the selected entry is not a ProjectionInfo.
        /// </summary>
        protected ProjectionInfo currentProjectionInfo()
        {
            return _projectionComboBox.SelectedItem as ProjectionInfo;
        }

        private void _projectionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProjectionInfo proj = currentProjectionInfo();
            reproject(proj);
        }

        /// <summary>
        /// Moves the whole map to proj in this order: the polygons' CurrentProjection, every layer,
        /// the view extent and finally Projection. ProjectionChanged is unhooked meanwhile, so
        /// setting Projection does not call back into the combo box, which already shows proj. A
        /// null projection does nothing.
        /// </summary>
        private void reproject(ProjectionInfo proj)
        {
            if (proj != null)
            {
                removeProjectionChanged();
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    bool changed = false;
                    if (_loadedPolygons != null)
                    {
                        foreach (TreatmentUnitPolygon p in _loadedPolygons)
                        {
                            p.CurrentProjection = proj;
                        }
                    }
                    // changed becomes true whenever there is at least one layer, whether or not
                    // that layer needed reprojecting.
                    foreach (IMapLayer l in Layers)
                    {
                        reprojectMapLayer(l, proj);
                        changed = true;
                    }
                    if (changed)
                    {
                        // A map fitted to its full extent asks its owner to fit again; otherwise
                        // the current view is converted from the old Projection into proj, which
                        // must happen before Projection is overwritten below.
                        if (IsZoomedToMaxExtent)
                            requestZoomToFit();
                        else
                        {
                            Extent ex = ViewExtents;
                            ViewExtents = ex.Reproject(Projection, proj, 0);
                        }
                    }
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
        /// Reprojects one layer unless it already uses targetProjection or cannot be reprojected.
        /// prevProj is read first because Reproject changes the layer's projection. For polygon
        /// layers each shape's cached extent is converted too: the array MinX, MinY, MaxX, MaxY is
        /// read as the two points (MinX, MinY) and (MaxX, MaxY) and converted in place from
        /// prevProj to targetProjection.
        /// </summary>
        private void reprojectMapLayer(IMapLayer layer, ProjectionInfo targetProjection)
        {
            ProjectionInfo prevProj = layer.Projection;
            if (!GISHelpers.IsSameProjection(layer.Projection, targetProjection) && layer.CanReproject)
            {
                layer.Reproject(targetProjection);
                layer.DataSet.Projection = targetProjection;
                IMapPolygonLayer polyLayer = layer as IMapPolygonLayer;
                if (polyLayer != null)
                {
                    IMapPolygonLayer l = polyLayer;
                    int count = l.DataSet.ShapeIndices.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ShapeRange sh = l.DataSet.ShapeIndices[i];
                        Extent oldEx = sh.Extent;
                        double[] x = new double[] { oldEx.MinX, oldEx.MinY, oldEx.MaxX, oldEx.MaxY };
                        // One z value per corner point.
                        double[] z = new double[2];
                        Reproject.ReprojectPoints(x, z, prevProj, targetProjection, 0, 2);
                        sh.Extent = new Extent(x);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the combo entry equivalent to projInfo, or appends projInfo when none matches,
        /// and returns the entry now selected, so callers can adopt the instance held in the list.
        /// SelectedIndexChanged is unhooked throughout so this never triggers reproject; finally
        /// rehooks it even on the early return.
        /// </summary>
        ProjectionInfo setOrAddProjection(ProjectionInfo projInfo)
        {
            if (projInfo == null)
                return null;
            try
            {
                _projectionComboBox.SelectedIndexChanged -= _projectionComboBox_SelectedIndexChanged;
                for (int i = 0; i < _projectionComboBox.Items.Count; i++)
                {
                    ProjectionInfo comboProj = _projectionComboBox.Items[i] as ProjectionInfo;
                    GISHelpers.UpdateAuthorityCodeForKnowCoordinateSystem(comboProj);
                    if (comboProj != null)
                    {
                        if (GISHelpers.IsSameProjection(comboProj, projInfo))
                        {
                            _projectionComboBox.SelectedIndex = i;
                            return comboProj;
                        }
                    }
                }
                _projectionComboBox.Items.Add(projInfo);
                // A projection not yet listed is appended and selected, so the list grows with
                // each new system it is given.
                _projectionComboBox.SelectedIndex = _projectionComboBox.Items.Count - 1;
                return projInfo;
            }
            finally
            {
                _projectionComboBox.SelectedIndexChanged += _projectionComboBox_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Draws the hovered stand's Value next to the cursor, only in Select mode. The text goes
        /// into a bitmap with a 5-pixel margin and a border, placed 20 pixels below the cursor and
        /// clamped inside the control; for example, on an 800-pixel-wide map a 110-pixel tooltip at
        /// cursor x 750 is drawn at x 690.
        /// </summary>
        private void DrawToolTip(object sender, PaintEventArgs e)
        {
            string tooltipText = this.getStringFromCurrentPolygon();
            if (string.IsNullOrEmpty(tooltipText) || this.FunctionMode != FunctionMode.Select)
                return;
            SizeF sizeF = e.Graphics.MeasureString(tooltipText, Control.DefaultFont);
            using (Bitmap tooltipBmp = new Bitmap((int)sizeF.Width + 10, (int)sizeF.Height + 10))
            {
                using (Graphics graphics = Graphics.FromImage(tooltipBmp))
                using (Pen pen = new Pen(Color.Black))
                using (Brush brush = new SolidBrush(Color.Black))
                {
                    graphics.Clear(Color.PapayaWhip);
                    graphics.DrawRectangle(pen, 0, 0, tooltipBmp.Width - 1, tooltipBmp.Height - 1);
                    graphics.DrawString(tooltipText, Control.DefaultFont, brush, 5f, 5f);
                }
                Point client = this.PointToClient(Cursor.Position);
                int x = HMath.MinMax(0, client.X, this.Width - tooltipBmp.Width);
                int y = HMath.MinMax(0, client.Y + 20, this.Height - tooltipBmp.Height);
                e.Graphics.DrawImage(tooltipBmp, x, y);
            }
        }

        /// <summary>
        /// Converts the cursor to map coordinates and returns the Value column of the first feature
        /// in the stands layer whose geometry contains that point; null comes back with no layers,
        /// no stands layer, no hit, no Value column or a null value.
        /// </summary>
        string getStringFromCurrentPolygon()
        {
            Point curPoint = PointToClient(Cursor.Position);
            if (Layers.Count == 0)
                return null;
            MapPolygonLayer layer = _standsLayer;
            if (layer != null)
            {
                var p = this.PixelToProj(new Point(curPoint.X, curPoint.Y));
                var testPoint = new NetTopologySuite.Geometries.Point(p.X, p.Y);
                IFeature feat =
                    layer.FeatureSet.Features.FirstOrDefault(
                        f => f.Geometry.Contains(testPoint));
                if (feat != null)
                {
                    if (feat.DataRow.Table.Columns.Contains("Value"))
                    {
                        object value = feat.DataRow["Value"];
                        if (value != null)
                            return value.ToString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Draws a load that completed while the control was hidden.
        /// </summary>
        private void onVisibleChanged(object sender, EventArgs e)
        {
            if (Visible && _drawOnNextVisible)
            {
                updateResultsReaderComplete();
            }
        }

        /// <summary>
        /// Is triggered when a tool strip button is clicked.
        /// </summary>
        /// <param name="operation"></param>
        public void ButtonPressed(MapOperations operation)
        {
            // Maps toolbar operations onto DotSpatial function modes; SelectItem and SelectArea
            // both use Select mode, and unlisted operations leave the mode unchanged.
            switch (operation)
            {
                case MapOperations.SelectItem:
                    FunctionMode = FunctionMode.Select;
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
                    FunctionMode = FunctionMode.Select;
                    break;
            }
        }

        /// <summary>
        /// Fits using the full control width, so no horizontal offset results.
        /// </summary>
        public void ZoomMapToFitWindow()
        {
            ZoomMapToFitWindow(Width);
        }

        /// <summary>
        /// Fits the stands layer, or the full extent when there is none, then shifts the centre
        /// east so the content centres in the left targetWidth pixels. Example: Width 1000 and
        /// targetWidth 600 give offsetFactor 0.4, and with a view 5000 map units wide the centre
        /// moves 0.4 × 5000 × 0.5 = 1000 units, which is 200 pixels, putting the content centre at
        /// pixel 300.
        /// </summary>
        public void ZoomMapToFitWindow(int targetWidth)
        {
            if (InvokeRequired)
            {
                // Off the UI thread the call is re-run through Invoke, and this invocation
                // returns.
                Invoke(new System.Windows.Forms.MethodInvoker(() => ZoomMapToFitWindow(targetWidth)));
                return;
            }

            if (_standsLayer != null)
            {
                ViewExtents = _standsLayer.Extent;
            }
            else
                ZoomToMaxExtent();
            double offsetFactor = (double)(Width - targetWidth)/Width;
            Extent currentEnvelope = ViewExtents;
            Coordinate currentCenter = new Coordinate(ViewExtents.Center.X + offsetFactor * currentEnvelope.Width * 0.5, ViewExtents.Center.Y);
            ViewExtents.SetCenter(currentCenter);
            // Cleared because the shifted view no longer equals the full extent; reproject reads
            // this flag to decide between refitting and converting the view.
            IsZoomedToMaxExtent = false;
            Refresh();
        }

        /// <summary>
        /// Fits a polygon layer's feature extent, or the full map extent for any other layer type.
        /// </summary>
        private void zoomMapToFitLayer(IMapFeatureLayer activeLayer)
        {
            MapPolygonLayer polyLayer = activeLayer as MapPolygonLayer;
            if (polyLayer == null)
                ZoomToMaxExtent();
            else
                MapFrame.ViewExtents = polyLayer.FeatureSet.Extent;
        }

        /// <summary>
        /// Rebuilds the stands layer from polys: the current selection is saved by Guid, old stands
        /// layers are removed, and a new layer is built, schemed and possibly reprojected; finally
        /// restores events, labels and the saved selection. The lock is reentrant on one thread, so
        /// _drawingPolygons is what drops a nested call made while a draw is running.
        /// </summary>
        public void DrawPolygons(IList<TreatmentUnitPolygon> polys, RedrawCause cause)
        {
            lock (_polygonReadLock)
            {
                if (_drawingPolygons)
                    return;
                // With no properties to colour by, a new period changes nothing visible, so only
                // the selected unit is reported again.
                if (cause == RedrawCause.PeriodChanged && _standsLayer != null)
                {
                    if (MapSettings.MapPropertyList == null || MapSettings.MapPropertyList.Count == 0)
                    {
                        updateTreatmenUnitInfo(_standsLayer);
                        return;
                    }
                }
                // Selected stands are remembered by Guid because the feature objects are replaced;
                // they are selected again at the end unless this is the first non-empty draw.
                var selectedPolyIds = new HashSet<Guid>();
                if (_standsLayer != null)
                {
                    foreach (var p in _standsLayer.Selection.ToFeatureList())
                    {
                        selectedPolyIds.Add((Guid)p.DataRow[POLYGON_GUID_COLUMN_NAME]);
                    }
                }
                try
                {
                    // Layer events are suspended while layers are removed and added, and resumed
                    // in finally.
                    Layers.SuspendEvents();
                    Cursor.Current = Cursors.WaitCursor;
                    _drawingPolygons = true;

                    // REMOVE ALL STANDS LAYERS
                    for (int i = 0; i < Layers.Count; i++)
                    {
                        var l = Layers[i];
                        // A layer is removed when it is the current stands layer or its dataset
                        // name starts with Stands; all other layers are kept.
                        if (l != _standsLayer && (l.DataSet?.Name == null || !l.DataSet.Name.StartsWith("Stands")))
                            continue;
                        Layers.RemoveAt(i);
                    }
                    // The selection handler is detached from the old layer before _standsLayer is
                    // replaced, and attached to the new one afterwards.
                    removeLayerListeners();
                    _loadedPolygons = polys;
                    // Without MapSettings or an analysis area the old stands are removed and none
                    // are drawn; the finally block still runs.
                    if (MapSettings == null || MapSettings.AnalysisArea == null)
                        return;
                    if (polys.Count > 0)
                    {
                        // initializeFeatureSet brings all polygons into their majority projection
                        // and fills the attribute columns that the scheme, the labels and the
                        // tooltip read.
                        IFeatureSet standsLayerFeatureSet = initializeFeatureSet(polys);
                        if (standsLayerFeatureSet.ShapeIndices.Count == 0)
                        {
                            standsLayerFeatureSet.ShapeIndices = null;
                            var si = standsLayerFeatureSet.ShapeIndices;
                        }
                        standsLayerFeatureSet.Name = "Stands";
                        _standsLayer = new MapPolygonLayer(standsLayerFeatureSet);
                        _standsLayer.SelectionSymbolizer = NormalSelectedPolygon;
                        _standsLayer.Symbolizer = NormalPolygon;
                        _standsLayer.LegendText = standsLayerFeatureSet.Name;
                        _standsLayer.LegendItemVisible = true;
                        // createScheme also writes each polygon's CurrentCategory and Value, which
                        // the category filters match against, so it runs after the feature set is
                        // filled.
                        this._lastPolygonScheme = createScheme(polys);
                        _standsLayer.Symbology = _lastPolygonScheme;
                        _standsLayer.ApplyScheme(_lastPolygonScheme);

                        // The reprojection dialog is shown before the layer is added; if any layer
                        // was reprojected, UpdateResultReader reloads the polygons.
                        bool resultReaderNeedsUpdating = reprojectIfUserRequire(_standsLayer, polys);
                        Layers.Add(_standsLayer);
                        if (resultReaderNeedsUpdating)
                            UpdateResultReader(); 

                        // Removes the Remove Layer entry so the user cannot remove the stands
                        // layer from its context menu.
                        if (_standsLayer.ContextMenuItems.Any(s => s.Name == "Remove Layer"))
                        {
                            SymbologyMenuItem itemToRemove =
                                _standsLayer.ContextMenuItems.First(s => s.Name == "Remove Layer");
                            _standsLayer.ContextMenuItems.Remove(itemToRemove);
                        }
                    }
                    else
                    {
                        // An empty draw resets the first-draw flag and the stored dialog answer,
                        // so the next non-empty draw zooms again.
                        _noStandsSelected = true;
                        _lastReprojectChoice = null;
                        _standsLayer = null;
                    }
                    addLayerListeners();

                    // Requests a zoom on the first non-empty draw and whenever the polygon list
                    // itself changed.
                    if (_standsLayer != null && _noStandsSelected && polys.Count > 0
                        || cause == RedrawCause.PolygonsChanged)
                    {
                        requestZoomToFit();
                    }
                }
                finally
                {
                    // This cleanup also runs after the early return for missing MapSettings.
                    Layers.ResumeEvents();
                    _drawingPolygons = false;
                    Cursor.Current = Cursors.Default;
                    if (_standsLayer != null)
                    {
                        _standsLayer.EditMode = false;
                        // Reapplies the remembered label choice to the new layer.
                        SetShowLabels(_showLabels);
                    }
                    if (polys.Count > 0)
                    {
                        try
                        {
                            // Enables selection and runs a DotSpatial select over a fixed 0-to-1
                            // envelope with ClearStates.True; an IndexOutOfRangeException from it
                            // is ignored.
                            var envelope = new Envelope(0, 0, 1, 1);
                            SelectionEnabled = true;
                            Envelope ex; 
                            Select(envelope, envelope, DotSpatial.Symbology.SelectionMode.Intersects, out ex, ClearStates.True);
                        }
                        catch (IndexOutOfRangeException)
                        {
                        }   
                    }
                    // Assigning the extent to itself runs the ViewExtents setter again with the
                    // current value.
                    ViewExtents = ViewExtents;
                    _prevPeriod = MapSettings?.Period ?? _prevPeriod;

                    // After the first non-empty draw the flag is cleared and nothing is
                    // reselected; on later draws each saved Guid is selected again without zoom or
                    // clearing, and a stand that no longer exists is simply not found. A draw that
                    // left no stands layer has nothing to reselect.
                    if (_standsLayer != null && _noStandsSelected && polys.Count > 0)
                    {
                        _noStandsSelected = false;
                    }
                    else if (_standsLayer != null && selectedPolyIds.Count != 0)
                    {
                        foreach (Guid guid in selectedPolyIds)
                            SelectFeature(guid, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// True when the period in MapSettings differs from the one last drawn.
        /// </summary>
        private bool periodHasChanged()
        {
            return !(MapSettings.Period == _prevPeriod);
        }

        /// <summary>
        /// Ask the user if they want to reproject any newly opened map articles.
        /// Returns true if any layer has been reprojected.
        /// </summary>
        private bool reprojectIfUserRequire(IMapLayer layer, IList<TreatmentUnitPolygon> polys = null)
        {
            // With no map projection there is nothing to compare, so no dialog appears. When the
            // layer's projection differs and the user confirms, ReprojectMap moves the map and the
            // other layers to the layer's system, while the other choice reprojects only this
            // layer into the map's; for the stands layer, polys get the matching
            // CurrentProjection. Returns whether any layer moved.
            bool reproj = false;
            if (Projection == null)
                return false;
            // Starting value only; queryUserReprojection overwrites it through its out parameter
            // whenever it is called.
            var reprojChoice = _lastReprojectChoice ?? ReprojectDialogResult.ReprojectMap;
            if (layerRequiresReprojection(layer) && queryUserReprojection(layer, out reprojChoice))
            {
                if (reprojChoice == ReprojectDialogResult.ReprojectMap)
                {
                    // The combo box is switched first, then the other layers, then Projection
                    // itself.
                    setOrAddProjection(layer.Projection);
                    reproj = reprojectMapLayers(layer.Projection);
                    Projection = layer.Projection;
                    if (layer == _standsLayer && polys != null)
                    {
                        foreach (TreatmentUnitPolygon p in polys)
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
                        foreach (TreatmentUnitPolygon p in polys)
                        {
                            p.CurrentProjection = Projection;
                        }
                    }
                    // Only this layer moved, and that always counts as a change.
                    reproj = true;
                }
                _lastReprojectChoice = reprojChoice;
            }
            return reproj;
        }

        /// <summary>
        /// Reprojects all map layers to an arbitrary coordinate system.
        /// </summary>
        private bool reprojectMapLayers(ProjectionInfo targetProj)
        {
            // Returns true if at least one layer was reprojected; layers already in targetProj, or
            // unable to reproject, are left as they are.
            if (Layers.Count == 0)
                return false;
            bool changed = false;
            foreach (IMapLayer l in Layers)
            {
                if (l.CanReproject && !GISHelpers.IsSameProjection(l.Projection, targetProj))
                {
                    l.Reproject(targetProj);
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// Returns true if the given layer does not have the same projection info as the map control.
        /// </summary>
        private bool layerRequiresReprojection(IMapLayer layer)
        {
            return (!GISHelpers.IsSameProjection(Projection, layer.Projection));
        }

        /// <summary>
        /// Returns true if the user accepts the reprojection dialog. reprojChoice tells which projection the user chose.
        /// </summary>
        private bool queryUserReprojection(IMapLayer layer, out ReprojectDialogResult reprojChoice)
        {
            // Off the UI thread, this method re-runs itself through Invoke; the result goes
            // through the local o because a lambda cannot capture an out parameter.
            if (InvokeRequired)
            {
                ReprojectDialogResult o = ReprojectDialogResult.ReprojectArea;
                bool res = false;
                Invoke(new System.Windows.Forms.MethodInvoker(() => res = queryUserReprojection(layer, out o)));
                reprojChoice = o;
                return res;
            }
            // Modal dialog offering the layer's projection and the map's; only OK counts as
            // accepting, and SelectedOption says which side was chosen.
            using (ReprojectDialog dialog = new ReprojectDialog(layer.Projection, Projection))
            {
                var dialogResult = dialog.ShowDialog(this);
                reprojChoice = dialog.SelectedOption;
                return (dialogResult == DialogResult.OK);
            }
        }

        /// <summary>
        /// Builds one category per CurrentCategory value: 0 for selected stands with no property
        /// colour, -1 for unselected stands, and 1, 2, … for each distinct PropertyColor among
        /// selected stands in first-seen order. Example: selected stands coloured red, blue and red
        /// plus one unselected stand get 1, 2, 1 and -1, giving the filters [CurrentCategory] = 1
        /// and [CurrentCategory] = 2.
        /// </summary>
        private PolygonScheme createScheme(IList<TreatmentUnitPolygon> polys)
        {
            // Both maps are keyed by fill colour: catColors holds the category and currentCategory
            // its number. A property colour equal to one of the two fixed fills reuses that fixed
            // category and its number.
            Dictionary<Color, PolygonCategory> catColors = new Dictionary<Color, PolygonCategory>();
            Dictionary<Color, int> currentCategory = new Dictionary<Color, int>();
            PolygonCategory selectedPolygonCategory = new PolygonCategory()
            {
                FilterExpression = "[" + "CurrentCategory" + "] = " + 0,
                Symbolizer = ActivePolygon,
            };

            PolygonCategory noPropPolygonCategory = selectedPolygonCategory;
            currentCategory.Add(noPropPolygonCategory.GetColor(), 0);
            catColors.Add(noPropPolygonCategory.GetColor(), noPropPolygonCategory);
            PolygonCategory unSelectedPolygonCategory = new PolygonCategory()
            {
                FilterExpression = "[" + "CurrentCategory" + "] = " + (-1),
                Symbolizer = NormalPolygon,
            };
            currentCategory.Add(unSelectedPolygonCategory.GetColor(), -1);
            catColors.Add(unSelectedPolygonCategory.GetColor(),unSelectedPolygonCategory );
            applyTransparencyToCategory(noPropPolygonCategory);
            applyTransparencyToCategory(unSelectedPolygonCategory);
            int cur = 1;
            for (int i = 0; i < polys.Count; i++)
            {
                TreatmentUnitPolygon p = polys[i];
                if (p.Selected)
                {
                    if (p.PropertyColor != null)
                    {
                        Color color = p.PropertyColor.Value;

                        if (!catColors.ContainsKey(color))
                        {
                            PolygonCategory pl = new PolygonCategory(color, Color.Black, 1) {FilterExpression = "[" + "CurrentCategory" + "] = " + cur};
                            currentCategory.Add(color, cur);
                            catColors.Add(color, pl);
                            cur++;
                            applyTransparencyToCategory(pl);
                        }
                        // Value is written only when a PropertyValue exists; the tooltip reads it.
                        p.Polygon.DataRow["CurrentCategory"] = currentCategory[color];
                        if (p.PropertyValue != null)
                            p.Polygon.DataRow["Value"] = p.PropertyValue;
                    }
                    else
                    {
                        // A selected stand without a property colour joins category 0, drawn with
                        // ActivePolygon.
                        p.Polygon.DataRow["CurrentCategory"] = 0;
                    }
                }
                else
                {
                    p.Polygon.DataRow["CurrentCategory"] = -1;
                }
            }
            PolygonScheme scheme = new PolygonScheme();
            // Every category is hidden from the legend and gets a selection symbolizer with its
            // own fill and a red 3-pixel outline.
            scheme.Categories.Clear();
            foreach (var k in catColors)
            {
                k.Value.LegendItemVisible = false;
                scheme.AddCategory(k.Value);
                PolygonSymbolizer selected = new PolygonSymbolizer(
                    k.Value.GetColor(), Color.Red, 3);
                k.Value.SelectionSymbolizer = selected;
            }
            return scheme;
        }

        /// <summary>
        /// Sets the first pattern's opacity to 1 − transparency/100 from the foreground box, so 25%
        /// gives 0.75. Nothing changes when the box yields no value or the first pattern is not a
        /// SimplePattern.
        /// </summary>
        private void applyTransparencyToCategory(PolygonCategory pc)
        {
            if (pc == null)
                return;
            int? transparency = null;
            if (_foregroundTransparencyTextBox.Text != null)
                transparency = getTransparency(_foregroundTransparencyTextBox.Text);
            if (!transparency.HasValue)
                return;
            if (pc.Symbolizer.Patterns[0] is SimplePattern)
            {
                SimplePattern pattern = pc.Symbolizer.Patterns[0] as SimplePattern;
                if (pattern != null)
                    pattern.Opacity = 1f - transparency.Value / 100f;
            }
        }

        /// <summary>
        /// Strips %, clamps the value, re-applies foreground transparency and writes the clamped
        /// number back with TextChanged unhooked, so the write does not re-enter this method. A
        /// blank box is left as it is. Example: typing 150 applies 100 and shows 100.
        /// </summary>
        private void updateForegroundTransparencyFromTextbox()
        {
            var text = _foregroundTransparencyTextBox.Text.Replace("%", string.Empty);
            if (!string.IsNullOrWhiteSpace(text))
            {
                var transparency = getTransparency(text);
                if (transparency.HasValue)
                {
                    applyTransparencyToTopLayer();
                }
                _foregroundTransparencyTextBox.TextChanged -= transparencyToolStripButtonTextChanged;
                _foregroundTransparencyTextBox.Text = transparency == null ? String.Empty : transparency.ToString();
                _foregroundTransparencyTextBox.TextChanged += transparencyToolStripButtonTextChanged;
            }
        }

        /// <summary>
        /// Same steps as the foreground path, applied to the background layers.
        /// </summary>
        private void updateBackgroundTransparencyFromTextbox()
        {
            var text = _backgroundTransparencyTextBox.Text.Replace("%", string.Empty);
            if (!string.IsNullOrWhiteSpace(text))
            {
                var transparency = getTransparency(text);
                if (transparency.HasValue)
                {
                    applyTransparencyToBackgroundLayers();
                }
                _backgroundTransparencyTextBox.TextChanged -= transparencyToolStripButtonTextChanged;
                _backgroundTransparencyTextBox.Text = transparency == null ? String.Empty : transparency.ToString();
                _backgroundTransparencyTextBox.TextChanged += transparencyToolStripButtonTextChanged;
            }
        }

        /// <summary>
        /// Removes %, parses the rest as an integer and clamps it to 0–100; blank input or text
        /// that is not an integer returns null. Example: "40%" gives 40 and "250" gives 100.
        /// </summary>
        private int? getTransparency(string text)
        {
            text = text.Replace("%", string.Empty);
            if (!string.IsNullOrWhiteSpace(text))
            {
                int transparency;
                if (!int.TryParse(text, out transparency))
                    return null;
                return HMath.MinMax(0, transparency, 100);
            }
            return null;
        }

        /// <summary>
        /// Applies foreground transparency to every category of the first PolygonLayer in Layers,
        /// then repaints.
        /// </summary>
        void applyTransparencyToTopLayer()
        {
            PolygonLayer layer = Layers.OfType<PolygonLayer>().FirstOrDefault();
            if (layer != null)
            {
                foreach (IPolygonCategory cat in layer.Symbology.Categories)
                    applyTransparencyToCategory(cat as PolygonCategory);
            }
            Refresh();
        }

        /// <summary>
        /// Sets transparency on every layer that is not a PolygonLayer through a public
        /// Transparency property found by reflection; its type decides the scale, so 30 is set as
        /// 30 for an int and as 0.3 for a double or float. Layers without that property, or with
        /// another type, are skipped.
        /// </summary>
        void applyTransparencyToBackgroundLayers()
        {
            int? transparency = getTransparency(_backgroundTransparencyTextBox.Text);
            if (!transparency.HasValue)
                return;
            foreach (IMapLayer l in Layers)
            {
                if (l is PolygonLayer)
                    continue;
                Type type = l.GetType();
                PropertyInfo pi = type.GetProperty("Transparency");
                if (pi != null)
                {
                    if (pi.PropertyType == typeof(int))
                    {
                        pi.SetValue(l, transparency.Value);
                    }
                    else if (pi.PropertyType == typeof(double))
                    {
                        pi.SetValue(l, transparency.Value * 0.01);
                    }
                    else if (pi.PropertyType == typeof(float))
                    {
                        pi.SetValue(l, transparency.Value * 0.01f);
                    }
                }
            }
            Refresh();
        }

        /// <summary>
        /// Detaches the selection handler from the current stands layer; paired with
        /// addLayerListeners around the replacement in DrawPolygons.
        /// </summary>
        private void removeLayerListeners()
        {
            if (_standsLayer != null)
            {
                _standsLayer.SelectionChanged -= OnSelectionChanged;
            }
        }

        private void addLayerListeners()
        {
            if (_standsLayer != null)
            {
                _standsLayer.SelectionChanged += OnSelectionChanged;
            }
        }

        /// <summary>
        /// Builds a polygon feature set in the majority projection. Polygon geometries in another
        /// projection are reprojected and their CurrentProjection updated; null or non-polygon
        /// geometries keep theirs. Each row gets Guid, StandId, AreaDescription, Selected,
        /// CurrentCategory -1 and a null Value, in the column order declared here; createScheme
        /// fills the last two later.
        /// </summary>
        private IFeatureSet initializeFeatureSet(IList<TreatmentUnitPolygon> polys)
        {
            FeatureSet standsCode = new FeatureSet(FeatureType.Polygon);
            ProjectionInfo proj = getMajorityProjection(polys);
            if (proj != null)
            {
                foreach (TreatmentUnitPolygon p in polys)
                {
                    if (!GISHelpers.IsSameProjection(p.CurrentProjection, proj)
                        && p.Polygon != null && p.Polygon.Geometry is Polygon
                        )
                    {
                        p.Polygon.Geometry = (p.Polygon.Geometry as Polygon).Reproject(p.CurrentProjection, proj);
                        p.CurrentProjection = proj;
                    }
                }
            }
            standsCode.DataTable.Columns.AddRange(new DataColumn[]{
                new DataColumn(POLYGON_GUID_COLUMN_NAME, typeof (Guid)),
                new DataColumn(POLYGON_STANDID_COLUMN_NAME, typeof(string)),
                new DataColumn("AreaDescription", typeof(string)),
                new DataColumn("Selected", typeof (bool)),
                new DataColumn("CurrentCategory", typeof (int)),
                new DataColumn("Value", typeof(object))
            });
            standsCode.Projection = proj;
            foreach (TreatmentUnitPolygon p in polys)
            {
                standsCode.Features.Add(p.Polygon);
                p.Polygon.DataRow.ItemArray = new object[]
                {
                    p.TreatmentUnitGuid,
                    p.StandId,
                    p.AreaDescription,
                    p.Selected,
                    -1,
                    null
                };
            }
            return standsCode;
        }

        /// <summary>
        /// Counts polygons per projection, with ProjectionInfoEqualityComparer so that equivalent
        /// instances share a count, and returns the key GetKeyWithHighestValue picks. Polygons
        /// without a projection are not counted. Example: 8 stands in one system and 2 in another
        /// yield the first, and initializeFeatureSet reprojects the 2 into it.
        /// </summary>
        private ProjectionInfo getMajorityProjection(IList<TreatmentUnitPolygon> polys)
        {
            var dict = new Dictionary<ProjectionInfo, int>(new ProjectionInfoEqualityComparer());
            foreach (TreatmentUnitPolygon p in polys)
            {
                if (p.CurrentProjection != null)
                {
                    int count;
                    if (!dict.TryGetValue(p.CurrentProjection, out count))
                        dict[p.CurrentProjection] = 0;
                    dict[p.CurrentProjection]++;
                }
            }
            return dict.GetKeyWithHighestValue();
        }

        /// <summary>
        /// Requests a fresh polygon load. A running load is flagged cancelled; if the loop is
        /// already running it sees _updateCalled and makes another pass, otherwise a new
        /// BackgroundWorker runs the loop and then the draw.
        /// </summary>
        public void UpdateResultReader()
        {
            // Set before the running check, so a loop in mid-pass sees it and loads again.
            _updateCalled = true;
            if (_cancelPolygonLoad != null)
            {
                lock (_cancelLock)
                {
                    _cancelPolygonLoad.Cancel = true;
                }
            }
            lock (_cancelLock)
            {
                if (_resultReaderUpdating)
                    return;
                _resultReaderUpdating = true;
            }
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, e) => updateResultsReaderLoop();
            worker.RunWorkerCompleted += (o, e) => updateResultsReaderComplete();
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread and repeats while new requests arrived during the previous
        /// pass, so several quick calls end with one load of the latest state. Each pass creates
        /// new CancelEventArgs that GetPolygons receives.
        /// </summary>
        private void updateResultsReaderLoop()
        {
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
                if (MapSettings != null)
                {
                    lock (_cancelLock)
                    {
                        _cancelPolygonLoad = new CancelEventArgs();
                    }
                    var polys = MapSettings.GetPolygons(_cancelPolygonLoad);
                    lock (_polygonsLock)
                    {
                        _polygons = polys;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the worker finishes. A load whose args were flagged cancelled is not drawn,
        /// and a hidden control defers drawing until it is visible. Otherwise the stored polygons
        /// are drawn under _polygonsLock and SimulationChanged is raised; the cancel args are
        /// cleared in every case.
        /// </summary>
        private void updateResultsReaderComplete()
        {
            try
            {
                if (_cancelPolygonLoad != null && _cancelPolygonLoad.Cancel)
                    return;
                if (!this.Visible)
                {
                    _drawOnNextVisible = true;
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;
                lock (_polygonsLock)
                {
                    DrawPolygons(_polygons, RedrawCause.PolygonsChanged);
                }

                if (SimulationChanged != null)
                    SimulationChanged(this, new MapSettingsEventArgs(MapSettings));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                lock (_cancelLock)
                {
                    _cancelPolygonLoad = null;
                }
            }
        }


        /// <summary>
        /// Items the host places on its toolbar, in this order.
        /// </summary>
        public IEnumerable<ToolStripItem> GetCustomToolStripItems()
        {
            return new ToolStripItem[]
            {
                _addLayerToolStripButton, 
                _projectionComboBox, 
                _tranparencyLabel, 
                this._foregroundTransparencyTextBox,
                this._backgroundTransparencyTextBox
            };
        }

        /// <summary>
        /// DotSpatial's own reprojection is switched off while AddLayer runs, so the layer arrives
        /// unchanged and addLayerToMap can ask the user with its own dialog; the mode is restored
        /// afterwards. A null layer means nothing was added.
        /// </summary>
        private void addLayerClicked(object sender, EventArgs e)
        {
            ActionMode origProjectionModeReproject = ProjectionModeReproject;
            ProjectionModeReproject = ActionMode.Never;
            var layer = AddLayer();
            ProjectionModeReproject = origProjectionModeReproject;
            if (layer != null)
                addLayerToMap(layer);
        }

        /// <summary>
        /// Checks a new layer's projection with the user while ProjectionChanged is unhooked. Image
        /// layers are moved to index 0 of Layers, with disposal locked around the remove and insert
        /// and with DotSpatial's projection modes off; any other layer triggers a zoom-to-fit
        /// request.
        /// </summary>
        private void addLayerToMap(IMapLayer l)
        {
            GISHelpers.UpdateAuthorityCodeForKnowCoordinateSystem(l.Projection);
            
            ProjectionChanged -= OnProjectionChanged;
            // When bound, the web map plugin is suspended while the layer is reprojected and
            // resumed afterwards.
            if (heurekaWebMapSuspendProjectionChanged != null)
                heurekaWebMapSuspendProjectionChanged.Invoke(_heurekaWebMapPlugin, null);
            
            reprojectIfUserRequire(l);
            if (heurekaWebMapResumeProjectionChanged != null)
                heurekaWebMapResumeProjectionChanged.Invoke(_heurekaWebMapPlugin, null);
            ProjectionChanged += OnProjectionChanged;
            // Only the first layer decides the combo entry here; later layers change it only
            // through the dialog.
            if (Layers.Count == 1)
            {
                setOrAddProjection(l.Projection);
            }
            if (l is IMapImageLayer)
            {
                ActionMode origMapProj = ProjectionModeReproject;
                ActionMode origMapDef = ProjectionModeDefine;
                ProjectionModeReproject = ActionMode.Never;
                ProjectionModeDefine = ActionMode.Never;
                l.LockDispose();
                Layers.Remove(l);
                Layers.Insert(0, l);
                l.UnlockDispose();
                ProjectionModeReproject = origMapProj;
                ProjectionModeDefine = origMapDef;
            }
            else
            {
                requestZoomToFit();
            }
        }

        /// <summary>
        /// Loads layers found in the config file of the current project.
        /// </summary>
        private void loadLayersFromProjectConfig()
        {
            // Restores the last projection and each saved file layer in order, with its saved
            // projection and feature scheme. DotSpatial's projection modes are off and
            // _layersLoading is set, so neither automatic reprojection nor saving happens while
            // loading; finally restores both. Files that no longer exist, or that raise
            // IOException, are skipped.
            var config = (ProjectConfiguration) _project.GetItem(typeof (ProjectConfiguration));
            if (config == null)
                return;
            if (config.LastProjection != null)
            {
                // Projection takes the entry setOrAddProjection returns, so it matches the combo
                // list.
                Projection = setOrAddProjection(config.LastProjection);
            }
            ActionMode origMapProj = ProjectionModeReproject;
            ActionMode origMapDef = ProjectionModeDefine;
            ProjectionModeReproject = ActionMode.Never;
            ProjectionModeDefine = ActionMode.Never;
            _layersLoading = true;
            try
            {
                foreach (var layrData in config.GetFileLayerData())
                {
                    try
                    {
                        if (File.Exists(layrData.Filename))
                        {
                            IMapLayer l = AddLayer(layrData.Filename);
                            // The saved projection replaces whatever the file reported.
                            l.Projection = layrData.Projection;
                            IFeatureLayer flayer = l as IFeatureLayer;
                            if (flayer != null && layrData.Scheme != null)
                                flayer.Symbology = layrData.Scheme;
                            addLayerToMap(l);
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            finally
            {
                ProjectionModeReproject = origMapProj;
                ProjectionModeDefine = origMapDef;
                _layersLoading = false;
            }
        }

        /// <summary>
        /// Symbology changes of each added feature layer are saved too; layerRemoved removes that
        /// subscription again.
        /// </summary>
        private void layerAdded(object sender, LayerEventArgs e)
        {
            IFeatureLayer flayer = e.Layer as IFeatureLayer;
            if (flayer != null)
            {
                flayer.Symbology.ItemChanged += symbologyChanged;
            }
            saveLayersToProjectConfig();
        }

        private void layerRemoved(object sender, LayerEventArgs e)
        {
            IFeatureLayer flayer = e.Layer as IFeatureLayer;
            if (flayer != null)
            {
                flayer.Symbology.ItemChanged -= symbologyChanged;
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
        /// Saves layers found in the map to the current project config file.
        /// </summary>
        private void saveLayersToProjectConfig()
        {
            // Skipped while loading. Otherwise the whole list is rewritten from Layers: the
            // current projection, then every layer with a file name, in layer order, with its
            // projection and, for feature layers, its scheme. Layers without a file, such as the
            // stands layer built in memory, are not saved.
            if (_layersLoading)
                return;
            ProjectConfiguration config = (ProjectConfiguration) _project.GetItem(typeof (ProjectConfiguration));
            if (config == null)
                return;
            config.LastProjection = Projection;
            config.ClearFileLayerData();
            foreach (IMapLayer l in Layers)
            {
                if (!string.IsNullOrWhiteSpace(l.DataSet?.Filename))
                {
                    IFeatureScheme scheme = null;
                    IFeatureLayer flayer = l as IFeatureLayer;
                    if (flayer != null)
                    {
                        scheme = flayer.Symbology;
                    }
                    config.AddFileLayerData(
                        new ProjectConfiguration.FileLayerData(l.DataSet.Filename, l.Projection, scheme));
                }
            }
        }


        /// <summary>
        /// Draws a scale bar at (10, 10); scaleFactor is map units per pixel and the bar aims at
        /// 120 pixels. The big tick is one power of ten below the magnitude of that 120-pixel
        /// distance, or 5 when it is 1 and scaleFactor exceeds 0.05. Example: scaleFactor 10 gives
        /// 1200, tick 100, width 1200 over 120 pixels, labelled 1.2 km; scaleFactor 0.1 gives 12,
        /// tick 5, width 15 over 150 pixels, labelled 15 m.
        /// </summary>
        private void drawScale(double scaleFactor, Graphics graphics)
        {
            // NaN or very zoomed-out views get no bar.
            if (double.IsNaN(scaleFactor) || scaleFactor > 10000000)
                return;
            int fullWidthInMeters = (int)Math.Max(scaleFactor * 120, 1);
            int pot = (int)Math.Log10(fullWidthInMeters);
            int scaleLargeTickInMeters = 1;
            for (int i = pot; i > 1; i--)
            {
                scaleLargeTickInMeters *= 10;
            }
            if (scaleLargeTickInMeters == 1 && scaleFactor > 0.05)
                scaleLargeTickInMeters = 5;

            // Starts one tick below the largest whole multiple of the tick, so the first loop step
            // lands on that multiple and later steps add whole ticks until the bar spans 120
            // pixels.
            int width = (fullWidthInMeters / scaleLargeTickInMeters) * scaleLargeTickInMeters - scaleLargeTickInMeters;
            int widthInPixels = 0;
            do
            {
                width += scaleLargeTickInMeters;
                widthInPixels = (int)(width / scaleFactor);
            } while (widthInPixels < 120);
            // The left 48 pixels hold the label, then comes the bar; its right half is filled red,
            // and ticks mark both ends and the middle.
            using (Bitmap scalebar = new Bitmap(widthInPixels + 48 + 2, 18))
            using (Graphics g = Graphics.FromImage(scalebar))
            using (Brush redBrush = new SolidBrush(Color.Red))
            using (Brush blackBrush = new SolidBrush(Color.Black))
            using (Pen pen = new Pen(Color.Black))
            using (Font font = new Font("Arial", 8))
            {
                g.Clear(Color.White);
                g.FillRectangle(redBrush, 48 + widthInPixels / 2, 5, widthInPixels / 2 + (widthInPixels % 2), 12);
                g.DrawRectangle(pen, 48, 5, widthInPixels, 12);
                g.DrawLine(pen, 48, 2, 48, 5);
                g.DrawLine(pen, 48 + widthInPixels / 2, 2, 48 + widthInPixels / 2, 17);
                g.DrawLine(pen, 48 + widthInPixels, 2, 48 + widthInPixels, 5);
                g.DrawString(getScaleString(width), font, blackBrush, 1, 5);

                graphics.DrawImage(scalebar, 10, 10);
            }
        }

        /// <summary>
        /// Metres below 1000, otherwise kilometres with one decimal in the current culture's number
        /// format, so 2500 gives 2.5 km.
        /// </summary>
        private string getScaleString(int scaleInMeters)
        {
            if (scaleInMeters >= 1000)
                return $"{scaleInMeters/1000.0:N1} km";
            return scaleInMeters.ToString() + " m";
        }

        /// <summary>
        /// The scale bar shows only while the stands layer has shapes; the factor is view height in
        /// map units over control height in pixels, and zero or NaN heights are skipped.
        /// </summary>
        private void Map_onPaint(object sender, PaintEventArgs e)
        {
            MapPolygonLayer polyLayer = _standsLayer;
            bool anyStandsVisible = polyLayer != null && polyLayer.FeatureSet != null &&
                                      polyLayer.FeatureSet.ShapeIndices.Count > 0;
            if (!double.IsNaN(MapFrame.ViewExtents.Height) && MapFrame.ViewExtents.Height > 0 && Height > 0)
            {
                double scaleFactor = MapFrame.ViewExtents.Height / Height;
                if (anyStandsVisible)
                    drawScale(scaleFactor, e.Graphics);
            }
        }

        private void OnSelectionChanged(object sender, EventArgs eventArgs)
        {
            updateTreatmenUnitInfo(sender as MapPolygonLayer);
        }

        /// <summary>
        /// Repaints, then reports the selected unit: its Guid when exactly one stand is selected,
        /// otherwise null, also when layer is null. MapSettings is updated only when
        /// TreatmentUnitSelected has a subscriber.
        /// </summary>
        private void updateTreatmenUnitInfo(MapPolygonLayer layer)
        {
            Invalidate();
            var selectedTu = layer?.Selection.Count == 1
                ? (Guid?) layer.Selection.ToFeatureList()[0].DataRow[POLYGON_GUID_COLUMN_NAME]
                : null;
            if (TreatmentUnitSelected != null)
            {
                MapSettings.SelectedTreatmentUnit = selectedTu;
                TreatmentUnitSelected(this, new MapSettingsEventArgs(MapSettings));
            }
        }

        /// <summary>
        /// The owner performs the zoom through ZoomToFitRequested; without a subscriber nothing
        /// happens.
        /// </summary>
        private void requestZoomToFit()
        {
            if (ZoomToFitRequested != null)
                ZoomToFitRequested(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the stands whose StandId contains text, by a case-sensitive ordinal match, as
        /// new TreatmentUnitPolygon objects holding only Guid, stand id and description. An empty
        /// text matches every stand; no stands layer gives an empty list.
        /// </summary>
        public IList<TreatmentUnitPolygon> SearchPolygon(string text)
        {
            var res = new List<TreatmentUnitPolygon>();
            if (_standsLayer != null && _standsLayer.FeatureSet != null)
            {
                var features = _standsLayer.FeatureSet.Features.Where(
                                                        f => ((string)f.DataRow[POLYGON_STANDID_COLUMN_NAME]).Contains(text));
                foreach (var f in features)
                {
                    Guid guid = (Guid)f.DataRow[POLYGON_GUID_COLUMN_NAME];
                    string stand = (string)f.DataRow[POLYGON_STANDID_COLUMN_NAME];
                    string descr = (string)f.DataRow["AreaDescription"];
                    var p = new TreatmentUnitPolygon(guid, null, stand, descr, null);
                    res.Add(p);
                }
            }

            return res;
        }

        /// <summary>
        /// Selects the first stand whose Guid matches, optionally clearing other selections first
        /// and zooming to its envelope. Expects the stands layer to exist; an unknown Guid changes
        /// nothing.
        /// </summary>
        public void SelectFeature(Guid tUnitGuid, bool zoomToFit, bool deselectOthers)
        {
            // The filter is a DotSpatial attribute expression on the Guid column.
            var features = _standsLayer.FeatureSet.SelectByAttribute("Guid = '" + tUnitGuid.ToString() + "'").ToList();
            if (features.Count > 0)
            {
                if (deselectOthers)
                    _standsLayer.UnSelectAll();
                _standsLayer.Select(features[0]);
                if (zoomToFit)
                {
                    var e = features[0].Geometry.EnvelopeInternal;
                    ViewExtents = e.ToExtent();
                }
            }
        }

        private bool _drawingPolygons;
        private bool _showLabels;

        /// <summary>
        /// Menu items are wired by position: item 0 creates a domain, item 1 adds to one and item 2
        /// removes from one.
        /// </summary>
        private void initToolStrip()
        {
            ContextMenuStrip = ForestDomainForTreatmentUnitsCreator.GetContextMenuStrip();
            ContextMenuStrip.Opening += contextMenuStrip1_Opening;
            ContextMenuStrip.Items[0].Click += _createDomainToolStripMenuItem_OnClick;
            ContextMenuStrip.Items[1].Click += _addToDomainToolStripMenuItem_OnClick;
            ContextMenuStrip.Items[2].Click += _removeFromDomainToolStripMenuItem_OnClick;
        }

        #region ToolStrip eventhandling

        /// <summary>
        /// The menu does not open when no stand is selected.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            if (getSelectedTreatmentUnitGuids().Any() == false)
                e.Cancel = true;
        }

        /// <summary>
        /// Each menu handler raises its event with the Guids of all selected stands.
        /// </summary>
        private void _createDomainToolStripMenuItem_OnClick(object sender, EventArgs e)
        {
            if (CreateDomainClicked != null)
                CreateDomainClicked(this, new Teldevex.Heureka.BaseLayer.ComponentModel.EventArgs<IList<Guid>>(getSelectedTreatmentUnitGuids()));
        }

        private void _addToDomainToolStripMenuItem_OnClick(object sender, EventArgs e)
        {
            if (AddToDomainClicked != null)
                AddToDomainClicked(this, new Teldevex.Heureka.BaseLayer.ComponentModel.EventArgs<IList<Guid>>(getSelectedTreatmentUnitGuids()));
        }

        private void _removeFromDomainToolStripMenuItem_OnClick(object sender, EventArgs e)
        {
            if (RemoveFromDomainClicked != null)
                RemoveFromDomainClicked(this, new Teldevex.Heureka.BaseLayer.ComponentModel.EventArgs<IList<Guid>>(getSelectedTreatmentUnitGuids()));
        }

        /// <summary>
        /// Guids of the selected stands; empty when there is no stands layer.
        /// </summary>
        private IList<Guid> getSelectedTreatmentUnitGuids()
        {
            List<Guid> res = new List<Guid>();
            if (_standsLayer != null && _standsLayer.FeatureSet != null)
                foreach (IFeature feature in _standsLayer.Selection.ToFeatureList()) {
                    res.Add((Guid)feature.DataRow[POLYGON_GUID_COLUMN_NAME]);
                } 
            return res;
        }

        #endregion

        #region

        /// <summary>
        /// The choice is stored even without a stands layer, and DrawPolygons applies it again to
        /// each new layer.
        /// </summary>
        public void SetShowLabels(bool show = true)
        {
            _showLabels = show;
            if (_standsLayer == null)
                return;
            if (show)
                showLabels();
            else
                removeLabels();
        }

        private void removeLabels()
        {
            if (_standsLayer == null)
                return;
            _standsLayer.ShowLabels = false;
        }

        /// <summary>
        /// Creates a new label layer over the stands features on each call, labelling every stand
        /// with its StandId, centred on a bordered background.
        /// </summary>
        private void showLabels()
        {
            if (_standsLayer == null)
                return;
            MapLabelLayer labelLayer = new MapLabelLayer(_standsLayer.FeatureSet);
            // Uses the label layer's first default category.
            var category = labelLayer.Symbology.Categories[0] as LabelCategory;
            category.Expression = "[" + POLYGON_STANDID_COLUMN_NAME + "]";
            category.Symbolizer.Orientation = ContentAlignment.MiddleCenter;
            category.Symbolizer.BorderVisible = true;
            category.Symbolizer.BackColorEnabled = true;
            category.Symbolizer.Alignment = StringAlignment.Center;
            _standsLayer.ShowLabels = true;
            _standsLayer.LabelLayer = labelLayer;
            _showLabels = true;
        }

        #endregion

        /// <summary>
        /// This method is used to configure a plugin to the map. 
        /// Currently it expects the plugin to be a HeurekaWebMap extension.
        /// </summary>
        public void ConfigureHeurekaWebMapPlugin(Extension plugin)
        {
            // Binds the plugin by reflection when its name contains HeurekaWebMap: looks up its
            // projection suspend and resume methods, passes API keys, picks the starting
            // background per MapAppSettings (by remembered name or by configured index) and
            // subscribes onWebmapChanged to its WebMapChanged event. Without SetApiKeys the
            // remaining steps are skipped. The handler is found by its private name, so renaming
            // onWebmapChanged breaks the binding.
            if (plugin != null && plugin.Name.Contains("HeurekaWebMap"))
            {
                _heurekaWebMapPlugin = plugin;
                Type type = plugin.GetType();
                heurekaWebMapSuspendProjectionChanged = type.GetMethod("SuspendProjectionChanged");
                heurekaWebMapResumeProjectionChanged = type.GetMethod("ResumeProjectionChanged");
                MethodInfo apiKeyMethod = type.GetMethod("SetApiKeys");
                if (apiKeyMethod == null)
                    return;
                var m = new Dictionary<string, string>() {{ "Topowebb", "YOUR_TOPOWEBB_API_KEY"}};
                apiKeyMethod.Invoke(_heurekaWebMapPlugin, new object[] {m});
                if (_mapAppSettings.AutoBackgroundLayer == WebMapSetting.RememberPrevious 
                    && !string.IsNullOrWhiteSpace(_mapAppSettings.PreviousBackgroundLayerName))
                {
                    type.GetMethod("SetCurrentWebMap", new[] {typeof (string)})
                        .Invoke(_heurekaWebMapPlugin, new object[] {_mapAppSettings.PreviousBackgroundLayerName});
                }
                if (_mapAppSettings.AutoBackgroundLayer == WebMapSetting.UseSpecific)
                {
                    type.GetMethod("SetCurrentWebMap", new[] { typeof(int) })
                        .Invoke(_heurekaWebMapPlugin, new object[] { _mapAppSettings.SpecificBackgroundLayerIndex });
                }

                MethodInfo handlerInfo = this.GetType().GetMethod("onWebmapChanged", BindingFlags.Instance | BindingFlags.NonPublic);
                var eventInfo = type.GetEvent("WebMapChanged");
                Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handlerInfo);
                eventInfo.AddEventHandler(plugin, handler);
            }
        }

        /// <summary>
        /// Stores the name of the plugin's current web map, or an empty string, for the
        /// RememberPrevious setting to restore later.
        /// </summary>
        private void onWebmapChanged(object sender, EventArgs e)
        {
            var currentWebmapMethod = _heurekaWebMapPlugin.GetType().GetMethod("GetCurrentWebMap");
            var res = currentWebmapMethod.Invoke(_heurekaWebMapPlugin, null);
            _mapAppSettings.PreviousBackgroundLayerName = res?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// This method is used to configure a plugin to the map. 
        /// Currently it expects the plugin to be a BufferZone extension.
        /// </summary>
        public void ConfigureBufferZoneTool(Extension plugin)
        {
            // Binds the plugin by reflection when its name contains BufferZones, routing its
            // OnNewResult event to onNewBufferZoneResults, which is found by name, and turning off
            // the plugin's own prompt to add a layer.
            if (plugin != null && plugin.Name.Contains("BufferZones"))
            {
                _bufferZonePlugin = plugin;
                Type type = plugin.GetType();
                MethodInfo handlerInfo = this.GetType().GetMethod("onNewBufferZoneResults", BindingFlags.Instance | BindingFlags.NonPublic);
                var eventInfo = type.GetEvent("OnNewResult");
                Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handlerInfo);
                eventInfo.AddEventHandler(plugin, handler);
                type.GetProperty("PromptAddNewLayer").SetValue(plugin, false);
            }
        }

        /// <summary>
        /// When the first result entry is not blank, asks the user and, on Yes, passes the whole
        /// array on through OnNewBufferZoneResults.
        /// </summary>
        private void onNewBufferZoneResults(object sender, string[] e)
        {
            if (e != null && e.Length > 0 && !string.IsNullOrWhiteSpace(e[0]))
            {
                if (MessageBox.Show("Import new stand register and forest map?", "Import?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    OnNewBufferZoneResults?.Invoke(this, e);
            }
        }


        /// <summary>
        /// Raised with the plugin's result array after the user agrees to import.
        /// </summary>
        public event EventHandler<string[]> OnNewBufferZoneResults;
    }
}
