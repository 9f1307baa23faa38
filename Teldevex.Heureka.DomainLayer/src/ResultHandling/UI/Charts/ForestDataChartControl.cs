/*
 * Shows summary values of an initial forest state in a read-only two-column grid of title and
 * value, with a loader image over it while the values are calculated. Setting InitialState
 * subscribes to the state's manager, so each InitialStateChanged event reruns UpdateData.
 * UpdateData clears the grid and shows the spinner, awaits the calculator, then hides the spinner
 * and adds one row per value. The grid helpers marshal onto the UI thread when needed, so they
 * also work if the code after the await runs on another thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts
{
    public class ForestDataChartControl : UserControl
    {
        private InitialState _initialState;
        /// <summary>
        /// Created once per control and reused for every refresh.
        /// </summary>
        private readonly ForestDataChartCalculator _calculator;
        private IContainer components;
        private HeurekaDataGridView heurekaDataGridView1;
        private PictureBox pictureBox1;
        private DataGridViewTextBoxColumn _titleColumn;
        private DataGridViewTextBoxColumn _valueColumn;

        public ForestDataChartControl(InitialState state)
        {
            InitializeComponent();
            InitialState = state;
            _calculator = new ForestDataChartCalculator();
            // Only the title column gets the bold font, so labels stand out from their values.
            _titleColumn.DefaultCellStyle = new DataGridViewCellStyle { Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold) };
        }

        public InitialState InitialState
        {
            get { return _initialState; }
            set
            {
                // Unsubscribing from the previous manager first stops its events from refreshing
                // this control after the state is replaced, and stops that manager from holding a
                // reference to the control.
                if (_initialState?.InitialStateManager != null)
                    _initialState.InitialStateManager.InitialStateChanged -= InitialStateManagerOnInitialStateChanged;
                _initialState = value;
                if (_initialState?.InitialStateManager != null)
                    _initialState.InitialStateManager.InitialStateChanged += InitialStateManagerOnInitialStateChanged;
            }
        }

        private void InitialStateManagerOnInitialStateChanged(object sender, EventArgs eventArgs)
        {
            UpdateData();
        }

        public async Task UpdateData()
        {
            // Nothing to show without an analysis area, or when there is a manager but no project
            // is loaded.
            if (_initialState?.AnalysisArea == null || (_initialState.InitialStateManager != null && _initialState.InitialStateManager.Project == null))
                return;
            PerformanceSettings performanceSettings = AppSettingsManager.Settings<PerformanceSettings>();
            // Skips the refresh only when the state does not exist yet and automatic generation is
            // turned off; if no performance settings are found, the calculation still runs.
            if (_initialState.InitialStateManager != null && !_initialState.InitialStateManager.InitialStateExists(false) &&
                performanceSettings != null && !performanceSettings.AutoGenerateInitialState)
                return;
            // Clearing happens before the await, so the user sees an empty grid with the spinner
            // while the values are calculated.
            ClearGrid();
            var data = await _calculator.CalculateValues(_initialState);
            if (data == null)
            {
                HideSpinner();
                return;
            }
            // Each value becomes a pair of its title and its string form, which become the two
            // cells of a row.
            var gridData = new List<Tuple<string, string>>();
            foreach (var item in data)
            {
                gridData.Add(new Tuple<string, string>(item.Title, item.ToString()));
            }

            HideSpinner();

            // The control may have been disposed while the calculation was awaited, so rows are
            // added only if it still exists.
            if (!IsDisposed)
            {
                foreach (Tuple<string, string> row in gridData)
                {
                    DataGridViewRow dataGridViewRow = new DataGridViewRow();
                    dataGridViewRow.CreateCells(heurekaDataGridView1, row.Item1, row.Item2);
                    AddRow(dataGridViewRow);

                }
            }  
        }

        private delegate void CleargridCallback();
        /// <summary>
        /// Uses the grid's Invoke when called off the UI thread, then clears the rows and shows the
        /// spinner on the UI thread.
        /// </summary>
        private void ClearGrid()
        {
            if (heurekaDataGridView1.InvokeRequired)
            {
                CleargridCallback d = ClearGrid;
                heurekaDataGridView1.Invoke(d);
            }
            else
            {
                heurekaDataGridView1.Rows.Clear();
                pictureBox1.Visible = true;
            }
        }

        private delegate void HideSpinnerDelegate();
        private void HideSpinner()
        {
            if (InvokeRequired)
            {
                HideSpinnerDelegate d = HideSpinner;
                Invoke(d);
            }
            else
            {
                pictureBox1.Visible = false;
            }
        }

        private delegate void AddRowCallback(DataGridViewRow row);
        /// <summary>
        /// The grid is a child of this control, so both share the UI thread and invoking on the
        /// control reaches the grid.
        /// </summary>
        private void AddRow(DataGridViewRow row)
        {
            if (heurekaDataGridView1.InvokeRequired)
            {
                AddRowCallback d = AddRow;
                Invoke(d, new object[] { row });
            }
            else
            {
                heurekaDataGridView1.Rows.Add(row);
            }
        }

        private void ForestDataChartControl_Resize(object sender, EventArgs e)
        {
            // Keeps the spinner centred: a 500x208 control with the 26x26 image gives ((500-26)/2,
            // (208-26)/2) = (237, 91).
            pictureBox1.Location = new System.Drawing.Point((Width - pictureBox1.Width) / 2, (Height - pictureBox1.Height) / 2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && _initialState?.InitialStateManager != null)
                _initialState.InitialStateManager.InitialStateChanged -= InitialStateManagerOnInitialStateChanged;
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            heurekaDataGridView1 = new HeurekaDataGridView();
            pictureBox1 = new PictureBox();
            _titleColumn = new DataGridViewTextBoxColumn();
            _valueColumn = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)heurekaDataGridView1).BeginInit();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // heurekaDataGridView1
            // 
            heurekaDataGridView1.AllowUserToAddRows = false;
            heurekaDataGridView1.AllowUserToDeleteRows = false;
            heurekaDataGridView1.AllowUserToResizeRows = false;
            heurekaDataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            heurekaDataGridView1.ColumnHeadersVisible = false;
            heurekaDataGridView1.Columns.AddRange(new DataGridViewColumn[] { _titleColumn, _valueColumn });
            heurekaDataGridView1.Dock = DockStyle.Fill;
            heurekaDataGridView1.Location = new Point(0, 0);
            heurekaDataGridView1.Name = "heurekaDataGridView1";
            heurekaDataGridView1.ReadOnly = true;
            heurekaDataGridView1.RowHeadersVisible = false;
            heurekaDataGridView1.Size = new Size(500, 208);
            heurekaDataGridView1.TabIndex = 37;
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = Color.Gray;
            pictureBox1.Image = Properties.Resources.loader_white;
            pictureBox1.ImeMode = ImeMode.NoControl;
            pictureBox1.Location = new Point(0, 0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(26, 26);
            pictureBox1.TabIndex = 38;
            pictureBox1.TabStop = false;
            pictureBox1.Visible = false;
            // 
            // _titleColumn
            // 
            _titleColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            _titleColumn.HeaderText = "Title";
            _titleColumn.Name = "_titleColumn";
            _titleColumn.ReadOnly = true;
            _titleColumn.Width = 5;
            // 
            // _valueColumn
            // 
            _valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            _valueColumn.HeaderText = "Value";
            _valueColumn.MinimumWidth = 100;
            _valueColumn.Name = "_valueColumn";
            _valueColumn.ReadOnly = true;
            _valueColumn.Width = 100;
            // 
            // ForestDataChartControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pictureBox1);
            Controls.Add(heurekaDataGridView1);
            Name = "ForestDataChartControl";
            Size = new Size(500, 208);
            Resize += ForestDataChartControl_Resize;
            ((ISupportInitialize)heurekaDataGridView1).EndInit();
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }
    }
}
