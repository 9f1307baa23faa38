/*
 * The new-project wizard's price list page: the project's price lists on the left, the chosen one
 * in a property grid on the right. Add puts a new list in the project, Remove takes the chosen one
 * out after the user confirms; an edit that leaves the list invalid shows its validation errors,
 * and Save (the wizard's Next) holds the page while any list is invalid. Below the properties, the chosen
 * list's timber prices: one timber list per species group (added for a group the list lacks, or
 * removed), its diameter classes typed in a grid with the butt, middle and top log price of each.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.CommonForestModels.UI;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    /// <summary>
    /// The control keeps no copy of the price lists: every edit goes straight into the project's
    /// items. A change of selection cascades through fillList, then fillTimber, then
    /// fillTimberGrid, and each step reads the selection the step before it set.
    /// </summary>
    public class ProjectPricelistsEditorControl : UserControl
    {
        private readonly IProject _project;
        private readonly ListBox _pricelistsListBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly PropertyGrid _propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
        private readonly Button _addButton = new Button { Text = Resources.ProjectPricelistsEditorDialog_Add, Dock = DockStyle.Left };
        private readonly Button _removeButton = new Button { Text = Resources.ProjectPricelistsEditorDialog_Remove_Pricelist, Dock = DockStyle.Left, AutoSize = true };
        private readonly ComboBox _timberComboBox = new ComboBox { Dock = DockStyle.Left, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button _addTimberButton = new Button { Text = Resources.ProjectPricelistsEditorDialog_Add_timber_pricelist, Dock = DockStyle.Left, AutoSize = true };
        private readonly Button _removeTimberButton = new Button { Text = Resources.ProjectPricelistsEditorDialog_Remove_timber.TrimEnd('?'), Dock = DockStyle.Left, AutoSize = true };
        private readonly DataGridView _timberGrid = new DataGridView { Dock = DockStyle.Fill };
        /// <summary>
        /// True while fillTimberGrid refills the grid, so that a change event raised during the
        /// refill does not make storeTimberPrices rebuild the timber list from a partly filled
        /// grid.
        /// </summary>
        private bool _fillingTimber;

        public ProjectPricelistsEditorControl(IProject project)
        {
            _project = project;
            var split = new SplitContainer { Dock = DockStyle.Fill, Width = 640, FixedPanel = FixedPanel.Panel1, SplitterDistance = 200 };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            // Docked controls are laid out from the last one added, so the last added sits
            // farthest left: Add, then Remove. In Panel1 the bottom button panel is docked before
            // the filling list box, which then takes the rest.
            buttons.Controls.Add(_removeButton);
            buttons.Controls.Add(_addButton);
            split.Panel1.Controls.Add(_pricelistsListBox);
            split.Panel1.Controls.Add(buttons);
            var timberSplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            var timberButtons = new Panel { Dock = DockStyle.Top, Height = 28 };
            // Added in reverse for the same docking reason: combo box at the left, then Add, then
            // Remove.
            timberButtons.Controls.Add(_removeTimberButton);
            timberButtons.Controls.Add(_addTimberButton);
            timberButtons.Controls.Add(_timberComboBox);
            // Column positions matter: fillTimberGrid adds the values in this order, and
            // storeTimberPrices reads cells 0 to 3 by index.
            _timberGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Diameter class (cm)", ValueType = typeof(int) });
            foreach (var log in new[] { "Butt log", "Middle log", "Top log" })
                _timberGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = log, ValueType = typeof(double) });
            timberSplit.Panel1.Controls.Add(_propertyGrid);
            timberSplit.Panel2.Controls.Add(_timberGrid);
            timberSplit.Panel2.Controls.Add(timberButtons);
            split.Panel2.Controls.Add(timberSplit);
            Controls.Add(split);

            // Choosing another list shows it in the property grid and resets the timber part to
            // that list's first species group.
            _pricelistsListBox.SelectedIndexChanged += (s, e) => { _propertyGrid.SelectedObject = SelectedPricelist; fillTimber(null); };
            _propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;
            _addButton.Click += (s, e) => AddPricelist();
            _removeButton.Click += removeButton_Click;
            _timberComboBox.SelectedIndexChanged += (s, e) => fillTimberGrid();
            _addTimberButton.Click += addTimberButton_Click;
            _removeTimberButton.Click += removeTimberButton_Click;
            // Each committed cell and each row the user deletes rewrites the whole timber list
            // from the grid.
            _timberGrid.CellValueChanged += (s, e) => storeTimberPrices();
            _timberGrid.UserDeletedRow += (s, e) => storeTimberPrices();
            // Selects the project's first price list, if there is one.
            fillList(null);
        }

        /// <summary>
        /// Null when nothing is selected, which includes a project with no price lists.
        /// </summary>
        public Pricelist SelectedPricelist => _pricelistsListBox.SelectedItem as Pricelist;

        /// <summary>Puts a new, untitled price list in the project and selects it.</summary>
        public Pricelist AddPricelist()
        {
            var pricelist = new Pricelist();
            // Added to the project before fillList, because fillList reads the list box entries
            // back from the project's items and can only select items that are there.
            _project.AddItem(pricelist);
            fillList(pricelist);
            return pricelist;
        }

        /// <summary>
        /// Accepts the project's price lists when every one is valid; otherwise errorMsg names each
        /// invalid list with its validation errors. The lists are project items and are stored
        /// with the project.
        /// </summary>
        public bool Save(out string errorMsg)
        {
            // Checks the project's items rather than the list box. For example, a list named North
            // with two errors adds the lines "North:", then the first error, then the second.
            var invalid = _project.GetItems(typeof(Pricelist)).OfType<Pricelist>().Where(p => !p.IsValid)
                .Select(p => p.Name + ":" + Environment.NewLine + string.Join(Environment.NewLine, p.ValidationErrors)).ToArray();
            errorMsg = invalid.Length == 0 ? null
                : Resources.ProjectPricelistsEditorDialog_Invalid_Values + Environment.NewLine + string.Join(Environment.NewLine, invalid);
            return invalid.Length == 0;
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            var pricelist = SelectedPricelist;
            if (pricelist == null)
                return;
            if (MessageBox.Show(this, Resources.ProjectPricelistsEditorDialog_Remove_Pricelist + " " + pricelist.Name + "?",
                    Resources.ProjectPricelistsEditorDialog_Confirm_remove, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // fillList(null) then selects the first remaining list. If none remain, Remove is
            // disabled and both grids are emptied.
            _project.RemoveItem(pricelist);
            fillList(null);
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e) => pricelistChanged();

        private void pricelistChanged()
        {
            var pricelist = SelectedPricelist;
            if (pricelist == null)
                return;
            // Marked changed before validation, so an invalid edit still stays in the list. The
            // message box only warns; it does not undo the edit.
            pricelist.SetChanged();
            if (!pricelist.IsValid)
            {
                MessageBox.Show(this, string.Join(Environment.NewLine, pricelist.ValidationErrors),
                    Resources.ProjectPricelistsEditorDialog_Invalid_Values, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Repaints the list box so that its entries are drawn again after the edit.
            _pricelistsListBox.Refresh();
        }

        private void fillList(Pricelist select)
        {
            var pricelists = _project.GetItems(typeof(Pricelist)).OfType<Pricelist>().ToArray();
            _pricelistsListBox.Items.Clear();
            _pricelistsListBox.Items.AddRange(pricelists);
            if (pricelists.Length > 0)
                _pricelistsListBox.SelectedItem = select ?? pricelists[0];
            _removeButton.Enabled = pricelists.Length > 0;
            // Set again here so that the property grid and timber part follow the list even when
            // no selection event fires, as when the project has no lists.
            _propertyGrid.SelectedObject = SelectedPricelist;
            fillTimber(null);
        }

        private TimberPricelist SelectedTimber => _timberComboBox.SelectedItem as TimberPricelist;

        private void fillTimber(TimberPricelist select)
        {
            _timberComboBox.Items.Clear();
            if (SelectedPricelist != null)
                _timberComboBox.Items.AddRange(SelectedPricelist.Timber.ToArray());
            // Null when the list has no timber lists, which leaves the combo box and the grid
            // empty.
            _timberComboBox.SelectedItem = select ?? SelectedPricelist?.Timber.FirstOrDefault();
            _addTimberButton.Enabled = SelectedPricelist != null;
            // A timber list can only be removed while one is selected; Add needs only a price
            // list.
            _removeTimberButton.Enabled = SelectedTimber != null;
            fillTimberGrid();
        }

        private void fillTimberGrid()
        {
            _fillingTimber = true;
            _timberGrid.Rows.Clear();
            // With no species group selected, the grid gets no rows and is disabled.
            foreach (var price in SelectedTimber?.Prices ?? Enumerable.Empty<WeightedTimberPrice>())
                _timberGrid.Rows.Add(price.DiameterClass, price.ButtLogPrice, price.MiddleLogPrice, price.TopLogPrice);
            _timberGrid.Enabled = SelectedTimber != null;
            _fillingTimber = false;
        }

        /// <summary>The timber list takes the grid's diameter classes and prices (an empty price is 0).</summary>
        private void storeTimberPrices()
        {
            var timber = SelectedTimber;
            if (_fillingTimber || timber == null)
                return;
            // Every diameter class is removed first, so a row the user deleted or cleared does not
            // survive. The rows then give their classes back through the indexer.
            foreach (var price in timber.Prices.ToList())
                timber.RemoveDiameterClass(price.DiameterClass);
            foreach (DataGridViewRow row in _timberGrid.Rows)
            {
                // A row with an empty diameter class is skipped, so the prices typed on it are
                // dropped. An empty price cell is stored as 0.
                if (row.IsNewRow || row.Cells[0].Value == null)
                    continue;
                var price = timber[Convert.ToInt32(row.Cells[0].Value)];
                price.ButtLogPrice = Convert.ToDouble(row.Cells[1].Value ?? 0.0);
                price.MiddleLogPrice = Convert.ToDouble(row.Cells[2].Value ?? 0.0);
                price.TopLogPrice = Convert.ToDouble(row.Cells[3].Value ?? 0.0);
            }
            // Runs on every store, so an invalid result shows its warning after each cell edit.
            pricelistChanged();
        }

        private void addTimberButton_Click(object sender, EventArgs e)
        {
            // Offers only the groups this list lacks, never Unknown. When every group is present
            // the button does nothing.
            var species = Enum.GetValues(typeof(SpeciesGroupCode)).Cast<SpeciesGroupCode>()
                .Where(g => g != SpeciesGroupCode.Unknown && !SelectedPricelist.Timber.ContainsKey(g)).ToList();
            if (species.Count == 0)
                return;
            using (var dialog = new AddSpeciesGroupDialog(species, Resources.ProjectPricelistsEditorDialog_Add_timber_pricelist))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // The new timber list starts with no diameter classes. fillTimber selects it, so
                // its grid opens empty and ready for input.
                var timber = new TimberPricelist(dialog.SelectedSpecies);
                SelectedPricelist.Timber.Add(timber);
                fillTimber(timber);
                pricelistChanged();
            }
        }

        private void removeTimberButton_Click(object sender, EventArgs e)
        {
            var timber = SelectedTimber;
            // The || stops early, so with no group selected no confirmation is shown.
            if (timber == null || MessageBox.Show(this, Resources.ProjectPricelistsEditorDialog_Remove_timber,
                    Resources.ProjectPricelistsEditorDialog_Confirm_remove, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            SelectedPricelist.Timber.Remove(timber);
            // Selection falls back to the first remaining group, or to an empty, disabled grid.
            fillTimber(null);
            pricelistChanged();
        }
    }
}
