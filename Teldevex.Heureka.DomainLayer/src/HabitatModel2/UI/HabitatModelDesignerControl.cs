/*
 * Lets a user edit a habitat model in a Windows Forms control. Assigning HabitatModel spreads the
 * model over text boxes, check boxes and three condition containers; reading it validates the
 * fields and builds a new model from them, or returns null if validation fails. TextChanged
 * handlers keep radius, area, minimum area and minimum-area percent in step, and they detach each
 * other's handlers or set a flag so an edit does not bounce back. KeyPress handlers filter typed
 * characters, the reduction factor shows or hides the interior-edge fields, and a context menu
 * moves HabitatScore1 conditions into HabitatScore05.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.HabitatModel2.Models;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2.UI
{
    using Teldevex.Heureka.DomainLayer.HabitatModel.Models;
    using HabitatModel = Teldevex.Heureka.DomainLayer.HabitatModel2.Models.HabitatModel;

    public partial class HabitatModelDesignerControl : UserControl
    {
        /// <summary>
        /// Replaced by loadHabitatModel; getHabitatModel builds a fresh model from the controls and
        /// does not read this field.
        /// </summary>
        private HabitatModel _habitatModel;
        /// <summary>
        /// Name captured when a model is loaded, so callers can compare it with the current text
        /// after the user renames the model.
        /// </summary>
        private string _originalHabitatModelName;
        /// <summary>
        /// Raised with the new text on every change to the name box, including the change made
        /// while a model is loaded.
        /// </summary>
        public EventHandler<string> ModelNameChanged;

        public HabitatModelDesignerControl()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it configures the combo box and menu
            // that InitializeComponent created.
            loadControls();
        }

        private void loadControls()
        {
            var resources = Properties.Resources.ResourceManager;


            // EnumType, Subset and ResourceManager are set between BeginInit and EndInit, so the
            // combo box applies them together. The selection is only set after EndInit.
            this._enumComboBoxHabitatModelType.BeginInit();
            this._enumComboBoxHabitatModelType.EnumType = typeof (HabitatModelType);
            this._enumComboBoxHabitatModelType.Subset = _habitatModelTypes;
            this._enumComboBoxHabitatModelType.ResourceManager = resources;
            this._enumComboBoxHabitatModelType.MultipleSelect = false;
            this._enumComboBoxHabitatModelType.EndInit();
            // The subset has a single entry, so a new control starts with Raster selected and the
            // type check in InputIsValid passes.
            this._enumComboBoxHabitatModelType.SelectedValue = _habitatModelTypes[0];

            _habitatModel = new HabitatModel();
            this.contextMenuStrip1.Visible = false;

        }

        /// <summary>
        /// The single allowed model type; the static initializer has run before any constructor
        /// calls loadControls.
        /// </summary>
        private static object[] _habitatModelTypes = new object[]
                                                         {
                                                             HabitatModelType.Raster
                                                         };



        public string OriginalHabitatModelName
        {
            get { return _originalHabitatModelName; }
        }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public HabitatModel HabitatModel
        {
            get
            {
                // Returns null when InputIsValid rejects the fields, after that method has shown a
                // warning, so callers must check for null.
                return getHabitatModel();
            }
            set
            {
                loadHabitatModel(value);
            }
        }
        private HabitatModelType HabitatModelType
        {
            get
            {
                // Reports Undefined when nothing is selected, instead of failing on the cast of a
                // null value.
                if (_enumComboBoxHabitatModelType.SelectedValue == null)
                    return HabitatModelType.Undefined;
                
                return (HabitatModelType) _enumComboBoxHabitatModelType.SelectedValue;
            }
            set { _enumComboBoxHabitatModelType.SelectedValue = value; }
        }
        
        private double CellSize
        {
            get
            {
                double cellsize;
                if (double.TryParse(_numEditCellSize.Text, out cellsize))
                    return cellsize;
                // Unparseable text reads as 0, which InputIsValid rejects because the cell size
                // must be at least 1.
                return 0;
            }
        }
        private ReductionFactorInteriorEdge ReductionFactorInteriorEdge
        {
            get
            {
                // Each read builds a new object from the current text, so later edits are picked
                // up on the next read.
                var res = new ReductionFactorInteriorEdge();
                int distance;
                // Non-integer text such as "12,5" fails int.TryParse and gives a distance of 0.
                res.Distance = int.TryParse(_textBoxDistance.Text, out distance) ? distance : 0;
                double factor;
                // An unparseable factor leaves Factor as the new object sets it.
                if (double.TryParse(_numEditFactor.Text, out factor))
                    res.Factor = factor;
                // The check box feeds HandleMissingDataAsOpenLand on the model; loadHabitatModel
                // maps it back the same way.
                res.HandleMissingDataAsOpenLand = _checkBoxHandleMissingDataAsNoLand.Checked;
                return res;
            }
        }

        private NeighborhoodCriteria NeighborhoodCriteria
        {
            get
            {
                double radius;
                double minimumArea;
                double area;
                double minimumAreaPercent;
                // Every unparseable field becomes 0. Enabled is read from the check box, and the
                // values are read even when their boxes are disabled.
                return new NeighborhoodCriteria
                {
                    Radius = double.TryParse(_textBoxRadius.Text, out radius) ? radius : 0,
                    MinimumArea = double.TryParse(_textBoxMinimumArea.Text, out minimumArea) ? minimumArea : 0,
                    Enabled = _checkBoxUseNeighborhoodCriteria.Checked,
                    MinimumAreaPercent = double.TryParse(_textBoxMinimumAreaPercent.Text, out minimumAreaPercent) ? minimumAreaPercent : 0,
                    Area = double.TryParse(_numEditArea.Text, out area) ? area : 0

                };
            }
        }

        private void loadHabitatModel(HabitatModel model)
        {
            _habitatModel = model;
            // Kept before the name box is filled, so OriginalHabitatModelName reflects the loaded
            // model and not later edits.
            _originalHabitatModelName = model.Name;
            // Changing the text fires _textBoxName_TextChanged, so ModelNameChanged is raised
            // during loading.
            this._textBoxName.Text = model.Name;
            this._numEditCellSize.Text = model.CellSize.ToString();
            this._enumComboBoxHabitatModelType.SelectedValue = model.HabitatModelType;
            // A new outer list is passed that holds the model's own inner lists. getHabitatModel
            // later turns each inner list into a new List.
            this._conditionPropertyContainerControlHabitatScore1.ConditionProperties = new List<IList<ConditionProperty>>(model.ConditionPropertiesHabitatScore1);
            this._conditionPropertyContainerControlHabitatScore05.ConditionProperties = new List<IList<ConditionProperty>>(model.ConditionPropertiesHabitatScore05);
            // Order matters here. Setting the radius fires _textBoxRadius_TextChanged, which
            // derives the area and resets minimum area to "0". The next line then puts the stored
            // minimum area back, and that triggers the percent calculation against the new area.
            this._textBoxRadius.Text = model.NeighborhoodCriteria.Radius.ToString();
            this._textBoxMinimumArea.Text = model.NeighborhoodCriteria.MinimumArea.ToString();
            this._checkBoxUseNeighborhoodCriteria.Checked = model.NeighborhoodCriteria.Enabled;
            // Setting the factor fires _numEditFactor_TextChanged, which shows the interior-edge
            // fields only when the factor is above 0.
            this._numEditFactor.Text = model.ReductionFactorInteriorEdge.Factor.ToString();
            this._textBoxDistance.Text = model.ReductionFactorInteriorEdge.Distance.ToString();
            this._checkBoxHandleMissingDataAsNoLand.Checked = model.ReductionFactorInteriorEdge.HandleMissingDataAsOpenLand;
            this._conditionPropertyContainerControlInteriorEdge.ConditionProperties = new List<IList<ConditionProperty>>(model.ConditionPropertiesInteriorEdge);
            

        }
        private HabitatModel getHabitatModel()
        {
            
            if (!InputIsValid())
                return null;

            // Each access to NeighborhoodCriteria and ReductionFactorInteriorEdge reparses the
            // text boxes into a new object. All the reads happen in one call, so the values agree.
            var habitatModel = new HabitatModel(_textBoxName.Text,
                HabitatModelType,
                this._conditionPropertyContainerControlHabitatScore1.ConditionProperties.Select(c => c.ToList()).ToList(),
                this._conditionPropertyContainerControlHabitatScore05.ConditionProperties.Select(c => c.ToList()).ToList(),
                this.NeighborhoodCriteria.Radius,
                this.NeighborhoodCriteria.MinimumArea,
                this.NeighborhoodCriteria.Area,
                this.NeighborhoodCriteria.MinimumAreaPercent,
                this.NeighborhoodCriteria.Enabled, ReductionFactorInteriorEdge.Factor,
                ReductionFactorInteriorEdge.Distance,
                CellSize,
                ReductionFactorInteriorEdge.HandleMissingDataAsOpenLand,
                this._conditionPropertyContainerControlInteriorEdge.ConditionProperties.Select(c => c.ToList()).ToList());
            
            
            return habitatModel;
        }

        /// <summary>
        /// Only the input fields and labels follow the check box; the check box itself stays
        /// enabled, so the user can turn the criteria back on.
        /// </summary>
        private void _checkBoxUseNeighborhoodCriteria_CheckedChanged(object sender, EventArgs e)
        {
            if (_checkBoxUseNeighborhoodCriteria.Checked)
            {
                
                this._labelMinimumArea.Enabled = true;
                _labelMinimumAreaUnits.Enabled = true;
                _textBoxMinimumArea.Enabled = true;
                _textBoxMinimumAreaPercent.Enabled = true;
                _labelMinumumAreaPercent.Enabled = true;
                _numEditArea.Enabled = true;
                _labelAreaUnit.Enabled = true;
                _labelRadius.Enabled = true;
                _labelRadiusUnit.Enabled = true;
                _textBoxRadius.Enabled = true;
            }
            else
            {
                _labelMinimumArea.Enabled = false;
                _labelMinimumAreaUnits.Enabled = false;
                _textBoxMinimumArea.Enabled = false;
                _textBoxMinimumAreaPercent.Enabled = false;
                _labelMinumumAreaPercent.Enabled = false;
                _numEditArea.Enabled = false;
                _labelAreaUnit.Enabled = false;
                _labelRadius.Enabled = false;
                _labelRadiusUnit.Enabled = false;
                _textBoxRadius.Enabled = false;
            }

        }

        /// <summary>
        /// The factor box and its label are not in this group, so they stay visible and the user
        /// can raise the factor again.
        /// </summary>
        private void InteriorEdgeControlsVisible(bool visible)
        {
            _labelDistance.Visible = visible;
            _labelDistanceUnit.Visible = visible;
            _textBoxDistance.Visible = visible;
            _checkBoxHandleMissingDataAsNoLand.Visible = visible;
            _conditionPropertyContainerControlInteriorEdge.Visible = visible;
        }
        private bool InputIsValid()
        {

            // In the designer, validation is skipped, so no message boxes appear while the control
            // is being designed.
            if (DesignMode) return true;

            // Checks run in a fixed order and stop at the first failure, so the user sees one
            // warning at a time.
            if (_textBoxName.Text.Length == 0)
            {

                MessageBox.Show(string.Format(Properties.Resources.HabitatModelDesignerControl_Habitat_Model_needs_a_name), Properties.Resources.HabitatModelDesignerControl_Validation, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            double cellsize;
            // An unparseable value leaves cellsize at 0 and fails the check below, the same as a
            // value such as 0,5.
            double.TryParse(_numEditCellSize.Text, out cellsize);
            if (cellsize < 1)
            {

                MessageBox.Show(Properties.Resources.HabitatModelDesignerControl_CellSize_Greater_Than_1, Properties.Resources.HabitatModelDesignerControl_Validation, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (_enumComboBoxHabitatModelType.SelectedValue == null)
            {
                MessageBox.Show(string.Format(Properties.Resources.HabitatModelDesignerControl_Habitat_Model_needs_a_type), Properties.Resources.HabitatModelDesignerControl_Validation, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Only HabitatScore1 is required to have conditions; HabitatScore05 and interior edge
            // may be empty.
            if (this._conditionPropertyContainerControlHabitatScore1.ConditionProperties.Count == 0)
            {
                MessageBox.Show(string.Format(Properties.Resources.HabitatModelDesignerControl_Habitat_Model_needs_a_condition_for_Habitat_Score_1), Properties.Resources.HabitatModelDesignerControl_Validation, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        private void _textBoxRadius_KeyPress(object sender, KeyPressEventArgs e)
        {
            ValidateDouble2Decimals(sender, e);
        }

        /// <summary>
        /// Validate input. Enable input [0-9] and [,]. Avoid duplication of [,]
        /// </summary>
        private static void ValidateNumericInput(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && e.KeyChar != ',')
                e.Handled = true;

            if (e.KeyChar == ',' && (sender as TextBox).Text.IndexOf(',') > -1)
                e.Handled = true;
        }
        /// <summary>
        /// Validate input. Enable input [0-9].
        /// </summary>
        private static void ValidateIntegerInput(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
                e.Handled = true;
        }

        private void _textBoxRadius_TextChanged(object sender, EventArgs e)
        {
            // The area handler is detached while the area is written, so its radius recalculation
            // does not fire this handler again. The finally block reattaches it even if the
            // calculation throws.
            _numEditArea.TextChanged -= _numEditArea_TextChanged;
            try
            {


                // An empty radius leaves the area unchanged but still resets the minimum area.
                if (_textBoxRadius.Text.Length > 0)
                {
                    var manager = new HabitatModelManager();
                    double radius;
                    if (double.TryParse(_textBoxRadius.Text, out radius))
                        _numEditArea.Text = Math.Round(manager.CalculateArea(radius), 2).ToString();
                }
                // The minimum area is reset after the area has been updated, so
                // UpdateMinAreaPercent divides by the new area and the percent becomes 0.
                _textBoxMinimumArea.Text = "0";
            }
            finally
            {
                _numEditArea.TextChanged += _numEditArea_TextChanged;
            }
        }


        private bool MinimumAreaIsValid()
        {
            double n;
            bool isValid = double.TryParse(_textBoxMinimumArea.Text, out n);
            if (!isValid)
            {
                // Shown only for non-empty text, because UpdateMinAreaPercent returns on empty
                // text before calling this.
                MessageBox.Show(string.Format(Properties.Resources.HabitatModelDesignerControl_MinimumAreaIsValid_MinimumAreaIsValid_Area_only_accepts_decimal_number), Properties.Resources.HabitatModelDesignerControl_Validation, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set while the percent box drives the minimum area, so UpdateMinAreaPercent does not
        /// recompute the percent from its own rounded result.
        /// </summary>
        private bool _percentChanging = false;
        private void _textBoxMinimumArea_KeyPress(object sender, KeyPressEventArgs e)
        {
            ValidateDouble2Decimals(sender, e);
        }

        private void _textBoxMinimumArea_TextChanged(object sender, EventArgs e)
        {
            UpdateMinAreaPercent();
        }
        private void UpdateMinAreaPercent()
        {
            // Returning on empty text lets the user clear the box without a warning.
            if (_textBoxMinimumArea.Text.Length <= 0) return;
            if (!MinimumAreaIsValid()) return;

            if (_percentChanging) return;

            double minArea;
            if (!double.TryParse(_textBoxMinimumArea.Text, out minArea)) return;

            // With no area there is nothing to divide by, so the percent is left as it was.
            // Example: minimum area 5 and area 20 gives 5 / 20 * 100 = 25.
            if (NeighborhoodCriteria.Area > 0)
            {
                // The percent handler is detached so the rounded percent does not overwrite the
                // minimum area.
                _textBoxMinimumAreaPercent.TextChanged -= _textBoxMinimumAreaPercent_TextChanged;
                try
                {
                    _textBoxMinimumAreaPercent.Text = Math.Round(minArea / NeighborhoodCriteria.Area * 100, 2).ToString();
                }
                finally
                {
                    _textBoxMinimumAreaPercent.TextChanged += _textBoxMinimumAreaPercent_TextChanged;
                }

            }
        }

        private void _textBoxMinimumAreaPercent_TextChanged(object sender, EventArgs e)
        {
            // The flag stays set while the minimum area is written below, because that write fires
            // UpdateMinAreaPercent.
            _percentChanging = true;
            double percent ;
            // Example: a percent of 12,5 with an area of 20 gives 12,5 / 100 * 20 = 2,5 as the
            // minimum area.
            if (double.TryParse(_textBoxMinimumAreaPercent.Text, out percent))
                _textBoxMinimumArea.Text = Math.Round(percent / 100 * NeighborhoodCriteria.Area, 2).ToString();

            _percentChanging = false;
        }

        private void _textBoxMinimumAreaPercent_KeyPress(object sender, KeyPressEventArgs e)
        {
            ValidateDouble2Decimals(sender, e);
        }

        /// <summary>
        /// Accepts digits, control keys and one comma. Once the text contains a comma followed by
        /// two digits, every key except backspace (char 8) is refused: with "3,14" a typed '5' is
        /// blocked.
        /// </summary>
        private static void ValidateDouble2Decimals(object sender, KeyPressEventArgs e)
        {
            // Characters are compared with a comma, while double.TryParse elsewhere uses the
            // current culture's format.
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && e.KeyChar != ',')
                e.Handled = true;

            if (e.KeyChar == ',' && (sender as TextBox).Text.IndexOf(',') > -1)
                e.Handled = true;

            if (System.Text.RegularExpressions.Regex.IsMatch((sender as TextBox).Text, @"\,\d\d") && e.KeyChar != 8)
                e.Handled = true;

            
        }

        private void _numEditFactor_TextChanged(object sender, EventArgs e)
        {
            double factor;
            if (!double.TryParse(_numEditFactor.Text, out factor))
                return;

            // Text that does not parse leaves the visibility unchanged. A factor of 0 hides the
            // distance, the check box and the interior-edge conditions.
            InteriorEdgeControlsVisible(factor > 0);
        }

        private void _numEditFactor_KeyPress(object sender, KeyPressEventArgs e)
        {
            double factor;
            // If the text does not parse, factor is 0, so the range check on the next line does
            // not block anything.
            var factorIsNumeric = double.TryParse((sender as TextBox).Text, out factor);

            // For an out-of-range value such as "1" or "2", only backspace or a comma is let
            // through.
            if ((factor < 0 || factor >= 1) && e.KeyChar != 8 && (sender as TextBox).Text.Length > 0 && e.KeyChar != ',')
                e.Handled = true;
            // Once the text reads exactly 1, only backspace is accepted, so 1 cannot be extended.
            if (factor == 1 && e.KeyChar != 8) // Only allow 1 if nothing eas entered, ie. only clear input allowed"
                e.Handled = true;
            // Blocks a second zero after a lone "0", so the text cannot become "00".
            if (e.KeyChar == '0' && factor == 0 && e.KeyChar != 8 && factorIsNumeric && (sender as TextBox).Text.Length == 1)
                e.Handled = true;
            // In an empty box only '1' or '0' may start the value. Example: "0" then ',' then "25"
            // gives "0,25", and after two decimals further digits are refused.
            if (e.KeyChar != '1' && e.KeyChar != '0' && (sender as TextBox).Text.Length == 0)
                e.Handled = true;

            if (System.Text.RegularExpressions.Regex.IsMatch((sender as TextBox).Text, @"\,\d\d") && e.KeyChar != 8)
                e.Handled = true;
        }

        private void _textBoxName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Prevent weird characters and path markers
            if (System.IO.Path.GetInvalidFileNameChars().Contains(e.KeyChar) && e.KeyChar != 8)
            {
                e.Handled = true;
            }
        }

        private void CopyConditionsFromHabScore1ToHabScore05()
        {
            var conditionPropertyListAll = new List<ConditionProperty>();
            // Only the first inner list of each container is used; any further groups are ignored.
            var conditionPropertyListHabScore1 = _conditionPropertyContainerControlHabitatScore1.ConditionProperties.FirstOrDefault()?.ToList();
            var conditionPropertyListHabScore05 = _conditionPropertyContainerControlHabitatScore05.ConditionProperties.FirstOrDefault()?.ToList();
            if (conditionPropertyListHabScore05 != null)
                conditionPropertyListAll.AddRange(conditionPropertyListHabScore05);
            if (conditionPropertyListHabScore1 != null)
                conditionPropertyListAll.AddRange(conditionPropertyListHabScore1);
            // The result is one inner list, with the HabitatScore05 conditions first and those of
            // HabitatScore1 appended. Example: HabitatScore05 [A] and HabitatScore1 [B, C] give
            // [[A, B, C]]. Duplicates are kept.
            var conditionsOuter = new List<IList<ConditionProperty>>();
            conditionsOuter.Add(conditionPropertyListAll);
            _conditionPropertyContainerControlHabitatScore05.ConditionProperties = conditionsOuter;
        }

        private void ReplaceConditionsInHabScore05WithHabScore1Conditions()
        {
            // Unlike the copy, this keeps every group of HabitatScore1 and drops whatever
            // HabitatScore05 held.
            var conditionPropertyListHabScore1 = new List<IList<ConditionProperty>>(_conditionPropertyContainerControlHabitatScore1.ConditionProperties);
            _conditionPropertyContainerControlHabitatScore05.ConditionProperties = conditionPropertyListHabScore1;
        }


        /// <summary>
        /// The designer attaches this menu to the HabitatScore1 and interior-edge containers. Both
        /// items act on HabitatScore1 and HabitatScore05, whichever container opened the menu.
        /// </summary>
        private void copyToHabitatScore05ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyConditionsFromHabScore1ToHabScore05();
        }

        private void replaceHabitatScore05With1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReplaceConditionsInHabScore05WithHabScore1Conditions();
        }


        private void _numEditArea_KeyPress(object sender, KeyPressEventArgs e)
        {
            ValidateDouble2Decimals(sender, e);
        }

        private void _numEditArea_TextChanged(object sender, EventArgs e)
        {
            // This mirrors _textBoxRadius_TextChanged: the radius handler is detached so the
            // derived radius does not recompute the area, and the finally block reattaches it.
            _textBoxRadius.TextChanged -= _textBoxRadius_TextChanged;
            try
            {
                if (_numEditArea.Text.Length > 0)
                {
                    HabitatModelManager manager = new HabitatModelManager();
                    double area;
                    if (double.TryParse(_numEditArea.Text, out area))
                        _textBoxRadius.Text = Math.Round(manager.CalculateRadius(area), 2).ToString();
                }
                // Resetting the minimum area to "0" after the area changes also drives the percent
                // to 0 through UpdateMinAreaPercent.
                _textBoxMinimumArea.Text = "0";
            }
            finally
            {
                _textBoxRadius.TextChanged += _textBoxRadius_TextChanged;
            }

        }


        private void _numEditCellSize_KeyPress(object sender, KeyPressEventArgs e)
        {
            ValidateDouble2Decimals(sender, e);
        }

        private void _textBoxName_TextChanged(object sender, EventArgs e)
        {
            // The null-conditional call leaves name edits harmless when no handler is attached.
            ModelNameChanged?.Invoke(this, _textBoxName.Text);
        }
    }
}
