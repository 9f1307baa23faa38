using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.AppSettings.UI;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.StandVis;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling;
using Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI;
using Teldevex.Heureka.DomainLayer.StandVis.Visual;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Xunit;

namespace PlanStart.Tests
{
    // The stand viewer's (StandVis) settings as PlanStart takes them in: its production model control
    // table through the control-table scan, its visual settings through the settings scan.
    public class StandVisTests : ProgramHarness
    {
        [Fact]
        public void ANewProjectsProductionTableAndTheSettingsDialogHoldTheStandViewersSettings()
        {
            var project = NewProject("Stand");
            var table = Assert.IsType<StandVisControlTable>(ControlCategory.GetDefault(project).GetControlTable(typeof(StandVisControlTable)));
            Assert.Same(table, ControlCategory.GetDefault(project).GetControlTable(typeof(Teldevex.Heureka.DomainLayer.ProductionModel.ProductionModelControlTable)));

            // Tools › Settings lists the visual settings and shows their page.
            bool shown = false;
            Step = () =>
            {
                var dialog = Open<AppSettingsDialog>();
                if (dialog == null)
                    return false;
                var list = Find<ListBox>(dialog).Single();
                Post(dialog, () =>
                {
                    list.SelectedItem = list.Items.OfType<AppSettingsVisual>().Single();
                    shown = list.SelectedItem.ToString() == "Visualization" && Find<Control>(dialog).Any(c => c.Text.Contains("Ground"));
                    dialog.Close();
                });
                return true;
            };
            Click(Menu("Tools"), "settingsToolStripMenuItem1");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.True(shown);
        }

        // The viewer's commands on a spruce stand of a new project (its treatment manager and 2D
        // forest as in examples/StandVis): two growth steps (ten years) add volume, a step back
        // and back to the first period give the volumes again; grow to final, the management
        // dialog answered "unmanaged", grows it to the analysis area's last period.
        [Fact]
        public void TheStandViewersGrowCommandsGrowAStandTenYearsAndToTheLastPeriod()
        {
            var project = NewProject("Stand");
            var manager = new TreatmentManager(spruceStand(project), null);
            new VisualForestManager(manager, null);
            double start = manager.TreatmentUnit.Before.Volume;
            new GrowCommand(manager, Form, false).Do();
            double five = manager.TreatmentUnit.Before.Volume;
            new GrowCommand(manager, Form, false).Do();
            double ten = manager.TreatmentUnit.Before.Volume;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.True(start > 0 && five > start && ten > five, $"{start}, {five} then {ten}");
            new PreviousCommand(manager, Form).Do();
            Assert.Equal((1, five), (manager.TreatmentUnit.CurrentPeriod, manager.TreatmentUnit.Before.Volume));
            new FirstPeriodCommand(manager, Form).Do();
            Assert.Equal((0, start), (manager.TreatmentUnit.CurrentPeriod, manager.TreatmentUnit.Before.Volume));

            bool answered = false;
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI.TreatmentManagementForm>();
                if (dialog == null || answered)
                    return false;
                answered = true;
                Post(dialog, () =>
                {
                    dialog.ManagementSystem = TreatmentManagement.Unmanaged;
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                return true;
            };
            new GrowToFinalCommand(manager, Form).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(project.GetItem<AnalysisArea>().MaxPeriods - 1, manager.TreatmentUnit.CurrentPeriod);
        }

        // A spruce stand of ten trees (1 cm apart from the smallest, each of the given stems) on one plot, in a project whose final felling waits until 70 years.
        private static TreatmentUnit spruceStand(Project project, double stems = 2, double smallest = 14)
        {
            ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(70);
            var unit = new TreatmentUnit(project.GetItem<AnalysisArea>().MaxPeriods, 1.0, "Spruce stand");
            var plot = new PredictionUnit(project.GetItem<AnalysisArea>().MaxPeriods, unit);
            unit.PredictionUnits.Add(plot);
            for (int i = 0; i < 10; i++)
                plot.Trees.Add(Tree.CreateTree(plot, SpeciesGroupCode.Spruce, smallest + i, stems, TreeType.Tree, TreeCategoryType.Tree, databaseOrigin: true));
            return unit;
        }

        // The viewer's 2D view as its application docks it (VisualForestManager on the treatment
        // manager, View2DUC on that): the stand's trees stand in the 2D forest the view draws, and a
        // growth step gives the drawn stems their grown diameters (the thickest stem is the thicker).
        [Fact]
        public void TheTwoDimensionalViewShowsTheStandsTreesAndFollowsAGrowthStep()
        {
            var manager = new TreatmentManager(spruceStand(NewProject("Stand")), null);
            var forests = new VisualForestManager(manager, null);
            using (var window = new Form())
            {
                var view = new View2DUC(forests) { Dock = DockStyle.Fill };
                window.Controls.Add(view);
                window.Show();
                Application.DoEvents();
                int trees = forests.VisualForest.VisualTrees.Count();
                float thickest = forests.VisualForest.VisualTrees.Max(t => t.Stem.Radius);
                new GrowCommand(manager, Form, false).Do();
                Application.DoEvents();
                Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
                Assert.True(trees > 0 && view.VisualForestManager.VisualForest.VisualTrees.Count() > trees / 2);
                Assert.True(view.VisualForestManager.VisualForest.VisualTrees.Max(t => t.Stem.Radius) > thickest);
            }
        }

        // The 2D view's tools as a user works them, beside the viewer's info pane: Select and a
        // drag over the view marks trees (the pane counts them), a thinning takes them out first
        // (a strip road), and Info and a click on a tree show that tree in the pane.
        [Fact]
        public void TreesMarkedInTheTwoDimensionalViewShowInTheInfoPaneAndTheThinningTakesThemOut()
        {
            var project = NewProject("Stand");
            var manager = new TreatmentManager(spruceStand(project, 10, 6), null);
            ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(200);
            var forests = new VisualForestManager(manager, null);
            using (var window = new Form { Width = 900, Height = 700 })
            {
                var view = new View2DUC(forests) { Dock = DockStyle.Fill };
                var info = new ViewTreeInfoUC(forests, manager) { Dock = DockStyle.Right, Width = 250 };
                window.Controls.Add(view);
                window.Controls.Add(info);
                window.Show();
                Application.DoEvents();
                Control area = Find<Panel>(view).Single(p => p.Name == "DrawArea");
                ToolStripItem tool(string name) => Find<ToolStrip>(view).SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Name == name);
                string pane(string name) => string.Join("|", Find<ListView>(info).Single(l => l.Name == name).Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + (i.SubItems.Count > 1 ? i.SubItems[1].Text : "")));

                tool("selectToolStripButton").PerformClick();
                mouse(area, "OnMouseDown", 1, 1);
                mouse(area, "OnMouseUp", area.Width / 3, area.Height / 3);
                var marked = forests.VisualForest.VisualTrees.Where(t => t.Selected).ToList();
                Assert.NotEmpty(marked);
                Assert.Contains($"Selected trees:{marked.Count}", pane("lvwStandInfo"));
                Step = () =>
                {
                    var dialog = Open<ThinningForm>();
                    if (dialog != null)
                        Post(dialog, () => ((Button)dialog.AcceptButton).PerformClick());
                    return dialog != null;
                };
                new ThinCommand(false, manager, Form).Do();
                Assert.Empty(forests.VisualForest.VisualTrees.Intersect(marked));

                tool("infoToolStripButton").PerformClick();
                var tree = forests.VisualForest.VisualTrees.First();
                object zoom = typeof(View2DUC).GetField("_zoom", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view);
                float scale = (float)zoom.GetType().GetProperty("Scale").GetValue(zoom);
                mouse(area, "OnMouseUp", (int)(tree.Stem.Center.X * scale), (int)(tree.Stem.Center.Y * scale));
                Application.DoEvents();
                Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
                Assert.Contains("Tree Id:" + tree.Tree.TreeGuid, pane("lvwTreeInfo"));
            }
        }

        // Strip roads drawn in the 2D view (Draw, clicks along the road, a right click ends it)
        // mark the trees they cover; the context menu's automatic drawing lays parallel roads
        // across the stand.
        [Fact]
        public void StripRoadsDrawnInTheTwoDimensionalViewMarkTheTreesTheyCover()
        {
            var forests = new VisualForestManager(new TreatmentManager(spruceStand(NewProject("Stand"), 10, 6), null), null);
            using (var window = new Form { Width = 900, Height = 700 })
            {
                var view = new View2DUC(forests) { Dock = DockStyle.Fill };
                window.Controls.Add(view);
                window.Show();
                Application.DoEvents();
                Control area = Find<Panel>(view).Single(p => p.Name == "DrawArea");
                Find<ToolStrip>(view).SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Name == "drawToolStripButton").PerformClick();
                mouse(area, "OnMouseDown", 20, 20);
                mouse(area, "OnMouseDown", area.Width - 20, area.Height - 20);
                mouse(area, "OnMouseDown", area.Width - 20, area.Height - 20, MouseButtons.Right);
                int marked = forests.VisualForest.VisualTrees.Count(t => t.Selected);
                Assert.Single(forests.VisualForest.VisualStripRoads);
                Assert.InRange(marked, 1, forests.VisualForest.VisualTrees.Count() / 2);

                ((MenuItem)typeof(View2DUC).GetField("mitmAutoDraw", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view)).PerformClick();
                Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
                Assert.True(forests.VisualForest.VisualStripRoads.Count > 2);
                Assert.True(forests.VisualForest.VisualTrees.Count(t => t.Selected) > marked);
            }
        }

        // The viewer with no stand chosen (its manager has no unit, so no 2D forest): the context
        // menu's automatic strip roads do nothing.
        [Fact]
        public void AutomaticStripRoadsInTheTwoDimensionalViewWithoutAStandDoNothing()
        {
            NewProject("Stand");
            var forests = new VisualForestManager(new TreatmentManager((Teldevex.Heureka.BaseLayer.UICommands.IProgressReporter)null), null);
            using (var window = new Form())
            {
                var view = new View2DUC(forests) { Dock = DockStyle.Fill };
                window.Controls.Add(view);
                window.Show();
                Application.DoEvents();
                ((MenuItem)typeof(View2DUC).GetField("mitmAutoDraw", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view)).PerformClick();
                Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
                Assert.Null(forests.VisualForest);
            }
        }

        private static void mouse(Control control, string on, int x, int y, MouseButtons button = MouseButtons.Left) =>
            typeof(Control).GetMethod(on, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });

        // Thinning from the viewer (ThinCommand, its dialog answered OK as it opens) in a dense young
        // stand, which the thinning guide lets be thinned: the stand keeps fewer stems and the 2D
        // forest draws fewer trees.
        [Fact]
        public void ThinningFromTheViewersDialogTakesStemsOutOfTheStandAndItsTwoDimensionalForest()
        {
            var project = NewProject("Stand");
            var unit = spruceStand(project, 10, 6);
            // Young enough for a first thinning, not due for final felling.
            ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(200);
            var manager = new TreatmentManager(unit, null);
            var forests = new VisualForestManager(manager, null);
            double stems = manager.TreatmentUnit.Before.NoOfStems;
            int trees = forests.VisualForest.VisualTrees.Count();
            string told = null;
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                {
                    told = box.Text + ": " + (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
                    Post(box, () => box.Close());
                    return false;
                }
                var dialog = Open<ThinningForm>();
                if (dialog == null)
                    return false;
                Post(dialog, () => ((Button)dialog.AcceptButton).PerformClick());
                return false;
            };
            new ThinCommand(false, manager, Form).Do();
            Step = null;
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.True(told == null, told);
            Assert.True(manager.TreatmentUnit.After.NoOfStems < stems, $"{stems} then {manager.TreatmentUnit.After.NoOfStems}");
            Assert.True(forests.VisualForest.VisualTrees.Count() < trees);
        }
    
        // Selection felling from the viewer (SelectionCommand, the thinning dialog answered OK):
        // the selection guide takes stems out of a grown stand and the period holds the felling.
        [Fact]
        public void SelectionFellingFromTheViewersDialogTakesStemsOutOfTheStand()
        {
            var project = NewProject("Stand");
            var manager = new TreatmentManager(spruceStand(project), null);
            new GrowCommand(manager, Form, false).Do();
            double stems = manager.TreatmentUnit.Before.NoOfStems;
            Step = () =>
            {
                var dialog = Open<ThinningForm>();
                if (dialog != null)
                    Post(dialog, () => ((Button)dialog.AcceptButton).PerformClick());
                return dialog != null;
            };
            new SelectionCommand(manager, Form).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.InRange(manager.TreatmentUnit.After.NoOfStems, 1, stems - 1);
            Assert.Contains(manager.TreatmentUnit.Treatments[1], t => t.TreatmentType == TreatmentType.Selection);
        }

        // Final felling from the viewer (FinalFellingCommand, its dialog answered OK) after a growth
        // step: the stand keeps no stem and the felling stands in the current period.
        [Fact]
        public void FinalFellingFromTheViewersDialogCutsEveryStem()
        {
            var project = NewProject("Stand");
            var manager = new TreatmentManager(spruceStand(project), null);
            new GrowCommand(manager, Form, false).Do();
            Step = () =>
            {
                var dialog = Open<FinalFellingForm>();
                if (dialog != null)
                    Post(dialog, () => ((Button)dialog.AcceptButton).PerformClick());
                return dialog != null;
            };
            new FinalFellingCommand(manager, ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>(), false, Form).Do();
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.True(manager.TreatmentUnit.Before.NoOfStems > 0);
            Assert.Equal(0, manager.TreatmentUnit.After.NoOfStems);
            Assert.Contains(manager.TreatmentUnit.Treatments[1], t => t.TreatmentType == TreatmentType.FinalFelling);
        }
    
        // The viewer's log tally as its application docks it (LogTallyControl on the treatment
        // manager, the project's price list chosen): a final felling is bucked into logs and its
        // total grid holds the felled volume under bark (m3fub, below the standing volume over bark).
        [Fact]
        public void TheLogTallyOfAFinalFellingHoldsTheFelledVolumeUnderBark()
        {
            var project = NewProject("Stand");
            project.AddItem(new Teldevex.Heureka.DomainLayer.ValueModel.Pricelist("Prices"));
            var manager = new TreatmentManager(spruceStand(project), null);
            using (var window = new Form())
            {
                var tally = new LogTallyControl(manager, new ProjectStatusHandler(), c => c.Do()) { Dock = DockStyle.Fill };
                window.Controls.Add(tally);
                window.Show();
                Application.DoEvents();
                new GrowCommand(manager, Form, false).Do();
                double volume = manager.TreatmentUnit.Before.Volume;
                Step = () =>
                {
                    var dialog = Open<FinalFellingForm>();
                    if (dialog != null)
                        Post(dialog, () => ((Button)dialog.AcceptButton).PerformClick());
                    return dialog != null;
                };
                new FinalFellingCommand(manager, ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>(), false, Form).Do();
                // The grids are filled on a worker thread and bound when it completes.
                DataGridView grid = Find<DataGridView>(Find<LogTallyGridControl>(tally).Last()).Single();
                for (var until = DateTime.Now.AddSeconds(20); grid.DataSource == null && DateTime.Now < until; )
                    Application.DoEvents();
                Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
                var total = (System.Data.DataTable)grid.DataSource;
                System.Data.DataRow sum = total.Rows[total.Rows.Count - 1];
                Assert.InRange(Convert.ToDouble(sum[total.Columns.Count - 1]), 0.8 * volume, volume);
            }
        }

        // The log tally's price list box with the last price list chosen: removing a price list
        // from the project rebuilds the box, and the old index, now past its end, falls back to
        // the last price list.
        [Fact]
        public void TheLogTallyFallsBackToTheLastPriceListWhenTheListShrinks()
        {
            var project = NewProject("Stand");
            var first = new Teldevex.Heureka.DomainLayer.ValueModel.Pricelist("First");
            project.AddItem(first);
            project.AddItem(new Teldevex.Heureka.DomainLayer.ValueModel.Pricelist("Last"));
            using (var window = new Form())
            {
                var tally = new LogTallyControl(new TreatmentManager(spruceStand(project), null), new ProjectStatusHandler(), c => c.Do());
                window.Controls.Add(tally);
                window.Show();
                var box = Find<ComboBox>(tally).Single();
                box.SelectedIndex = box.Items.Count - 1;
                project.RemoveItem(first);
                Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
                Assert.Equal("Last", tally.CurrentPricelist.Name);
            }
        }

        // The viewer's 3D view as its application docks it (View3DUC on the forest manager): its 3D
        // forest holds a tree for each tree of the 2D forest and follows a thinning; with no Direct3D
        // here the view draws nothing, without an error.
        [Fact]
        public void TheThreeDimensionalViewsForestFollowsTheStandThroughAThinning()
        {
            var project = NewProject("Stand");
            var manager = new TreatmentManager(spruceStand(project, 10, 6), null);
            ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(200);
            var forests = new VisualForestManager(manager, null);
            using (var window = new Form())
            {
                var view = new Teldevex.Heureka.DomainLayer.StandVis.Visual3D.View3DUC(forests) { Dock = DockStyle.Fill };
                window.Controls.Add(view);
                window.Show();
                view.Render();
                int trees = forests.VisualForest3D.VisualTrees.Count;
                Assert.Equal(forests.VisualForest.VisualTrees.Count(), trees);
                Step = () =>
                {
                    var dialog = Open<ThinningForm>();
                    if (dialog != null)
                        Post(dialog, () => ((Button)dialog.AcceptButton).PerformClick());
                    return dialog != null;
                };
                new ThinCommand(false, manager, Form).Do();
                Application.DoEvents();
                view.Render();
                Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
                Assert.InRange(forests.VisualForest3D.VisualTrees.Count, 1, trees - 1);
                Assert.Equal(forests.VisualForest.VisualTrees.Count(), forests.VisualForest3D.VisualTrees.Count);
            }
        }

        // A height map loaded into the 3D view's ground (its GroundGeometry on the stand's forest;
        // no device here): a grey that rises by one per image row gives tile row y the height
        // 0.1 y (each tile row its own image row, the lowest at zero); 10.5 rows in lies halfway
        // between the grid points 10 and 11 (means of the rows beside them, raised by 1.5): 1.5.
        // A second, brighter map of the same slope stands as high.
        [Fact]
        public void HeightMapsLoadedIntoTheThreeDimensionalGroundRiseWithTheirRows()
        {
            var forests = new VisualForestManager(new TreatmentManager(spruceStand(NewProject("Stand")), null), null);
            var ground = new Teldevex.Heureka.DomainLayer.StandVis.Visual3D.GroundGeometry(null, forests, null);
            int size = (int)Math.Ceiling(Math.Max(forests.VisualForest.Size.Width, forests.VisualForest.Size.Height)) + 2;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tif");
            foreach (int lowest in new[] { 10, 50 })
            {
                using (var map = new System.Drawing.Bitmap(size, size))
                {
                    for (int y = 0; y < size; y++)
                        for (int x = 0; x < size; x++)
                            map.SetPixel(x, y, System.Drawing.Color.FromArgb(lowest + y, lowest + y, lowest + y));
                    map.Save(file, System.Drawing.Imaging.ImageFormat.Tiff);
                }
                ground.LoadHeightData(file);
                File.Delete(file);
                Assert.Equal(1.5f, ground.GetHeightAt(ground.SizeX / 2, 10.5f), 3);
            }
        }

        // A georeferenced height map (GeoTIFF tie point and pixel scale, a metre a pixel) reaching
        // 20 m beyond the stand on each side, flat but for the same slope under the stand itself:
        // the ground is read at the stand's place (1.5 as above), not from the flat corner.
        [Fact]
        public void AGeoreferencedHeightMapLargerThanTheStandIsReadAtTheStandsPlace()
        {
            var forests = new VisualForestManager(new TreatmentManager(spruceStand(NewProject("Stand")), null), null);
            var ground = new Teldevex.Heureka.DomainLayer.StandVis.Visual3D.GroundGeometry(null, forests, null);
            var stand = forests.VisualForest.PolygonBoundary.Geometry.EnvelopeInternal;
            int width = (int)Math.Ceiling(stand.Width) + 40, height = (int)Math.Ceiling(stand.Height) + 40;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tif");
            using (var tiff = Tiff.Open(file, "w"))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.MergeFieldInfo(new[] { TiffTag.GEOTIFF_MODELPIXELSCALETAG, TiffTag.GEOTIFF_MODELTIEPOINTTAG }.Select(t => new TiffFieldInfo(t, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, t.ToString())).ToArray(), 2);
                tiff.SetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG, 3, new double[] { 1, 1, 1 });
                tiff.SetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG, 6, new double[] { 0, 0, 0, stand.MinX - 20, stand.MaxY + 20, 0 });
                for (int y = 0; y < height; y++)
                    tiff.WriteScanline(Enumerable.Range(0, width).Select(x => (byte)(x >= 20 && y >= 20 ? 10 + y : 10)).ToArray(), y);
            }
            ground.LoadHeightData(file);
            File.Delete(file);
            Assert.Equal(1.5f, ground.GetHeightAt(ground.SizeX / 2, 10.5f), 3);
        }
    }
}
