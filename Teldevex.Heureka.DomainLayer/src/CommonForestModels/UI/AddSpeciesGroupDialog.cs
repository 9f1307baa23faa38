/*
 * A modal dialog that lets the user pick one species group from a list given by the caller. The
 * list and the title are set in the public constructor, and the first entry is preselected. The OK
 * and Cancel buttons set DialogResult, and the caller then reads SelectedSpecies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MultiLang;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels.UI
{
    /// <summary>
    /// A dialog for selecting a species group from a list
    /// </summary>
    public partial class AddSpeciesGroupDialog : HeurekaForm
    {
        private AddSpeciesGroupDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameterless constructor runs first, so the designer's controls exist before they
        /// are filled. An empty list throws ArgumentException with a localized message.
        /// </summary>
        public AddSpeciesGroupDialog(IList<SpeciesGroupCode>
                                         specises, string header)
            : this()
        {
            if (specises.Count == 0)
            {
                string msg = ml.ml_string(673, "Species list may not be empty");
                throw new ArgumentException(msg);
            }
            _speciesComboBox.Items.Clear();
            foreach (SpeciesGroupCode species in specises)
            {
                _speciesComboBox.Items.Add(species);
            }
            // Preselecting the first entry means SelectedSpecies always has a value when the
            // dialog closes with OK.
            _speciesComboBox.SelectedIndex = 0;
            Text = header;
        }

        public SpeciesGroupCode SelectedSpecies
        {
            // The cast holds because only SpeciesGroupCode values are added to the combo box, and
            // its drop-down-list style allows no typed text.
            get { return (SpeciesGroupCode)_speciesComboBox.SelectedItem; }
        }

        private void AddTimberPricelistDialog_HelpButtonClicked(
            object sender, CancelEventArgs e)
        {
            // The help is opened with an empty topic.
            HeurekaHelp.ShowHelp(this, "");
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
