using System;
using System.Linq;
using DotSpatial.Data;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Xunit;

namespace PlanStart.Tests
{
    // The habitat models' raster (005 HabitatModel): stands are laid on the cells whose centres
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
    using System.Windows.Forms;
    using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
    using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
    using Teldevex.Heureka.DomainLayer.HabitatModel.UI;
    using Teldevex.Heureka.DomainLayer.ResultHandling;

    // The habitat jobs of the main window's menu, on a project made with File › New.
    public class HabitatModelProgramTests : ProgramHarness
    {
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
                db.Simulations.Add(new SimulationEntity { SimulationGuid = simulationGuid, ProjectGuid = project.ProjectGuid, SimNo = 1, SimulationDescription = "Simulation", SimDate = DateTime.Now });
                db.Optimizations.Add(new OptimizationEntity { OptimizationGuid = optimizationGuid, SimulationGuid = simulationGuid, OptimizationNo = 1, Description = "Optimization", Date = DateTime.Now });
                db.HabitatSimulations.Add(habitatSimulation);
                db.HabitatSimulationModels.AddRange(models);
                db.SaveChanges();
            }

            // The remove habitat data dialog as the main window opens it: the optimization chosen
            // lists its models; Tit checked, Remove.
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
            using (var remover = new HabitatModelDataRemover(project))
                remover.ShowDialog(Form);
            Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
            Assert.Equal(new[] { "Capercaillie", "Tit" }, listed);
            Assert.Equal(new[] { "Capercaillie" }, left);
            using (var db = target.CreateResultContext())
            {
                Assert.Equal("Capercaillie", db.HabitatSimulationModels.Single().HabitatModelName);
                Assert.Equal(habitatSimulation.HabitatSimulationGuid, db.HabitatSimulations.Single().HabitatSimulationGuid);
            }
        }
    }
}
