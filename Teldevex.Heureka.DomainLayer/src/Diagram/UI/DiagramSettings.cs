/*
 * Edits an IDiagram in a modal form. On load it fills three combo boxes from enums, then copies
 * the diagram's settings into the controls; on OK it checks them and writes them back. The y-axis
 * columns are kept in a ColumnMgr whose SelectedColumns list is the source for the list box and is
 * what the diagram receives. A Year x-axis gives a period chart, with several columns picked
 * through SelectColumnsForm and put in order by the user. Any other x-axis type gives a
 * distribution chart with exactly one column, built from the class-variable combo, plus a class
 * count and width. Changing the x-axis type switches between the two modes and clears the columns.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Resources;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Windows.Forms;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.Diagram.UI
{
    public class DiagramSettings : HeurekaForm
    {
        /// <summary>
        /// Set by the constructor; every handler dereferences it directly, so the form assumes a
        /// diagram is always given.
        /// </summary>
        private IDiagram? _diagram;
        /// <summary>
        /// Shared with SelectColumnsForm, so the columns picked there show up here through
        /// SelectedColumns.
        /// </summary>
        private ColumnMgr? _columnManager = new ColumnMgr();
        /// <summary>
        /// Only passed on to SelectColumnsForm, which decides whether after-treatment results can
        /// be chosen.
        /// </summary>
        private bool _showAfterResults = false;
        
        #region Constructors

        public DiagramSettings(IDiagram diagram)
        {
            _diagram = diagram;
            InitializeComponent();
        }

        #endregion
       
        #region Properties

        #region Diagram (LinkedVariables) Member

        public IDiagram? Diagram
        {
            get { return _diagram; }
        }

        #endregion
        [System.ComponentModel.Description("Results after treatment are to be selectable in diagram")]
        [System.ComponentModel.Category("Heureka")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowAfterResults
        {
            get { return _showAfterResults; }
            set { _showAfterResults = value; }
        }
        #endregion

        #region HomeMade Events

        /// <summary>
        /// The combos get their data sources first so that loadFromDiagram can select the diagram's
        /// values in them. loadFromDiagram runs last, so the diagram's values replace whatever the
        /// selection-change handlers have set.
        /// </summary>
        private void DiagramSettings_Load(object sender, EventArgs e)
        {
            loadChartTypes();
            loadYAxisClassDiagramVariables();
            loadXAxisColumnTypes();
            loadFromDiagram();
        }

        private void loadFromDiagram()
        {
            // A diagram that is not user-configurable leaves the controls at their defaults; only
            // the panel visibility below is set.
            if (_diagram.IsUserConfigurable())
            {
                txtDiagramHeader.Text = _diagram.Header;
                txtYAxisLabel.Text = _diagram.YAxisLabel;
                cboChartType.SelectedItem = _diagram.ChartType;
                // Changing the x-axis selection runs cboXAxis_SelectedIndexChanged, which clears
                // the columns and overwrites both axis labels. The x label and the columns are
                // therefore restored after this line.
                cboXAxis.SelectedItem = _diagram.XAxisType;
                if (_diagram.XAxisLabel != null)
                {
                    txtXAxisLabel.Text = _diagram.XAxisLabel;
                }
                else
                {
                    // With no ValueMember, SelectedValue is the enum value itself, so the default
                    // label is the enum member's name.
                    txtXAxisLabel.Text = cboXAxis.SelectedValue.ToString();
                }
                _columnManager.SelectedColumns = _diagram.YAxisColumns;

                if (_diagram.SupportsClasses())
                {
                    // Rebuilds the enum name from the first column, e.g. property Volume from
                    // RESULT_SPECIESDATA gives "VolumePerSpecies". Enum.Parse throws if the name
                    // is not a member, and an empty column list throws here as well.
                    String selectedItem = _diagram.YAxisColumns[0].Property.Name;
                    if (_diagram.YAxisColumns[0].TableName == "RESULT_SPECIESDATA")
                    {
                        selectedItem += "PerSpecies";
                    }
                    cboYAxisClassDiagram.SelectedItem = (ClassDiagramYVariables)Enum.Parse(typeof(ClassDiagramYVariables), selectedItem);
                    updateClassDiagramYAxisLabel();
                }
                else
                {
                    DatabindYAxisList();
                }
                // A stored count or width of zero or less falls back to 10.
                if (_diagram.Classes > 0)
                {
                    numClassCount.Value = _diagram.Classes;
                }
                else
                {
                    numClassCount.Value = 10;
                }
                if (_diagram.ClassWidth > 0)
                {
                    numClassSpan.Value = _diagram.ClassWidth;
                }
                else
                {
                    numClassSpan.Value = 10;
                }

            }
            // Visibility follows SupportsClasses even for diagrams that are not user-configurable.
            grpBoxClassDistribution.Visible = _diagram.SupportsClasses();
            panelYAxisClassDiagram.Visible = _diagram.SupportsClasses();
            panelYAxisPeriodDiagram.Visible = !panelYAxisClassDiagram.Visible;
        }

        /// <summary>
        /// A distribution chart has one column, so its unit becomes the y label; an empty list
        /// leaves the label as it was.
        /// </summary>
        private void updateClassDiagramYAxisLabel()
        {
            if (_columnManager.SelectedColumns.Count == 0)
                return;

            txtYAxisLabel.Text = _columnManager.SelectedColumns[0].Unit;
        }

        private void loadYAxisClassDiagramVariables()
        {
            // Enum.GetValues yields the values in numeric order, and columnForSelectedYAxis relies
            // on that order through SelectedIndex.
            cboYAxisClassDiagram.DataSource = Enum.GetValues(typeof(ClassDiagramYVariables));
            cboYAxisClassDiagram.DisplayMember = "Name";
        }

        private void loadChartTypes()
        {
            cboChartType.DataSource = Enum.GetValues(typeof(ChartType));
            cboChartType.DisplayMember = "Name";
        }

        private void loadXAxisColumnTypes()
        {
            cboXAxis.DataSource = Enum.GetValues(typeof(XAxisColumnType));
            cboXAxis.DisplayMember = "Name";
        }

        /// <summary>
        /// The list and the label are refreshed only on OK.
        /// </summary>
        private void btnSetYAxisVariables_Click(object sender, EventArgs e)
        {
            using SelectColumnsForm columnSelectForm = new SelectColumnsForm(_columnManager);
            columnSelectForm.ShowAfterResults = _showAfterResults;
            DialogResult res = columnSelectForm.ShowDialog(this); 
            if (res == DialogResult.OK)
            {
                DatabindYAxisList();
                SetYAxisLabel();
            }
        }

        /// <summary>
        /// Binds a copied array, which does not follow later list changes, so every change to
        /// SelectedColumns must be followed by a call here.
        /// </summary>
        private void DatabindYAxisList()
        {
            Column[] arr = new Column[_columnManager.SelectedColumns.Count];
            _columnManager.SelectedColumns.CopyTo(arr);
            lstYAxis.DataSource = arr;
            lstYAxis.DisplayMember = "FriendlyName";
            lstYAxis.ValueMember = "ColumnName";
        }

        /// <summary>
        /// Joins the distinct units in order of first appearance, each followed by a space, e.g.
        /// units m3, st, m3 give "m3 st ".
        /// </summary>
        private void SetYAxisLabel()
        {
            List<string> unitsAssigned = new List<string>();
            string lbl = string.Empty;
            foreach (Column column in _columnManager.SelectedColumns)
            {
                if (!unitsAssigned.Contains(column.Unit))
                {
                    unitsAssigned.Add(column.Unit);
                }
            }
            foreach (var item in unitsAssigned)
            {
                lbl += item + " ";
            }
            txtYAxisLabel.Text = lbl;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Swaps the column with the one before it; at index 0 nothing moves. Rebinding resets the
        /// list box selection, so the item is selected again.
        /// </summary>
        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            Column selcol = (Column)lstYAxis.SelectedItem;
            if (selcol != null)
            {
                int index = _columnManager.SelectedColumns.IndexOf(selcol);
                if (index > 0)
                {
                    _columnManager.SelectedColumns.RemoveAt(index);
                    _columnManager.SelectedColumns.Insert(index - 1, selcol);
                }
                DatabindYAxisList();
                lstYAxis.SelectedItem = selcol;
            }
        }

        /// <summary>
        /// Inserting at index+2 before removing keeps the index valid: for [A,B,C], moving A
        /// inserts at 2 to give [A,B,A,C], then removes at 0 to give [B,A,C]. The last item does
        /// not move.
        /// </summary>
        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            Column selcol = (Column)lstYAxis.SelectedItem;
            if (selcol != null)
            {
                int index = _columnManager.SelectedColumns.IndexOf(selcol);
                if (index < _columnManager.SelectedColumns.Count - 1)
                {
                    _columnManager.SelectedColumns.Insert(index + 2, selcol);
                    _columnManager.SelectedColumns.RemoveAt(index);
                }
                DatabindYAxisList();
                lstYAxis.SelectedItem = selcol;
            }
        }

        /// <summary>
        /// The dialog stays open if validation fails.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (validateSettings())
            {
                if (_diagram.IsUserConfigurable())
                {
                    // Header, Name and Description all receive the header text.
                    _diagram.Header = txtDiagramHeader.Text;
                    _diagram.Name = txtDiagramHeader.Text;
                    _diagram.Description = txtDiagramHeader.Text;
                    _diagram.XAxisLabel = txtXAxisLabel.Text;
                    _diagram.YAxisLabel = txtYAxisLabel.Text;
                    _diagram.ChartType = (ChartType)this.cboChartType.SelectedValue;
                    _diagram.YAxisColumns = _columnManager.SelectedColumns;
                    _diagram.XAxisType = (XAxisColumnType)cboXAxis.SelectedValue; 
                }
                // Class settings are written whenever the diagram supports classes, even when it
                // is not user-configurable.
                if (_diagram.SupportsClasses())
                {
                    _diagram.Classes = (int)numClassCount.Value;
                    _diagram.ClassWidth = (int)numClassSpan.Value;
                }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// The only rule is at least one y column; otherwise a warning is shown and false keeps the
        /// dialog open.
        /// </summary>
        private bool validateSettings()
        {
            string message = string.Empty;
            if (_columnManager.SelectedColumns.Count == 0)
            {
                message = "At least one column must be selected on Y-axis.";
                if (message.Length > 0)
                {
                    MessageBox.Show(message, "Diagram settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Any x-axis type other than Year is treated as a distribution chart. Both labels are
        /// reset to defaults here, so a manual label is lost when the type changes.
        /// </summary>
        private void cboXAxis_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool showClassDiag = (XAxisColumnType)cboXAxis.SelectedValue != XAxisColumnType.Period;
            panelYAxisClassDiagram.Visible = showClassDiag;
            panelYAxisPeriodDiagram.Visible = !showClassDiag;
            grpBoxClassDistribution.Visible = showClassDiag;

            txtXAxisLabel.Text = cboXAxis.SelectedValue.ToString();
            txtYAxisLabel.Text = "";
            if ((XAxisColumnType)cboXAxis.SelectedValue != XAxisColumnType.Period)
            {
                // Switching to distribution mode replaces the list with the single column for the
                // current class-variable choice.
                _columnManager.SelectedColumns.Clear();
                DatabindYAxisList();
                Column selectedCol = columnForSelectedYAxis();
                _columnManager.SelectedColumns.Add(selectedCol);
                updateClassDiagramYAxisLabel();
            }
            else
            {
                _columnManager.SelectedColumns.Clear();
                DatabindYAxisList();
            }
        }

        /// <summary>
        /// Each choice replaces the single y column and sets the label from its unit.
        /// </summary>
        private void _yAxisClassDiagramComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Column column = columnForSelectedYAxis();
            _columnManager.SelectedColumns.Clear();
            _columnManager.SelectedColumns.Add(column);
            updateClassDiagramYAxisLabel();
        }

        /// <summary>
        /// Maps the combo choice to a column: indexes 0–1 read ForestData and 2–3 read SpeciesData,
        /// and the "PerSpecies" suffix is removed, so VolumePerSpecies becomes property Volume on
        /// SpeciesData. Throws if no item is selected.
        /// </summary>
        private Column columnForSelectedYAxis()
        {
            String selYAxisValue = cboYAxisClassDiagram.SelectedItem.ToString();
            Type sourceType = cboYAxisClassDiagram.SelectedIndex < 2 ? typeof(ForestData) : typeof(SpeciesData);
            selYAxisValue = selYAxisValue.Replace("PerSpecies", String.Empty);
            return Column.Factory(Assembly.GetExecutingAssembly().FullName, sourceType.FullName,
                selYAxisValue, null, TreatmentUnitResultType.Before, false);
        }

        /// <summary>
        /// Selects the whole number when the control gains focus, so typing replaces it; a value of
        /// 10 selects two characters.
        /// </summary>
        private void numClassCount_Enter(object sender, EventArgs e)
        {
            numClassCount.Select(0, numClassCount.Value.ToString().Length);
        }

        private void numClassSpan_Enter(object sender, EventArgs e)
        {
            numClassSpan.Select(0, numClassSpan.Value.ToString().Length);
        }

        #endregion

        /// <summary>
        /// The names must match the data property names, with an optional "PerSpecies" suffix, for
        /// Enum.Parse and the column factory. The first two values must stay the forest-wide ones
        /// because of the index test in columnForSelectedYAxis.
        /// </summary>
        private enum ClassDiagramYVariables
        {
            NoOfStems = 0,
            Volume = 1,
            NoOfStemsPerSpecies = 2,
            VolumePerSpecies = 3,
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cboChartType;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtYAxisLabel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox cboXAxis;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtXAxisLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtDiagramHeader;
        private System.Windows.Forms.GroupBox grpBoxClassDistribution;
        private System.Windows.Forms.NumericUpDown numClassSpan;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.NumericUpDown numClassCount;
        private System.Windows.Forms.Panel panelYAxisPeriodDiagram;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.Button btnSetYAxisVariables;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ListBox lstYAxis;
        private System.Windows.Forms.Panel panelYAxisClassDiagram;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboYAxisClassDiagram;
        private System.Windows.Forms.Panel panelAxisLabel;

        /// <summary>
        /// Disposes the container that holds the image list, then the form's own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls from the form's resources and wires the Load, click, enter and
        /// selection-change handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagramSettings));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label15 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel3 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.cboChartType = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.panelYAxisClassDiagram = new System.Windows.Forms.Panel();
            this.cboYAxisClassDiagram = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panelYAxisPeriodDiagram = new System.Windows.Forms.Panel();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnSetYAxisVariables = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.lstYAxis = new System.Windows.Forms.ListBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtYAxisLabel = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.grpBoxClassDistribution = new System.Windows.Forms.GroupBox();
            this.numClassSpan = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.numClassCount = new System.Windows.Forms.NumericUpDown();
            this.cboXAxis = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.txtXAxisLabel = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtDiagramHeader = new System.Windows.Forms.TextBox();
            this.panelAxisLabel = new System.Windows.Forms.Panel();
            this.panel3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panelYAxisClassDiagram.SuspendLayout();
            this.panelYAxisPeriodDiagram.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.grpBoxClassDistribution.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numClassSpan)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numClassCount)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.panelAxisLabel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.label15.Name = "label15";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "DataContainer_MovePrevious.bmp");
            this.imageList1.Images.SetKeyName(1, "DataContainer_MoveNext.bmp");
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label2);
            this.panel3.Controls.Add(this.cboChartType);
            this.panel3.Controls.Add(this.groupBox3);
            this.panel3.Controls.Add(this.groupBox2);
            this.panel3.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cboChartType
            // 
            this.cboChartType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboChartType.FormattingEnabled = true;
            resources.ApplyResources(this.cboChartType, "cboChartType");
            this.cboChartType.Name = "cboChartType";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.panelYAxisPeriodDiagram);
            this.groupBox3.Controls.Add(this.panelAxisLabel);
            this.groupBox3.Controls.Add(this.panelYAxisClassDiagram);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // panelYAxisClassDiagram
            // 
            this.panelYAxisClassDiagram.Controls.Add(this.cboYAxisClassDiagram);
            this.panelYAxisClassDiagram.Controls.Add(this.label1);
            resources.ApplyResources(this.panelYAxisClassDiagram, "panelYAxisClassDiagram");
            this.panelYAxisClassDiagram.Name = "panelYAxisClassDiagram";
            // 
            // cboYAxisClassDiagram
            // 
            this.cboYAxisClassDiagram.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboYAxisClassDiagram.FormattingEnabled = true;
            resources.ApplyResources(this.cboYAxisClassDiagram, "cboYAxisClassDiagram");
            this.cboYAxisClassDiagram.Name = "cboYAxisClassDiagram";
            this.cboYAxisClassDiagram.SelectedIndexChanged += new System.EventHandler(this._yAxisClassDiagramComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panelYAxisPeriodDiagram
            // 
            this.panelYAxisPeriodDiagram.Controls.Add(this.btnMoveDown);
            this.panelYAxisPeriodDiagram.Controls.Add(this.btnMoveUp);
            this.panelYAxisPeriodDiagram.Controls.Add(this.btnSetYAxisVariables);
            this.panelYAxisPeriodDiagram.Controls.Add(this.label8);
            this.panelYAxisPeriodDiagram.Controls.Add(this.lstYAxis);
            resources.ApplyResources(this.panelYAxisPeriodDiagram, "panelYAxisPeriodDiagram");
            this.panelYAxisPeriodDiagram.Name = "panelYAxisPeriodDiagram";
            // 
            // btnMoveDown
            // 
            resources.ApplyResources(this.btnMoveDown, "btnMoveDown");
            this.btnMoveDown.ImageList = this.imageList1;
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.UseVisualStyleBackColor = true;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnMoveUp
            // 
            resources.ApplyResources(this.btnMoveUp, "btnMoveUp");
            this.btnMoveUp.ImageList = this.imageList1;
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // btnSetYAxisVariables
            // 
            resources.ApplyResources(this.btnSetYAxisVariables, "btnSetYAxisVariables");
            this.btnSetYAxisVariables.Name = "btnSetYAxisVariables";
            this.btnSetYAxisVariables.UseVisualStyleBackColor = true;
            this.btnSetYAxisVariables.Click += new System.EventHandler(this.btnSetYAxisVariables_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // lstYAxis
            // 
            resources.ApplyResources(this.lstYAxis, "lstYAxis");
            this.lstYAxis.BackColor = System.Drawing.SystemColors.Control;
            this.lstYAxis.FormattingEnabled = true;
            this.lstYAxis.Name = "lstYAxis";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // txtYAxisLabel
            // 
            resources.ApplyResources(this.txtYAxisLabel, "txtYAxisLabel");
            this.txtYAxisLabel.Name = "txtYAxisLabel";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.grpBoxClassDistribution);
            this.groupBox2.Controls.Add(this.cboXAxis);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.txtXAxisLabel);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // grpBoxClassDistribution
            // 
            this.grpBoxClassDistribution.Controls.Add(this.numClassSpan);
            this.grpBoxClassDistribution.Controls.Add(this.label10);
            this.grpBoxClassDistribution.Controls.Add(this.label11);
            this.grpBoxClassDistribution.Controls.Add(this.numClassCount);
            resources.ApplyResources(this.grpBoxClassDistribution, "grpBoxClassDistribution");
            this.grpBoxClassDistribution.Name = "grpBoxClassDistribution";
            this.grpBoxClassDistribution.TabStop = false;
            // 
            // numClassSpan
            // 
            resources.ApplyResources(this.numClassSpan, "numClassSpan");
            this.numClassSpan.Name = "numClassSpan";
            this.numClassSpan.Enter += new System.EventHandler(this.numClassSpan_Enter);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // numClassCount
            // 
            resources.ApplyResources(this.numClassCount, "numClassCount");
            this.numClassCount.Name = "numClassCount";
            this.numClassCount.Enter += new System.EventHandler(this.numClassCount_Enter);
            // 
            // cboXAxis
            // 
            this.cboXAxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboXAxis.FormattingEnabled = true;
            resources.ApplyResources(this.cboXAxis, "cboXAxis");
            this.cboXAxis.Name = "cboXAxis";
            this.cboXAxis.SelectedIndexChanged += new System.EventHandler(this.cboXAxis_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // txtXAxisLabel
            // 
            resources.ApplyResources(this.txtXAxisLabel, "txtXAxisLabel");
            this.txtXAxisLabel.Name = "txtXAxisLabel";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.txtDiagramHeader);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.BackColor = System.Drawing.SystemColors.Control;
            this.label9.Name = "label9";
            // 
            // txtDiagramHeader
            // 
            resources.ApplyResources(this.txtDiagramHeader, "txtDiagramHeader");
            this.txtDiagramHeader.Name = "txtDiagramHeader";
            // 
            // panelAxisLabel
            // 
            this.panelAxisLabel.Controls.Add(this.label14);
            this.panelAxisLabel.Controls.Add(this.txtYAxisLabel);
            resources.ApplyResources(this.panelAxisLabel, "panelAxisLabel");
            this.panelAxisLabel.Name = "panelAxisLabel";
            // 
            // DiagramSettings
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiagramSettings";
            this.Style = (Crownwood.DotNetMagic.Common.VisualStyle)2;
            this.Load += new System.EventHandler(this.DiagramSettings_Load);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.panelYAxisClassDiagram.ResumeLayout(false);
            this.panelYAxisClassDiagram.PerformLayout();
            this.panelYAxisPeriodDiagram.ResumeLayout(false);
            this.panelYAxisPeriodDiagram.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.grpBoxClassDistribution.ResumeLayout(false);
            this.grpBoxClassDistribution.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numClassSpan)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numClassCount)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panelAxisLabel.ResumeLayout(false);
            this.panelAxisLabel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
