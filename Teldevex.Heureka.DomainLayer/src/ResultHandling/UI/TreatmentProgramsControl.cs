/*
 * The treatment programs of a simulation: its treatment units on the left and, for the unit
 * selected there, the stored alternatives on the right. "View details" (or a double click) opens a
 * page for each selected alternative through ViewAlternativeDetailsCommand.
 */
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class TreatmentProgramsControl : UserControl
    {
        private readonly ListBox _treatmentUnitsListBox = new ListBox { Dock = DockStyle.Fill, DisplayMember = nameof(TreatmentUnitResultEntity.Description) };
        /// <summary>
        /// MultiExtended allows several alternatives to be selected with Shift and Ctrl; each item
        /// is a plain int alternative number.
        /// </summary>
        private readonly ListBox _alternativesListBox = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
        private readonly Button _viewDetailsButton = new Button { Text = "View details", Dock = DockStyle.Bottom };
        private Simulation _simulation;
        /// <summary>
        /// Maps each treatment unit's Guid to its alternative numbers; it stays empty until
        /// Simulation is set.
        /// </summary>
        private Dictionary<Guid, List<int>> _alternatives = new Dictionary<Guid, List<int>>();

        public TreatmentProgramsControl()
        {
            var splitContainer = new SplitContainer { Dock = DockStyle.Fill };
            splitContainer.Panel1.Controls.Add(_treatmentUnitsListBox);
            splitContainer.Panel2.Controls.Add(_alternativesListBox);
            splitContainer.Panel2.Controls.Add(_viewDetailsButton);
            Controls.Add(splitContainer);
            // Each change of the selected unit refills the alternatives list through
            // showAlternatives.
            _treatmentUnitsListBox.SelectedIndexChanged += (s, e) => showAlternatives();
            _alternativesListBox.DoubleClick += (s, e) => viewDetails();
            _viewDetailsButton.Click += (s, e) => viewDetails();
        }

        public Simulation Simulation
        {
            get { return _simulation; }
            set
            {
                _simulation = value;
                // value is dereferenced here, so the property must be set to a non-null
                // simulation.
                _alternatives = value.GetAlternatives();
                // Only units with an entry in the alternatives map are listed, so a unit without
                // stored alternatives never appears on the left.
                _treatmentUnitsListBox.DataSource = value.GetTreatmentUnitData().Where(t => _alternatives.ContainsKey(t.TreatmentUnitGuid)).ToList();
            }
        }

        public TabbedGroups TabbedGroups { get; set; }

        /// <summary>
        /// Guid.Empty when nothing is selected; showAlternatives then normally finds no entry and
        /// leaves the list empty.
        /// </summary>
        public Guid SelectedTreatmentUnit => (_treatmentUnitsListBox.SelectedItem as TreatmentUnitResultEntity)?.TreatmentUnitGuid ?? Guid.Empty;

        public string SelectedTreatmentUnitDescription => (_treatmentUnitsListBox.SelectedItem as TreatmentUnitResultEntity)?.Description ?? string.Empty;

        public IEnumerable<int> GetSelectedAlternatives()
        {
            // ToList copies the selection, so later selection changes do not alter the returned
            // sequence.
            return _alternativesListBox.SelectedItems.Cast<int>().ToList();
        }

        private void showAlternatives()
        {
            // Cleared first so that a unit with no entry shows an empty list rather than the
            // previous unit's alternatives.
            _alternativesListBox.Items.Clear();
            if (_alternatives.TryGetValue(SelectedTreatmentUnit, out var alternatives))
            {
                _alternativesListBox.Items.AddRange(alternatives.Cast<object>().ToArray());
            }
        }

        private void viewDetails()
        {
            // Does nothing until TabbedGroups is assigned or while no alternative is selected; the
            // command is handed this control itself.
            if (TabbedGroups != null && _alternativesListBox.SelectedItems.Count > 0)
            {
                new ViewAlternativeDetailsCommand(TabbedGroups, this).Do();
            }
        }
    }
}
