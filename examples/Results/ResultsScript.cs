// With no one at the screen: the window's menu run item by item, each dialog answered as a user
// would, and what each page then shows printed.
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Diagram;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;

/// <summary>
/// Drives the ResultsWindow with no one at the screen and prints what its pages show. A Windows
/// Forms timer polls every 100 ms for visible forms other than the window that have not yet been
/// answered, matches each against the registered answers, and posts the first matching answer to
/// that form once. Run registers the answer for a dialog before clicking the menu item that opens
/// it, then walks the shown page's controls with the recursive find helper and prints grids, lists,
/// map layers and database rows to the console. The answer list and the answered set are shared
/// between Run and the timer. Any exception is printed and sets exit code 1, and Run always stops
/// the timer and closes the window, which ends Application.Run.
/// </summary>
class ResultsScript
{
    private readonly ResultsWindow _window;
    private readonly Project _project;
    // The answer to each kind of dialog (the latest first), given once to each dialog that opens.
    private readonly List<(Func<Form, bool> Which, Action<Form> Answer)> _answers = new List<(Func<Form, bool>, Action<Form>)>();
    /// <summary>
    /// Forms already handed to an answer, so that a later tick does not answer the same dialog
    /// again while its answer is still pending or the form is closing.
    /// </summary>
    private readonly HashSet<Form> _answered = new HashSet<Form>();
    /// <summary>
    /// This timer ticks on the UI thread, so it also fires inside a dialog's modal loop and inside
    /// DoEvents. That is how a dialog opened by a synchronous menu click still gets answered.
    /// </summary>
    private readonly System.Windows.Forms.Timer _driver = new System.Windows.Forms.Timer { Interval = 100 };

    public ResultsScript(ResultsWindow window, Project project)
    {
        _window = window;
        _project = project;
        _driver.Tick += (s, e) =>
        {
            // The ToList snapshot is needed because answering a form can open or close forms,
            // which changes OpenForms during the loop.
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f != _window && !_answered.Contains(f)).ToList())
            {
                // When no answer matches, FirstOrDefault yields the default tuple, whose Answer is
                // null. Such a form stays unanswered and is checked again on every tick.
                var answer = _answers.FirstOrDefault(a => a.Which(form)).Answer;
                if (answer == null)
                    continue;
                // The form is marked before the answer is posted, so the next tick skips it even
                // if the answer has not yet run.
                _answered.Add(form);
                // BeginInvoke queues the answer on the form's message loop instead of running it
                // inside the tick handler.
                form.BeginInvoke(new Action(() => answer(form)));
            }
        };
    }

    /// <summary>
    /// Each step runs in order on the UI thread. A click returns only once its command has ended,
    /// so each page can be read right after its click.
    /// </summary>
    public void Run()
    {
        // The timer starts first, so dialogs opened by the first click are already answered.
        _driver.Start();
        try
        {
            // Mono's message box (MessageBoxForm): Yes, else OK.
            answer(f => f.GetType().Name == "MessageBoxForm", box =>
            {
                // The prompt is read by reflection from the non-public msgbox_text field. If that
                // field is absent, the ?. chain gives null and only "asked: " is printed.
                Console.WriteLine("  asked: " + box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(box)?.ToString().Replace(Environment.NewLine, " ").Replace("\n", " "));
                // Yes is matched with its "&" mnemonic marker removed, while OK is matched as
                // written. The first button that matches either is clicked.
                button(box, b => b.Text.Replace("&", "") == "Yes" || b.Text == "OK").PerformClick();
            });
            // An error dialog is closed after its non-empty control texts are printed, joined by "
            // | ". This lets the script go on past a command's failure.
            answer<Teldevex.Heureka.BaseLayer.HeurekaForms.ErrorDialog>(dialog =>
            {
                Console.WriteLine("  error: " + string.Join(" | ", find<Control>(dialog).Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t))));
                dialog.Close();
            });
            // Asked, the map takes on the coordinate system of the stands.
            answer<Teldevex.Heureka.DomainLayer.GIS2.ReprojectDialog>(dialog =>
            {
                // Single throws if there is not exactly one such radio button, and Run's catch
                // then ends the script.
                find<RadioButton>(dialog).Single(r => r.Text.StartsWith("Reproject the map")).Checked = true;
                button(dialog, b => b.Text == "OK").PerformClick();
            });

            Console.WriteLine("Treatment programs › Generate treatment programs: the simulation \"Example\" over three periods");
            // This answer is registered before the click that opens the dialog.
            answer<Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog>(dialog =>
            {
                find<TextBox>(dialog).Single(t => t.Name == "_simulationNameTextBox").Text = "Example";
                // Limits the simulation to the three periods named in the printed line.
                dialog.MaxPeriods = 3;
                // The forest data and the treatments ticked in its tree of results.
                dialog.ResultControl.CheckType(typeof(ForestData));
                dialog.ResultControl.CheckType(typeof(Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentData));
                button(dialog, b => b.Name == "okButton").PerformClick();
            });
            click("Generate treatment programs...");
            // Prints the status text that the command wrote through the SetText delegate the
            // window passed to it.
            Console.WriteLine("  " + _window.Status.Text);

            Console.WriteLine("Results › Optimization results: the result list");
            click("Optimization results");
            var page = shown<OptimizationResultContainerControl>();
            var pages = find<TabControl>(page).Single();
            // Changing the index to 1 and back to 0 makes the tab control raise its selection
            // change for the first tab. DoEvents then lets the page process that before its lists
            // are read.
            pages.SelectedIndex = 1;
            pages.SelectedIndex = 0;
            Application.DoEvents();
            var list = find<ResultListControl>(page).Single();
            var boxes = find<ListBox>(list).ToList();
            // The simulation list is taken to be the only single-selection list box. The other
            // list box is taken as the optimization list, and Single throws unless there is
            // exactly one other.
            var simulations = boxes.Single(b => b.SelectionMode == SelectionMode.One);
            foreach (var simulation in simulations.Items.Cast<object>())
                Console.WriteLine("  " + simulations.GetItemText(simulation));
            // The simulation, its optimization (each stand's first program), View details, the standing volume.
            simulations.SelectedIndex = 0;
            var optimizations = boxes.Single(b => b != simulations);
            optimizations.SelectedIndex = 0;
            Console.WriteLine("  its optimization " + optimizations.GetItemText(optimizations.SelectedItem) + ", View optimization result details, Volume:");
            find<ToolStrip>(list).Single().Items.Cast<ToolStripItem>().Single(i => i.Text == "View optimization result details").PerformClick();
            var details = find<OptimizationResultDetailsControl>(page).Single();
            var variable = find<ComboBox>(details).Single();
            // The combo's items are PropertyInfo objects, and the one chosen is ForestData.Volume.
            variable.SelectedItem = variable.Items.Cast<System.Reflection.PropertyInfo>().Single(p => p.DeclaringType == typeof(ForestData) && p.Name == "Volume");
            print(find<DataGridView>(details).Single());
            // Its map tab: the stands coloured by their dominant species, with the colour classes its dialog offers (OK).
            var detailTabs = find<TabControl>(shown<OptimizationResultDetailsContainerControl>()).First(t => t.TabPages.ContainsKey("_mapTabPage"));
            detailTabs.Focus();
            detailTabs.SelectedTab = detailTabs.TabPages["_mapTabPage"];
            var resultMap = find<MapControlSingle>(detailTabs).Single();
            var coloured = standsOf(resultMap);
            // Registered before the toolbar click that opens the colour-class dialog.
            answer<CreateMapPropertyEnumDialog>(dialog => button(dialog, b => b.Name == "okButton").PerformClick());
            var variables = find<MapPropertyControl>(resultMap).Single();
            find<Crownwood.DotNetMagic.Controls.TreeControl>(variables).Single().SelectedNode = variableNodes(variables).First(n => n.Tag is System.Reflection.PropertyInfo p && p.Name == "DominantSpecies");
            find<ToolStrip>(variables).Single().Items[0].PerformClick();
            // The layer is fetched again on every pass, and the loop ends once every stand has a
            // CurrentCategory above 0. If that never happens, wait gives up after 30 s and
            // printing continues with the layer as it is.
            wait(() => (coloured = standsOf(resultMap)).DataSet.Features.All(f => Convert.ToInt32(f.DataRow["CurrentCategory"]) > 0));
            var categories = ((DotSpatial.Symbology.PolygonScheme)coloured.Symbology).Categories;
            // Each stand's category number is matched to the category whose filter reads
            // "[CurrentCategory] = n". For example, CurrentCategory 2 finds "[CurrentCategory] =
            // 2", and that category's colour is printed as an HTML colour string.
            Console.WriteLine("  its map, coloured by dominant species: " + string.Join(", ", coloured.DataSet.Features.Select(f => $"stand {f.DataRow["StandId"]} {(SpeciesGroupCode)Convert.ToInt32(f.DataRow["Value"])} " + System.Drawing.ColorTranslator.ToHtml(categories.Single(c => c.FilterExpression == "[CurrentCategory] = " + f.DataRow["CurrentCategory"]).GetColor()))));

            Console.WriteLine("Results › Tables and graphs: the report \"Standing volume\" and a diagram of it, as the report builder and the diagram settings save them, for the simulation's optimization");
            var report = ReportDefinition.NewReportDefinition();
            report.Name = "Standing volume (example)";
            // One column: the sum over each period of Volume before treatment, taken over the
            // total actual area.
            report.PeriodAggregates.Add(new SimplePeriodAggregate(new ResultProperty(typeof(ForestData).GetProperty("Volume"), TreatmentUnitResultType.Before), AggregateType.Sum, AreaType.TotalActualArea));
            var folder = ((ReportManager)Service<IReportManager>.Get()).GetDefaultReportFolder();
            folder.Add(report);
            // Saving it to the default report folder is what makes it appear in the report tree
            // used below.
            folder.Save(report);
            var diagram = new DynamicDiagram { Name = "Standing volume (example)", Header = "Volume", XAxisLabel = "Period", YAxisLabel = "m3sk", ChartType = Teldevex.Heureka.DomainLayer.Diagram.ChartType.Line };
            diagram.YAxisColumns.Add(new Column(typeof(ForestData).GetProperty("Volume"), null, TreatmentUnitResultType.Before, false));
            diagram.Save(_project);
            // The finally deletes the report and the diagram even if viewing fails. Otherwise a
            // later run would find two nodes of the same name, and the Single lookups would throw.
            try
            {
                click("Tables and graphs");
                var reports = shown<ReportContainerControl>();
                var tree = find<TreeView>(reports).Single();
                // Flattens the tree depth-first, each node followed by its descendants.
                IEnumerable<TreeNode> nodes(TreeNodeCollection c) => c.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(nodes(n.Nodes)));
                nodes(tree.Nodes).Single(n => n.Text == report.Name && n.Tag is ReportDefinition).Checked = true;
                // Ticks the first entry of the page's only checked list box.
                find<CheckedListBox>(reports).Single().SetItemChecked(0, true);
                button(reports, b => b.Text == "View").PerformClick();
                var viewer = find<ReportViewer>(reports).Single();
                Console.WriteLine("  the report's table:");
                print(find<DataGridView>(viewer).Single());
                nodes(tree.Nodes).Single(n => n.Text == report.Name && n.Tag is ReportDefinition).Checked = false;
                // The report and the diagram have the same name, so the diagram's node is told
                // apart by its Tag not being a ReportDefinition. The report is unticked first, so
                // View shows only the diagram.
                nodes(tree.Nodes).Single(n => n.Text == diagram.Name && !(n.Tag is ReportDefinition)).Checked = true;
                button(reports, b => b.Text == "View").PerformClick();
                // One pane and one curve are expected, since the diagram has a single Y column.
                // Each point prints as "X: Y" with one decimal, for example "1: 123.4".
                var curve = find<ZedGraph.ZedGraphControl>(reports).Last().MasterPane.PaneList.Single().CurveList.Single();
                Console.WriteLine("  the diagram's curve: " + string.Join("  ", Enumerable.Range(0, curve.Points.Count).Select(i => $"{curve.Points[i].X}: {curve.Points[i].Y:0.0}")));
            }
            finally
            {
                folder.Delete(report);
                ((DiagramManager)Service<IDiagramManager>.Get()).Delete(diagram);
            }

            // The alternative dialog: the simulation's stand 1 and its program 1 chosen (unless the page
            // chose them), the standing volume ticked among the variables, OK.
            answer<SelectAlternativeDialog>(dialog =>
            {
                var tree = find<TreeView>(dialog).Single(t => t.Name == "treeView1");
                // An empty tree means the opening page already chose the alternative, so only the
                // variable and OK remain to be set.
                if (tree.Nodes.Count > 0)
                {
                    tree.Nodes[0].Expand();
                    var stand = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "1");
                    stand.Expand();
                    // The program nodes are matched by an int Tag of 1. The cast throws if a tag
                    // holds anything else.
                    tree.SelectedNode = stand.Nodes.Cast<TreeNode>().Single(n => (int)n.Tag == 1);
                }
                tick(dialog, "Volume");
                button(dialog, b => b.Name == "okButton").PerformClick();
            });
            Console.WriteLine("Results › Treatment programs: the simulations chosen (all), a page each; stand 2's programs, View details of program 1");
            answer<SelectSimulationDialog>(dialog =>
            {
                // Selecting every row chooses all listed simulations, which gives one page each.
                find<DataGridView>(dialog).Single().SelectAll();
                button(dialog, b => b.Name == "okButton").PerformClick();
            });
            click("Treatment programs...");
            var programs = shown<TreatmentProgramsControl>();
            // OrderBy on a bool puts false first, so lists[0] is the list whose DisplayMember is
            // "Description" (the stands) and lists[1] holds the programs.
            var lists = find<ListBox>(programs).OrderBy(l => l.DisplayMember != "Description").ToList();
            Console.WriteLine("  stands: " + string.Join(", ", lists[0].Items.Cast<object>().Select(lists[0].GetItemText)));
            // FindIndex returns -1 if no stand is named "2", and that index clears the selection.
            lists[0].SelectedIndex = lists[0].Items.Cast<object>().ToList().FindIndex(t => lists[0].GetItemText(t) == "2");
            Console.WriteLine("  stand 2's programs: " + string.Join(", ", lists[1].Items.Cast<object>()));
            // The boxed int 1 selects the item equal to 1.
            lists[1].SelectedItem = 1;
            button(programs, b => b.Text == "View details").PerformClick();
            print(find<DataGridView>(shown<AlternativeViewerControl>()).Single());

            Console.WriteLine("Results › Alternative details: stand 1's program 1 chosen in the dialog");
            // The dialog this opens is answered by the SelectAlternativeDialog answer registered
            // above.
            click("Alternative details...");
            print(find<DataGridView>(shown<AlternativeViewerControl>()).Single());

            Console.WriteLine("Results › Forest data overview: the simulation chosen in the dialog");
            answer<ForestDataOverviewDialog>(dialog =>
            {
                var grid = find<DataGridView>(dialog).Single();
                // Making a cell of row 0 current selects the first simulation in the grid.
                grid.CurrentCell = grid.Rows[0].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                button(dialog, b => b.Name == "okButton").PerformClick();
            });
            click("Forest data overview...");
            var overview = find<DataGridView>(find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts.ForestDataChartControl>(_window.Tabs.ActiveTabPage).Single()).Single();
            // Waits until the grid has rows, for at most 30 s.
            wait(() => overview.Rows.Count > 0);
            print(overview);

            Console.WriteLine("Results › Initial state: Calculate initial state (OK to each question), then its overview and map tabs");
            click("Initial state");
            var state = shown<InitialStateContainerControl>();
            // The questions this raises are answered by the message-box answer registered at the
            // start.
            find<ToolStrip>(state).SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Text == "Calculate initial state").PerformClick();
            var initial = find<DataGridView>(find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.Charts.ForestDataChartControl>(state).Single()).Single();
            wait(() => initial.Rows.Count > 0);
            print(initial);
            find<TabControl>(state).Single(t => t.Name == "tabControl1").SelectedIndex = 1;
            var map = find<MapControlSingle>(state).Single();
            var stands = standsOf(map);
            // Areas are divided by 10000, taking the geometry's units as square metres. For
            // example, 15000 becomes "1.5 ha".
            Console.WriteLine($"  the map: {stands.DataSet.Features.Count} stands, " + string.Join(", ", stands.DataSet.Features.Select(f => $"{f.Geometry.Area / 10000:0.0} ha")));
            // Export map: the stands' volume ticked, the file named.
            var file = Path.Combine(_project.Directory, "InitialState.shp");
            // Registered before the toolbar button that opens the export dialog.
            answer<ExportMapDialog>(dialog =>
            {
                tick(dialog, "Volume");
                find<TextBox>(dialog).Single(t => t.Name == "_outputFolderTextBox").Text = file;
                button(dialog, b => b.Name == "_okButton").PerformClick();
            });
            find<ToolStrip>(map).SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(b => b.ToolTipText == "Export map").PerformClick();
            // The shapefile just written is read back from disk, and the single column whose name
            // starts with "V (" holds the exported volume.
            var exported = DotSpatial.Data.FeatureSet.OpenFile(file);
            var volumeColumn = exported.DataTable.Columns.Cast<System.Data.DataColumn>().Single(c => c.ColumnName.StartsWith("V ("));
            Console.WriteLine($"  Export map: {file}, {exported.Features.Count} stands, {volumeColumn.ColumnName} " + string.Join(", ", exported.Features.Select(f => $"{f.DataRow[volumeColumn]:0.0}")));

            Console.WriteLine("Stands › Stand neighbourhood (50 m): what lies within 50 m of each stand");
            click("Stand neighbourhood (50 m)");
            var forest = _project.GetItem<AnalysisArea>().ForestDb;
            // The command writes its rows to the forest database. Each row's two stand GUIDs are
            // looked up there to print the stands' descriptions.
            using (var db = forest.CreateForestContext())
                foreach (var near in db.StandNeighbourhoods.ToList())
                    Console.WriteLine($"  stand {db.TreatmentUnits.Find(near.TreatmentUnitGuid).Description}: {near.Area:0.00} ha of stand {db.TreatmentUnits.Find(near.TreatmentUnitInRadiusGuid).Description}");

            Console.WriteLine("Stands › Run habitat model: a raster model on 25 m cells (score 1 where the volume exceeds 50 m3/ha, 0.5 where there is any,");
            Console.WriteLine("  a cell counting where 1.2 ha of habitat lies within 200 m), as its designer saves it, run on the optimization's period 0");
            var directories = AppSettingsManager.Settings<DirectorySettings>();
            var common = directories.CommonDirectory;
            // The common directory points at the project directory only while the model is saved
            // and run, and the finally restores it.
            directories.CommonDirectory = _project.Directory;
            try
            {
                // Builds the nested condition list for "Volume before treatment greater than v".
                // Here volumeAbove(50) and volumeAbove(0) are the two conditions given in the
                // printed text as score 1 and score 0.5.
                var volumeAbove = new Func<double, List<List<ConditionProperty>>>(v => new List<List<ConditionProperty>> { new List<ConditionProperty> { new ConditionProperty(new ResultProperty(typeof(ForestData).GetProperty("Volume"), TreatmentUnitResultType.Before), OperatorType.GreaterThan, v) } });
                var model = new Teldevex.Heureka.DomainLayer.HabitatModel2.Models.HabitatModel("Capercaillie", Teldevex.Heureka.DomainLayer.HabitatModel2.HabitatModelType.Raster,
                    volumeAbove(50), volumeAbove(0), 200, 1.2, 0, 0, true, 0, 0, 25, false, null);
                model.Save(false, null);
                answer<Teldevex.Heureka.DomainLayer.HabitatModel.UI.HabitatModelDialog>(dialog =>
                {
                    var lists = find<CheckedListBox>(dialog).ToList();
                    find<TreeView>(dialog).Single().Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Text == model.Name).Checked = true;
                    // Ticks the first entry of the first list, then waits (at most 30 s) for the
                    // second list to fill before ticking its first entry.
                    lists[0].SetItemChecked(0, true);
                    wait(() => lists[1].Items.Count > 0);
                    lists[1].SetItemChecked(0, true);
                    button(dialog, b => b.Text == "Run").PerformClick();
                    // The dialog is closed after Run, so the click below can return.
                    dialog.Close();
                });
                click("Run habitat model...");
            }
            finally
            {
                directories.CommonDirectory = common;
            }
            printHabitat();

            Console.WriteLine("Stands › Import habitat data: a dBase table of the optimization's stands, period 1, from another habitat model (TIT: 0.1 x the stand's number)");
            var target = ResultConfiguration.GetResultConfiguration(_project).TargetDb;
            var habitatFile = Path.Combine(_project.Directory, "habitat.dbf");
            // Writes one dBase row per stand of the result database, all under the first
            // optimization's GUID and period 1. TIT is 0.1 times the stand's number, so stand "3"
            // gives 0.3, and int.Parse throws for a description that is not a number.
            using (var db = target.CreateResultContext())
            using (var writer = new NetTopologySuite.IO.Esri.Dbf.DbfWriter(habitatFile, new NetTopologySuite.IO.Esri.Dbf.Fields.DbfField[] { new NetTopologySuite.IO.Esri.Dbf.Fields.DbfCharacterField("OPTGUID", 36),
                new NetTopologySuite.IO.Esri.Dbf.Fields.DbfCharacterField("TUGUID", 36), new NetTopologySuite.IO.Esri.Dbf.Fields.DbfNumericInt32Field("PERIOD"), new NetTopologySuite.IO.Esri.Dbf.Fields.DbfNumericDoubleField("TIT") }, System.Text.Encoding.ASCII))
                foreach (var stand in db.TreatmentUnits.ToList())
                    writer.Write(new Dictionary<string, object> { ["OPTGUID"] = db.Optimizations.First().OptimizationGuid.ToString(), ["TUGUID"] = stand.TreatmentUnitGuid.ToString(), ["PERIOD"] = 1, ["TIT"] = 0.1 * int.Parse(stand.Description) });
            answer<Teldevex.Heureka.DomainLayer.HabitatModel.UI.ImportHabitatDialog>(dialog =>
            {
                find<TextBox>(dialog).Single().Text = habitatFile;
                button(dialog, b => b.Text == "Import").PerformClick();
            });
            click("Import habitat data...");
            // Prints again, so the imported TIT values show next to the earlier model's values.
            printHabitat();

            // Saved (File › Save), to be opened again: Results.exe <file>, or in PlanStart.
            new SaveProjectCommand(_project).Do();
            Console.WriteLine("Project saved: " + _project.FileName);
        }
        catch (Exception e)
        {
            // Any failure in the steps is printed with its stack trace, and exit code 1 marks the
            // run as failed.
            Console.WriteLine(e);
            Environment.ExitCode = 1;
        }
        finally
        {
            _driver.Stop();
            // Closing the window ends Application.Run in Program.
            _window.Close();
        }
    }

    /// <summary>
    /// Inserting at index 0 lets the latest answer registered for a kind of form win in the timer's
    /// FirstOrDefault.
    /// </summary>
    private void answer(Func<Form, bool> which, Action<Form> action) => _answers.Insert(0, (which, action));

    private void answer<T>(Action<T> action) where T : Form => answer(f => f is T, f => action((T)f));

    // Clicks the menu item of this text; it returns when its command has ended.
    private void click(string text)
    {
        // Searches the drop-down items of every top menu, and Single throws if the text is missing
        // or appears twice. DoEvents then handles the messages the command left queued.
        _window.Menu.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Text == text).PerformClick();
        Application.DoEvents();
    }

    // The habitat values the result database holds: each model's mean habitat value of each stand and period.
    private void printHabitat()
    {
        // The habitat results and the results are both loaded and then joined in memory on
        // ResultGuid. Ordering is by the description string, so "10" sorts before "2".
        using var db = ResultConfiguration.GetResultConfiguration(_project).TargetDb.CreateResultContext();
        foreach (var model in db.HabitatSimulationModels.ToList())
            Console.WriteLine($"  {model.HabitatModelName}: " + string.Join(", ", db.HabitatSimulationResults.Where(h => h.HabitatSimulationModelGuid == model.HabitatSimulationModelGuid).ToList()
                .Join(db.Results.Include(r => r.TreatmentUnit).ToList(), h => h.ResultGuid, r => r.ResultGuid, (h, r) => (r.TreatmentUnit.Description, r.Period, h.MeanHVk))
                .OrderBy(v => v.Description).Select(v => $"stand {v.Description} period {v.Period}: {v.MeanHVk:0.###}")));
    }

    // A grid as it shows: its header, then each row.
    private static void print(DataGridView grid)
    {
        // Only visible columns are used, in the order they are displayed. Cells are still read by
        // column Index, because that differs from DisplayIndex once columns are moved.
        var columns = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
        Console.WriteLine("    " + string.Join(" | ", columns.Select(c => c.HeaderText)));
        foreach (DataGridViewRow row in grid.Rows)
            Console.WriteLine("    " + string.Join(" | ", columns.Select(c => row.Cells[c.Index].FormattedValue)));
    }

    // Ticks the first forest data variable of this name in the dialog's tree of variables.
    private static void tick(Control dialog, string variable)
    {
        // First throws if the tree has no ForestData variable of this name.
        variableNodes(dialog).First(n => n.Tag is System.Reflection.PropertyInfo p && p.Name == variable && p.DeclaringType == typeof(ForestData)).Checked = true;
    }

    // The nodes of the tree of result variables in this control.
    private static IEnumerable<Crownwood.DotNetMagic.Controls.Node> variableNodes(Control parent)
    {
        IEnumerable<Crownwood.DotNetMagic.Controls.Node> nodes(Crownwood.DotNetMagic.Controls.NodeCollection list) =>
            list.Cast<Crownwood.DotNetMagic.Controls.Node>().SelectMany(n => new[] { n }.Concat(nodes(n.Nodes)));
        // Expects exactly one TreeControl in the parent, and flattens its nodes depth-first.
        return nodes(find<Crownwood.DotNetMagic.Controls.TreeControl>(parent).Single().Nodes);
    }

    // The stands layer of the map, once drawn.
    private static DotSpatial.Controls.MapPolygonLayer standsOf(MapControlSingle map)
    {
        var heurekaMap = find<Teldevex.Heureka.DomainLayer.GIS2.HeurekaMap>(map).Single();
        // Waits up to 30 s for a polygon layer. Single then throws if there is none or more than
        // one.
        wait(() => heurekaMap.Layers.OfType<DotSpatial.Controls.MapPolygonLayer>().Any());
        return heurekaMap.Layers.OfType<DotSpatial.Controls.MapPolygonLayer>().Single();
    }

    // Lets the window work until the condition holds (30 s at most).
    private static void wait(Func<bool> condition)
    {
        // Polls every 50 ms, pumping messages in between. When the 30 s run out it returns without
        // error even if the condition is still false, and the caller goes on.
        for (var until = DateTime.Now.AddSeconds(30); !condition() && DateTime.Now < until; System.Threading.Thread.Sleep(50))
            Application.DoEvents();
    }

    // The page of this kind in the tab shown.
    private T shown<T>() where T : Control => find<T>(_window.Tabs.ActiveTabPage).First();

    /// <summary>
    /// First throws if no button in the parent matches.
    /// </summary>
    private static Button button(Control parent, Func<Button, bool> which) => find<Button>(parent).First(which);

    /// <summary>
    /// Yields lazily in depth-first pre-order: each child, then its descendants. The parent itself
    /// is not included.
    /// </summary>
    private static IEnumerable<T> find<T>(Control parent) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            if (c is T t)
                yield return t;
            foreach (T inner in find<T>(c))
                yield return inner;
        }
    }
}
