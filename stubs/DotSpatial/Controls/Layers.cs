// Replacement for DotSpatial.Controls' map layers, written from the program's calls: a polygon
// layer over a feature set, drawn with its scheme's categories (chosen by filter expression) and
// its selection.
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Symbology;
using SelectionMode = DotSpatial.Symbology.SelectionMode;
using NetTopologySuite.Geometries;

namespace DotSpatial.Controls
{
    public interface IMapLayer
    {
        IDataSet DataSet { get; }
        ProjectionInfo Projection { get; set; }
        bool CanReproject { get; }
        Extent Extent { get; }
        string LegendText { get; set; }
        bool IsVisible { get; set; }
        void Reproject(ProjectionInfo targetProjection);
        void Draw(Graphics g, Func<Coordinate, PointF> toScreen);

        /// <summary>While locked (counted), removing the layer from a map does not end it.</summary>
        void LockDispose();
        void UnlockDispose();
        bool IsDisposeLocked { get; }
    }

    public interface IFeatureLayer : IMapLayer
    {
        IFeatureScheme Symbology { get; set; }
    }

    /// <summary>A layer that shows a picture (a raster image); its layers go below the vector layers.</summary>
    public interface IMapImageLayer : IMapLayer
    {
    }

    public interface IMapFeatureLayer : IFeatureLayer
    {
        new IFeatureSet DataSet { get; }
        IFeatureSet FeatureSet { get; }
        ISelection Selection { get; }
        bool SelectionEnabled { get; set; }
        bool EditMode { get; set; }
        void Select(IFeature feature);
        void ClearSelection();
        event EventHandler SelectionChanged;
    }

    public interface IMapPolygonLayer : IMapFeatureLayer
    {
    }

    /// <summary>The selected features of a layer.</summary>
    public interface ISelection
    {
        int Count { get; }
        List<IFeature> ToFeatureList();
    }

    internal class Selection : ISelection
    {
        internal readonly List<IFeature> Features = new List<IFeature>();
        public int Count => Features.Count;
        public List<IFeature> ToFeatureList() => Features.ToList();
    }

    public class PolygonLayer : IMapPolygonLayer
    {
        private readonly Selection _selection = new Selection();
        private IPolygonScheme _symbology;
        private int _disposeLocks;

        public PolygonLayer(IFeatureSet featureSet)
        {
            FeatureSet = featureSet;
            Symbolizer = new PolygonSymbolizer();
            SelectionSymbolizer = new PolygonSymbolizer(Color.Cyan, Color.Cyan, 1.0);
            LegendText = featureSet.Name;
            LegendItemVisible = true;
            IsVisible = true;
            SelectionEnabled = true;
            // The only context item has a null click handler in this stub, so choosing Remove
            // Layer does nothing, unlike DotSpatial, where that item removes the layer from its
            // map.
            ContextMenuItems = new List<SymbologyMenuItem> { new SymbologyMenuItem("Remove Layer", null) };
        }

        public event EventHandler SelectionChanged;

        public IFeatureSet FeatureSet { get; }
        public IFeatureSet DataSet => FeatureSet;
        IDataSet IMapLayer.DataSet => FeatureSet;
        public ProjectionInfo Projection
        {
            get => FeatureSet.Projection;
            set => FeatureSet.Projection = value;
        }
        public bool CanReproject => FeatureSet.CanReproject;
        public Extent Extent => FeatureSet.Extent;
        public string LegendText { get; set; }
        public bool LegendItemVisible { get; set; }
        public SymbolMode LegendSymbolMode { get; set; }
        public bool IsVisible { get; set; }
        public bool SelectionEnabled { get; set; }
        public bool EditMode { get; set; }
        public List<SymbologyMenuItem> ContextMenuItems { get; }
        public bool ShowLabels { get; set; }
        public MapLabelLayer LabelLayer { get; set; }
        public ISelection Selection => _selection;

        /// <summary>The symbolizer of features that no category takes.</summary>
        public IPolygonSymbolizer Symbolizer { get; set; }
        public IPolygonSymbolizer SelectionSymbolizer { get; set; }

        IFeatureScheme IFeatureLayer.Symbology
        {
            get => Symbology;
            set => Symbology = (IPolygonScheme)value;
        }

        public bool IsDisposeLocked => _disposeLocks > 0;

        public void LockDispose() => _disposeLocks++;

        public void UnlockDispose()
        {
            if (_disposeLocks > 0) _disposeLocks--;
        }

        public IPolygonScheme Symbology
        {
            get => _symbology ??= new PolygonScheme();
            set => _symbology = value;
        }

        public void ApplyScheme(IPolygonScheme scheme) => Symbology = scheme;

        public void Reproject(ProjectionInfo targetProjection) => FeatureSet.Reproject(targetProjection);

        public void Select(IFeature feature)
        {
            if (_selection.Features.Contains(feature)) return;
            _selection.Features.Add(feature);
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UnSelectAll() => ClearSelection();

        public void ClearSelection()
        {
            if (_selection.Count == 0) return;
            _selection.Features.Clear();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Selects the features whose geometry meets the region; returns whether any was found.</summary>
        public bool Select(Envelope region, SelectionMode mode)
        {
            var box = GeometryFactory.Default.ToGeometry(region);
            var found = false;
            foreach (var f in FeatureSet.Features)
            {
                if (f.Geometry == null) continue;
                // Only Contains and Within get tests of their own here, and every other selection
                // mode falls through to a plain intersection with the region, unlike DotSpatial,
                // which tests each mode by its own spatial relation.
                var hit = mode == SelectionMode.Contains ? box.Contains(f.Geometry)
                    : mode == SelectionMode.Within ? f.Geometry.Contains(box)
                    : box.Intersects(f.Geometry);
                if (hit)
                {
                    Select(f);
                    found = true;
                }
            }
            return found;
        }

        /// <summary>Fills and outlines every feature with the symbolizer of the first category whose filter takes it.</summary>
        public void Draw(Graphics g, Func<Coordinate, PointF> toScreen)
        {
            if (!IsVisible) return;
            var byRow = new Dictionary<DataRow, IPolygonCategory>();
            foreach (var cat in Symbology.Categories.Reverse())
            {
                if (string.IsNullOrEmpty(cat.FilterExpression)) continue;
                foreach (var row in FeatureSet.DataTable.Select(cat.FilterExpression)) byRow[row] = cat;
            }
            foreach (var f in FeatureSet.Features)
            {
                IPolygonCategory cat = null;
                if (f.DataRow != null) byRow.TryGetValue(f.DataRow, out cat);
                var selected = _selection.Features.Contains(f);
                var sym = selected ? cat?.SelectionSymbolizer ?? SelectionSymbolizer : cat?.Symbolizer ?? Symbolizer;
                using var path = PathOf(f.Geometry, toScreen);
                using (var brush = new SolidBrush(sym.GetFillColor())) g.FillPath(brush, path);
                using (var pen = new Pen(sym.OutlineColor, (float)sym.OutlineWidth)) g.DrawPath(pen, path);
            }
            if (ShowLabels) LabelLayer?.Draw(g, toScreen);
        }

        private static GraphicsPath PathOf(Geometry geometry, Func<Coordinate, PointF> toScreen)
        {
            var path = new GraphicsPath(FillMode.Alternate);
            for (var i = 0; i < geometry.NumGeometries; i++)
            {
                if (!(geometry.GetGeometryN(i) is Polygon p)) continue;
                foreach (var ring in new[] { p.Shell }.Concat(p.Holes))
                {
                    var pts = ring.Coordinates.Select(toScreen).ToArray();
                    if (pts.Length > 2) path.AddPolygon(pts);
                }
            }
            return path;
        }
    }

    /// <summary>Text of each feature, from its label category's expression, at its interior point.</summary>
    public class MapLabelLayer
    {
        public MapLabelLayer(IFeatureSet featureSet)
        {
            FeatureSet = featureSet;
        }

        public IFeatureSet FeatureSet { get; }
        public LabelScheme Symbology { get; } = new LabelScheme();

        public void Draw(Graphics g, Func<Coordinate, PointF> toScreen)
        {
            // Only the first label category is drawn, with a fixed 8-point sans-serif font, unlike
            // DotSpatial, where each label category can pick its own features and the label
            // symbolizer sets the font.
            var cat = Symbology.Categories[0];
            var sym = cat.Symbolizer;
            using var font = new Font(FontFamily.GenericSansSerif, 8f);
            using var format = new StringFormat { Alignment = sym.Alignment, LineAlignment = StringAlignment.Center };
            foreach (var f in FeatureSet.Features)
            {
                if (f.Geometry == null || f.DataRow == null || string.IsNullOrEmpty(cat.Expression)) continue;
                var text = System.Text.RegularExpressions.Regex.Replace(cat.Expression, @"\[([^\]]+)\]",
                    m => f.DataRow.Table.Columns.Contains(m.Groups[1].Value) ? Convert.ToString(f.DataRow[m.Groups[1].Value]) : m.Value);
                var at = toScreen(f.Geometry.InteriorPoint.Coordinate);
                var size = g.MeasureString(text, font);
                var box = new RectangleF(at.X - size.Width / 2, at.Y - size.Height / 2, size.Width, size.Height);
                if (sym.BackColorEnabled) using (var b = new SolidBrush(sym.BackColor)) g.FillRectangle(b, box);
                if (sym.BorderVisible) using (var p = new Pen(sym.BorderColor)) g.DrawRectangle(p, box.X, box.Y, box.Width, box.Height);
                using (var b = new SolidBrush(sym.FontColor)) g.DrawString(text, font, b, at, format);
            }
        }
    }

    public class MapPolygonLayer : PolygonLayer
    {
        public MapPolygonLayer() : base(new FeatureSet(FeatureType.Polygon))
        {
        }

        public MapPolygonLayer(IFeatureSet featureSet) : base(featureSet)
        {
        }
    }

    public class LayerEventArgs : EventArgs
    {
        public LayerEventArgs(IMapLayer layer)
        {
            Layer = layer;
        }

        public IMapLayer Layer { get; }
    }

    public class LayerMovedEventArgs : LayerEventArgs
    {
        public LayerMovedEventArgs(IMapLayer layer, int newPosition) : base(layer)
        {
            NewPosition = newPosition;
        }

        public int NewPosition { get; }
    }

    /// <summary>The layers of a map, bottom first, telling of additions, removals and moves.</summary>
    public class MapLayerCollection : System.Collections.ObjectModel.Collection<IMapLayer>
    {
        private int _suspended;

        public event EventHandler<LayerEventArgs> LayerAdded;
        public event EventHandler<LayerEventArgs> LayerRemoved;
        public event EventHandler<LayerMovedEventArgs> LayerMoved;
        internal event EventHandler Changed;

        public bool EventsSuspended => _suspended > 0;

        public void SuspendEvents() => _suspended++;

        public void ResumeEvents()
        {
            if (_suspended > 0 && --_suspended == 0) Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Move(IMapLayer layer, int newPosition)
        {
            base.RemoveItem(IndexOf(layer));
            base.InsertItem(newPosition, layer);
            if (!EventsSuspended) LayerMoved?.Invoke(this, new LayerMovedEventArgs(layer, newPosition));
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void InsertItem(int index, IMapLayer item)
        {
            base.InsertItem(index, item);
            if (!EventsSuspended) LayerAdded?.Invoke(this, new LayerEventArgs(item));
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            if (!EventsSuspended) LayerRemoved?.Invoke(this, new LayerEventArgs(item));
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
