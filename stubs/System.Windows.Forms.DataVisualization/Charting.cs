// System.Windows.Forms.DataVisualization, a small replacement of the chart control with the members the
// program calls: a chart keeps its areas, axes, custom axis labels, series, points, legends and titles,
// and paints its series plainly (columns, stacked columns, points, pie slices) with the title and the
// custom labels under the X axis. Mono's own assembly cannot be used: the program is built against the
// framework's CustomLabelsCollection, which Mono names CustomLabelCollection.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Point = 0, Column = 10, StackedColumn = 11, Pie = 17 }
    public enum ChartDashStyle { NotSet, Dash, DashDot, DashDotDot, Dot, Solid }
    public enum LabelMarkStyle { None, SideMark, LineSideMark, Box }
    [Flags] public enum GridTickTypes { None = 0, TickMark = 1, Gridline = 2, All = 3 }
    [Flags] public enum LabelAutoFitStyles { None = 0, IncreaseFont = 1, DecreaseFont = 2, OffsetLabels = 4, LabelsAngleStep30 = 8, LabelsAngleStep45 = 16, LabelsAngleStep90 = 32, WordWrap = 64 }

    public class Chart : Control, ISupportInitialize
    {
        /// <summary>
        /// A plain collection: unlike the library's SeriesCollection, it has no indexer by series
        /// name.
        /// </summary>
        public Collection<Series> Series { get; } = new Collection<Series>();
        public Collection<ChartArea> ChartAreas { get; } = new Collection<ChartArea>();
        public Collection<Legend> Legends { get; } = new Collection<Legend>();
        public Collection<Title> Titles { get; } = new Collection<Title>();

        public Chart()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
        }

        public void BeginInit() { }
        public void EndInit() => Invalidate();
        // The axes take their ranges from the points at each paint.
        public void ResetAutoValues() => Invalidate();

        /// <summary>
        /// Legends, axis titles, grid lines, tick marks, point labels and tooltips are stored but
        /// never painted, and every series is drawn into one plot whatever its ChartArea, unlike
        /// the library's chart.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            int top = 4;
            foreach (var title in Titles.Where(t => !string.IsNullOrEmpty(t.Text)))
            {
                var font = title.Font ?? Font;
                g.DrawString(title.Text, font, Brushes.Black, new RectangleF(0, top, Width, font.Height + 4), new StringFormat { Alignment = StringAlignment.Center });
                top += font.Height + 4;
            }
            var plot = new Rectangle(40, top + 4, Math.Max(1, Width - 50), Math.Max(1, Height - top - 40));
            if (Series.Count == 0 || Series[0].Points.Count == 0)
                return;
            var colours = new[] { Color.SteelBlue, Color.SeaGreen, Color.Goldenrod, Color.IndianRed, Color.MediumPurple, Color.Gray };
            if (Series[0].ChartType == SeriesChartType.Pie)
            {
                double total = Series[0].Points.Sum(p => Math.Max(0, p.YValues[0]));
                float angle = -90, side = Math.Min(plot.Width, plot.Height);
                var circle = new RectangleF(plot.X + (plot.Width - side) / 2, plot.Y, side, side);
                for (int i = 0; i < Series[0].Points.Count && total > 0; i++)
                {
                    float sweep = (float)(360 * Math.Max(0, Series[0].Points[i].YValues[0]) / total);
                    using (var brush = new SolidBrush(colours[i % colours.Length]))
                        g.FillPie(brush, circle.X, circle.Y, circle.Width, circle.Height, angle, sweep);
                    angle += sweep;
                }
                return;
            }
            var all = Series.SelectMany(s => s.Points).ToList();
            double minX = all.Min(p => p.XValue) - 0.5, maxX = all.Max(p => p.XValue) + 0.5;
            double maxY = Math.Max(Series.Any(s => s.ChartType == SeriesChartType.StackedColumn)
                ? all.GroupBy(p => p.XValue).Max(x => x.Sum(p => Math.Max(0, p.YValues[0])))
                : all.Max(p => p.YValues[0]), double.Epsilon);
            Func<double, float> x = v => plot.X + (float)((v - minX) / (maxX - minX) * plot.Width);
            Func<double, float> y = v => plot.Bottom - (float)(v / maxY * plot.Height);
            g.DrawLine(Pens.Black, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            g.DrawLine(Pens.Black, plot.Left, plot.Top, plot.Left, plot.Bottom);
            g.DrawString(maxY.ToString("G4"), Font, Brushes.Black, 0, plot.Top);
            var stacked = new Dictionary<double, double>();
            for (int s = 0; s < Series.Count; s++)
                using (var brush = new SolidBrush(colours[s % colours.Length]))
                    foreach (var p in Series[s].Points)
                    {
                        float width = (x(1) - x(0)) * 0.8f;
                        if (Series[s].ChartType == SeriesChartType.Point)
                            g.FillEllipse(brush, x(p.XValue) - 3, y(p.YValues[0]) - 3, 6, 6);
                        else
                        {
                            stacked.TryGetValue(p.XValue, out double below);
                            if (Series[s].ChartType == SeriesChartType.StackedColumn)
                                stacked[p.XValue] = below + p.YValues[0];
                            else
                                below = 0;
                            float high = y(below + p.YValues[0]);
                            g.FillRectangle(brush, x(p.XValue) - width / 2, high, width, y(below) - high);
                        }
                    }
            // Only the X axis custom labels of the first chart area are drawn; the library also
            // draws Y axis custom labels.
            if (ChartAreas.Count > 0)
                foreach (var label in ChartAreas[0].AxisX.CustomLabels.Where(l => !string.IsNullOrEmpty(l.Text)))
                    g.DrawString(label.Text, Font, Brushes.Black, new RectangleF(x(label.FromPosition), plot.Bottom + 2, x(label.ToPosition) - x(label.FromPosition), 30),
                        new StringFormat { Alignment = StringAlignment.Center });
        }
    }

    public class ChartArea
    {
        public ChartArea() { }
        public ChartArea(string name) { Name = name; }
        public string Name { get; set; }
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class Axis
    {
        public string Title { get; set; } = "";
        public CustomLabelsCollection CustomLabels { get; } = new CustomLabelsCollection();
        public Grid MajorGrid { get; } = new Grid();
        public TickMark MajorTickMark { get; } = new TickMark();
        public LabelAutoFitStyles LabelAutoFitStyle { get; set; }
    }

    public class CustomLabelsCollection : Collection<CustomLabel> { }

    public class Grid
    {
        public bool Enabled { get; set; } = true;
        public double Interval { get; set; }
        public double IntervalOffset { get; set; }
        public Color LineColor { get; set; } = Color.Black;
        public ChartDashStyle LineDashStyle { get; set; } = ChartDashStyle.Solid;
    }

    public class TickMark : Grid { }

    public class CustomLabel
    {
        public CustomLabel() { }
        public CustomLabel(double fromPosition, double toPosition, string text, int rowIndex, LabelMarkStyle markStyle)
        {
            (FromPosition, ToPosition, Text, RowIndex, LabelMark) = (fromPosition, toPosition, text, rowIndex, markStyle);
        }
        public double FromPosition { get; set; }
        public double ToPosition { get; set; }
        public string Text { get; set; } = "";
        public int RowIndex { get; set; }
        public LabelMarkStyle LabelMark { get; set; }
        public GridTickTypes GridTicks { get; set; }
    }

    public class Series
    {
        public string Name { get; set; }
        public string ChartArea { get; set; }
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;
        public DataPointCollection Points { get; } = new DataPointCollection();
        public string LegendText { get; set; } = "";
        public string ToolTip { get; set; } = "";
    }

    public class DataPointCollection : Collection<DataPoint> { }

    public class DataPoint
    {
        public DataPoint() : this(0, 0) { }
        public DataPoint(double xValue, double yValue) { XValue = xValue; YValues = new[] { yValue }; }
        public double XValue { get; set; }
        public double[] YValues { get; set; }
        public string LegendText { get; set; } = "";
        public string Label { get; set; } = "";
    }

    public class Legend
    {
        public string Name { get; set; }
    }

    public class Title
    {
        public string Name { get; set; }
        public string Text { get; set; } = "";
        public Font Font { get; set; }
    }
}
