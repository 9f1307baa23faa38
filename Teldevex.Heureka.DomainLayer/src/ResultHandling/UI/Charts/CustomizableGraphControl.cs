/*
 * Draws a chart of how an initial forest state splits into classes, with the X class and the Y
 * measure picked from two combo boxes whose lists are static templates. Each selection change,
 * menu choice, checkbox toggle, state change or deferred visibility change runs loadGraph, which
 * builds a CustomizableGraphCalculator, awaits its values and turns them into chart series. Only
 * one calculation runs at a time: a request during a run cancels the token and sets _refresh, and
 * the running pass then repeats its calculation. Settings round-trip through a semicolon string
 * read in the constructor and written by GetSerializationData.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts
{
    public class CustomizableGraphControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// State being charted; replacing it through the InitialState property redraws the chart.
        /// </summary>
        InitialState _initialState;

        /// <summary>
        /// Backs the Enabled property, which also sets Visible; loadGraph draws nothing while it is
        /// false.
        /// </summary>
        bool _enabled;
        /// <summary>
        /// Set when loadGraph is skipped because the control is hidden and CalculateWhenVisible is
        /// on; OnVisibleChanged uses it to run the deferred load once.
        /// </summary>
        bool _refreshOnNextVisible;

        /// <summary>
        /// True while the cursor is inside the control's client bounds; it keeps the
        /// productive-area checkbox visible.
        /// </summary>
        bool _mouseHoveringChart;

        /// <summary>
        /// Combo indexes restored from serialization data; the constructor applies them after
        /// binding the lists, and they default to 0.
        /// </summary>
        int _initialX, _initialY;
        readonly bool _excelInstalled;
        /// <summary>
        /// A SeriesChartType stored as an int, so it can be serialized and compared with
        /// PieChartType and ColumnChartType.
        /// </summary>
        int _chartType = ColumnChartType;

        /// <summary>
        /// Class limits passed to the calculator; X-axis changes reset them to the template
        /// defaults and SetClassDefinition replaces them.
        /// </summary>
        ClassWidthSettings _classSettings;

        /// <summary>
        /// Shared by every instance. Saved settings store positions in this list, so inserting or
        /// reordering entries changes what existing saved strings select.
        /// </summary>
        private static readonly BindingList<XAxisClassTemplate> XClasses =
            new BindingList<XAxisClassTemplate>
            {
                new CustomizableGraphCalculator.AgeClass(),
                new CustomizableGraphCalculator.StandAgeClass(),
                new CustomizableGraphCalculator.DomainClass(),
                new CustomizableGraphCalculator.SIClass(),
                new CustomizableGraphCalculator.SpeciesClass(),
                new CustomizableGraphCalculator.MaturityClass(),
                new CustomizableGraphCalculator.BonitetClass(),
                new CustomizableGraphCalculator.MaturitySKSClass(),
                new CustomizableGraphCalculator.LandUseClass(),
                new CustomizableGraphCalculator.ManagementClass()
            };

        /// <summary>
        /// Same index persistence as XClasses; index 0 is forced when the X axis is the species
        /// class.
        /// </summary>
        private static readonly BindingList<YAxisClassTemplate> YClasses =
            new BindingList<YAxisClassTemplate>
            {
                new CustomizableGraphCalculator.VolumeClass(),
                new CustomizableGraphCalculator.AreaClass(),
                new CustomizableGraphCalculator.MeanVolumeClass(),
                new CustomizableGraphCalculator.VolumeSpeciesClass()
            };

        /// <summary>
        /// serializationData has the form "x;y;chartType;enabled". When it is null, both axes start
        /// at index 0 with the chart type and enabled flag left at their defaults.
        /// </summary>
        public CustomizableGraphControl(InitialState state, string serializationData = null)
        {
            // The handler is subscribed to a static event, so onDispose must unsubscribe it or the
            // control stays referenced after disposal.
            MouseMoveHandler.OnMouseMoved += onMouseMoved;

            InitializeComponent();

            _initialState = state;
            _cancelToken = new CancellationTokenSource();

            if (serializationData != null)
                loadFromSerializationData(serializationData);

            // Must come after loadFromSerializationData so the menu checkmarks match the restored
            // chart type.
            updateChartTypeCheckStatus();

            _xAxisComboBox.DataSource = XClasses;
            // Clearing the selection right after binding means the saved index set next always
            // raises a selection change.
            _xAxisComboBox.SelectedIndex = -1;
            _yAxisComboBox.DataSource = YClasses;
            _yAxisComboBox.SelectedIndex = -1;

            try
            {
                // Raises _xAxisComboBox_SelectedIndexChanged, which resets the class settings and
                // calls loadGraph.
                _xAxisComboBox.SelectedIndex = _initialX;
            }
            catch (Exception)
            {
                // An index beyond the list throws, and the combo is left without a selection,
                // which loadGraph treats as nothing to draw.
                _xAxisComboBox.SelectedIndex = -1;
            }
            try
            {
                // Applied after the X axis, so a saved Y index overrides the index 0 that a
                // species X axis forces.
                _yAxisComboBox.SelectedIndex = _initialY;
            }
            catch (Exception)
            {
                _yAxisComboBox.SelectedIndex = -1;
            }

            // Returns null when no COM class is registered under this ProgID, which hides the
            // Excel menu entry and keeps it disabled when the menu opens. Mono has no COM
            // activation and throws instead: no Excel there either.
            Type appType;
            try { appType = Type.GetTypeFromProgID("Excel.Application"); }
            catch (NotImplementedException) { appType = null; }
            if (appType == null)
                this._openInExcelToolStripMenuItem.Visible = false;
            _excelInstalled = appType != null;

            SizeChanged += OnSizeChanged;
            VisibleChanged += OnVisibleChanged;
            this.Disposed += onDispose;
        }

        #region Public interface

        /// <summary>
        /// Besides storing the flag, sets Visible, so a disabled graph is hidden.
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

        public InitialState InitialState
        {
            get { return _initialState; }
            // Assigning a state triggers a full reload, which may be deferred when the control is
            // hidden.
            set
            {
                _initialState = value;

                loadGraph();
            }
        }

        /// <summary>The class template of the X axis, or null when none is chosen.</summary>
        public XAxisClassTemplate XAxisClass => _xAxisComboBox.SelectedItem as XAxisClassTemplate;

        public string XAxisLabel
        {
            get
            {
                // Needs a selected Y item as well, because getAxisLabel dereferences the selection
                // without a null check.
                return getAxisLabel(_xAxisComboBox);
            }
        }
        public string YAxisLabel
        {
            get
            {
                return getAxisLabel(_yAxisComboBox);
            }
        }
        /// <summary>
        /// Built as the X class name plus the Y label in parentheses, for example the distribution
        /// name followed by " (label, unit)".
        /// </summary>
        public string Title
        {
            get
            {
                if (_xAxisComboBox.SelectedItem == null || _yAxisComboBox.SelectedItem == null)
                    return "<Graph axis not set>";
                return classNameForAxis((IAxisTemplate)_xAxisComboBox.SelectedItem) + " (" + YAxisLabel + ")";
            }
        }

        /// <summary>
        /// Throws for an index outside XClasses; callers pass indexes from saved settings or from
        /// the X combo.
        /// </summary>
        public static string ClassNameForIndex(int i)
        {
            return classNameForAxis(XClasses[i]);
        }

        #endregion

        #region Helpers

        /// <summary>  
        /// Returns the Name (label) of an axis template and makes it grammatically correct  
        /// </summary>  
        /// <param name="c">The axis template</param>  
        /// <returns>String afters correction</returns>  
        private static string classNameForAxis(IAxisTemplate c)
        {
            string str = string.Empty;
            string specificStr = null;

            if (c != null)
            {
                str = c.Name;

                if (c is CustomizableGraphCalculator.MaturityClass)
                    specificStr = "RT";
                else if (c is CustomizableGraphCalculator.MaturitySKSClass)
                    specificStr = "SKS";

                // When the localized Distribution suffix contains "ö", an "s" is appended to names
                // not already ending in "s" or "x" before the suffix is added.
                if (Teldevex.Heureka.DomainLayer.Properties.Resources.CustomizableGraphControl_Distribution.Contains("ö") && !str.EndsWith("s") && !str.EndsWith("x"))
                    str += "s";

                if (str != null)
                    str += Teldevex.Heureka.DomainLayer.Properties.Resources.CustomizableGraphControl_Distribution;

                // Only the two maturity classes get a parenthesized tag, which keeps them apart
                // from each other in titles.
                if (!string.IsNullOrEmpty(specificStr))
                    str += string.Format(" ({0})", specificStr);
            }

            return str;
        }

        /// <summary>
        /// Parses the fields by position, so a shorter string keeps the defaults for the missing
        /// fields. int.Parse throws on any non-numeric field. For "3;1", X index 3 and Y index 1
        /// are set while the chart type and enabled flag stay unchanged.
        /// </summary>
        private void loadFromSerializationData(string serializationData)
        {
            string[] values = serializationData.Split(';');

            if (values.Length > 3)
                Enabled = int.Parse(values[3]) == 1;

            if (values.Length > 0)
                _initialX = int.Parse(values[0]);
            if (values.Length > 1)
                _initialY = int.Parse(values[1]);
            if (values.Length > 2)
                _chartType = int.Parse(values[2]);
        }

        /// <summary>
        /// Inverse of loadFromSerializationData. An unselected combo is written as -1, which on
        /// load ends up as no selection.
        /// </summary>
        public string GetSerializationData()
        {
            return string.Join(";", _xAxisComboBox.SelectedIndex, _yAxisComboBox.SelectedIndex, _chartType, _enabled ? 1 : 0);
        }

        /// <summary>
        /// Requires a selected X item. Settings are ignored unless the current X template allows a
        /// custom class width.
        /// </summary>
        public void SetClassDefinition(ClassWidthSettings settings)
        {
            if (((XAxisClassTemplate)_xAxisComboBox.SelectedItem).CustomizableClassWidth)
            {
                _classSettings = settings;
                loadGraph();
            }
        }

        #endregion

        #region Chart handling

        public void RefreshGraph()
        {

            loadGraph();
        }

        bool _updatingGraph;

        /// <summary>
        /// Setting this also shows or hides the loading picture and the checkbox, so every run must
        /// reset it to false.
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

        private void updateControlVisibility()
        {
            pictureBox1.Visible = UpdatingGraph;
            updateProductiveCheckBoxVisibility();
        }

        private void updateProductiveCheckBoxVisibility()
        {
            // Hidden during a calculation; otherwise shown while the mouse is over the chart or
            // while it is checked, so an active filter stays visible.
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
            // Centres the loading picture and pins the checkbox 20 pixels above the bottom edge at
            // each resize.
            this.pictureBox1.Location = new Point((this.Width - this.pictureBox1.Width) / 2, (this.Height - pictureBox1.Height) / 2);

            updateControlVisibility();

            _onlyProductiveCheckbox.Location = new Point(5, this.Height - 20);
        }

        bool _refresh;
        CancellationTokenSource _cancelToken;

        /// <summary>
        /// Runs on the UI thread; the locked block decides whether to start a pass, and the rest
        /// awaits the calculator and then draws.
        /// </summary>
        private async void loadGraph()
        {
            var perfSettings = AppSettingsManager.Settings<PerformanceSettings>();

            lock (this)
            {
                // A hidden control only records the request, and OnVisibleChanged runs it later.
                if (perfSettings != null && perfSettings.CalculateWhenVisible && !this.Visible)
                {
                    _refreshOnNextVisible = true;
                    return;
                }

                if (this.IsDisposed || chart1.IsDisposed)
                    return;

                // Cancels the running calculation's token and flags _refresh, which the running
                // pass checks after its await before it recalculates with the current selections.
                if (UpdatingGraph)
                {
                    _refresh = true;
                    _cancelToken.Cancel();
                    return;
                }

                if (!_enabled || _initialState == null || _initialState.AnalysisArea == null) return;

                // With no generated initial state and auto-generation off, nothing is drawn.
                if (!_initialState.InitialStateManager.InitialStateExists(false) && perfSettings != null && !perfSettings.AutoGenerateInitialState)
                    return;

                if (_xAxisComboBox.SelectedIndex == -1 || _yAxisComboBox.SelectedIndex == -1)
                    return;

                // Claimed inside the lock so a second call cannot start a parallel pass.
                UpdatingGraph = true;
                _refresh = false;
            }

            try
            {
                // Removes the designer placeholder series and labels as well as the previous
                // result.
                chart1.Series.Clear();
                chart1.Legends.Clear();
                chart1.ChartAreas[0].AxisX.CustomLabels.Clear();
                chart1.ChartAreas[0].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.IncreaseFont | LabelAutoFitStyles.DecreaseFont | LabelAutoFitStyles.LabelsAngleStep30 | LabelAutoFitStyles.WordWrap;

                CustomizableGraphCalculator calculator = new CustomizableGraphCalculator(_initialState);

                if (_yAxisComboBox.SelectedItem is CustomizableGraphCalculator.VolumeSpeciesClass)
                {
                    AxisClass[][] calculateResult;

                    do
                    {
                        _refresh = false;
                        // Each pass gets a fresh token, because a token cancelled by an earlier
                        // request cannot be reset.
                        _cancelToken = new CancellationTokenSource();

                        calculator = new CustomizableGraphCalculator(_initialState);
                        // Read on every pass, so a checkbox change picks up the new filter.
                        calculator.OnlyProductiveArea = _onlyProductiveCheckbox.Checked;
                        calculateResult = await calculator.CalculateValuesForVolumeClass((XAxisClassTemplate)_xAxisComboBox.SelectedItem, (YAxisClassTemplate)_yAxisComboBox.SelectedItem, _classSettings, _cancelToken.Token);
                    } while (_refresh && _yAxisComboBox.SelectedItem is CustomizableGraphCalculator.VolumeSpeciesClass);

                    // The control may have been disposed while the calculation was awaited;
                    // drawing on disposed controls must be avoided.
                    if (this.IsDisposed || chart1.IsDisposed || _refresh)
                        return;

                    loadVolumeSpeciesIntoGraph(calculateResult);
                }
                else
                {
                    AxisClass[] calculateResult;

                    do
                    {
                        _refresh = false;
                        _cancelToken = new CancellationTokenSource();

                        calculator = new CustomizableGraphCalculator(_initialState);
                        calculator.OnlyProductiveArea = _onlyProductiveCheckbox.Checked;
                        calculateResult = await calculator.CalculateValues((XAxisClassTemplate)_xAxisComboBox.SelectedItem, (YAxisClassTemplate)_yAxisComboBox.SelectedItem, _classSettings, _cancelToken.Token);
                    } while (_refresh && !(_yAxisComboBox.SelectedItem is CustomizableGraphCalculator.VolumeSpeciesClass));

                    if (this.IsDisposed || chart1.IsDisposed || _refresh)
                        return;

                    loadClassesIntoGraph(calculateResult);
                }

                if (_refresh)
                {
                    _refresh = false;
                    loadGraph();
                }
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, so the loading
                // picture never stays visible.
                UpdatingGraph = false;
                if (_refresh)
                {
                    _refresh = false;
                    loadGraph();
                }
            }
        }

        /// <summary>
        /// Draws one series with point i for the i-th class, in the order the calculator returned
        /// them.
        /// </summary>
        private void loadClassesIntoGraph(AxisClass[] classes)
        {
            if (chart1.IsDisposed)
                return;

            Series s = new Series();
            s.ChartType = (SeriesChartType)_chartType;

            bool pieChart = s.ChartType == (SeriesChartType)PieChartType;

            int i = 0;

            foreach (AxisClass c in classes)
            {
                double value = c.Y;

                DataPoint p = new DataPoint(i, value);
                s.Points.Add(p);

                if (pieChart)
                {
                    p.LegendText = c.AxisLabel;
                    p.Label = "";
                }
                else
                {
                    // Each label spans i-0.5 to i+0.5, so it sits centred under its column.
                    chart1.ChartAreas[0].AxisX.CustomLabels.Add(new CustomLabel(i - .5, i + .5, c.AxisLabel, 0, LabelMarkStyle.None) { GridTicks = GridTickTypes.TickMark });
                }

                i++;
            }

            if (pieChart)
            {
                Legend l = new Legend();

                double totalValue = s.Points.Sum((p) => p.YValues[0]);

                // Only slices above 10% of the total get a value label. With values 50, 30, 15 and
                // 5, the 5 slice stays blank and the 15 slice is labelled. Zero slices fail the
                // epsilon test first, so an all-zero total is never divided by.
                foreach (DataPoint p in s.Points)
                    p.Label = p.YValues[0] > double.Epsilon && (p.YValues[0] / totalValue > 0.10) ? "#VALY{N0} " + ((YAxisClassTemplate)_yAxisComboBox.SelectedItem).Unit + "\n(#PERCENT)" : "";

                // #LEGENDTEXT, #VALY and #PERCENT are chart keywords filled in for each point when
                // the tooltip is shown.
                s.ToolTip = "#LEGENDTEXT: #VALY{N2} " + ((YAxisClassTemplate)_yAxisComboBox.SelectedItem).Unit + " (#PERCENT)";
                // Treat the item list as the legend
                chart1.Legends.Add(l);
                s.LegendText = YAxisLabel;
            }
            else // Not pie chart
            {
                s.ToolTip = "#VALY{N2} " + ((YAxisClassTemplate)_yAxisComboBox.SelectedItem).Unit;
                s.LegendText = YAxisLabel;
            }

            chart1.Series.Add(s);

            chart1.ChartAreas[0].AxisX.Title = XAxisLabel;
            chart1.ChartAreas[0].AxisX.MajorGrid.Interval = 1;

            chart1.ChartAreas[0].AxisY.Title = YAxisLabel;
            chart1.Titles[0].Text = Title;

            fixTitleSize();

            chart1.ResetAutoValues();
            UpdatingGraph = false;
        }

        /// <summary>
        /// Draws one stacked-column series per species; speciesNo is the position in
        /// SpeciesCollectionBase&lt;double&gt;.KeysWithoutUnknown, which names the series.
        /// </summary>
        private void loadVolumeSpeciesIntoGraph(AxisClass[][] speciesClasses)
        {
            bool first = true;

            for (int speciesNo = 0; speciesNo < speciesClasses.Length; speciesNo++)
            {
                AxisClass[] classes = speciesClasses[speciesNo];

                Series s = new Series();
                
                int i = 0;

                foreach (AxisClass c in classes)
                {
                    double value = c.Y;

                    DataPoint p = new DataPoint(i, value);
                    s.Points.Add(p);

                    // Every species shares the same X classes, so labels come from the first
                    // species only to avoid duplicate labels.
                    if (first)
                    {
                        chart1.ChartAreas[0].AxisX.CustomLabels.Add(new CustomLabel(i - .5, i + .5, c.AxisLabel, 0, LabelMarkStyle.None) { GridTicks = GridTickTypes.TickMark });
                    }

                    i++;
                }

                s.LegendText = ResourceEnumConverter.ConvertToString(SpeciesCollectionBase<double>.KeysWithoutUnknown[speciesNo]);
                // The chart type is forced to stacked columns here, and the context menu disables
                // the chart-type choice for this Y measure.
                s.ChartType = SeriesChartType.StackedColumn;
                s.ToolTip = "#LEGENDTEXT: #VALY{N2} " + ((YAxisClassTemplate)_yAxisComboBox.SelectedItem).Unit;

                chart1.Series.Add(s);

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

        /// <summary>
        /// Runs a load deferred while the control was hidden, clearing the flag first so it runs
        /// only once.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (Visible && _refreshOnNextVisible)
            {
                _refreshOnNextVisible = false;
                loadGraph();
            }
        }

        private string getAxisLabel(ComboBox combo)
        {
            var axisTemplate = (IAxisTemplate)combo.SelectedItem;
            string label = axisTemplate.AxisLabel;
            string unit = axisTemplate.Unit;

            // A blank unit gives the bare label; otherwise the result is "label, unit".
            if (string.IsNullOrWhiteSpace(unit))
                return label;

            return string.Format("{0}, {1}", label, unit);
        }

        private void fixTitleSize()
        {
            // Scales the title font with the chart width, passing 3 and 13 to HMath.MinMax as
            // bounds; a 270-pixel-wide chart gives 10.
            chart1.Titles[0].Font = new Font(FontFamily.GenericSansSerif, HMath.MinMax(3, (float)(chart1.Width / 27d), 13));
        }
        #endregion

        #region Graph context menu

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
            // Runs before the Y handler during construction, so the defaults are in place for the
            // first calculation.
            XAxisClassTemplate template = _xAxisComboBox.SelectedItem as XAxisClassTemplate;

            if (template != null)
            {
                _classSettings.MinValue = template.DefaultMinValue;
                _classSettings.ClassWidth = template.DefaultClassWidth;
                _classSettings.NumClasses = template.DefaultNumClasses;
            }

            // A species X axis disables the Y choice and selects Y index 0, the volume template,
            // which fires the Y handler's loadGraph before this one.
            _yAxisComboBox.Enabled = (template as CustomizableGraphCalculator.SpeciesClass) == null;

            if ((template as CustomizableGraphCalculator.SpeciesClass) != null)
            {
                _yAxisComboBox.SelectedIndex = 0;
            }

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
            // The species-volume view only draws stacked columns, so the column and pie choice is
            // disabled for it.
            _chartTypeToolStripMenuItem.Enabled = !(_yAxisComboBox.SelectedItem is CustomizableGraphCalculator.VolumeSpeciesClass);
        }

        private const int PieChartType = (int)SeriesChartType.Pie;
        private const int ColumnChartType = (int)SeriesChartType.Column;

        private void columnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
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
        #endregion

        private void _onlyProductiveCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Toggles made while a calculation runs start no new load; the running pass reads the
            // checkbox again only when it recalculates.
            if (!UpdatingGraph)
                loadGraph();
        }

        private void onMouseMoved(object sender, EventArgs e)
        {
            // Works from the screen cursor position, because the static event does not carry
            // control coordinates.
            var mousePos = PointToClient(System.Windows.Forms.Cursor.Position);
            _mouseHoveringChart = mousePos.X >= 0 && mousePos.X < Width && mousePos.Y >= 0 && mousePos.Y < Height;

            updateProductiveCheckBoxVisibility();
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label _yAxisLabel;
        private System.Windows.Forms.Label _xAxisLabel;
        private System.Windows.Forms.ComboBox _yAxisComboBox;
        private System.Windows.Forms.ComboBox _xAxisComboBox;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem _openInExcelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _chartTypeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem columnsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pieChartToolStripMenuItem;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.CheckBox _onlyProductiveCheckbox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the placeholder labels "J" and "K" and Series1 are removed by loadGraph
        /// before real data is drawn.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.CustomLabel customLabel1 = new System.Windows.Forms.DataVisualization.Charting.CustomLabel();
            System.Windows.Forms.DataVisualization.Charting.CustomLabel customLabel2 = new System.Windows.Forms.DataVisualization.Charting.CustomLabel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizableGraphControl));
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.Title title1 = new System.Windows.Forms.DataVisualization.Charting.Title();
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._chartTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.columnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pieChartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._openInExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this._yAxisComboBox = new System.Windows.Forms.ComboBox();
            this._xAxisComboBox = new System.Windows.Forms.ComboBox();
            this._yAxisLabel = new System.Windows.Forms.Label();
            this._xAxisLabel = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this._onlyProductiveCheckbox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // chart1
            // 
            customLabel1.Text = "J";
            customLabel2.Text = "K";
            chartArea1.AxisX.CustomLabels.Add(customLabel1);
            chartArea1.AxisX.CustomLabels.Add(customLabel2);
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.Gainsboro;
            chartArea1.AxisX.Title = "X";
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gainsboro;
            chartArea1.AxisY.Title = "Y";
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            this.chart1.ContextMenuStrip = this.contextMenuStrip1;
            resources.ApplyResources(this.chart1, "chart1");
            this.chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Name = "Series1";
            this.chart1.Series.Add(series1);
            title1.Name = "Title1";
            this.chart1.Titles.Add(title1);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._chartTypeToolStripMenuItem,
            this._openInExcelToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // _chartTypeToolStripMenuItem
            // 
            this._chartTypeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.columnsToolStripMenuItem,
            this.pieChartToolStripMenuItem});
            this._chartTypeToolStripMenuItem.Name = "_chartTypeToolStripMenuItem";
            resources.ApplyResources(this._chartTypeToolStripMenuItem, "_chartTypeToolStripMenuItem");
            // 
            // columnsToolStripMenuItem
            // 
            this.columnsToolStripMenuItem.Name = "columnsToolStripMenuItem";
            resources.ApplyResources(this.columnsToolStripMenuItem, "columnsToolStripMenuItem");
            this.columnsToolStripMenuItem.Click += new System.EventHandler(this.columnsToolStripMenuItem_Click);
            // 
            // pieChartToolStripMenuItem
            // 
            this.pieChartToolStripMenuItem.Name = "pieChartToolStripMenuItem";
            resources.ApplyResources(this.pieChartToolStripMenuItem, "pieChartToolStripMenuItem");
            this.pieChartToolStripMenuItem.Click += new System.EventHandler(this.pieChartToolStripMenuItem_Click);
            // 
            // _openInExcelToolStripMenuItem
            // 
            this._openInExcelToolStripMenuItem.Name = "_openInExcelToolStripMenuItem";
            resources.ApplyResources(this._openInExcelToolStripMenuItem, "_openInExcelToolStripMenuItem");
            this._openInExcelToolStripMenuItem.Click += new System.EventHandler(this._openInExcelToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this._yAxisComboBox);
            this.panel1.Controls.Add(this._xAxisComboBox);
            this.panel1.Controls.Add(this._yAxisLabel);
            this.panel1.Controls.Add(this._xAxisLabel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _yAxisComboBox
            // 
            this._yAxisComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._yAxisComboBox, "_yAxisComboBox");
            this._yAxisComboBox.FormattingEnabled = true;
            this._yAxisComboBox.Name = "_yAxisComboBox";
            this._yAxisComboBox.SelectedIndexChanged += new System.EventHandler(this._yAxisComboBox_SelectedIndexChanged);
            // 
            // _xAxisComboBox
            // 
            this._xAxisComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._xAxisComboBox, "_xAxisComboBox");
            this._xAxisComboBox.FormattingEnabled = true;
            this._xAxisComboBox.Name = "_xAxisComboBox";
            this._xAxisComboBox.SelectedIndexChanged += new System.EventHandler(this._xAxisComboBox_SelectedIndexChanged);
            // 
            // _yAxisLabel
            // 
            resources.ApplyResources(this._yAxisLabel, "_yAxisLabel");
            this._yAxisLabel.Name = "_yAxisLabel";
            // 
            // _xAxisLabel
            // 
            resources.ApplyResources(this._xAxisLabel, "_xAxisLabel");
            this._xAxisLabel.Name = "_xAxisLabel";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Image = Teldevex.Heureka.DomainLayer.Properties.Resources.loader;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // _onlyProductiveCheckbox
            // 
            resources.ApplyResources(this._onlyProductiveCheckbox, "_onlyProductiveCheckbox");
            this._onlyProductiveCheckbox.BackColor = System.Drawing.Color.White;
            this._onlyProductiveCheckbox.Name = "_onlyProductiveCheckbox";
            this._onlyProductiveCheckbox.UseVisualStyleBackColor = false;
            this._onlyProductiveCheckbox.CheckedChanged += new System.EventHandler(this._onlyProductiveCheckbox_CheckedChanged);
            // 
            // CustomizableGraphControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._onlyProductiveCheckbox);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.chart1);
            this.Controls.Add(this.panel1);
            this.Name = "CustomizableGraphControl";
            this.Load += new System.EventHandler(this.CustomizableGraphControl_Load);
            this.Resize += new System.EventHandler(this.CustomizableGraphControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
