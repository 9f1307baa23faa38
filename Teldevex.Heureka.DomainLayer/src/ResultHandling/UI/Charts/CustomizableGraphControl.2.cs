/*
 * A Windows Forms control where the user picks an x-axis class and a y-axis quantity from two
 * combo boxes, then sees the distribution as a column chart, a pie chart or a stacked species
 * chart. Selection changes, menu clicks, the checkbox, visibility changes and property setters all
 * lead to loadGraph. loadGraph checks its preconditions under a lock, runs
 * CustomizableGraphCalculator asynchronously, and then fills the chart through
 * loadClassesIntoGraph or loadVolumeSpeciesIntoGraph. A request that arrives while a calculation
 * is running sets _refresh and cancels the token, so the calculation restarts with the current
 * selections. Settings are stored as a semicolon-separated string, and the constructor reads it
 * back before the combo boxes are bound.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Forest;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.Stand.StandHandling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using static Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts.CustomizableGraphCalculator;
using System.Threading;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts
{
    public class CustomizableGraphControl : UserControl
    {

        /// <summary>
        /// Static and shared by every instance as the x combo box data source; its order matters
        /// because serialized indices and ClassNameForIndex address items by position.
        /// </summary>
        private static readonly BindingList<XAxisClassTemplate> XClasses = new BindingList<XAxisClassTemplate>
                                                                               {new AgeClass(), new StandAgeClass(), new DomainClass(), new SIClass(), new SpeciesClass(), new MaturityClass(), new BonitetClass(), new MaturitySKSClass()
                                                                                    , new LandUseClass()
                                                                                    , new ManagementClass()};
        /// <summary>
        /// Index 0 is VolumeClass, the item the x handler forces when SpeciesClass is chosen.
        /// </summary>
        private static readonly BindingList<YAxisClassTemplate> YClasses = new BindingList<YAxisClassTemplate> { new VolumeClass(), new AreaClass(), new MeanVolumeClass(), new VolumeSpeciesClass() };

        private InitialState _initialState;

        private bool _enabled;
        /// <summary>
        /// Set when loadGraph is skipped because the control is hidden and CalculateWhenVisible is
        /// on; OnVisibleChanged consumes it.
        /// </summary>
        private bool _refreshOnNextVisible;
        /// <summary>
        /// Updated from the global mouse-move event and used only to decide whether the
        /// productive-area checkbox is shown.
        /// </summary>
        private bool _mouseHoveringChart;

        /// <summary>
        /// Combo box indices read from serialization data; they are applied only after the data
        /// sources are bound.
        /// </summary>
        private int _initialX;
        private int _initialY;

        private readonly bool _excelInstalled;
        /// <summary>
        /// Holds a SeriesChartType value as an int, so the serialized third field is the raw enum
        /// number; starts as a column chart.
        /// </summary>
        private int _chartType = ColumnChartType;
        /// <summary>
        /// Passed to the calculator on every pass; reset to the new class's defaults whenever the x
        /// selection changes, and replaced by SetClassDefinition.
        /// </summary>
        private ClassWidthSettings _classSettings;

        private const int PieChartType = (int)SeriesChartType.Pie;
        private const int ColumnChartType = (int)SeriesChartType.Column;

        /// <summary>
        /// True while a calculation is running; loadGraph then turns new requests into a refresh
        /// instead of starting a second calculation.
        /// </summary>
        private bool _updatingGraph;
        private bool _refresh;
        /// <summary>
        /// Replaced at the start of every calculation pass, so Cancel in loadGraph only affects the
        /// pass currently awaited.
        /// </summary>
        private CancellationTokenSource _cancelToken;

        private IContainer components;
        private Chart chart1;
        private Panel panel1;
        private Label _yAxisLabel;
        private Label _xAxisLabel;
        private ComboBox _yAxisComboBox;
        private ComboBox _xAxisComboBox;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem _openInExcelToolStripMenuItem;
        private ToolStripMenuItem _chartTypeToolStripMenuItem;
        private ToolStripMenuItem columnsToolStripMenuItem;
        private ToolStripMenuItem pieChartToolStripMenuItem;
        private PictureBox pictureBox1;
        private CheckBox _onlyProductiveCheckbox;
        
        /// <summary>
        /// Serialization data is read before binding so that _initialX, _initialY and the
        /// chart-type menu check marks are known when the combo boxes get their data sources.
        /// </summary>
        public CustomizableGraphControl(InitialState state, string serializationData = null)
        {
            MouseMoveHandler.OnMouseMoved += onMouseMoved;
            InitializeComponent();
            _initialState = state;
            _cancelToken = new CancellationTokenSource();
            if (serializationData != null)
                loadFromSerializationData(serializationData);
            updateChartTypeCheckStatus();
            _xAxisComboBox.DataSource = XClasses;
            // Binding selects the first item; resetting to -1 before assigning the stored index
            // makes SelectedIndexChanged fire even when the stored index is 0.
            _xAxisComboBox.SelectedIndex = -1;
            _yAxisComboBox.DataSource = YClasses;
            _yAxisComboBox.SelectedIndex = -1;
            // A stored index outside the list throws, and the fallback leaves nothing selected,
            // which makes loadGraph return without drawing.
            try { _xAxisComboBox.SelectedIndex = _initialX; }
            catch (Exception) { _xAxisComboBox.SelectedIndex = -1; }
            try { _yAxisComboBox.SelectedIndex = _initialY; }
            catch (Exception) { _yAxisComboBox.SelectedIndex = -1; }
            // Hide a menu option if Excel is not installed
            Type officeType = Type.GetTypeFromProgID("Excel.Application");
            if (officeType == null)
                _openInExcelToolStripMenuItem.Visible = false;
            // Kept for contextMenuStrip1_Opening, which re-enables or disables the Excel item
            // every time the menu opens.
            _excelInstalled = officeType != null;
            SizeChanged += OnSizeChanged;
            VisibleChanged += OnVisibleChanged;
            // MouseMoveHandler.OnMouseMoved is static, so this unsubscription on dispose is what
            // stops a disposed control from still receiving mouse events.
            Disposed += onDispose;
        }

        /// <summary>
        /// Hides Control.Enabled; a false value also hides the control and makes loadGraph return
        /// early, and it is serialized as the fourth field.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                Visible = value;
            }
        }

        /// <summary>
        /// Assigning a new state recalculates at once, or defers it if the control is busy or
        /// hidden.
        /// </summary>
        public InitialState InitialState
        {
            get
            {
                return _initialState;
            }
            set
            {
                _initialState = value;
                loadGraph();
            }
        }

        public string XAxisLabel { get { return getAxisLabel(_xAxisComboBox); } }

        public string YAxisLabel { get { return getAxisLabel(_yAxisComboBox); } }
        /// <summary>
        /// Composed as the x class name with its distribution suffix, followed by the y label in
        /// parentheses.
        /// </summary>
        public string Title 
        {
            get
            {
                if (_xAxisComboBox.SelectedItem == null || _yAxisComboBox.SelectedItem == null)
                    return "<Graph axis not set>";
                return classNameForAxis((IAxisTemplate)_xAxisComboBox.SelectedItem) + " (" + YAxisLabel + ')';
            }           
        }

        public static string ClassNameForIndex(int i)
        {
            return classNameForAxis(XClasses[i]);
        }

        public void RefreshGraph()
        {
            loadGraph();
        }

        /// <summary>
        /// Format is x index; y index; chart type number; enabled flag. For example, x index 2 with
        /// y index 0, enabled, gives "2;0;" + the column type number + ";1".
        /// </summary>
        public string GetSerializationData()
        {
            return string.Join(";", _xAxisComboBox.SelectedIndex, _yAxisComboBox.SelectedIndex, _chartType, _enabled?1:0);
        }

        /// <summary>
        /// Requires an x item to be selected; the settings are stored and the graph reloaded only
        /// when that class allows custom class widths, and otherwise they are dropped.
        /// </summary>
        public void SetClassDefinition(ClassWidthSettings settings)
        {
            if (((XAxisClassTemplate)_xAxisComboBox.SelectedItem).CustomizableClassWidth)
            {
                _classSettings = settings;
                loadGraph();
            }
        }

        /// <summary>
        /// The setter shows or hides the loader image and re-evaluates checkbox visibility, so
        /// every change of busy state updates the UI.
        /// </summary>
        public bool UpdatingGraph
        {
            get
            {
                return _updatingGraph;
            }
            set
            {
                _updatingGraph = value;
                updateControlVisibility();
            }
        }

        /// <summary>
        /// append 's' at end to make it easy for user to make plural version of selected axis class 
        /// also, skip it if classname already ends with 's' or 'x'
        /// </summary>
        private static string classNameForAxis(IAxisTemplate c)
        {
            string ret = string.Empty;

            string unit = null;
            if(c != null)
            {
                ret = c.Name;
                // The two maturity classes get their unit, RT or SKS, appended in parentheses
                // after the distribution suffix.
                if (c is MaturityClass)
                    unit = "RT";
                else if (c is MaturitySKSClass)
                    unit = "SKS";
            
                if (Resources.CustomizableGraphControl_Distribution.Contains("ö") &&                
                    !ret.EndsWith("s") && !ret.EndsWith("x")) // Svenska  , fransk:a
                    ret = ret + 's';
           
                // Guards against an item whose Name is null; the suffix is appended only to a
                // non-null name.
                if(ret != null)
                    ret = ret + Resources.CustomizableGraphControl_Distribution;

                if (!string.IsNullOrEmpty(unit))
                    ret = ret + string.Format(" ({0})",unit);
            }
            return ret;
        }

        /// <summary>
        /// Fields are positional and optional: "3;1" sets only the x and y indices and keeps the
        /// default chart type and enabled flag. A non-numeric field throws FormatException out of
        /// the constructor.
        /// </summary>
        private void loadFromSerializationData(string serializationData)
        {
            var data = serializationData.Split(';');
            if (data.Length > 3)
                Enabled = int.Parse(data[3]) == 1;
            if (data.Length > 0)
                _initialX = int.Parse(data[0]);
            if (data.Length > 1)
                _initialY = int.Parse(data[1]);
            if (data.Length > 2)
                _chartType = int.Parse(data[2]);
        }

        private void updateControlVisibility()
        {
            pictureBox1.Visible = UpdatingGraph;
            updateProductiveCheckBoxVisibility();
        }

        private void updateProductiveCheckBoxVisibility()
        {
            // The checkbox is hidden while calculating. Otherwise it appears on hover, and a
            // checked box stays visible even without hover.
            _onlyProductiveCheckbox.Visible = !UpdatingGraph && (_mouseHoveringChart || _onlyProductiveCheckbox.Checked);
        }

        private void CustomizableGraphControl_Load(object sender, EventArgs e)
        {
            ComboBoxWidthHelper.FixWidth(_xAxisComboBox);
            ComboBoxWidthHelper.FixWidth(_yAxisComboBox);
            updateControlVisibility();
        }

        private void CustomizableGraphControl_Resize(object sender, EventArgs e)
        {
            // Keeps the loader image centred and pins the checkbox 20 pixels above the bottom edge
            // after every resize.
            pictureBox1.Location = new Point((Width - pictureBox1.Width) / 2, (Height - pictureBox1.Height) / 2);
            updateControlVisibility();
            _onlyProductiveCheckbox.Location = new Point(5, Height - 20);
        }

        /// <summary>
        /// async void, so an exception after the first await is not returned to any caller. The
        /// lock makes the precondition checks and the setting of UpdatingGraph one step for any
        /// code that locks on this same instance.
        /// </summary>
        private async void loadGraph()
        {
            var performanceSettings = AppSettingsManager.Settings<PerformanceSettings>();
            lock (this)
            {
                // With CalculateWhenVisible, a hidden control only records the request;
                // OnVisibleChanged runs it later.
                if (performanceSettings != null && performanceSettings.CalculateWhenVisible && !Visible)
                {
                    _refreshOnNextVisible = true;
                    return;
                }

                if (IsDisposed || chart1.IsDisposed) return;

                // A running calculation is cancelled and marked for refresh; its do-while loop or
                // the finally block then recalculates with the current selections.
                if (UpdatingGraph)
                {
                    _refresh = true;
                    _cancelToken.Cancel();
                    return;
                }

                if (!_enabled || _initialState == null || _initialState.AnalysisArea == null)
                    return;
                // Without an existing initial state, nothing is calculated when auto-generation is
                // explicitly turned off.
                if (!_initialState.InitialStateManager.InitialStateExists(false) && performanceSettings != null && !performanceSettings.AutoGenerateInitialState)
                    return;
                if (_xAxisComboBox.SelectedIndex == -1 || _yAxisComboBox.SelectedIndex == -1)
                    return;
                // Set inside the lock so that a second call arriving during the await sees the
                // control as busy.
                UpdatingGraph = true;
                _refresh = false;
            }



            try
            {
                // The previous series, legends and custom x labels are removed, including the
                // designer's placeholder series and the J and K labels.
                chart1.Series.Clear();
                chart1.Legends.Clear();
                chart1.ChartAreas[0].AxisX.CustomLabels.Clear();
                chart1.ChartAreas[0].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.IncreaseFont |
                               LabelAutoFitStyles.DecreaseFont |
                               LabelAutoFitStyles.LabelsAngleStep30 |
                               LabelAutoFitStyles.WordWrap;


                var calculator = new CustomizableGraphCalculator(_initialState);

                if (_yAxisComboBox.SelectedItem is VolumeSpeciesClass)
                {
                    AxisClass[][] axisClasses;
                    // Each pass creates a new token and calculator and reads the checkbox again.
                    // The loop repeats while a refresh was requested during the await and the y
                    // item is still VolumeSpeciesClass. If the y item changed kind, the loop ends,
                    // the next check returns, and the finally block reruns loadGraph, which then
                    // takes the other branch.
                    do
                    {
                        _refresh = false;
                        _cancelToken = new CancellationTokenSource();
                        calculator = new CustomizableGraphCalculator(_initialState);
                        calculator.OnlyProductiveArea = _onlyProductiveCheckbox.Checked;
                        axisClasses = await calculator.CalculateValuesForVolumeClass((XAxisClassTemplate)_xAxisComboBox.SelectedItem, (YAxisClassTemplate)_yAxisComboBox.SelectedItem, _classSettings, _cancelToken.Token);
                    }
                    while (_refresh && _yAxisComboBox.SelectedItem is VolumeSpeciesClass);

                    // The control may have been disposed during the await, or a refresh may still
                    // be pending; in either case the stale result is not drawn.
                    if (IsDisposed || chart1.IsDisposed || _refresh) return;
                    loadVolumeSpeciesIntoGraph(axisClasses);
                }
                else
                {
                    AxisClass[] axisClasses;
                    do
                    {
                        _refresh = false;
                        _cancelToken = new CancellationTokenSource();
                        calculator = new CustomizableGraphCalculator(_initialState);
                        calculator.OnlyProductiveArea = _onlyProductiveCheckbox.Checked;
                        axisClasses = await calculator.CalculateValues((XAxisClassTemplate) _xAxisComboBox.SelectedItem,
                            (YAxisClassTemplate) _yAxisComboBox.SelectedItem, _classSettings, _cancelToken.Token);
                    } while (_refresh && !(_yAxisComboBox.SelectedItem is VolumeSpeciesClass));

                    if (IsDisposed || chart1.IsDisposed || _refresh) return;
                    loadClassesIntoGraph(axisClasses);
                }

                if (_refresh)
                {
                    _refresh = false;
                    loadGraph();
                }
            }
            finally
            {
                // Cleared before the pending-refresh check so that the recursive loadGraph starts
                // a new calculation instead of just setting _refresh again.
                UpdatingGraph = false;                
                if (_refresh)
                {
                    _refresh = false;
                    loadGraph();
                }
            }
        }
        
        /// <summary>
        /// Points get x positions 0 to n-1. For columns, each custom label spans j-0.5 to j+0.5 so
        /// it sits centred under column j.
        /// </summary>
        private void loadClassesIntoGraph(AxisClass[] classes)
        {
            if (chart1.IsDisposed)
                return;
 
            Series series = new Series
            {
                ChartType = (SeriesChartType)_chartType
            };
            bool isPie = series.ChartType == SeriesChartType.Pie;
            int j = 0;
            foreach (AxisClass axisClass in classes)
            {
                double y = axisClass.Y;
                DataPoint point = new DataPoint(j, y);
                series.Points.Add(point);
                if (isPie)
                {
                    point.LegendText = axisClass.AxisLabel;
                    point.Label = string.Empty;
                }
                else
                    chart1.ChartAreas[0].AxisX.CustomLabels.Add(new CustomLabel(j-0.5,j+0.5,axisClass.AxisLabel,0,LabelMarkStyle.None)
                                                                  {
                                                                      GridTicks = GridTickTypes.TickMark
                                                                  });
                j++;
            }
            if (isPie)
            {
                var legend = new Legend();
                double totSum = series.Points.Sum(p => p.YValues[0]);
                foreach (DataPoint point in series.Points)
                {
                    // A slice is labelled only if it is positive and larger than 10 percent of the
                    // total. With a total of 200, a slice of 15 (7.5 percent) gets no label and a
                    // slice of 30 gets its value, unit and percentage. When every value is zero,
                    // the first test fails, so the division is never reached.
                    point.Label = point.YValues[0] > double.Epsilon && point.YValues[0] / totSum > 0.1
                        ? "#VALY{N0} " + ((YAxisClassTemplate)_yAxisComboBox.SelectedItem).Unit + '\n' + "(#PERCENT)"
                        : string.Empty;
                }
                series.ToolTip = "#LEGENDTEXT: #VALY{N2} " + ((YAxisClassTemplate)_yAxisComboBox.SelectedItem).Unit + " (#PERCENT)";
                chart1.Legends.Add(legend);
                series.LegendText = YAxisLabel;
            }
            else
            {
                series.ToolTip = "#VALY{N2} " + ((YAxisClassTemplate)_yAxisComboBox.SelectedItem).Unit;
                series.LegendText = YAxisLabel;
            }
            chart1.Series.Add(series);
            chart1.ChartAreas[0].AxisX.Title = XAxisLabel;
            chart1.ChartAreas[0].AxisX.MajorGrid.Interval = 1;
            chart1.ChartAreas[0].AxisY.Title = YAxisLabel;
            chart1.Titles[0].Text = Title;
            fixTitleSize();
            chart1.ResetAutoValues();
            // Cleared here as well as in loadGraph's finally block, so the loader image disappears
            // as soon as the chart is filled.
            UpdatingGraph = false;
        }

        /// <summary>
        /// Draws one stacked-column series per row and ignores _chartType. Row i is named from
        /// SpeciesCollectionBase&lt;double&gt;.KeysWithoutUnknown[i], so the outer array must
        /// follow that key order. Custom x labels are taken only from the first row, and every
        /// row's classes share the same positions.
        /// </summary>
        private void loadVolumeSpeciesIntoGraph(AxisClass[][] speciesClasses)
        {

            bool first = true;
            for (int i = 0; i < speciesClasses.Length; i++)
            {
                var classes = speciesClasses[i];
                Series series = new Series();
                int j = 0;
                foreach (AxisClass axisClass in classes)
                {
                    double y = axisClass.Y;
                    DataPoint point = new DataPoint(
                        j,
                        y);
                    series.Points.Add(point);
                    if(first)
                    chart1.ChartAreas[0].AxisX.CustomLabels.Add(new CustomLabel(j - 0.5, j + 0.5, axisClass.AxisLabel, 0,
                                                                                LabelMarkStyle.None)
                                                                    {
                                                                        GridTicks = GridTickTypes.TickMark
                                                                    });
                    j++;
                }
                series.LegendText = ResourceEnumConverter.ConvertToString((Enum)SpeciesCollectionBase<double>.KeysWithoutUnknown[i]);
                series.ChartType = SeriesChartType.StackedColumn;
                series.ToolTip = "#LEGENDTEXT: #VALY{N2} " + ((YAxisClassTemplate)_yAxisComboBox.SelectedItem).Unit;
                chart1.Series.Add(series);
                first = false;
            }
            chart1.ChartAreas[0].AxisX.Title = XAxisLabel;
            chart1.ChartAreas[0].AxisX.MajorGrid.Interval = 1;
            chart1.ChartAreas[0].AxisY.Title = YAxisLabel;
            chart1.Titles[0].Text = Title;
            fixTitleSize();
            chart1.ResetAutoValues();
        }

        private void OnSizeChanged(object sender, EventArgs eventArgs)
        {
            fixTitleSize();
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // Runs a calculation that was deferred while the control was hidden.
            if (Visible && _refreshOnNextVisible)
            {
                _refreshOnNextVisible = false;
                loadGraph();
            }
        }

        private string getAxisLabel(ComboBox combo)
        {
            // Requires a selected item; returns "label, unit", or just the label when the unit is
            // blank or whitespace.
            string label = ((IAxisTemplate)combo.SelectedItem).AxisLabel;
            string unit = ((IAxisTemplate)combo.SelectedItem).Unit;
            if (string.IsNullOrWhiteSpace(unit))
                return label;
            else
                return string.Format("{0}, {1}", label, unit);
        }

        private void fixTitleSize()
        {
            // The font size follows chart width: a width of 270 gives 10 before HMath.MinMax
            // applies the limits of 3 and 13.
            chart1.Titles[0].Font = new Font(FontFamily.GenericSansSerif, HMath.MinMax(3f, (float)(chart1.Width / 27.0), 13f));
        }

        private void updateChartTypeCheckStatus()
        {
            columnsToolStripMenuItem.Checked = _chartType == ColumnChartType;
            pieChartToolStripMenuItem.Checked = _chartType == PieChartType;
        }

        private void onDispose(object sender, EventArgs e)
        {
            MouseMoveHandler.OnMouseMoved -= onMouseMoved;
        }

        private void _xAxisComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var item = _xAxisComboBox.SelectedItem as XAxisClassTemplate;
            if (item != null)
            {
                // Class settings return to the new x class's defaults on every x change, so a
                // custom width chosen for one class never carries over to another.
                _classSettings.MinValue = item.DefaultMinValue;
                _classSettings.ClassWidth = item.DefaultClassWidth;
                _classSettings.NumClasses = item.DefaultNumClasses;
            }
            // With SpeciesClass on x, the y box is locked to index 0. That change can fire the y
            // handler's loadGraph before the one below; the second call, made while the first is
            // busy, becomes a refresh.
            _yAxisComboBox.Enabled = !(item is SpeciesClass);
            if (item is SpeciesClass)
                _yAxisComboBox.SelectedIndex = 0;
            loadGraph();
        }

        private void _yAxisComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadGraph();
        }

        private void _openInExcelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExcelChartHandler.OpenGraphInExcel(chart1);
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            _openInExcelToolStripMenuItem.Enabled = _excelInstalled;
            // Switching chart type is disabled for the species view, since
            // loadVolumeSpeciesIntoGraph always draws stacked columns.
            _chartTypeToolStripMenuItem.Enabled = !(_yAxisComboBox.SelectedItem is VolumeSpeciesClass);
        }

        private void columnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The check marks are updated before reloading, and the new type is kept in _chartType
            // for the next GetSerializationData.
            _chartType = ColumnChartType;
            updateChartTypeCheckStatus();
            loadGraph();
        }

        private void pieChartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _chartType = PieChartType;
            updateChartTypeCheckStatus();
            loadGraph();
        }

        private void _onlyProductiveCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // A change during a calculation starts nothing new; the checkbox is hidden then
            // anyway, and the next pass reads its current state.
            if (!UpdatingGraph)
                loadGraph();
        }

        private void onMouseMoved(object sender, EventArgs e)
        {
            // The global event carries no position, so the screen cursor is converted to client
            // coordinates and tested against the control's bounds.
            var pos = this.PointToClient(Cursor.Position);
            _mouseHoveringChart = pos.X >= 0 && pos.X < Width && pos.Y >= 0 && pos.Y < Height;
            updateProductiveCheckBoxVisibility();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the context menu.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout with texts and sizes from the resource file. Controls added first sit in
        /// front, so the checkbox and loader image appear above the chart.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ChartArea chartArea1 = new ChartArea();
            CustomLabel customLabel1 = new CustomLabel();
            CustomLabel customLabel2 = new CustomLabel();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomizableGraphControl));
            Series series1 = new Series();
            Title title1 = new Title();
            chart1 = new Chart();
            contextMenuStrip1 = new ContextMenuStrip(components);
            _chartTypeToolStripMenuItem = new ToolStripMenuItem();
            columnsToolStripMenuItem = new ToolStripMenuItem();
            pieChartToolStripMenuItem = new ToolStripMenuItem();
            _openInExcelToolStripMenuItem = new ToolStripMenuItem();
            panel1 = new Panel();
            _yAxisComboBox = new ComboBox();
            _xAxisComboBox = new ComboBox();
            _yAxisLabel = new Label();
            _xAxisLabel = new Label();
            pictureBox1 = new PictureBox();
            _onlyProductiveCheckbox = new CheckBox();
            ((ISupportInitialize)chart1).BeginInit();
            contextMenuStrip1.SuspendLayout();
            panel1.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // chart1
            // 
            customLabel1.Text = "J";
            customLabel2.Text = "K";
            chartArea1.AxisX.CustomLabels.Add(customLabel1);
            chartArea1.AxisX.CustomLabels.Add(customLabel2);
            chartArea1.AxisX.MajorGrid.LineColor = Color.Gainsboro;
            chartArea1.AxisX.Title = "X";
            chartArea1.AxisY.MajorGrid.LineColor = Color.Gainsboro;
            chartArea1.AxisY.Title = "Y";
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            chart1.ContextMenuStrip = contextMenuStrip1;
            resources.ApplyResources(chart1, "chart1");
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Name = "Series1";
            chart1.Series.Add(series1);
            title1.Name = "Title1";
            chart1.Titles.Add(title1);
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { _chartTypeToolStripMenuItem, _openInExcelToolStripMenuItem });
            contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            // 
            // _chartTypeToolStripMenuItem
            // 
            _chartTypeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { columnsToolStripMenuItem, pieChartToolStripMenuItem });
            _chartTypeToolStripMenuItem.Name = "_chartTypeToolStripMenuItem";
            resources.ApplyResources(_chartTypeToolStripMenuItem, "_chartTypeToolStripMenuItem");
            // 
            // columnsToolStripMenuItem
            // 
            columnsToolStripMenuItem.Name = "columnsToolStripMenuItem";
            resources.ApplyResources(columnsToolStripMenuItem, "columnsToolStripMenuItem");
            columnsToolStripMenuItem.Click += columnsToolStripMenuItem_Click;
            // 
            // pieChartToolStripMenuItem
            // 
            pieChartToolStripMenuItem.Name = "pieChartToolStripMenuItem";
            resources.ApplyResources(pieChartToolStripMenuItem, "pieChartToolStripMenuItem");
            pieChartToolStripMenuItem.Click += pieChartToolStripMenuItem_Click;
            // 
            // _openInExcelToolStripMenuItem
            // 
            _openInExcelToolStripMenuItem.Name = "_openInExcelToolStripMenuItem";
            resources.ApplyResources(_openInExcelToolStripMenuItem, "_openInExcelToolStripMenuItem");
            _openInExcelToolStripMenuItem.Click += _openInExcelToolStripMenuItem_Click;
            // 
            // panel1
            // 
            panel1.BackColor = SystemColors.Control;
            panel1.Controls.Add(_yAxisComboBox);
            panel1.Controls.Add(_xAxisComboBox);
            panel1.Controls.Add(_yAxisLabel);
            panel1.Controls.Add(_xAxisLabel);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // _yAxisComboBox
            // 
            _yAxisComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(_yAxisComboBox, "_yAxisComboBox");
            _yAxisComboBox.FormattingEnabled = true;
            _yAxisComboBox.Name = "_yAxisComboBox";
            _yAxisComboBox.SelectedIndexChanged += _yAxisComboBox_SelectedIndexChanged;
            // 
            // _xAxisComboBox
            // 
            _xAxisComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(_xAxisComboBox, "_xAxisComboBox");
            _xAxisComboBox.FormattingEnabled = true;
            _xAxisComboBox.Name = "_xAxisComboBox";
            _xAxisComboBox.SelectedIndexChanged += _xAxisComboBox_SelectedIndexChanged;
            // 
            // _yAxisLabel
            // 
            resources.ApplyResources(_yAxisLabel, "_yAxisLabel");
            _yAxisLabel.Name = "_yAxisLabel";
            // 
            // _xAxisLabel
            // 
            resources.ApplyResources(_xAxisLabel, "_xAxisLabel");
            _xAxisLabel.Name = "_xAxisLabel";
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = Color.White;
            pictureBox1.Image = Resources.loader;
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // _onlyProductiveCheckbox
            // 
            resources.ApplyResources(_onlyProductiveCheckbox, "_onlyProductiveCheckbox");
            _onlyProductiveCheckbox.BackColor = Color.White;
            _onlyProductiveCheckbox.Name = "_onlyProductiveCheckbox";
            _onlyProductiveCheckbox.UseVisualStyleBackColor = false;
            _onlyProductiveCheckbox.CheckedChanged += _onlyProductiveCheckbox_CheckedChanged;
            // 
            // CustomizableGraphControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_onlyProductiveCheckbox);
            Controls.Add(pictureBox1);
            Controls.Add(chart1);
            Controls.Add(panel1);
            Name = "CustomizableGraphControl";
            Load += CustomizableGraphControl_Load;
            Resize += CustomizableGraphControl_Resize;
            ((ISupportInitialize)chart1).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
