/*
 * Lets the user tick the species groups a period selection is restricted to. SelectedSpecies is
 * read into the check boxes when set and built from them again on OK.
 */
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    /// <summary>
    /// CheckOnClick lets a single click toggle an item's tick instead of first selecting it.
    /// </summary>
    public class SelectSpeciesGroupsDialog : HeurekaForm
    {
        private readonly CheckedListBox _speciesListBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public SelectSpeciesGroupsDialog()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // With RightToLeft flow, Cancel, added first, sits at the right edge and OK to its
            // left.
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            Controls.Add(_speciesListBox);
            Controls.Add(buttons);
            // Enter and Escape press OK and Cancel, whose DialogResult values close the dialog
            // with that result.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            StartPosition = FormStartPosition.CenterParent;
            // Items are the enum values themselves, so the getter can cast checked items straight
            // back; Unknown is never offered.
            foreach (SpeciesGroupCode species in Enum.GetValues(typeof(SpeciesGroupCode)))
            {
                if (species != SpeciesGroupCode.Unknown)
                {
                    _speciesListBox.Items.Add(species);
                }
            }
        }

        public ISet<SpeciesGroupCode> SelectedSpecies
        {
            get
            {
                // Each read builds a new set, so changing the returned set ticks nothing; assign
                // the property to do that.
                return new HashSet<SpeciesGroupCode>(_speciesListBox.CheckedItems.Cast<SpeciesGroupCode>());
            }
            set
            {
                for (int i = 0; i < _speciesListBox.Items.Count; i++)
                {
                    // Every item is set, so groups absent from value are unticked; null unticks
                    // all, and values not in the list are ignored.
                    _speciesListBox.SetItemChecked(i, value != null && value.Contains((SpeciesGroupCode)_speciesListBox.Items[i]));
                }
            }
        }
    }
}
