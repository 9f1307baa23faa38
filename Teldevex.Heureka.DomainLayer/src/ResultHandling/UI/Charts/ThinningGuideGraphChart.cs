/*
 * Holds a point chart with a thinning-guide drop-down list under it, and wraps that control as an
 * initial-state chart. The only state it saves is the list's selected index, written as text by
 * GetSerializationData and applied again when the control is built with that text. The wrapper
 * creates one control and passes the state, the saved text and later state changes on to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts
{
    public class ThinningGuideGraphControl : UserControl
    {
        private InitialState _initialState;
        private IContainer components;
        private Chart _chart;
        private Panel panel1;
        private Label label1;
        private ComboBox _thinningGuideComboBox;
        
        public ThinningGuideGraphControl(InitialState state, string serializationData = null)
        {
            InitializeComponent();
            _initialState = state;
            if(serializationData != null)
                loadSerializationData(serializationData);
        }
        /// <summary>
        /// Turns the saved text back into an index; -1, meaning no selection, makes the round trip
        /// unchanged.
        /// </summary>
        private void loadSerializationData(string serializationData)
        {
            int id = Int32.Parse(serializationData);
            _thinningGuideComboBox.SelectedIndex = id;
        }

        /// <summary>
        /// Saves the index, not the item text, so a restore picks the item at the same position in
        /// the list.
        /// </summary>
        public string GetSerializationData()
        {
            return _thinningGuideComboBox.SelectedIndex.ToString();
        }

        public InitialState InitialState
        {
            get { return _initialState; }
            // Only stores the new state; nothing is redrawn here.
            set { _initialState = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ChartArea chartArea1 = new ChartArea();
            Series series1 = new Series();
            _chart = new Chart();
            panel1 = new Panel();
            label1 = new Label();
            _thinningGuideComboBox = new ComboBox();
            ((ISupportInitialize)_chart).BeginInit();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // _chart
            // 
            chartArea1.AxisX.MajorGrid.Enabled = false;
            chartArea1.AxisX.MajorTickMark.Enabled = false;
            chartArea1.AxisY.MajorGrid.Interval = 100D;
            chartArea1.AxisY.MajorGrid.IntervalOffset = 100D;
            chartArea1.AxisY.MajorGrid.LineColor = Color.SeaGreen;
            chartArea1.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            chartArea1.Name = "ChartArea1";
            _chart.ChartAreas.Add(chartArea1);
            _chart.Dock = DockStyle.Fill;
            _chart.Location = new Point(0, 0);
            _chart.Name = "_chart";
            series1.ChartArea = "ChartArea1";
            series1.ChartType = SeriesChartType.Point;
            series1.Name = "Series1";
            _chart.Series.Add(series1);
            _chart.Size = new Size(300, 267);
            _chart.TabIndex = 0;
            _chart.Text = "chart1";
            // 
            // panel1
            // 
            panel1.Controls.Add(label1);
            panel1.Controls.Add(_thinningGuideComboBox);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 267);
            panel1.Name = "panel1";
            panel1.Size = new Size(300, 33);
            panel1.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(3, 9);
            label1.Name = "label1";
            label1.Size = new Size(82, 13);
            label1.TabIndex = 1;
            label1.Text = "Thinning Guide:";
            // 
            // _thinningGuideComboBox
            // 
            _thinningGuideComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _thinningGuideComboBox.FormattingEnabled = true;
            _thinningGuideComboBox.Location = new Point(91, 6);
            _thinningGuideComboBox.Name = "_thinningGuideComboBox";
            _thinningGuideComboBox.Size = new Size(183, 21);
            _thinningGuideComboBox.TabIndex = 0;
            // 
            // ThinningGuideGraphControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_chart);
            Controls.Add(panel1);
            Name = "ThinningGuideGraphControl";
            Size = new Size(300, 300);
            ((ISupportInitialize)_chart).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
    }
    /// <summary>
    /// The chart shown to the host is the ThinningGuideGraphControl held in _control; this class
    /// only forwards calls to it.
    /// </summary>
    public class ThinningGuideGraphChart : InitialStateChart
    {
        private readonly ThinningGuideGraphControl _control;
        public ThinningGuideGraphChart(InitialState state) : base(state)
        {
            _control = new ThinningGuideGraphControl(state);
        }
        /// <summary>
        /// The same saved text goes to both the base class and the control, and the control uses it
        /// to restore its selection.
        /// </summary>
        public ThinningGuideGraphChart(InitialState state, string serializationData = null ) : base(state,serializationData)
        {
            _control = new ThinningGuideGraphControl(state, serializationData);
        }

        public override string GetSerializationData()
        {
            return _control.GetSerializationData();
        }
        public override Control GetChartControl()
        {
            return _control;
        }

        /// <summary>
        /// Passes the new state on to the control.
        /// </summary>
        public override void SetInitialState(InitialState state)
        {
            _control.InitialState = state;
        }
    }
}
