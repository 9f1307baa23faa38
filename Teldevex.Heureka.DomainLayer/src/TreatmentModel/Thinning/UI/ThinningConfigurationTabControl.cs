/*
 * One tab of ThinningConfigurationDialog: edits a ThinningConfiguration (thinning model, guide or
 * fixed intensity, the species rows of the first and of the later thinnings, and the old Hugin
 * model's selection parameters for both) on copies, and writes them back on SaveSettings.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    public class ThinningConfigurationTabControl : UserControl
    {
        private readonly ThinningConfiguration _configuration;
        private readonly ThinningPerSpeciesList _first;
        private readonly ThinningPerSpeciesList _later;
        /// <summary>
        /// Items are the boxed values of ThinningModelType, so the constructor selects by enum
        /// value and SaveSettings can cast SelectedItem straight back.
        /// </summary>
        private readonly ComboBox _modelComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly CheckBox _useGuideCheckBox = new CheckBox { Text = "Use thinning guide", AutoSize = true };
        /// <summary>
        /// NumericUpDown throws when Value is set outside Minimum to Maximum, which is why the
        /// constructor clamps the stored intensity into 0 to 1 first.
        /// </summary>
        private readonly NumericUpDown _intensityUpDown = new NumericUpDown { Minimum = 0, Maximum = 1, DecimalPlaces = 2, Increment = 0.05m, Width = 80 };
        /// <summary>
        /// createGrid is static because field initializers cannot call instance methods.
        /// </summary>
        private readonly DataGridView _firstGrid = createGrid();
        private readonly DataGridView _laterGrid = createGrid();
        private readonly HuginOldParametersControl _oldFirst;
        private readonly HuginOldParametersControl _oldLater;
        private readonly TableLayoutPanel _layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };

        public ThinningConfigurationTabControl(ThinningConfiguration configuration)
        {
            _configuration = configuration;
            // The species lists are edited as clones, so the configuration keeps its old rows
            // until SaveSettings; after it, the configuration holds these same lists and later
            // grid edits reach it directly.
            _first = configuration.ThinningFirst.Clone();
            _later = configuration.ThinningLater.Clone();
            // These controls get the configuration's own parameter objects, and SaveSettings
            // writes back into those same objects.
            _oldFirst = new HuginOldParametersControl(configuration.OldHuginThinningParametersFirst) { Dock = DockStyle.Fill };
            _oldLater = new HuginOldParametersControl(configuration.OldHuginThinningParametersLater) { Dock = DockStyle.Fill };

            _modelComboBox.Items.AddRange(Enum.GetValues(typeof(ThinningModelType)).Cast<object>().ToArray());
            _modelComboBox.SelectedItem = configuration.ThinningModel;
            _useGuideCheckBox.Checked = configuration.UseThinningGuide;
            // For example, a stored intensity of 1.4 shows as 1 and -0.2 as 0, and SaveSettings
            // then stores the clamped value.
            _intensityUpDown.Value = (decimal)Math.Max(0, Math.Min(1, configuration.ThinningIntensity));
            // The handler only reacts to later changes, so the next line sets the starting state
            // to match the loaded checkbox.
            _useGuideCheckBox.CheckedChanged += (s, e) => _intensityUpDown.Enabled = !_useGuideCheckBox.Checked;
            _intensityUpDown.Enabled = !_useGuideCheckBox.Checked;
            // With AutoGenerateColumns on, each grid builds its columns from the row type's
            // properties.
            _firstGrid.DataSource = _first;
            _laterGrid.DataSource = _later;

            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            top.Controls.AddRange(new Control[] { new Label { Text = "Thinning model", AutoSize = true }, _modelComboBox, _useGuideCheckBox,
                new Label { Text = "Thinning intensity", AutoSize = true }, _intensityUpDown });
            _layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            _layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            // Row 0 holds the shared controls across both columns; below it, column 0 is the first
            // thinning and column 1 the later ones, each with a label, a species grid and the old
            // Hugin parameters.
            _layout.Controls.Add(top, 0, 0);
            _layout.SetColumnSpan(top, 2);
            _layout.Controls.Add(new Label { Text = "First thinning", AutoSize = true }, 0, 1);
            _layout.Controls.Add(new Label { Text = "Later thinnings", AutoSize = true }, 1, 1);
            _layout.Controls.Add(_firstGrid, 0, 2);
            _layout.Controls.Add(_laterGrid, 1, 2);
            _layout.Controls.Add(_oldFirst, 0, 3);
            _layout.Controls.Add(_oldLater, 1, 3);
            Controls.Add(_layout);
        }

        private static DataGridView createGrid()
        {
            return new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = true, AllowUserToAddRows = false, Height = 160 };
        }

        /// <summary>
        /// Selection felling has no choice of model and no old Hugin parameters.
        /// </summary>
        public void SetupForSelectionForm()
        {
            _modelComboBox.Enabled = false;
            _oldFirst.Visible = _oldLater.Visible = false;
        }

        /// <summary>
        /// True when every species row keeps a share of 0 to 100 percent of the basal area and its
        /// Hugin weights lie between -1 and 1.
        /// </summary>
        public bool ValidateData()
        {
            // EndEdit commits a cell still being edited into its bound row, so the check below
            // sees the typed value.
            _firstGrid.EndEdit();
            _laterGrid.EndEdit();
            // For example, a basal area share of 100 passes and 100.5 fails, and a weight of -1
            // passes while -1.2 fails; with no rows at all, All returns true.
            return _first.Concat(_later).All(row => row.BasalArea >= 0 && row.BasalArea <= 100
                && Math.Abs(row.AboveBelow) <= 1 && Math.Abs(row.LargestSecondLargest) <= 1 && Math.Abs(row.SecondSmallestSmallest) <= 1);
        }

        public void SaveSettings()
        {
            _configuration.ThinningModel = (ThinningModelType)_modelComboBox.SelectedItem;
            _configuration.UseThinningGuide = _useGuideCheckBox.Checked;
            _configuration.ThinningIntensity = (double)_intensityUpDown.Value;
            _configuration.ThinningFirst = _first;
            _configuration.ThinningLater = _later;
            _oldFirst.SaveSettingsIntoParameters(_configuration.OldHuginThinningParametersFirst);
            _oldLater.SaveSettingsIntoParameters(_configuration.OldHuginThinningParametersLater);
        }
    }
}
