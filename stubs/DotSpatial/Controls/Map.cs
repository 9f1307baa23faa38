// Replacement for DotSpatial.Controls' map, written from the program's calls: a Windows Forms
// control that draws its layers into the view extent and zooms, pans and selects with the mouse
// as its function mode says.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Symbology;
using SelectionMode = DotSpatial.Symbology.SelectionMode;
using NetTopologySuite.Geometries;

namespace DotSpatial.Controls
{
    public enum FunctionMode
    {
        None,
        Pan,
        ZoomIn,
        ZoomOut,
        Select,
        Info,
        Measure,
        Label
    }

    /// <summary>The part of a map that holds the view.</summary>
    public interface IMapFrame
    {
        Extent ViewExtents { get; set; }
    }

    public class Map : UserControl, IMapFrame
    {
        private Extent _viewExtents = new Extent(0, 0, 1, 1);
        private ProjectionInfo _projection;
        private System.Drawing.Point? _dragStart;

        public Map()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
            Layers = new MapLayerCollection();
            Layers.Changed += (s, e) => Invalidate();
            Legend = new Legend();
        }

        public event EventHandler ProjectionChanged;
        public event EventHandler ViewExtentsChanged;
        public event EventHandler SelectionChanged;

        public MapLayerCollection Layers { get; }

        [Browsable(false)]
        public IMapFrame MapFrame => this;

        public Legend Legend { get; set; }

        public FunctionMode FunctionMode { get; set; }

        public bool ZoomOutFartherThanMaxExtent { get; set; }

        /// <summary>Whether the view is the full extent of the layers: set by ZoomToMaxExtent, cleared by zooming and panning.</summary>
        public bool IsZoomedToMaxExtent { get; set; }

        /// <summary>What the map does when a layer of another projection comes in: reproject it to the map's.</summary>
        public ActionMode ProjectionModeReproject { get; set; } = ActionMode.Prompt;

        /// <summary>What the map does when a layer without a projection comes in: give it the map's.</summary>
        public ActionMode ProjectionModeDefine { get; set; } = ActionMode.Prompt;

        /// <summary>Whether clicks in Select mode select features.</summary>
        public bool SelectionEnabled { get; set; } = true;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProjectionInfo Projection
        {
            get => _projection;
            set
            {
                _projection = value;
                ProjectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The part of the world shown; the control keeps its own aspect when drawing.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Extent ViewExtents
        {
            get => _viewExtents;
            set
            {
                if (value == null || value.IsEmpty()) return;
                _viewExtents = value;
                onViewExtentsChanged();
            }
        }

        private void onViewExtentsChanged()
        {
            ViewExtentsChanged?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        /// <summary>The extent of all layers.</summary>
        public Extent Extent
        {
            get
            {
                var e = new Extent();
                foreach (var l in Layers) e.ExpandToInclude(l.Extent);
                return e;
            }
        }

        public IMapLayer AddLayer(string fileName)
        {
            var fs = FeatureSet.OpenFile(fileName);
            var layer = new MapPolygonLayer(fs);
            if (layer.Projection == null && _projection != null && ProjectionModeDefine != ActionMode.Never)
                layer.Projection = _projection;
            else if (_projection != null && layer.CanReproject && layer.Projection.ToProj4String() != _projection.ToProj4String() && ProjectionModeReproject == ActionMode.Always)
                layer.Reproject(_projection);
            Layers.Add(layer);
            return layer;
        }

        /// <summary>Asks for a shapefile and adds it as a layer; null when the user cancels.</summary>
        public IMapLayer AddLayer()
        {
            using (var dialog = new OpenFileDialog { Filter = "Shapefiles (*.shp)|*.shp" })
                return dialog.ShowDialog(this) == DialogResult.OK ? AddLayer(dialog.FileName) : null;
        }

        public void ZoomToMaxExtent()
        {
            var e = Extent;
            if (e.IsEmpty()) return;
            e.ExpandBy(Math.Max(e.Width, e.Height) * 0.05);
            ViewExtents = e;
            IsZoomedToMaxExtent = true;
        }

        public void ZoomIn() => Zoom(0.5);

        public void ZoomOut() => Zoom(2);

        private void Zoom(double factor)
        {
            var c = _viewExtents.Center;
            double w = _viewExtents.Width * factor / 2, h = _viewExtents.Height * factor / 2;
            ViewExtents = new Extent(c.X - w, c.Y - h, c.X + w, c.Y + h);
            IsZoomedToMaxExtent = false;
        }

        /// <summary>
        /// Selects in every feature layer the features that meet the region; strict is not used.
        /// Returns whether anything was selected.
        /// </summary>
        public bool Select(Envelope tolerant, Envelope strict, SelectionMode mode, out Envelope affectedArea, ClearStates clear = ClearStates.False)
        {
            affectedArea = tolerant;
            var any = false;
            foreach (var l in Layers.OfType<PolygonLayer>())
            {
                if (clear == ClearStates.True) l.ClearSelection();
                if (l.SelectionEnabled && l.Select(tolerant, mode)) any = true;
            }
            SelectionChanged?.Invoke(this, EventArgs.Empty);
            Invalidate();
            return any;
        }

        public void ClearSelection(out Envelope affectedArea)
        {
            affectedArea = _viewExtents.ToEnvelope();
            foreach (var l in Layers.OfType<PolygonLayer>()) l.ClearSelection();
            Invalidate();
        }

        /// <summary>The scale from world to screen and the world point at the screen's top left.</summary>
        private (double scale, double left, double top) View()
        {
            var w = Math.Max(1, ClientSize.Width);
            var h = Math.Max(1, ClientSize.Height);
            var scale = Math.Min(w / Math.Max(_viewExtents.Width, 1e-9), h / Math.Max(_viewExtents.Height, 1e-9));
            var c = _viewExtents.Center;
            return (scale, c.X - w / 2.0 / scale, c.Y + h / 2.0 / scale);
        }

        public PointF ProjToPixel(Coordinate c)
        {
            var (scale, left, top) = View();
            return new PointF((float)((c.X - left) * scale), (float)((top - c.Y) * scale));
        }

        public Coordinate PixelToProj(System.Drawing.Point p)
        {
            var (scale, left, top) = View();
            return new Coordinate(left + p.X / scale, top - p.Y / scale);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            foreach (var layer in Layers) layer.Draw(e.Graphics, ProjToPixel);
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left) _dragStart = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart == null || FunctionMode != FunctionMode.Pan) return;
            var a = PixelToProj(_dragStart.Value);
            var b = PixelToProj(e.Location);
            _viewExtents = new Extent(_viewExtents.MinX + a.X - b.X, _viewExtents.MinY + a.Y - b.Y, _viewExtents.MaxX + a.X - b.X, _viewExtents.MaxY + a.Y - b.Y);
            _dragStart = e.Location;
            IsZoomedToMaxExtent = false;
            onViewExtentsChanged();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_dragStart == null) return;
            var start = _dragStart.Value;
            _dragStart = null;
            var c = PixelToProj(e.Location);
            switch (FunctionMode)
            {
                case FunctionMode.ZoomIn:
                    _viewExtents.SetCenter(c);
                    ZoomIn();
                    break;
                case FunctionMode.ZoomOut:
                    _viewExtents.SetCenter(c);
                    ZoomOut();
                    break;
                case FunctionMode.Select when SelectionEnabled:
                    var a = PixelToProj(start);
                    var tol = 3 / View().scale;
                    var env = new Envelope(Math.Min(a.X, c.X) - tol, Math.Max(a.X, c.X) + tol, Math.Min(a.Y, c.Y) - tol, Math.Max(a.Y, c.Y) + tol);
                    Select(env, env, SelectionMode.Intersects, out _, (ModifierKeys & Keys.Control) == 0 ? ClearStates.True : ClearStates.False);
                    break;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Zoom(e.Delta > 0 ? 0.8 : 1.25);
        }
    }

    /// <summary>Lists the layers of a map with their visibility.</summary>
    public class Legend : CheckedListBox
    {
    }

    /// <summary>The analysis tools of the map; none are offered here.</summary>
    public class ToolManager : TreeView
    {
    }

    /// <summary>A plug-in of the map application.</summary>
    public abstract class Extension
    {
        public string Name => GetType().Name;
        public bool IsActive { get; protected set; }

        public virtual void Activate() => IsActive = true;

        public virtual void Deactivate() => IsActive = false;
    }
}
