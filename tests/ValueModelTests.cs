using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;
using Xunit;

namespace PlanStart.Tests
{
    // The value model's price lists as a user runs them from ExtendedMainForm: edited in Data
    // management › Price lists, validated before treatment programs are generated.
    public class ValueModelJobTests : ImportJobs
    {
        public ValueModelJobTests() : base(() => new Teldevex.Heureka.ApplicationLayer.Common.ExtendedMainForm())
        {
        }

        // Types a value into a row of the property grid (a row under an expanded one named by its
        // path), as the grid's text box hands it on when the user presses Enter.
        private static void type(PropertyGrid grid, string text, params string[] path)
        {
            GridItem item = grid.SelectedGridItem;
            while (item.Parent != null)
                item = item.Parent;
            foreach (var label in path)
            {
                item = all(item).First(i => i.Label == label);
                item.Expanded = true;
            }
            grid.SelectedGridItem = item;
            var args = new object[] { text, null };
            item.GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new[] { typeof(object), typeof(string).MakeByRefType() }, null).Invoke(item, args);
            Assert.Null(args[1]);
        }

        private static IEnumerable<GridItem> all(GridItem item) =>
            item.GridItems.Cast<GridItem>().SelectMany(i => new[] { i }.Concat(all(i)));

        // Types cells of a row of the timber price grid from a column on (the row below the last one
        // is the grid's new row).
        private static void type(DataGridView grid, int row, int column, params string[] cells)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                grid.CurrentCell = grid.Rows[row].Cells[column + i];
                grid.BeginEdit(true);
                grid.EditingControl.Text = cells[i];
                grid.EndEdit();
            }
        }

        // Picks the species group in the dialog that Add timber price list opens, once it shows.
        private static void pick(Control owner, SpeciesGroupCode species)
        {
            Post(owner, () =>
            {
                if (Open<Teldevex.Heureka.DomainLayer.CommonForestModels.UI.AddSpeciesGroupDialog>() is Form dialog)
                {
                    Find<ComboBox>(dialog).Single().SelectedItem = species;
                    Find<Button>(dialog).Single(b => b.Name == "_okButton").PerformClick();
                }
                else
                    pick(owner, species);
            });
        }

        // Data management › Price lists: Add, the list's name and pulpwood prices typed in its
        // properties, pine's timber prices in two diameter classes; a negative price is named in the
        // dialog's own message, then mended; a birch timber list added and removed again. The pine
        // of a calculated list is worth more than its pulpwood.
        [Fact]
        public void APriceListIsAddedAndItsPricesEnteredInDataManagementsPriceLists()
        {
            var project = NewProject("Prices");
            Run<ProjectPricelistsEditorDialog>(() => Click(Menu("Data management"), "_projectPricelistsToolStripMenuItem"), d =>
            {
                Find<Button>(d).Single(b => b.Text == "Add").PerformClick();
                var grid = Find<PropertyGrid>(d).Single();
                type(grid, "Mill", "Name");
                type(grid, "250", "Pulp", "Pine");
                type(grid, "-270", "Pulp", "Spruce");
                type(grid, "270", "Pulp", "Spruce");
                type(grid, "40", "FuelWoodPrice");
                var timber = Find<DataGridView>(d).Single();
                Assert.Equal("Pine", Find<ComboBox>(d).Single().Text);
                type(timber, 0, 0, "14", "400", "350", "300");
                type(timber, 1, 0, "20", "500", "450", "-400");
                type(timber, 1, 3, "400");
                pick(d, SpeciesGroupCode.Birch);
                Find<Button>(d).Single(b => b.Text == "Add timber price list").PerformClick();
                Assert.Equal("Birch", Find<ComboBox>(d).Single().Text);
                Find<Button>(d).Single(b => b.Text == "Remove timber price list").PerformClick();
            }, text => text.Contains("Remove timber") ? "Yes" : "OK");
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Equal(3, _boxes.Count);
            Assert.Contains("Negative pulpwood price", _boxes[0]);
            Assert.Contains("Pine: negative timber price in diameter class 20", _boxes[1]);
            var list = project.GetItems(typeof(Pricelist)).Cast<Pricelist>().Single();
            Assert.Equal(("Mill", 250.0, 270.0, 40.0, true), (list.Name, list.Pulp.Pine, list.Pulp.Spruce, list.FuelWoodPrice, list.IsValid));
            Assert.Equal(new[] { "Pine", "Spruce" }, list.Timber.Select(t => t.ToString()));
            Assert.Equal(new[] { "14: 400/350/300", "20: 500/450/400" }, list.Timber[SpeciesGroupCode.Pine].Prices.Select(p => p.ToString()));
            new ValidatePricelistCommand(list).Do();
            double value = list.GetBuckingResult(SpeciesGroupCode.Pine,
                Teldevex.Heureka.DomainLayer.ProductionModel.TaperEdgrenNylinder.EdgrenNylinderRegion.South, 30, 22).ValuePerM3Fub;
            Assert.True(list.IsPricelistCalculated() && value > 250, value.ToString());
        }

        // Generate treatment programs validates the project's price lists first: an invalid list
        // is named with what is wrong, nothing is calculated and no programs are generated.
        [Fact]
        public void GenerateTreatmentProgramsNamesAnInvalidPriceListAndGeneratesNothing()
        {
            var project = NewProject("Invalid");
            Stands("1").SelectAllTreatmentUnits();
            var list = new Pricelist("Mill");
            list.Pulp.Spruce = -270;
            project.AddItem(list);
            Step = () =>
            {
                if (MessageBox() is Form box)
                {
                    _boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    Post(box, () => Find<Button>(box).First().PerformClick());
                }
                else if (Open<Teldevex.Heureka.BaseLayer.HeurekaForms.DontShowAgainInfoBox>() is Form info)
                {
                    Post(info, () => Find<Button>(info).First(b => b.Visible).PerformClick());
                }
                return false;
            };
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateTreatmentProgramsCommand(null, null).Do();
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Equal("Mill: Negative pulpwood price", _boxes.Single());
            Assert.False(list.IsPricelistCalculated());
            var configuration = Teldevex.Heureka.DomainLayer.ResultHandling.ResultConfiguration.GetResultConfiguration(project);
            Assert.Empty(configuration.SimulationManager.StrategicSimulations);
        }
    }

    // The cost table of PlanStart's main window: its net prices entered as a user does, from the
    // table's properties in View › Control categories.
    public class CostTableJobTests : ProgramHarness
    {
        // Opens the net prices dialog as a user does, from the cost table's properties in View ›
        // Control categories, and hands the open dialog to work; returns when the dialog is closed.
        private void editNetPrices(CostControlTable table, Action<Form> work)
        {
            Click(Menu("View"), "_controlCategoryWindowToolStripMenuItem");
            var tree = Find<Crownwood.DotNetMagic.Controls.TreeControl>(Find<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.CategoryExplorerControl>(Form).Single()).Single();
            IEnumerable<Crownwood.DotNetMagic.Controls.Node> nodes(Crownwood.DotNetMagic.Controls.NodeCollection list) =>
                list.Cast<Crownwood.DotNetMagic.Controls.Node>().SelectMany(n => new[] { n }.Concat(nodes(n.Nodes)));
            var node = nodes(tree.Nodes).Single(n => n.Tag == table);
            node.Parent.Select();
            node.Select();
            Application.DoEvents();
            var grid = Find<PropertyGrid>(Form).Single();
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            IEnumerable<GridItem> items(GridItem item) => item.GridItems.Cast<GridItem>().SelectMany(i => new[] { i }.Concat(items(i)));
            grid.SelectedGridItem = items(root).First(i => i.PropertyDescriptor?.Name == "UserNetPricesSettings");
            Step = () =>
            {
                if (!(Open<UserNetPricesSettingsManagerDialog>() is Form dialog))
                    return false;
                Post(dialog, () => work(dialog));
                return true;
            };
            Find<Button>(grid).Single(b => b.Visible).PerformClick();
            Step = null;
        }

        [Fact]
        public void NetPricesAreEnteredFromTheCostTablesPropertiesInTheControlCategoriesWindow()
        {
            var table = Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(NewProject("NetPrices")).GetControlTable<CostControlTable>();
            editNetPrices(table, dialog =>
            {
                // Timber at 420 for pine (a column beside the default one), 380 for the rest.
                Find<ComboBox>(dialog).Single().SelectedItem = SpeciesGroupCode.Pine;
                Find<Button>(dialog).Single(b => b.Name == "_addRemoveSpeciesButton").PerformClick();
                var prices = Find<DataGridView>(dialog).Single();
                foreach (var (column, text) in new[] { ("Pine", "420"), ("Default", "380") })
                {
                    prices.CurrentCell = prices.Rows[(int)ProductType.Timber].Cells[column];
                    prices.BeginEdit(true);
                    prices.EditingControl.Text = text;
                    prices.EndEdit();
                }
                Find<Button>(dialog).Single(b => b.Name == "_acceptButton").PerformClick();
            });
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            var netPrices = table.UserNetPricesSettings.UserNetPricesSettings;
            Assert.Equal((420.0, 380.0), (netPrices.GetValueOrDefault(ProductType.Timber, SpeciesGroupCode.Pine),
                netPrices.GetValueOrDefault(ProductType.Timber, SpeciesGroupCode.Spruce)));
        }

        // Cancel leaves the table's net prices as they were, also when they are read later on.
        [Fact]
        public void NetPricesTypedAndCancelledAreNotTakenIntoTheCostTable()
        {
            var table = Teldevex.Heureka.DomainLayer.ProjectHandling.ControlCategory.GetDefault(NewProject("NetPricesCancel")).GetControlTable<CostControlTable>();
            var netPrices = table.UserNetPricesSettings.UserNetPricesSettings;
            double before = netPrices.GetValueOrDefault(ProductType.Timber, SpeciesGroupCode.Spruce);
            editNetPrices(table, dialog =>
            {
                var prices = Find<DataGridView>(dialog).Single();
                prices.CurrentCell = prices.Rows[(int)ProductType.Timber].Cells["Default"];
                prices.BeginEdit(true);
                prices.EditingControl.Text = (before + 100).ToString();
                prices.EndEdit();
                Find<Button>(dialog).Single(b => b.Name == "_cancelButton").PerformClick();
            });
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Equal(before, table.UserNetPricesSettings.UserNetPricesSettings.GetValueOrDefault(ProductType.Timber, SpeciesGroupCode.Spruce));
        }
    }
}
