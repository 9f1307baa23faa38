using System;
using System.Linq;
using DotSpatial.Data;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Xunit;

namespace PlanStart.Tests
{
    // The habitat models' raster (the domain layer's HabitatModel): stands are laid on the cells whose centres
    // they hold, which is what a model's scores and neighbourhood are counted on.
    public class HabitatModelTests
    {
        private static Polygon square(double x, double y, double side) =>
            new Extent(x, y, x + side, y + side).ToPolygon();

        private static FeatureSet stands(params Polygon[] polygons)
        {
            var fs = new FeatureSet(FeatureType.Polygon);
            fs.DataTable.Columns.Add("TuGuid", typeof(string));
            fs.DataTable.Columns.Add("HabScore", typeof(double));
            double score = 0.5;
            foreach (Polygon polygon in polygons)
            {
                IFeature f = fs.AddFeature(polygon);
                f.DataRow["TuGuid"] = Guid.NewGuid().ToString();
                f.DataRow["HabScore"] = score;
                score += 0.5;
            }
            return fs;
        }

        [Fact]
        public void StandsOwnTheCellsWhoseCentresTheyHoldWithTheirScore()
        {
            // Two adjacent 100 m squares on 25 m cells: 4 x 4 cells each, none left over.
            FeatureSet fs = stands(square(0, 0, 100), square(100, 0, 100));
            var raster = new HeurekaRaster(new Extent(0, 0, 200, 100), 25);
            var handler = new HeurekaRasterHandler(raster, "TuGuid");
            foreach (IFeature f in fs.Features)
                handler.SetIntersectingCenterCellsValue(f, "HabScore");

            Assert.Equal(8, raster.NumColumns);
            Assert.Equal(4, raster.NumRows);
            Assert.Equal(32, raster.CellTreatmentUnitDictionary.Count);
            Guid first = new Guid((string)fs.Features[0].DataRow["TuGuid"]);
            Assert.Equal(16, raster.CellTreatmentUnitDictionary.Count(c => c.Value == first));
            Assert.All(raster.CellTreatmentUnitDictionary.Where(c => c.Value == first), c => Assert.True(c.Key.Item1 < 4));
            Assert.Equal(0.5, raster.Value[3, 2]);
            Assert.Equal(1.0, raster.Value[4, 2]);
        }

        [Fact]
        public void OverlappingStandsAreRefused()
        {
            FeatureSet fs = stands(square(0, 0, 100), square(50, 0, 100));
            var raster = new HeurekaRaster(new Extent(0, 0, 200, 100), 25);
            var handler = new HeurekaRasterHandler(raster, "TuGuid");
            handler.SetIntersectingCenterCellsValue(fs.Features[0], "HabScore");
            Assert.Throws<Exception>(() => handler.SetIntersectingCenterCellsValue(fs.Features[1], "HabScore"));
        }
    }
}

namespace PlanStart.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using NetTopologySuite.IO.Esri.Dbf;
    using NetTopologySuite.IO.Esri.Dbf.Fields;
    using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
    using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
    using Teldevex.Heureka.BaseLayer.Services;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
    using Teldevex.Heureka.DomainLayer.HabitatModel.UI;
    using Teldevex.Heureka.DomainLayer.ResultHandling;

    // The habitat jobs of ExtendedMainForm, on a project made with File › New.
    public class HabitatModelProgramTests : ProgramHarness
    {
        public HabitatModelProgramTests() : base(() => new Teldevex.Heureka.ApplicationLayer.Common.ExtendedMainForm())
        {
        }

        [Fact]
        public void ImportedHabitatValuesAreStoredAgainstTheResultsOfTheirOptimization()
        {
            var project = NewProject("Habitat");
            // An optimization of a simulation of two stands over two periods.
            var optimizationGuid = Guid.NewGuid();
            var simulationGuid = Guid.NewGuid();
            var stands = new[] { Guid.NewGuid(), Guid.NewGuid() };
            var target = project.GetItem<ResultConfiguration>().TargetDb;
            using (var db = target.CreateResultContext())
            {
                db.Projects.Add(new ProjectEntity { ProjectGuid = project.ProjectGuid });
                db.Simulations.Add(new SimulationEntity { SimulationGuid = simulationGuid, ProjectGuid = project.ProjectGuid, SimNo = 1, SimulationDescription = "Simulation", SimDate = DateTime.Now });
                db.Optimizations.Add(new OptimizationEntity { OptimizationGuid = optimizationGuid, SimulationGuid = simulationGuid, OptimizationNo = 1, Description = "Optimization", Date = DateTime.Now });
                foreach (var stand in stands)
                {
                    db.TreatmentUnits.Add(new TreatmentUnitResultEntity { SimulationGuid = simulationGuid, TreatmentUnitGuid = stand });
                    for (int period = 0; period < 2; period++)
                        db.Results.Add(new ResultEntity { SimulationGuid = simulationGuid, TreatmentUnitGuid = stand, Period = period });
                }
                db.SaveChanges();
            }
            // The habitat values of a tit and a species of none of these stands, as a dBase table.
            var file = Path.Combine(Folder, "habitat.dbf");
            using (var writer = new DbfWriter(file, new DbfField[] { new DbfCharacterField("OPTGUID", 36), new DbfCharacterField("TUGUID", 36),
                       new DbfNumericInt32Field("PERIOD"), new DbfNumericDoubleField("TIT"), new DbfNumericDoubleField("OWL") }, System.Text.Encoding.ASCII))
                foreach (var (stand, period, tit, owl) in new[] { (stands[0], 0, 0.25, (double?)null), (stands[0], 1, 0.5, null), (stands[1], 1, 0.75, null), (Guid.NewGuid(), 1, 1, 1) })
                    writer.Write(new Dictionary<string, object> { ["OPTGUID"] = optimizationGuid.ToString(), ["TUGUID"] = stand.ToString(), ["PERIOD"] = period, ["TIT"] = tit, ["OWL"] = owl });

            // The import: the file typed in its dialog, Import, then its message.
            string told = null;
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                {
                    told = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
                    Post(box, () => box.Close());
                    return true;
                }
                // After an error the command opens its dialog again: left empty, it ends.
                var dialog = Open<ImportHabitatDialog>();
                if (dialog != null)
                {
                    Find<TextBox>(dialog).Single().Text = Errors.Count == 0 ? file : "";
                    Post(dialog, () => Find<Button>(dialog).Single(b => b.Text == "Import").PerformClick());
                }
                return Errors.Count > 0;
            };
            Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(
                new ImportHabitatDataCommand(ResultType.Optimization, project.GetItem<ResultConfiguration>().SimulationManager));
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.StartsWith("Habitat data import succeeded, but the following listed species were not found in the resultDb:", told);
            Assert.Contains("OWL", told);
            using (var db = target.CreateResultContext())
            {
                var model = db.HabitatSimulationModels.Single();
                Assert.Equal("TIT", model.HabitatModelName);
                Assert.Equal(optimizationGuid, db.HabitatSimulations.Single(h => h.HabitatSimulationGuid == model.HabitatSimulationGuid).OptimizationGuid);
                var values = db.HabitatSimulationResults.ToList().Join(db.Results.ToList(), h => h.ResultGuid, r => r.ResultGuid, (h, r) => (r.TreatmentUnitGuid, r.Period, h.MeanHVk)).OrderBy(v => v.MeanHVk);
                Assert.Equal(new[] { (stands[0], 0, (double?)0.25), (stands[0], 1, 0.5), (stands[1], 1, 0.75) }, values);
            }
        }
        [Fact]
        public void RemovingHabitatDataDeletesTheCheckedModelsOfTheChosenOptimization()
        {
            var project = NewProject("Habitat");
            // An optimization of the project's simulation with the results of two habitat models,
            // as a habitat model run leaves them.
            var optimizationGuid = Guid.NewGuid();
            var simulationGuid = Guid.NewGuid();
            var habitatSimulation = new HabitatSimulationEntity { HabitatSimulationGuid = Guid.NewGuid(), OptimizationGuid = optimizationGuid, Date = DateTime.Now };
            var models = new[] { "Capercaillie", "Tit" }.Select(name => new HabitatSimulationModelEntity
                { HabitatSimulationModelGuid = Guid.NewGuid(), HabitatSimulationGuid = habitatSimulation.HabitatSimulationGuid, HabitatModelName = name }).ToList();
            var target = project.GetItem<ResultConfiguration>().TargetDb;
            using (var db = target.CreateResultContext())
            {
                db.Projects.Add(new ProjectEntity { ProjectGuid = project.ProjectGuid });
                db.Simulations.Add(new SimulationEntity { SimulationGuid = simulationGuid, ProjectGuid = project.ProjectGuid, SimNo = 1, SimulationDescription = "Simulation", SimDate = DateTime.Now });
                db.Optimizations.Add(new OptimizationEntity { OptimizationGuid = optimizationGuid, SimulationGuid = simulationGuid, OptimizationNo = 1, Description = "Optimization", Date = DateTime.Now });
                db.HabitatSimulations.Add(habitatSimulation);
                db.HabitatSimulationModels.AddRange(models);
                db.SaveChanges();
            }

            // The remove habitat data dialog: the optimization chosen lists its models; Tit checked, Remove.
            string[] listed = null, left = null;
            Step = () =>
            {
                var dialog = Open<HabitatModelDataRemover>();
                if (dialog == null)
                    return false;
                Post(dialog, () =>
                {
                    try
                    {
                        var list = Find<CheckedListBox>(dialog).Single();
                        listed = list.Items.Cast<string>().ToArray();
                        list.SetItemChecked(list.Items.IndexOf("Tit"), true);
                        Find<Button>(dialog).Single(b => b.Text == "Remove").PerformClick();
                        left = list.Items.Cast<string>().ToArray();
                    }
                    catch (Exception e)
                    {
                        Errors.Add(e.ToString());
                    }
                    dialog.Close();
                });
                return true;
            };
            // Data management › Administration › Remove habitat data.
            Click(Find<MenuStrip>(Form).First(m => m.Visible).Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "dataManagementToolStripMenuItem"), "_removeHabitatDataToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { "Capercaillie", "Tit" }, listed);
            Assert.Equal(new[] { "Capercaillie" }, left);
            using (var db = target.CreateResultContext())
            {
                Assert.Equal("Capercaillie", db.HabitatSimulationModels.Single().HabitatModelName);
                Assert.Equal(habitatSimulation.HabitatSimulationGuid, db.HabitatSimulations.Single().HabitatSimulationGuid);
            }
        }

        [Fact]
        public void AHabitatModelConditionsSelectVariableOffersTheResultTypes()
        {
            NewProject("Habitat");
            // Run habitat model › New; in the designer, habitat score 1's And, then Select variable…
            // picked in the new row: the result types the Select Variable dialog offers.
            string[] offered = null;
            bool asked = false;
            Step = () =>
            {
                var select = Open<Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog>();
                var designer = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && Find<Teldevex.Heureka.DomainLayer.HabitatModel2.UI.HabitatModelDesignerControl>(f).Any());
                var dialog = Open<HabitatModelDialog>();
                if (select != null)
                {
                    offered = select.ResultControl.TreeControl.Nodes.Select(n => n.Text).ToArray();
                    Post(select, select.Close);
                }
                else if (designer != null && !asked)
                {
                    asked = true;
                    Post(designer, () =>
                    {
                        var score1 = Find<Teldevex.Heureka.DomainLayer.ResultHandling.UI.ConditionPropertyContainerControl>(designer).Single(c => c.Name == "_conditionPropertyContainerControlHabitatScore1");
                        Find<Button>(score1).Single(b => b.Text == "And").PerformClick();
                        // The drop-down reports a pick of the item shown; setting the same SelectedIndex reports none.
                        var variable = Find<ComboBox>(score1).Single(c => c.Name == "_conditionVariableComboBox");
                        variable.SelectedIndex = -1;
                        variable.SelectedIndex = 0;
                    });
                }
                else if (designer != null && offered != null)
                    Post(designer, designer.Close);
                else if (dialog != null && designer == null)
                    Post(dialog, () => Find<Button>(dialog).Single(b => b.Text == (asked ? "Close" : "New")).PerformClick());
                return false;
            };
            Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(new Teldevex.Heureka.DomainLayer.HabitatModel.RunHabitatModelCommand());
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Contains("Forest Data", offered);
        }
    }
}

namespace PlanStart.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
    using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
    using Teldevex.Heureka.BaseLayer.Services;
    using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.DomainLayer.HabitatModel.UI;
    using Teldevex.Heureka.DomainLayer.ProjectHandling;
    using Teldevex.Heureka.DomainLayer.ResultHandling;

    // The habitat model run (RunHabitatModelCommand and its dialog) on the stands of a simulation.
    public class HabitatModelRunTests : GisHarness
    {
        private static readonly ResultProperty volume = new ResultProperty(typeof(ForestData).GetProperty("Volume"), TreatmentUnitResultType.Before);

        private static List<List<ConditionProperty>> volumeIs(OperatorType operatorType, double value) =>
            new List<List<ConditionProperty>> { new List<ConditionProperty> { new ConditionProperty(volume, operatorType, value) } };

        // The three imported stands, a hectare each: 1 and 2 side by side, 3 apart; stands 1 and 3
        // hold old spruce (89 m3/ha), stand 2 young pine (2 m3/ha). A simulation of their volume,
        // then the model saved and run from its dialog on the optimization's period 0: each
        // stand's mean habitat value, as stored against its result.
        private double?[] run(Func<string, Teldevex.Heureka.DomainLayer.HabitatModel2.Models.HabitatModel> newModel)
        {
            var (analysisArea, units) = importStands();
            plant(analysisArea, "2");
            simulate(analysisArea, 1, volume);
            // The model is saved in this test's own common directory, out of concurrent runs' sight.
            var directories = Teldevex.Heureka.BaseLayer.AppSettings.AppSettingsManager.Settings<Teldevex.Heureka.BaseLayer.AppSettings.DirectorySettings>();
            var common = directories.CommonDirectory;
            directories.CommonDirectory = Folder;
            var model = newModel("Capercaillie " + Guid.NewGuid().ToString("N"));
            Assert.True(model.Save(false, null));
            try
            {
                // A saved model, though the designer asks no description, is a result variable.
                var results = new ResultCollection();
                results.Add(typeof(Teldevex.Heureka.DomainLayer.HabitatModel.HabitatData));
                Assert.Contains(results.Types[typeof(Teldevex.Heureka.DomainLayer.HabitatModel.HabitatData)].Values.SelectMany(c => c.Values), p => p.Name == model.Name);
                // Run: the model, the optimization (listed by its name) and its period 0 checked.
                string listed = null;
                Step = () =>
                {
                    var dialog = Open<HabitatModelDialog>();
                    if (dialog == null || Application.OpenForms.OfType<Teldevex.Heureka.BaseLayer.HeurekaForms.ProgressForm>().Any())
                        return false;
                    var tree = Find<TreeView>(dialog).Single();
                    var lists = Find<CheckedListBox>(dialog).ToList();
                    if (lists[0].CheckedItems.Count == 0)
                    {
                        tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Tag is Teldevex.Heureka.DomainLayer.HabitatModel2.Models.HabitatModel m && m.Name == model.Name).Checked = true;
                        lists[0].SetItemChecked(0, true);
                        listed = lists[0].GetItemText(lists[0].Items[0]);
                    }
                    else if (lists[1].Items.Count > 0)
                    {
                        lists[1].SetItemChecked(0, true);
                        Post(dialog, () =>
                        {
                            Find<Button>(dialog).Single(b => b.Text == "Run").PerformClick();
                            dialog.Close();
                        });
                        return true;
                    }
                    return false;
                };
                Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(new Teldevex.Heureka.DomainLayer.HabitatModel.RunHabitatModelCommand());
                Assert.Equal(ResultConfiguration.GetResultConfiguration((Project)Projects.ActiveProject).SimulationManager.GetOptimizations().Single().DisplayName, listed);
            }
            finally
            {
                directories.CommonDirectory = common;
            }
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            using (var db = ResultConfiguration.GetResultConfiguration((Project)Projects.ActiveProject).TargetDb.CreateResultContext())
            {
                Assert.Equal(model.Name, db.HabitatSimulationModels.Single().HabitatModelName);
                Assert.Equal(db.Optimizations.Single().OptimizationGuid, db.HabitatSimulations.Single().OptimizationGuid);
                var values = db.HabitatSimulationResults.ToList().Join(db.Results.ToList(), h => h.ResultGuid, r => r.ResultGuid, (h, r) => (r.TreatmentUnitGuid, r.Period, h.MeanHVk)).ToDictionary(v => v.TreatmentUnitGuid);
                Assert.All(values.Values, v => Assert.Equal(0, v.Period));
                ClickItem("saveToolStripMenuItem");
                return units.Select(u => values[u.TreatmentUnitGuid].MeanHVk).ToArray();
            }
        }

        [Fact]
        public void AHabitatModelRunStoresEachStandsMeanHabitatValueWhereItsNeighbourhoodHoldsEnoughHabitat()
        {
            // A raster model on 25 m cells: habitat score 1 where the volume exceeds 50 m3/ha, 0.5 where
            // there is any; a cell counts only where 1.2 ha of habitat (a score 0.5 cell half) lies within 200 m.
            var values = run(name => new Teldevex.Heureka.DomainLayer.HabitatModel2.Models.HabitatModel(name, Teldevex.Heureka.DomainLayer.HabitatModel2.HabitatModelType.Raster,
                volumeIs(OperatorType.GreaterThan, 50), volumeIs(OperatorType.GreaterThan, 0), 200, 1.2, 0, 0, true, 0, 0, 25, false, null));
            // Stands 1 and 2 together hold 1.5 ha of habitat (the young stand's hectare counting half,
            // each of its 16 cells to the grid's top row): each keeps its score. Stand 3, a hectare alone: 0.
            Assert.Equal(new double?[] { 1, 0.5, 0 }, values);
        }

        [Fact]
        public void AHabitatModelRunLowersTheScoreOfTheCellsAtTheEdgeOfAStandThatMeetsTheInteriorEdgeConditions()
        {
            // Score 1 where the volume exceeds 50 m3/ha; cells within 25 m of a stand of less than
            // 50 m3/ha, but not in their stand's interior (25 m in from its edge), score 0.5.
            var values = run(name => new Teldevex.Heureka.DomainLayer.HabitatModel2.Models.HabitatModel(name, Teldevex.Heureka.DomainLayer.HabitatModel2.HabitatModelType.Raster,
                volumeIs(OperatorType.GreaterThan, 50), null, 0, 0, 0, 0, false, 0.5, 25, 25, false, volumeIs(OperatorType.LessThan, 50)));
            // Stand 1's column of four cells beside the young stand: (12 + 4 x 0.5) / 16. Stand 3 lies apart.
            Assert.Equal(new double?[] { 0.875, 0, 1 }, values);
        }
    }
}
