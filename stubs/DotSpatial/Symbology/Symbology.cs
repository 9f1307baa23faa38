// Replacement for DotSpatial.Symbology, written from the program's calls: polygon symbolizers
// (fill and outline), categories chosen by a DataTable filter expression, and schemes of them.
using System.Drawing;

namespace DotSpatial.Symbology
{
    public enum SymbolMode
    {
        Symbol,
        GroupSymbol,
        Checkbox,
        None
    }

    /// <summary>Whether the map does a projection step always, never, or after asking.</summary>
    public enum ActionMode
    {
        Always,
        Never,
        Prompt,
        PromptOnce
    }

    public enum SelectionMode
    {
        Intersects,
        Contains,
        Within,
        Intersection
    }

    public enum ClearStates
    {
        False,
        True
    }

    public interface IPattern
    {
        Color FillColor { get; set; }
    }

    public class SimplePattern : IPattern
    {
        public SimplePattern()
        {
        }

        public SimplePattern(Color fillColor)
        {
            FillColor = fillColor;
        }

        public Color FillColor { get; set; }
        public double Opacity { get => FillColor.A / 255.0; set => FillColor = Color.FromArgb((int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255), FillColor); }
    }

    public interface IPolygonSymbolizer
    {
        IList<IPattern> Patterns { get; }
        Color OutlineColor { get; set; }
        double OutlineWidth { get; set; }
        Color GetFillColor();
        void SetFillColor(Color color);
    }

    public class PolygonSymbolizer : IPolygonSymbolizer
    {
        public PolygonSymbolizer() : this(Color.LightGray, Color.Black, 1.0)
        {
        }

        public PolygonSymbolizer(Color fillColor) : this(fillColor, Color.Black, 1.0)
        {
        }

        public PolygonSymbolizer(Color fillColor, Color outlineColor) : this(fillColor, outlineColor, 1.0)
        {
        }

        public PolygonSymbolizer(Color fillColor, Color outlineColor, double outlineWidth)
        {
            Patterns = new List<IPattern> { new SimplePattern(fillColor) };
            OutlineColor = outlineColor;
            OutlineWidth = outlineWidth;
        }

        public IList<IPattern> Patterns { get; }
        public Color OutlineColor { get; set; }
        public double OutlineWidth { get; set; }

        public Color GetFillColor() => Patterns.Count > 0 ? Patterns[0].FillColor : Color.Empty;

        public void SetFillColor(Color color)
        {
            if (Patterns.Count == 0) Patterns.Add(new SimplePattern(color));
            else Patterns[0].FillColor = color;
        }

        public void SetOutline(Color color, double width)
        {
            OutlineColor = color;
            OutlineWidth = width;
        }
    }

    public interface IFeatureCategory
    {
        string FilterExpression { get; set; }
        string LegendText { get; set; }
        bool LegendItemVisible { get; set; }
    }

    public interface IPolygonCategory : IFeatureCategory
    {
        IPolygonSymbolizer Symbolizer { get; set; }
        IPolygonSymbolizer SelectionSymbolizer { get; set; }
        Color GetColor();
    }

    public class PolygonCategory : IPolygonCategory
    {
        public PolygonCategory() : this(new PolygonSymbolizer())
        {
        }

        public PolygonCategory(Color fillColor, Color outlineColor, double outlineWidth) : this(new PolygonSymbolizer(fillColor, outlineColor, outlineWidth))
        {
        }

        public PolygonCategory(IPolygonSymbolizer symbolizer)
        {
            Symbolizer = symbolizer;
            SelectionSymbolizer = new PolygonSymbolizer(Color.Cyan, Color.Cyan, 1.0);
            LegendItemVisible = true;
        }

        public string FilterExpression { get; set; }
        public string LegendText { get; set; }
        public bool LegendItemVisible { get; set; }
        public IPolygonSymbolizer Symbolizer { get; set; }
        public IPolygonSymbolizer SelectionSymbolizer { get; set; }

        /// <summary>The fill colour of the category's symbolizer.</summary>
        public Color GetColor() => Symbolizer.GetFillColor();
    }

    public interface IFeatureScheme
    {
        event EventHandler ItemChanged;
        IEnumerable<IFeatureCategory> GetCategories();
        void ClearCategories();
    }

    public interface IPolygonScheme : IFeatureScheme
    {
        IList<IPolygonCategory> Categories { get; }
        void AddCategory(IPolygonCategory category);
    }

    public class PolygonScheme : IPolygonScheme
    {
        public event EventHandler ItemChanged;

        public IList<IPolygonCategory> Categories { get; } = new List<IPolygonCategory>();

        public void AddCategory(IPolygonCategory category)
        {
            Categories.Add(category);
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ClearCategories()
        {
            Categories.Clear();
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<IFeatureCategory> GetCategories() => Categories;
    }
}

namespace DotSpatial.Symbology
{
    /// <summary>How a label is drawn: placed at the feature's centre, with an optional box behind it.</summary>
    public class LabelSymbolizer
    {
        public ContentAlignment Orientation { get; set; } = ContentAlignment.MiddleCenter;
        public StringAlignment Alignment { get; set; } = StringAlignment.Center;
        public bool BorderVisible { get; set; }
        public bool BackColorEnabled { get; set; }
        public Color FontColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.White;
        public Color BorderColor { get; set; } = Color.Black;
    }

    /// <summary>Labels of the features; Expression names columns in brackets, as "[StandId]".</summary>
    public class LabelCategory
    {
        public string Expression { get; set; }
        public string FilterExpression { get; set; }
        public LabelSymbolizer Symbolizer { get; set; } = new LabelSymbolizer();
    }

    public class LabelScheme
    {
        public IList<LabelCategory> Categories { get; } = new List<LabelCategory> { new LabelCategory() };
    }

    /// <summary>An entry of a layer's context menu.</summary>
    public class SymbologyMenuItem : System.Windows.Forms.ToolStripMenuItem
    {
        /// <summary>
        /// Here the item is itself a Windows Forms ToolStripMenuItem whose click runs clickHandler;
        /// DotSpatial's SymbologyMenuItem is not a control but a plain holder of a name, image,
        /// handler and sub-items.
        /// </summary>
        public SymbologyMenuItem(string name, EventHandler clickHandler) : base(name, null, clickHandler)
        {
            Name = name;
        }
    }
}
