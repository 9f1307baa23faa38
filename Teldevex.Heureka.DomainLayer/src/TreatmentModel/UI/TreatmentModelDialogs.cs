/*
 * The settings dialogs that the treatment model control table's editors open (BreedingSettingsEditor,
 * RegenerationHeightEditor, RegenerationSettingsEditor, HeurekaCleaningConfigurationEditor): each shows a copy of the edited settings in
 * a property grid and hands the copy back when OK is chosen, so Cancel leaves the settings as they were.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.UI
{
    using System.Windows.Forms;
    using Teldevex.Heureka.BaseLayer.HeurekaForms;
    using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
    using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

    /// <summary>
    /// The property grid changes the given object directly, so the caller's settings stay untouched
    /// on Cancel only when a subclass passes a separate object. T is limited to reference types.
    /// </summary>
    public class SettingsCopyDialog<T> : HeurekaForm where T : class
    {
        public SettingsCopyDialog(T copy, string title)
        {
            Copy = copy;
            Text = title;
            Width = 520;
            Height = 560;
            StartPosition = FormStartPosition.CenterParent;
            // Each button's DialogResult closes a modal dialog with that result when it is
            // clicked, so no Click handler is needed.
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);
            // The grid is added before the button panel, so it is docked last and fills only the
            // space left above the bottom panel.
            Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = copy });
            Controls.Add(buttons);
            // Enter triggers OK and Esc triggers Cancel.
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// This is set once in the constructor, and subclasses expose it under their own property
        /// names.
        /// </summary>
        protected T Copy { get; }
    }

    public class BreedingSpecificationsDialog : SettingsCopyDialog<BreedingSpecificationDictionary>
    {
        /// <summary>
        /// Clone is called on the argument before the base constructor runs, so a null argument
        /// throws before any control is made.
        /// </summary>
        public BreedingSpecificationsDialog(BreedingSpecificationDictionary breedingSettings)
            : base(breedingSettings.Clone(), "Breeding")
        {
        }

        public BreedingSpecificationDictionary BreedingSettings => Copy;
    }

    public class RegenerationHeightDialog : SettingsCopyDialog<RegenerationHeight>
    {
        public RegenerationHeightDialog(RegenerationHeight height)
            : base(height.Clone(), "Regeneration height")
        {
        }

        public RegenerationHeight Schema => Copy;
    }

    public class RegenerationSettingsDialog : SettingsCopyDialog<RegenerationSettingsManager>
    {
        public RegenerationSettingsDialog(RegenerationSettingsManager regenerationSettings)
            : base(regenerationSettings.Clone(), "Regeneration")
        {
        }

        public RegenerationSettingsManager RegenerationSettings => Copy;
    }

    public class HeurekaCleaningConfigurationDialog : SettingsCopyDialog<HeurekaCleaningConfigurationDictionary>
    {
        public HeurekaCleaningConfigurationDialog(HeurekaCleaningConfigurationDictionary configurations)
            : base(configurations, "Cleaning Configuration")
        {
        }
    }
}
