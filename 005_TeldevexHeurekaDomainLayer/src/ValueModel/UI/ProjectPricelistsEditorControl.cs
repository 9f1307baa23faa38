/*
 * The new-project wizard's price list page: the project's price lists on the left, the chosen one
 * in a property grid on the right. Add puts a new list in the project, Remove takes the chosen one
 * out after the user confirms; an edit that leaves the list invalid shows its validation errors,
 * and Save (the wizard's Next) holds the page while any list is invalid.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public class ProjectPricelistsEditorControl : UserControl
    {
        private readonly IProject _project;
        private readonly ListBox _pricelistsListBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly PropertyGrid _propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
        private readonly Button _addButton = new Button { Text = Resources.ProjectPricelistsEditorDialog_Add, Dock = DockStyle.Left };
        private readonly Button _removeButton = new Button { Text = Resources.ProjectPricelistsEditorDialog_Remove_Pricelist, Dock = DockStyle.Left, AutoSize = true };

        public ProjectPricelistsEditorControl(IProject project)
        {
            _project = project;
            var split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 200 };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(_removeButton);
            buttons.Controls.Add(_addButton);
            split.Panel1.Controls.Add(_pricelistsListBox);
            split.Panel1.Controls.Add(buttons);
            split.Panel2.Controls.Add(_propertyGrid);
            Controls.Add(split);

            _pricelistsListBox.SelectedIndexChanged += (s, e) => _propertyGrid.SelectedObject = SelectedPricelist;
            _propertyGrid.PropertyValueChanged += propertyGrid_PropertyValueChanged;
            _addButton.Click += (s, e) => AddPricelist();
            _removeButton.Click += removeButton_Click;
            fillList(null);
        }

        public Pricelist SelectedPricelist => _pricelistsListBox.SelectedItem as Pricelist;

        /// <summary>Puts a new, untitled price list in the project and selects it.</summary>
        public Pricelist AddPricelist()
        {
            var pricelist = new Pricelist();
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
            _project.RemoveItem(pricelist);
            fillList(null);
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            var pricelist = SelectedPricelist;
            if (pricelist == null)
                return;
            pricelist.SetChanged();
            if (!pricelist.IsValid)
            {
                MessageBox.Show(this, string.Join(Environment.NewLine, pricelist.ValidationErrors),
                    Resources.ProjectPricelistsEditorDialog_Invalid_Values, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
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
            _propertyGrid.SelectedObject = SelectedPricelist;
        }
    }
}
