/*
 * The stand viewer's thinning and selection-felling dialog: the treatment model's thinning (or
 * selection-felling) configuration on a ThinningConfigurationTabControl, and whether forest fuel is
 * taken out. The model, guide, intensity and forest fuel choice are kept in a configuration store
 * between uses; the species rows come from the control table. The specification the treatment
 * manager thins with is built from the dialog's configuration.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI;
using Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
    public class ThinningForm : HeurekaForm
    {
        /// <summary>
        /// Source of the starting configuration and of the limits (maximum intensity, minimum
        /// diameters, vary flag) that the two Get…Specification methods pass on.
        /// </summary>
        private readonly TreatmentModelControlTable _table;
        private readonly TreatmentType _treatmentType;
        /// <summary>
        /// A clone of the manager's configuration, so the tab edits never reach the control table
        /// directly; Cancel discards them, and only TransferSettings copies them back.
        /// </summary>
        private readonly ThinningConfiguration _configuration;
        private readonly ThinningConfigurationTabControl _tab;
        /// <summary>
        /// Kept outside the configuration object; ExtractForestFuel reads and writes its Checked
        /// state.
        /// </summary>
        private readonly CheckBox _forestFuelCheckBox = new CheckBox { Text = "Extract forest fuel", Dock = DockStyle.Bottom };

        /// <param name="wholeRotation">The settings are for the thinnings of a whole rotation (grow to
        /// final) rather than for one thinning now; the form is the same.</param>
        private ThinningForm(TreatmentModelControlTable table, TreatmentType treatmentType, bool wholeRotation)
        {
            _table = table;
            _treatmentType = treatmentType;
            bool selection = treatmentType == TreatmentType.Selection;
            // Selection takes the selection-felling configuration; every other treatment type
            // takes the thinning one.
            _configuration = (selection ? table.ThinningConfigurationManager.SelectionFellingConfiguration : table.ThinningConfigurationManager.ThinningConfiguration).Clone();
            _tab = new ThinningConfigurationTabControl(_configuration) { Dock = DockStyle.Fill };
            if (selection)
                _tab.SetupForSelectionForm();
            Text = selection ? Properties.Resources.ThinningForm_Selection_Felling_Settings : Properties.Resources.ThinningForm_Thinning_Settings;
            Width = 760;
            Height = 560;
            StartPosition = FormStartPosition.CenterParent;
            Button okButton = new Button { Text = "OK", Dock = DockStyle.Right };
            // Cancel closes through its DialogResult alone, while OK has none so that its click
            // handler can refuse to close.
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            okButton.Click += (s, e) =>
            {
                // Species rows out of range keep the dialog open.
                if (!_tab.ValidateData())
                    return;
                // Runs only after validation passes, so settings are saved only when the dialog
                // can close with OK.
                _tab.SaveSettings();
                DialogResult = DialogResult.OK;
            };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);
            // WinForms docks the last-added control first, so the button panel takes the bottom
            // edge, the check box sits above it and the tab fills the remaining space; changing
            // the add order changes this layout.
            Controls.Add(_tab);
            Controls.Add(_forestFuelCheckBox);
            Controls.Add(buttons);
            // Enter runs the same click handler, so it is validated like a click.
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// The form starts from the cloned configuration, and each stored value overrides it; a
        /// missing key keeps the clone's value, and forest fuel defaults to off.
        /// </summary>
        public static ThinningForm LoadThinningFormFromStore(ConfigurationStore store, TreatmentModelControlTable table, TreatmentType treatmentType, bool wholeRotation)
        {
            ThinningForm form = new ThinningForm(table, treatmentType, wholeRotation);
            ThinningConfiguration c = form._configuration;
            // Written as a string by SaveConfigToStore and read back as an enum, so the key names
            // in both methods must stay the same.
            c.ThinningModel = store.GetEnum("ThinningModel", c.ThinningModel);
            c.UseThinningGuide = store.GetBoolean("UseGuide", c.UseThinningGuide);
            c.ThinningIntensity = store.GetDouble("ThinningIntensity", c.ThinningIntensity);
            form.ExtractForestFuel = store.GetBoolean("ExtractForestFuel", false);
            return form;
        }

        /// <summary>
        /// Only the model, the guide flag, the intensity and the forest fuel choice are stored; the
        /// species rows are taken from the control table again on the next load.
        /// </summary>
        public void SaveConfigToStore(ConfigurationStore store)
        {
            store.SetString("ThinningModel", _configuration.ThinningModel.ToString());
            store.SetBoolean("UseGuide", _configuration.UseThinningGuide);
            store.SetDouble("ThinningIntensity", _configuration.ThinningIntensity);
            store.SetBoolean("ExtractForestFuel", ExtractForestFuel);
        }

        public bool ExtractForestFuel
        {
            get { return _forestFuelCheckBox.Checked; }
            set { _forestFuelCheckBox.Checked = value; }
        }

        public bool UseGuide => _configuration.UseThinningGuide;

        public ThinningModelType ThinningModel => _configuration.ThinningModel;

        /// <summary>
        /// Builds a new specification on each call, using the thinning minimum diameter and passing
        /// TreatmentType.Thinning explicitly.
        /// </summary>
        public ThinningSpecification GetThinningSpecification(TreatmentUnit treatmentUnit, IThinningGuide thinningGuide)
        {
            ThinningSpecification specification = new ThinningSpecification(extractHarvestResidues: ExtractForestFuel);
            specification.Update(_configuration, _table.MaxThinningIntensity, _table.MinDiameterThinning, thinningGuide, treatmentUnit,
                _table.VaryThinningIntensity, TreatmentType.Thinning);
            return specification;
        }

        /// <summary>
        /// Differs from GetThinningSpecification only in taking the selection-felling minimum
        /// diameter and a SelectionGuide, and in passing no treatment type.
        /// </summary>
        public ThinningSpecification GetSelectionSpecification(TreatmentUnit treatmentUnit, SelectionGuide selectionGuide)
        {
            ThinningSpecification specification = new ThinningSpecification(extractHarvestResidues: ExtractForestFuel);
            specification.Update(_configuration, _table.MaxThinningIntensity, _table.MinDiameterSelectionFelling, selectionGuide, treatmentUnit,
                _table.VaryThinningIntensity);
            return specification;
        }

        /// <summary>
        /// Writes the dialog's configuration into the control table's configuration.
        /// </summary>
        public void TransferSettings(TreatmentModelControlTable table, ThinningConfiguration configuration)
        {
            // The scalar values are copied, and the two species-row sets are cloned so that the
            // target configuration shares no objects with the dialog.
            configuration.ThinningModel = _configuration.ThinningModel;
            configuration.UseThinningGuide = _configuration.UseThinningGuide;
            configuration.ThinningIntensity = _configuration.ThinningIntensity;
            configuration.ThinningFirst = _configuration.ThinningFirst.Clone();
            configuration.ThinningLater = _configuration.ThinningLater.Clone();
        }

        /// <summary>
        /// The forest fuel choice, for the treatment programs the generator makes.
        /// </summary>
        public void TransferSettings(TpgControlTable table)
        {
            // Selection sets the selection-felling flag; every other treatment type sets the
            // thinning flag.
            if (_treatmentType == TreatmentType.Selection)
                table.ForestFuelExtractionSelectionFelling = ExtractForestFuel;
            else
                table.ForestFuelExtractionThinning = ExtractForestFuel;
        }
    }
}
