using System.IO;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Xunit;

namespace PlanStart.Tests
{
    // The forest models the simulation runs (005): a treatment unit grown by the engine that the
    // treatment program generator drives, under a new project's default control category.
    public class ModelTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PlanStartTests", Guid.NewGuid().ToString());
        private readonly ProjectService _service = new ProjectService();

        public ModelTests()
        {
            var services = new ServiceCollection();
            services.AddSingleton<ServiceManager>();
            ServiceLocator.ConfigureRootProvider(services.BuildServiceProvider(), desktopMode: true);
            ServiceLocator.GetServiceManager().AddService(_service);
        }

        public void Dispose()
        {
            _service.ActiveProject?.Dispose();
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        // Program.Main scans the program assembly for [ControlTable]s (LoadControlTables takes its
        // caller's assembly); a call from the test assembly would scan this one, so the scan is
        // started again from the program's.
        internal static void loadControlTablesAsTheProgramDoes()
        {
            var manager = typeof(ControlTableManager);
            manager.GetField("_controlTables", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            manager.GetMethod("LoadControlTables", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(Assembly) }, null)
                .Invoke(null, new object[] { manager.Assembly });
        }

        [Fact]
        public void GrowingAUnitFivePeriodsRaisesItsVolume()
        {
            loadControlTablesAsTheProgramDoes();
            var project = (Project)_service.NewProject(Path.Combine(_folder, "M", "M.HeuLTP"));
            var category = ControlCategory.GetDefault(project);
            // The legal minimum final felling ages are not in the first commit: the user's own
            // (Min Final Felling Ages) stand in, as the treatment model control table offers.
            category.GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(70);
            var unit = new TreatmentUnit(5, 1.0, "Spruce stand");
            var plot = new PredictionUnit(5, unit);
            unit.PredictionUnits.Add(plot);
            for (int i = 0; i < 10; i++)
                plot.Trees.Add(Tree.CreateTree(plot, SpeciesGroupCode.Spruce, 14 + i, 2, TreeType.Tree, TreeCategoryType.Tree, databaseOrigin: true));
            var engine = new TreatmentUnitEngine(category);
            engine.Initialize(unit);
            double before = unit.Before.Volume;
            engine.Grow(unit);
            Assert.True(unit.Before.Volume > before, $"{before} -> {unit.Before.Volume}");
        }
    }
}
