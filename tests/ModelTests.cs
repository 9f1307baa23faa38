using System.IO;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Xunit;

namespace PlanStart.Tests
{
    // The forest models the simulation runs (the domain layer): a treatment unit grown by the engine that the
    // treatment program generator drives, under a new project's default control category.
    public class ModelTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PlanStartTests", Guid.NewGuid().ToString());
        private readonly ProjectService _service = new ProjectService();
        private Project _project;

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

        // A stand of ten spruce diameter classes from smallestDiameter up (stems per class on the
        // plot), set up by the engine under a new project's default control category as changed.
        private (TreatmentUnitEngine engine, TreatmentUnit unit) spruceStand(double smallestDiameter, double stems, Action<TreatmentModelControlTable> settings = null, float? firstHeight = null)
        {
            loadControlTablesAsTheProgramDoes();
            var project = _project = (Project)_service.NewProject(Path.Combine(_folder, Guid.NewGuid().ToString("N"), "M.HeuLTP"));
            var category = ControlCategory.GetDefault(project);
            var treatments = category.GetControlTable<TreatmentModelControlTable>();
            // The legal minimum final felling ages are not among the program's files: the user's own
            // (Min Final Felling Ages) stand in, as the treatment model control table offers.
            treatments.MinFinalFellingAges = new SpeciesIntCollection(70);
            settings?.Invoke(treatments);
            var unit = new TreatmentUnit(5, 1.0, "Spruce stand");
            var plot = new PredictionUnit(5, unit);
            unit.PredictionUnits.Add(plot);
            for (int i = 0; i < 10; i++)
                plot.Trees.Add(Tree.CreateTree(plot, SpeciesGroupCode.Spruce, smallestDiameter + i, stems, TreeType.Tree, TreeCategoryType.Tree, height: i == 0 ? firstHeight : null, databaseOrigin: true));
            var engine = new TreatmentUnitEngine(category);
            engine.Initialize(unit);
            return (engine, unit);
        }

        // Growth

        [Fact]
        public void GrowingAUnitRaisesItsVolumeEachPeriodWhileMortalityTakesStems()
        {
            var (engine, unit) = spruceStand(14, 2);
            for (int period = 0; period < 3; period++)
            {
                double volume = unit.Before.Volume, stems = unit.Before.NoOfStems;
                engine.Grow(unit);
                Assert.True(unit.Before.Volume > volume, $"period {period}: volume {volume} -> {unit.Before.Volume}");
                Assert.True(unit.Before.NoOfStems < stems, $"period {period}: stems {stems} -> {unit.Before.NoOfStems}");
            }
            // With the mortality model None (the spatial model's fertilization growth) no stem dies.
            var (still, stillUnit) = spruceStand(14, 2);
            ((Teldevex.Heureka.DomainLayer.ProductionModel.ProductionModelControlTable)still.ISetting.GetControlTable(typeof(Teldevex.Heureka.DomainLayer.ProductionModel.ProductionModelControlTable), true))
                .MortalityModel = Teldevex.Heureka.DomainLayer.ProductionModel.MortalityImplementationType.None;
            double before = stillUnit.Before.NoOfStems;
            still.Grow(stillUnit);
            Assert.Equal(before, stillUnit.Before.NoOfStems, 6);
        }

        // A height measured in period 0 carries into the growth: the tree stays as much taller than
        // the height model's as it was measured, and grows.
        [Fact]
        public void AHeightMeasuredInPeriodZeroCarriesIntoTheNextPeriodsGrowth()
        {
            var (modelEngine, modelUnit) = spruceStand(14, 2);
            var modelTree = modelUnit.PredictionUnits[0].Trees.OrderBy(t => t.Diameter).First();
            float measured = modelTree.Height * 1.3f;
            var (engine, unit) = spruceStand(14, 2, firstHeight: measured);
            var tree = unit.PredictionUnits[0].Trees.OrderBy(t => t.Diameter).First();
            Assert.Equal(measured, tree.Height);
            modelEngine.Grow(modelUnit);
            engine.Grow(unit);
            Assert.True(tree.Height > measured, $"{measured} -> {tree.Height}");
            Assert.InRange(tree.Height / modelTree.Height, 1.25, 1.35);
        }

        [Fact]
        public void AThinningEffectScalesTheGrowthOfATreeThatHardlyGrowsToNoLessThanNone()
        {
            // 12.8222 cm: the diameter back from its own basal area is a rounding below it.
            var (_, unit) = spruceStand(12.8222, 2);
            var tree = unit.PredictionUnits[0].Trees.OrderBy(t => t.Diameter).First();
            tree.Growth = 1e-30f;
            Teldevex.Heureka.DomainLayer.ProductionModel.Production.AdjustTreeGrowthWithAdjustmentFactors(unit.PredictionUnits[0], 0.5, null);
            Assert.Equal(0f, tree.Growth);
        }

        // Crown length: spruce in middle Sweden takes the northern spruce equation (a stand 73 km
        // from the coast, where the coast term is nought in both), not the northern pine one.
        [Fact]
        public void TheRelativeCrownLengthOfSpruceInMiddleSwedenIsThatOfNorthernSpruce()
        {
            var (_, unit) = spruceStand(14, 2);
            var plot = unit.PredictionUnits[0];
            var north = new Teldevex.Heureka.DomainLayer.ProductionModel.TreeCrownLength().GetRelativeTreeCrownLength(plot, 0);
            typeof(SiteData).GetProperty(nameof(SiteData.PartOfSweden)).SetValue(plot.SiteData, PartOfSweden.Middle);
            Assert.Equal(north, new Teldevex.Heureka.DomainLayer.ProductionModel.TreeCrownLength().GetRelativeTreeCrownLength(plot, 0));
        }

        // The Elfving sapling height growth, made as a plugin is made (by its parameterless
        // constructor), assigns the growth of a plot's saplings under a default treatment model table.
        [Fact]
        public void TheElfvingSaplingHeightGrowthMadeAsAPluginAssignsTheGrowthOfASaplingPlot()
        {
            var (engine, unit) = spruceStand(14, 10);
            var plot = unit.PredictionUnits[0];
            plot.Trees.Clear();
            plot.Trees.Add(Tree.CreateTree(plot, SpeciesGroupCode.Spruce, 0.5, 100, TreeType.Sapling, TreeCategoryType.Sapling, height: 20f, databaseOrigin: true));
            engine.Initialize(unit);
            plot.Trees.Single().AgeTotal = 8;
            var model = (Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand.ISaplingHeightGrowth)Activator.CreateInstance(
                typeof(TreatmentUnitEngine).Assembly.GetType("Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand.SaplingHeightGrowthElfving"));
            var specification = ((TreatmentModelControlTable)engine.ISetting.GetControlTable(typeof(TreatmentModelControlTable), true)).GetRegenerationSpecificationForTreatmentUnit(unit);
            plot.Trees.Single().HeightGrowth = float.NaN;
            Assert.Null(Record.Exception(() => model.AssignSaplingHeightGrowth(plot, specification)));
            Assert.False(float.IsNaN(plot.Trees.Single().HeightGrowth));
        }

        // The Elfving sapling height growth calibrates each species against its likely crop trees: a
        // species with no likely crop tree keeps its saplings' own growth.
        [Fact]
        public void SaplingsWithNoCropTreeProbabilityKeepTheirHeightGrowthUnderCalibration()
        {
            var (engine, unit) = spruceStand(14, 10);
            var plot = unit.PredictionUnits[0];
            plot.Trees.Clear();
            plot.Trees.Add(Tree.CreateTree(plot, SpeciesGroupCode.Spruce, 0.5, 100, TreeType.Sapling, TreeCategoryType.Sapling, height: 20f, databaseOrigin: true));
            engine.Initialize(unit);
            var sapling = plot.Trees.Single();
            sapling.AgeTotal = 8;
            var table = (TreatmentModelControlTable)engine.ISetting.GetControlTable(typeof(TreatmentModelControlTable), true);
            var specification = table.GetRegenerationSpecificationForTreatmentUnit(unit);
            Func<bool, float> growth = calibrate =>
            {
                table.CalibrateSaplingHeightGrowth = calibrate;
                var model = (Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand.ISaplingHeightGrowth)Activator.CreateInstance(
                    typeof(TreatmentUnitEngine).Assembly.GetType("Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand.SaplingHeightGrowthElfving"),
                    BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { table }, null);
                model.AssignSaplingHeightGrowth(plot, specification);
                return sapling.HeightGrowth;
            };
            float own = growth(false);
            sapling.CropTreeProbablity = 0;
            Assert.Equal(own, growth(true));
        }

        // Site index

        // The site index equations on mesic soil: a species that is neither pine nor spruce takes
        // the spruce equation (as on dry, moist and peat soil), and rocky soil with groundwater for
        // longer periods is reckoned as gravel.
        [Fact]
        public void TheSiteIndexOfMesicSoilTakesTheSpruceEquationForOtherSpeciesAndGravelForWetRocks()
        {
            Func<TextureType, SoilWaterCode, VegetationType, SpeciesGroupCode, double> siteIndex = (texture, water, vegetation, species) =>
                new Teldevex.Heureka.DomainLayer.ProductionModel.SiteIndexCalculator().GetSiteIndex(200, 60, RegionCode2009.Reg3, ClimateCode.Other,
                    CountyCode.C, false, SoilDepth.Deep, texture, SoilMoistureType.Mesic, water, SlopeType.UpToTen, SlopeDirection.Other,
                    false, GroundLayerType.FreshMoss, vegetation, species);
            foreach (var vegetation in new[] { VegetationType.Bilberry, VegetationType.HerbLow })
            {
                double spruce = siteIndex(TextureType.SandMedium, SoilWaterCode.Seldom, vegetation, SpeciesGroupCode.Spruce);
                Assert.InRange(spruce, 15, 35);
                Assert.Equal(spruce, siteIndex(TextureType.SandMedium, SoilWaterCode.Seldom, vegetation, SpeciesGroupCode.Birch), 9);
            }
            double gravel = siteIndex(TextureType.Gravel, SoilWaterCode.LongerPeriods, VegetationType.Bilberry, SpeciesGroupCode.Pine);
            Assert.NotEqual(gravel, siteIndex(TextureType.SandMedium, SoilWaterCode.LongerPeriods, VegetationType.Bilberry, SpeciesGroupCode.Pine), 6);
            Assert.Equal(gravel, siteIndex(TextureType.Rocks, SoilWaterCode.LongerPeriods, VegetationType.Bilberry, SpeciesGroupCode.Pine), 9);
        }

        // A reference unit's site index takes its groundwater from the unit's groundwater code, not
        // from its soil moisture code: mesic soil with groundwater for longer periods.
        [Fact]
        public void AReferenceUnitsSiteIndexTakesItsGroundwaterFromItsGroundwaterCode()
        {
            var row = new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.ReferenceUnitEntity
            {
                Altitude = 200, Latitude = 60, SoilMoistCode = (int)SoilMoistureType.Mesic, GroundWaterCode = (int)SoilWaterCode.LongerPeriods,
                TextureCode = (int)TextureType.SandMedium, VegetationTypeCode = (int)VegetationType.Bilberry, DominantSpeciesCode = (int)SpeciesGroupCode.Pine,
            };
            var calculator = new Teldevex.Heureka.DomainLayer.ProductionModel.SiteIndexCalculator();
            Assert.Equal(calculator.GetSiteIndex(200, 60, CountyCode.C.ToRegionCode2009(), ClimateCode.Other, CountyCode.C, false, SoilDepth.Deep, TextureType.SandMedium,
                SoilMoistureType.Mesic, SoilWaterCode.LongerPeriods, SlopeType.UpToTen, SlopeDirection.Other, false, GroundLayerType.FreshMoss, VegetationType.Bilberry, SpeciesGroupCode.Pine),
                calculator.GetSiteIndex(row, CountyCode.C), 9);
        }

        // Mortality

        // The mortality per diameter class of the dead wood control table: a period's deaths,
        // shared out by the species groups and diameter classes (from Min, below Max) of its rows.
        [Fact]
        public void MortalityPerDiameterClassSharesOutThePeriodsMortalityByTheDeadWoodTablesClasses()
        {
            var (engine, unit) = spruceStand(14, 2);
            var definition = ((Teldevex.Heureka.DomainLayer.DeadWoodModel.DeadWoodControlTable)engine.ISetting
                .GetControlTable(typeof(Teldevex.Heureka.DomainLayer.DeadWoodModel.DeadWoodControlTable), true)).UserMortalityDefinition;
            Teldevex.Heureka.DomainLayer.UserMortality.UserMortalityDataDefinition row(SpeciesGroupCode group, params int[] limits)
            {
                var data = new Teldevex.Heureka.DomainLayer.UserMortality.UserMortalityDataDefinition();
                data.SpeciesGroups.Add(new SpeciesEnumContainer(group));
                for (int i = 0; i < limits.Length; i += 2)
                    data.DiameterClasses.Add(new Teldevex.Heureka.BaseLayer.ComponentModel.MinMaxInt32(limits[i], limits[i + 1]));
                return data;
            }
            definition.Definitions = new List<Teldevex.Heureka.DomainLayer.UserMortality.UserMortalityDataDefinition> { row(SpeciesGroupCode.Spruce, 0, 18, 18, 0), row(SpeciesGroupCode.Pine, 0, 0) };
            engine.Grow(unit);
            var result = unit.GetResult(1);
            var all = result.Treatment<MortalityData>().Single();
            var classes = result.Treatment<Teldevex.Heureka.DomainLayer.UserMortality.MortalityPerDiameterClassData>().OrderBy(c => c.RowNo).ToList();
            Assert.Equal(new[] { 0, 1, 2 }, classes.Select(c => c.RowNo));
            Assert.True(classes[0].Stems > 0 && classes[1].Stems > 0, $"{classes[0].Stems}, {classes[1].Stems}");
            Assert.Equal(all.MortalityStemsTotal, classes[0].Stems + classes[1].Stems, 6);
            Assert.Equal(all.MortalityVolumeTotal, classes[0].Volume + classes[1].Volume, 6);
            Assert.Equal(all.MortalityBasalAreaTotal, classes[0].BasalArea + classes[1].BasalArea, 6);
            Assert.InRange(classes[0].MeanDiameterArithmetic, 14, 17.99);
            Assert.InRange(classes[1].MeanDiameter, 18, 23);
            Assert.Equal(0, classes[2].Stems);
        }

        // Thinning and felling: which stems a treatment takes

        [Fact]
        public void TheGuideThinsADenseStandNotAnOpenOneAndFromBelowTakesMoreOfTheSmallTrees()
        {
            var (engine, unit) = spruceStand(14, 15, t =>
            {
                var configuration = t.ThinningConfigurationManager.ThinningConfiguration;
                configuration.OldHuginThinningParametersFirst.ThinMoreFromAboveThanFromBelow = -1;
                configuration.OldHuginThinningParametersLater.ThinMoreFromAboveThanFromBelow = -1;
            });
            // The category's thinning guide (SKS) leaves an open stand of the same trees alone.
            var (_, open) = spruceStand(14, 2);
            Assert.False(engine.Thin(open));
            Assert.Null(open.Treatments.FindTreatment(TreatmentType.Thinning));
            double before = unit.Before.Volume;
            Assert.True(engine.Thin(unit));
            var trees = unit.PredictionUnits[0].Trees.OrderBy(t => t.Diameter).ToList();
            Func<Tree, double> share = t => t.StemsHarvested / (t.StemsHarvested + t.StemsResidual);
            Assert.True(share(trees.First()) > share(trees.Last()), $"{share(trees.First())} <= {share(trees.Last())}");
            Assert.True(unit.After.Volume < before, $"{before} -> {unit.After.Volume}");
            Assert.NotNull(unit.Treatments.FindTreatment(TreatmentType.Thinning));
        }

        // The thinning grade of the thinned plots leaves the overstorey out before as after the
        // thinning, as the stand's thinning grade does: on a stand of one plot the two are equal.
        [Fact]
        public void TheThinningGradeOfThinnedPlotsLeavesTheOverstoreyOutAsTheStandsGradeDoes()
        {
            var (engine, unit) = spruceStand(14, 15);
            var plot = unit.PredictionUnits[0];
            plot.Trees.Add(Tree.CreateTree(plot, SpeciesGroupCode.Pine, 40, 2, TreeType.Overstorey, TreeCategoryType.Tree, databaseOrigin: true));
            engine.Initialize(unit);
            Assert.True(engine.Thin(unit));
            var rows = new List<object>();
            new TreatmentData(unit, unit.CurrentPeriod, rows);
            var row = rows.Cast<TreatmentData>().Single(r => r.Treatment == TreatmentType.Thinning);
            Assert.True(row.ThinningIntensity > 0, $"{row.ThinningIntensity}");
            Assert.Equal(row.ThinningIntensity, row.ThinningGradeThinnedPlotsOnly, 6);
        }

        [Fact]
        public void AFinalFellingHarvestsFromTheCategorysMinimumDiameterAndLeavesTheSmallerAsLitter()
        {
            var (engine, unit) = spruceStand(4, 10, t => t.MinDiameterFinalFelling = 8);
            Assert.True(engine.DoFinalFelling(unit, new Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling.FinalFellingSpecification(false)));
            foreach (var tree in unit.PredictionUnits[0].Trees)
            {
                Assert.Equal(0, tree.StemsResidual);
                Assert.Equal(tree.Diameter < 8 ? 0 : 10, tree.StemsHarvested);
                Assert.Equal(tree.Diameter < 8 ? 10 : 0, tree.StemsCutAndLeftInForestAsLitter);
            }
            Assert.Equal(0, unit.After.Volume);
            Assert.NotNull(unit.Treatments.FindTreatment(TreatmentType.FinalFelling));
        }

        // A seed-tree final felling of a one-species stand by the category's rule (retain the dominant
        // species) fells that species down to the share the rule leaves, not nothing.
        [Fact]
        public void ASeedTreeFinalFellingOfAOneSpeciesStandFellsAllButTheSeedTrees()
        {
            var (engine, unit) = spruceStand(10, 30);
            var treatments = ControlCategory.GetDefault(_project).GetControlTable<TreatmentModelControlTable>();
            double before = unit.After.SpeciesBasalAreaExclOverstorey[SpeciesGroupCode.Spruce];
            var felling = new Treatment(TreatmentType.FinalFelling, 0, new Treatment.CuttingTreatmentDetails(0.0, false, false, 0, false));
            Assert.True(Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling.FinalFellingSeedTrees.DoFinalFellingSeedTrees(unit, treatments, felling, treatments.FinalFellingSeedTrees));
            double after = unit.After.SpeciesBasalAreaExclOverstorey[SpeciesGroupCode.Spruce];
            Assert.InRange(after, 0.01 * before, 0.9 * before);
            Assert.Same(felling, unit.Treatments.FindTreatment(TreatmentType.FinalFelling));
        }

        // Regeneration

        // What a regeneration plants: the treatment model table's regeneration settings give the
        // number of plants per species and site index (rounded half up; the first rule that fits,
        // else the last, which is the default), and the species is the unit's regeneration species.
        [Fact]
        public void ARegenerationPlantsTheNumberTheSettingsGiveForTheSpeciesAndRoundedSiteIndex()
        {
            var (engine, unit) = spruceStand(14, 10);
            var table = (TreatmentModelControlTable)engine.ISetting.GetControlTable(typeof(TreatmentModelControlTable), true);
            Assert.Equal(1700, table.GetNumberOfPlantsForSpeciesAndSI(SpeciesGroupCode.Spruce, 22.4).Item1);
            Assert.Equal(2000, table.GetNumberOfPlantsForSpeciesAndSI(SpeciesGroupCode.Spruce, 22.5).Item1);
            Assert.Equal(3000, table.GetNumberOfPlantsForSpeciesAndSI(SpeciesGroupCode.Pine, 27).Item1);
            Assert.Equal(2000, table.GetNumberOfPlantsForSpeciesAndSI(SpeciesGroupCode.Birch, 24).Item1);
            var specification = table.GetRegenerationSpecificationForTreatmentUnit(unit);
            Assert.Equal(unit.Before.RegenerationSpecies, specification.SpeciesToPlant);
            Assert.Equal(table.GetNumberOfPlantsForSpeciesAndSI(specification.SpeciesToPlant, unit.Before.SiteIndex).Item1, specification.NoOfPlants);
            Assert.Equal(RegenerationMethodCode.Planting, specification.RegenerationMethod);
            // The settings dialog's rules: the last is the default for what no other fits.
            table.RegenerationSettingsManager.PlantInfos = new List<Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration.PlantsForSiteIndexSpeciesInfo>
            {
                new Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration.PlantsForSiteIndexSpeciesInfo(new List<SpeciesGroupCode> { SpeciesGroupCode.Birch }, 20, 30, 2500),
                new Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration.PlantsForSiteIndexSpeciesInfo(new List<SpeciesGroupCode> { SpeciesGroupCode.Pine }, null, null, 1800),
            };
            Assert.Equal(2500, table.GetNumberOfPlantsForSpeciesAndSI(SpeciesGroupCode.Birch, 24).Item1);
            Assert.Equal(1800, table.GetNumberOfPlantsForSpeciesAndSI(SpeciesGroupCode.Birch, 31).Item1);
            Assert.Equal(1800, table.GetNumberOfPlantsForSpeciesAndSI(SpeciesGroupCode.Spruce, 24).Item1);
        }

        // Cleaning: a unit is applicable only when the plots that pass the cleaning checks make up
        // the minimum share of it. Of two equal sapling plots, one with stems enough to clean and
        // one without, the passing half falls short of a 0.7 minimum share.
        [Fact]
        public void ASaplingUnitWhosePassingPlotsFallShortOfTheMinimumShareIsNotCleaned()
        {
            var (engine, unit) = spruceStand(14, 10);
            unit.PredictionUnits.Clear();
            foreach (var stems in new[] { 100, 1 })
            {
                var plot = new PredictionUnit(5, unit);
                unit.PredictionUnits.Add(plot);
                for (int i = 0; i < 10; i++)
                    plot.Trees.Add(Tree.CreateTree(plot, SpeciesGroupCode.Spruce, 0.5, stems, TreeType.Sapling, TreeCategoryType.Sapling, height: 2f, databaseOrigin: true));
            }
            engine.Initialize(unit);
            foreach (var plot in unit.PredictionUnits)
                plot.Before.PlotType = PlotTypes.Saplings;
            Assert.True((unit.Before.PlotTypes & PlotTypes.Saplings) != 0);
            var heights = new Teldevex.Heureka.BaseLayer.ComponentModel.MinMax(0, 100);
            Assert.True(Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning.CleaningSimulator.IsCleaningApplicable(unit, 0, 500, heights, 0.5));
            Assert.False(Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning.CleaningSimulator.IsCleaningApplicable(unit, 0, 500, heights, 0.7));
        }

        // A copy of a diameter class definition (as a cloned control table's dead wood classes)
        // holds the original's classes only, not the ten default ones ahead of them.
        [Fact]
        public void ACloneOfADiameterClassDefinitionHoldsJustTheOriginalsClasses()
        {
            var classes = new DiameterClassDefinition(new[] { new Teldevex.Heureka.BaseLayer.ComponentModel.MinMaxInt32(0, 20), new Teldevex.Heureka.BaseLayer.ComponentModel.MinMaxInt32(20, 0) });
            var clone = classes.Clone();
            Assert.Equal(2, clone.Count);
            Assert.Equal(classes, clone);
        }

        // A copied planting rule (as the regeneration settings dialog edits) has its own species
        // list: a species added to the copy is not added to the original.
        [Fact]
        public void ASpeciesAddedToACopiedPlantingRuleLeavesTheOriginalRuleAsItWas()
        {
            var rule = new Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration.PlantsForSiteIndexSpeciesInfo(new List<SpeciesGroupCode> { SpeciesGroupCode.Pine }, 20, 30, 2500);
            var copy = rule.Clone();
            copy.PlantedSpecies.Add(SpeciesGroupCode.Spruce);
            Assert.Equal(1, rule.PlantedSpecies.Count);
            Assert.DoesNotContain(SpeciesGroupCode.Spruce, rule.PlantedSpecies);
        }

        // Treatment programs and nature conservation

        // The programs the treatment program generator makes for a stand under continuous
        // management (unmanaged and even-aged ones need the absent crop-tree model at regeneration).
        [Fact]
        public void UnderContinuousManagementEachProgramFellsOnceInItsOwnPeriodAndTheStandGrowsUntilThen()
        {
            var (engine, unit) = spruceStand(14, 6);
            var category = engine.ISetting;
            ((Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable)category.GetControlTable(typeof(Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable), true))
                .ManagementSystem = TreatmentManagement.Continuous;
            var domainSettings = ControlCategory.GetDefault(_project, Teldevex.Heureka.BaseLayer.ConfigurationHandling.ControlCategoryType.DomainSettingsCategory);
            var generator = new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TreatmentProgramGenerator(false, false, 4, 10, new[] { typeof(ForestData) }, null, category);
            var programs = generator.GenerateTreatmentPrograms(unit,
                new List<Teldevex.Heureka.BaseLayer.ConfigurationHandling.IControlCategoryPerGeneration> { new Teldevex.Heureka.DomainLayer.ForestDomainHandling.ControlCategorySet { Generation1Category = category, Generation2Categories = new List<Teldevex.Heureka.BaseLayer.ConfigurationHandling.IControlCategory> { category } } },
                domainSettings);
            // One program a felling period: each fells once, taking stems and volume; before it the
            // stand grows.
            Func<Result, bool, ForestData> data = (r, after) => (after ? r.After<ForestData>() : r.Before<ForestData>()).Single();
            var fellings = programs.Select(p => p.Results.FindIndex(r => data(r, true).NoOfStems < data(r, false).NoOfStems)).ToList();
            Assert.True(programs.Count > 1 && fellings.Distinct().Count() == programs.Count && !fellings.Contains(-1), string.Join(",", fellings));
            for (int i = 0; i < programs.Count; i++)
            {
                var results = programs[i].Results;
                Assert.True(data(results[fellings[i]], true).Volume < data(results[fellings[i]], false).Volume);
                Assert.Single(results, r => data(r, true).NoOfStems < data(r, false).NoOfStems);
                for (int period = 1; period <= fellings[i]; period++)
                    Assert.True(data(results[period], false).Volume > data(results[period - 1], false).Volume, $"program {i}, period {period}");
            }
        }

        [Fact]
        public void NatureConservationSetsAsideTheStandsPatchesAndEdgeZonesNotTheStandsThemselves()
        {
            var parent = new TreatmentUnit(5, 1.0, "Stand") { SetAsideType = SetAsideType.ParentStand };
            var patch = new TreatmentUnit(5, 0.1, "Patch") { ParentTreatmentUnitGuid = Guid.NewGuid(), SetAsideType = SetAsideType.WithinStand };
            var edge = new TreatmentUnit(5, 0.1, "Edge") { ParentTreatmentUnitGuid = Guid.NewGuid(), SetAsideType = SetAsideType.EdgeZone };
            var other = new TreatmentUnit(5, 1.0, "Other");
            var units = new List<TreatmentUnit> { patch, parent, edge, other };
            var allocator = new Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation.NatureConservationAllocator(null, null);
            Assert.False(allocator.SetAside(units, out var setAsides, () => false));
            Assert.Equal(new[] { parent, other }, units);
            Assert.Equal(new[] { patch, edge }, setAsides);
            Assert.True(allocator.SetAside(units, out _, () => true));
        }

        // Biomass: the wood density of the trees is their stem mass with bark per volume (over bark).
        [Fact]
        public void TheWoodDensityOfTheTreesIsTheirStemMassWithBarkPerVolume()
        {
            var (_, unit) = spruceStand(14, 2);
            var biomass = new Teldevex.Heureka.DomainLayer.Biomass.BiomassData(unit, 0, true);
            Assert.True(biomass.BarkBiomassAllSpecies > 0);
            Assert.Equal((biomass.StemBiomassAllSpecies + biomass.BarkBiomassAllSpecies) / unit.GetBefore(0).Volume, biomass.WoodDensityTrees.Value, 6);
        }

        // Biomass: no wood density is given for a stand under 3 m3sk/ha or with a sapling plot.
        [Fact]
        public void TheWoodDensityOfTheTreesIsNotGivenUnderThreeCubicMetresNorWithASaplingPlot()
        {
            var (_, sparse) = spruceStand(14, 0.02);
            Assert.InRange(sparse.GetBefore(0).Volume, 0.01, 3);
            Assert.Null(new Teldevex.Heureka.DomainLayer.Biomass.BiomassData(sparse, 0, true).WoodDensityTrees);
            var (_, unit) = spruceStand(14, 2);
            unit.PredictionUnits[0].Before.PlotType = PlotTypes.Saplings;
            unit.UpdateBefore();
            Assert.True(unit.GetBefore(0).Volume > 3);
            Assert.Null(new Teldevex.Heureka.DomainLayer.Biomass.BiomassData(unit, 0, true).WoodDensityTrees);
        }

        private class RecreationShares : Teldevex.Heureka.DomainLayer.EcosystemServices.RecreationModelLindHagen
        {
            public double Leaf => PropLeaf;
            public int Residues => (int)CuttingRest;
        }

        // Recreation: a cleaning leaves harvest residues although another treatment follows it in
        // its period: high right after it, low a period on.
        [Fact]
        public void ACleaningLeavesHarvestResiduesAlsoWhenAnotherTreatmentFollowsItInItsPeriod()
        {
            var (_, unit) = spruceStand(14, 2);
            var model = new RecreationShares();
            foreach (var (period, after, level) in new[] { (0, true, 2), (-1, false, 1) })
            {
                unit.Treatments.Add(period, new Treatment(TreatmentType.Cleaning, 1, new Treatment.CleaningTreatmentDetails(new SpeciesCollection(), 0, 0)));
                unit.Treatments.Add(period, new Treatment(TreatmentType.Pruning, 2));
                model.Calculate(unit, 0, !after, unit.GetResults());
                Assert.Equal(level, model.Residues);
            }
        }

        // Recreation: a stand with a sapling plot takes its broadleaf share, as its pine and spruce
        // shares, from its sapling stems: half birch gives 5 tenths.
        [Fact]
        public void TheRecreationBroadleafShareOfASaplingStandComesFromItsSaplingStems()
        {
            var (engine, unit) = spruceStand(14, 10);
            var plot = unit.PredictionUnits[0];
            plot.Trees.Clear();
            foreach (var species in new[] { SpeciesGroupCode.Spruce, SpeciesGroupCode.Birch })
                plot.Trees.Add(Tree.CreateTree(plot, species, 0.5, 100, TreeType.Sapling, TreeCategoryType.Sapling, height: 2f, databaseOrigin: true));
            engine.Initialize(unit);
            plot.Before.PlotType = PlotTypes.Saplings;
            var model = new RecreationShares();
            model.Calculate(unit, 0, true, unit.GetResults());
            Assert.Equal(5, model.Leaf, 6);
        }

        // Wood property calculators (each a direct subclass of the base, as the sorter takes).
        private class Bark : Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.TreeWoodPropertyCalculatorBase
        {
            public override void Calculate(Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.TreeWoodProperties treeWoodProperties) { }
        }
        private class Stem : Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.TreeWoodPropertyCalculatorBase
        {
            public override void Calculate(Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.TreeWoodProperties treeWoodProperties) { }
            public override void DefineDependencies() => AddDependency(typeof(Bark));
        }
        private class Branch : Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.TreeWoodPropertyCalculatorBase
        {
            public override void Calculate(Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.TreeWoodProperties treeWoodProperties) { }
        }
        private class Knot : Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.TreeWoodPropertyCalculatorBase
        {
            public override void Calculate(Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.TreeWoodProperties treeWoodProperties) { }
            public override void DefineDependencies() => AddDependency(typeof(Branch));
        }

        // Wood properties: the calculators are sorted after those they depend on, also when two
        // chains share none (a stem after its bark, a knot after its branch).
        [Fact]
        public void EachWoodPropertyCalculatorIsSortedAfterTheCalculatorsItDependsOn()
        {
            var calculators = new List<Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.TreeWoodPropertyCalculatorBase> { new Stem(), new Knot(), new Bark(), new Branch() };
            foreach (var calculator in calculators)
                calculator.DefineDependencies();
            foreach (var calculator in calculators)
                calculator.AddChainDependencies();
            calculators.Sort(new Teldevex.Heureka.DomainLayer.TreeWoodPropertyModel.DependencySorter());
            var order = calculators.Select(c => c.GetType()).ToList();
            Assert.True(order.IndexOf(typeof(Bark)) < order.IndexOf(typeof(Stem)) && order.IndexOf(typeof(Branch)) < order.IndexOf(typeof(Knot)), string.Join(", ", order.Select(t => t.Name)));
        }

        // Correction factors of a simulated stand: its trees' basal-area-weighted mean height
        // (spruce of 20 cm, 200 dm: 20 m) blends half and half with the measured 22 m, 1.05.
        [Fact]
        public void ASimulatedStandsCorrectionFactorBlendsItsTreesMeanHeightWithTheMeasuredOne()
        {
            var stand = new StandObjectData(new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.StandObjectEntity
                { StandObjectGuid = Guid.NewGuid(), MeanHeight_Spruce = 22, Proportion_Spruce = 1 });
            var trees = new List<IList<TreeAlias>> { new List<TreeAlias> { new TreeAlias(SpeciesGroupCode.Spruce, TreeCategoryType.Tree, TreeType.Tree, 20, 10) { Height = 200 } } };
            var unit = Guid.NewGuid();
            var calculator = new CorrectionFactorCalculator();
            Assert.True(calculator.Calculate(new[] { new Teldevex.Heureka.DomainLayer.Import.SimulatedStandData(stand, trees, PlotTypes.Trees) { TreatmentUnitGuids = new[] { unit } } }, 0.5));
            Assert.Equal(1.05, calculator.CorrFactor[unit][SpeciesGroupCode.Spruce], 6);
        }

        // A unit's stored pine height factor set back to 1 (the default) is written as 1 over the
        // old one.
        [Fact]
        public void AStoredCorrectionFactorSetBackToOneIsWrittenOverTheOldOne()
        {
            Directory.CreateDirectory(_folder);
            var forest = new Teldevex.Heureka.BaseLayer.DbHandling.DBInfo(Teldevex.Heureka.BaseLayer.Database.Common.DatabaseType.ForestDb,
                Teldevex.Heureka.BaseLayer.Database.Common.DbProvider.SQLite, "Data Source=" + Path.Combine(_folder, "forest.db"));
            var unit = Guid.NewGuid();
            using (var db = forest.CreateForestContext())
            {
                db.CreateDatabase();
                db.Areas.Add(new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.AreaEntity { AreaGuid = Guid.NewGuid(),
                    TreatmentUnits = { new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.TreatmentUnitEntity { TreatmentUnitGuid = unit } } });
                db.CorrectionFactors.Add(new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.CorrectionFactorEntity
                    { TreatmentUnitGuid = unit, CorrectionType = (int)CorrectionType.TreeHeight, SpeciesGroup = (int)SpeciesGroupCode.Pine, CorrectionFactor = 1.2 });
                db.SaveChanges();
            }
            new CorrectionFactorDbHandler(forest).UpdateDatabase(new Dictionary<Guid, SpeciesCollection> { [unit] = new SpeciesCollection(1.0) }, CorrectionType.TreeHeight);
            using (var db = forest.CreateForestContext())
                Assert.Equal(1.0, db.CorrectionFactors.Single(f => f.TreatmentUnitGuid == unit).CorrectionFactor);
        }
    }
}

namespace PlanStart.Tests
{
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
    using Teldevex.Heureka.DomainLayer.DeadWoodModel;
    using Teldevex.Heureka.DomainLayer.ProductionModel;
    using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
    using Teldevex.Heureka.DomainLayer.UserMortality;

    // The model settings of a control category, edited where the program shows them: View ›
    // Control categories, the table's node, its property in the properties window and the
    // property's "..." button; an edit is made in the dialog that opens, OK, and the grid sets the
    // edited value on the control table.
    public class ModelSettingsDialogTests : ProgramHarness
    {
        private sealed class GridContext : ITypeDescriptorContext
        {
            public GridContext(object instance, PropertyDescriptor property) { Instance = instance; PropertyDescriptor = property; }
            public IContainer Container => null;
            public object Instance { get; }
            public PropertyDescriptor PropertyDescriptor { get; }
            public object GetService(Type serviceType) => null;
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
        }

        private static IEnumerable<T> all<T>(T item, Func<T, System.Collections.IEnumerable> children) =>
            new[] { item }.Concat(children(item).Cast<T>().SelectMany(c => all(c, children)));

        private object edit(ControlTable table, string property, Action<Form> change, bool hidden = false)
        {
            var tree = Find<Crownwood.DotNetMagic.Controls.TreeControl>(Find<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.CategoryExplorerControl>(Form).Single()).Single();
            // (its category first: a table chosen again shows the properties its last change shows)
            var node = tree.Nodes.Cast<Crownwood.DotNetMagic.Controls.Node>().SelectMany(n => all(n, c => c.Nodes)).Single(n => n.Tag == table);
            node.Parent.Select();
            node.Select();
            Application.DoEvents();
            var grid = Find<PropertyGrid>(Form).Single();
            Assert.Same(table, grid.SelectedObject);
            var root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            var item = all(root, g => g.GridItems).FirstOrDefault(g => g.PropertyDescriptor?.Name == property);
            Assert.True(hidden == (item == null), property + (hidden ? " shown" : " not shown"));
            bool changed = false;
            Step = () =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible && f.Modal);
                if (dialog == null)
                    return false;
                if (!changed)
                    change(dialog);
                changed = true;
                var ok = Find<Button>(dialog).First(b => b.Name == "_okButton" || b.Name == "_acceptButton");
                Post(dialog, () => ok.PerformClick());
                return true;
            };
            var descriptor = TypeDescriptor.GetProperties(table.GetType())[property];
            if (!hidden)
            {
                grid.SelectedGridItem = item;
                Find<Button>(grid).Single(b => b.Visible).PerformClick();
            }
            else // a property this application's grid hides: the regional application's grid runs the same editor
                descriptor.SetValue(table, ((UITypeEditor)descriptor.GetEditor(typeof(UITypeEditor))).EditValue(new GridContext(table, descriptor), null, descriptor.GetValue(table)));
            Step = null;
            Assert.True(changed, property + ": no dialog");
            Assert.Empty(Errors);
            return descriptor.GetValue(table);
        }

        [Fact]
        public void EachModelSettingsDialogOpensAndSavesItsControlTable()
        {
            var category = ControlCategory.GetDefault(NewProject("Settings"));
            var treatment = category.GetControlTable<TreatmentModelControlTable>();
            Click(Menu("View"), "_controlCategoryWindowToolStripMenuItem");

            var thinning = (ThinningConfigurationManager)edit(treatment, "ThinningConfigurationManager",
                d => Find<NumericUpDown>(d).First(n => n.Name == "_largestTextBox").Value = 0.5m);
            Assert.Equal(0.5, thinning.ThinningConfiguration.OldHuginThinningParametersFirst.ThinMoreLargeWithinLarge);

            // The guide the default table uses (SKS) is the one whose coefficients the grid shows.
            var guide = (TreatmentModelControlTable.SKSThinningGuideSettings)edit(treatment, "ThinningGuideCoefficientsSKS",
                d => Find<DataGridView>(d).Single().Rows[0].Cells[1].Value = 2.5);
            Assert.Equal(2.5, guide.GetConfiguration((BasalAreaCalculatorSpecies)0).CoefficientsBefore.Constant);
            // The other guides' coefficients show once their guide is chosen. The Hugin guide holds
            // no function until one is entered: the one entered is kept.
            treatment.ThinningGuideType = ThinningGuideType.Hugin;
            var hugin = (TreatmentModelControlTable.HuginThinningGuideSettings)edit(treatment, "ThinningGuideCoefficients",
                d => Find<Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI.HuginThinningGuideCoefficientsControl>(d).First(c => c.Name == "_beforeFunc1CoefficientsControl").Constant = 20);
            Assert.Equal(20, hugin.Pine.CoefficientsBefore.Single().Constant);
            treatment.ThinningGuideType = ThinningGuideType.Polynomial;
            var polynomial = (TreatmentModelControlTable.PolynomialThinningGuideSettings)edit(treatment, "ThinningGuideCoefficientsPolynomial",
                d => Find<DataGridView>(d).Single().Rows[0].Cells[1].Value = 2.5);
            Assert.Equal(2.5, polynomial.GetConfiguration(BasalAreaCalculatorSpecies.Pine).CoefficientsBefore.Constant);
            treatment.ThinningGuideType = ThinningGuideType.Logarithmic;
            var ingvar = (TreatmentModelControlTable.IngvarThinningGuideSettings)edit(treatment, "ThinningGuideCoefficientsIngvar",
                d => Find<DataGridView>(d).Single().Rows[0].Cells[2].Value = 2.5);
            Assert.Equal(2.5, ingvar.GetConfiguration(BasalAreaCalculatorSpecies.Pine).CoefficientsAfter.Constant);
            treatment.ThinningGuideType = ThinningGuideType.StemDensity;
            var stemDensity = (TreatmentModelControlTable.StemDensityThinningGuideSettings)edit(treatment, "ThinningGuideCoefficientsStemDensity",
                d => Find<DataGridView>(d).Single().Rows[0].Cells[1].Value = 0.3);
            Assert.Equal(0.3, stemDensity.GetConfiguration(BasalAreaCalculatorSpecies.Pine).Coefficients.Delta);

            // The storm exposure (its grid shows in the regional application's table; the editor is the same).
            var storm = (Teldevex.Heureka.DomainLayer.ProductionModel.Storm.StormExposureSettings)edit(treatment, "StormExposure",
                d => Find<DataGridView>(d).Single().Rows[0].Cells[1].Value = 7.5, hidden: true);
            Assert.Equal(7.5, storm.ExposureData[0].Apatch);

            var factors = (AdjustmentFactorsSettingsManager)edit(category.GetControlTable<ProductionModelControlTable>(), "AdjustmentFactors",
                d => Find<NumericUpDown>(d).First(n => n.Name == "_replacementValueNumericUpDown").Value = 1.2m);
            Assert.Equal(1.2, factors.BasalAreaGrowthFactorsSettings.UserDefaultValue);

            // The dead wood table's spruce row of one class (all diameters) shows as "*"; it is split at 20 cm.
            var deadWood = category.GetControlTable<DeadWoodControlTable>();
            var spruce = new UserMortalityDataDefinition();
            spruce.SpeciesGroups.Add(new SpeciesEnumContainer(SpeciesGroupCode.Spruce));
            spruce.DiameterClasses.Add(new Teldevex.Heureka.BaseLayer.ComponentModel.MinMaxInt32(0, 0));
            deadWood.UserMortalityDefinition.Definitions.Add(spruce);
            string shown = null;
            var mortality = (UserMortalityDefinition)edit(deadWood, "UserMortalityDefinition", d =>
            {
                var row = Find<DataGridView>(d).Single(g => g.Visible).Rows[0];
                shown = row.Cells[1].Value.ToString().Trim();
                row.Cells[1].Value = "* - 20, 20 - *";
            });
            Assert.Equal("*", shown);
            Assert.Equal(new[] { (0, 20), (20, 0) }, mortality.Definitions.Single().DiameterClasses.Select(c => (c.Min, c.Max)));

            // The user results are named from the result types dialog of a simulation.
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.UserDefined.UI.UserResultDialog>();
                if (dialog == null)
                    return false;
                Find<DataGridView>(dialog).Single().Rows[2].Cells[1].Value = "Berries";
                Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "_okButton").PerformClick());
                return true;
            };
            using (var select = new Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog("StrategicTPG"))
            {
                select.Show();
                Find<Button>(select).Single(b => b.Name == "SetUserResultsButton").PerformClick();
            }
            Assert.Empty(Errors);
            Assert.Equal("Berries", Projects.ActiveProject.GetItem<Teldevex.Heureka.DomainLayer.UserDefined.UserResultDefinition>()[2].Description);
            Assert.Equal("Berries", Teldevex.Heureka.DomainLayer.UserDefined.UserResultData.Definition[2].Description);
        }

        // The Hugin guide's coefficients dialog refuses an emptied coefficient box on OK with a
        // message, as the other guides' grids refuse a cell, and stays open.
        [Fact]
        public void TheHuginGuideCoefficientsDialogRefusesAnEmptyCoefficientAndStaysOpen()
        {
            using (var dialog = new Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI.HuginThinningGuideCoefficientsDialog(new TreatmentModelControlTable.HuginThinningGuideSettings()))
            {
                string shown = null;
                Step = () =>
                {
                    var box = MessageBox();
                    if (box == null)
                        return false;
                    shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    Post(box, () => box.Close());
                    return true;
                };
                dialog.Show();
                Find<Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit>(dialog).First(n => n.Name == "_constantNumEdit").Text = "";
                Find<Button>(dialog).Single(b => b.Name == "_okButton").PerformClick();
                Assert.Contains("invalid content", shown);
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Assert.Empty(Errors);
            }
        }

        // Treatment Model › 05. Final Felling › Min Final Felling Ages: one row a species under the
        // property; "65" on the property gives every species 65, "60" in the Spruce row spruce alone,
        // and both are kept when the project is saved and opened again.
        [Fact]
        public void EachSpeciesMinimumFinalFellingAgeIsSetInItsRowAndKept()
        {
            var project = NewProject("Ages");
            Click(Menu("View"), "_controlCategoryWindowToolStripMenuItem");
            var tree = Find<Crownwood.DotNetMagic.Controls.TreeControl>(Find<Teldevex.Heureka.DomainLayer.ProjectHandling.UI.CategoryExplorerControl>(Form).Single()).Single();
            var node = tree.Nodes.Cast<Crownwood.DotNetMagic.Controls.Node>().SelectMany(n => all(n, c => c.Nodes))
                .Single(n => n.Tag == ControlCategory.GetDefault(project).GetControlTable<TreatmentModelControlTable>());
            node.Parent.Select();
            node.Select();
            Application.DoEvents();
            var grid = Find<PropertyGrid>(Form).Single();
            GridItem row(params string[] path)
            {
                GridItem item = grid.SelectedGridItem;
                while (item.Parent != null)
                    item = item.Parent;
                foreach (var label in path)
                {
                    item = all(item, i => i.GridItems).Skip(1).First(i => i.Label == label);
                    item.Expanded = true;
                }
                return item;
            }
            void type(string text, params string[] path)
            {
                var args = new object[] { text, null };
                row(path).GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new[] { typeof(object), typeof(string).MakeByRefType() }, null).Invoke(row(path), args);
                Assert.Null(args[1]);
            }
            Assert.Equal(SpeciesCollectionBase<int>.KeysWithoutUnknown.Select(s => s.ToString()).OrderBy(s => s),
                row("Min Final Felling Ages").GridItems.Cast<GridItem>().Select(i => i.Label).OrderBy(s => s));
            type("65", "Min Final Felling Ages");
            type("60", "Min Final Felling Ages", "Spruce");
            Click(Menu("File"), "saveToolStripMenuItem");
            Assert.Empty(Errors);
            var ages = ControlCategory.GetDefault(Projects.LoadProject(project.FileName, true)).GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges;
            Assert.Equal((65, 60), (ages[SpeciesGroupCode.Pine], ages[SpeciesGroupCode.Spruce]));
        }
    }
}

namespace PlanStart.Tests
{
    using System.Windows.Forms;
    using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
    using Teldevex.Heureka.DomainLayer.ClimateModel;

    // Data management › Remove climate scenario (ExtendedMainForm) on the SQLite forest database of a
    // File › New project: the scenario chosen goes with its cells and their biomass effects; the other stays.
    public class ClimateScenarioRemovalTests : ProgramHarness
    {
        public ClimateScenarioRemovalTests() : base(() => new Teldevex.Heureka.ApplicationLayer.Common.ExtendedMainForm())
        {
        }

        [Fact]
        public void RemovingAClimateScenarioTakesItsCellsAndEffectsAndLeavesTheOther()
        {
            var forest = NewProject("Climate").GetItem<AnalysisArea>().ForestDb;
            var file = Path.Combine(Folder, "scenario.txt");
            File.WriteAllLines(file, new[] { "CellId;North;East;TSChangeFactor;Species;SoilMoisture;a;b;c", "1;6700000;1500000;1,1;1;2;0,5;0,1;0,01", "2;6710000;1510000;1,2;1;3;0,7;0,3;0,03" });
            new Teldevex.Heureka.DomainLayer.Import.ClimateScenario.ScenarioImporter().Import(file, forest, "RCP 4.5");
            new Teldevex.Heureka.DomainLayer.Import.ClimateScenario.ScenarioImporter().Import(file, forest, "RCP 8.5");
            var titles = new List<string>();
            var left = new List<string>();
            bool removing = false;
            Step = () =>
            {
                var box = MessageBox();
                var dialog = Open<RemoveClimateScenarioDialog>();
                if (box != null)
                {
                    titles.Add(box.Text);
                    Post(box, () => Find<Button>(box).First().PerformClick());
                }
                else if (dialog != null && !removing)
                {
                    removing = true;
                    var scenarios = Find<ComboBox>(dialog).Single();
                    scenarios.SelectedItem = scenarios.Items.Cast<ClimateScenario>().Single(c => c.Description == "RCP 4.5");
                    Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "_removeButton").PerformClick());
                }
                else if (dialog != null && titles.Count > 0)
                {
                    left.AddRange(Find<ComboBox>(dialog).Single().Items.Cast<ClimateScenario>().Select(c => c.Description));
                    Post(dialog, () => Find<Button>(dialog).Single(b => b.Name == "_closeButton").PerformClick());
                    return true;
                }
                return false;
            };
            Click(Find<MenuStrip>(Form).First(m => m.Visible).Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "dataManagementToolStripMenuItem"),
                "_removeClimateScenarioToolStripMenuItem");
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            Assert.Equal(new[] { "Remove climate scenario" }, titles);
            Assert.Equal(new[] { "RCP 8.5" }, left);
            using (var db = forest.CreateForestContext())
            {
                var kept = db.Scenarios.Single();
                Assert.Equal("RCP 8.5", kept.Description);
                var cells = db.ScenarioCells.ToList();
                Assert.Equal(2, cells.Count);
                Assert.All(cells, c => Assert.Equal(kept.ScenarioGuid, c.ScenarioGuid));
                Assert.All(db.ScenarioBiomassEffects.ToList(), e => Assert.Contains(cells, c => c.ScenarioCellGuid == e.ScenarioCellGuid));
                Assert.Equal(2, db.ScenarioBiomassEffects.Count());
            }
        }
    }
}

namespace PlanStart.Tests
{
    using System.Windows.Forms;
    using Microsoft.EntityFrameworkCore;
    using Teldevex.Heureka.BaseLayer.ComponentModel;
    using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
    using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
    using Teldevex.Heureka.DomainLayer.ResultHandling;
    using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

    // The strategic simulation on a File › New project whose stands come from the program's tree
    // list import (External data › Tree list): two stands of pine and spruce, 30 years old.
    public abstract class ImportedStandsHarness : ProgramHarness
    {
        protected (Project, AnalysisArea, ResultConfiguration) importedStands(TreatmentManagement management)
        {
            var project = NewProject("Stands");
            var analysis = project.GetItem<AnalysisArea>();
            using (var db = analysis.ForestDb.CreateForestContext())
            {
                db.Areas.Add(new Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.AreaEntity { AreaGuid = Guid.NewGuid(), Description = "Estate", IsRoot = true, CreatedDate = DateTime.Now });
                db.SaveChanges();
            }
            string file(string name, IEnumerable<string> lines) { var path = Path.Combine(Folder, name); File.WriteAllLines(path, lines); return path; }
            // The latitude and altitude the height and growth models read (a plot without them is at 0°, 0 m).
            var plots = file("plots.txt", new[] { "StandId;PlotId;Area;SiteIndex;East;North;CountryCode;Latitude;Altitude", "S1;1;100;24;600000;6700000;12;60.4;100", "S2;1;150;20;601000;6701000;12;60.4;100" });
            // Diameters in cm, no measured heights: the height model's throughout.
            var trees = file("trees.txt", new[] { "StandId;PlotId;TreeId;Species;Diameter;Stems;Age;TreeType" }
                .Concat(Enumerable.Range(0, 26).Select(i => $"S{1 + i / 13};1;{i};{11 + 10 * (i % 2)};{12 + 2 * (i % 13)};1;30;0")));
            Step = () =>
            {
                var dialog = Open<Teldevex.Heureka.DomainLayer.Import.TreeList.UI.TreeListImporterDialog>();
                if (dialog == null)
                    return false;
                Post(dialog, () =>
                {
                    Find<TreeView>(dialog).Single().SelectedNode = Find<TreeView>(dialog).Single().Nodes[0];
                    Find<TextBox>(dialog).ElementAt(0).Text = plots;
                    Find<TextBox>(dialog).ElementAt(1).Text = trees;
                    Find<Button>(dialog).Single(b => b.Text == "OK").PerformClick();
                });
                return true;
            };
            Click(Menu("External data"), "_treeListToolStripMenuItem");
            var area = analysis.GetRootAreas().Single();
            analysis.Areas.Add(area);
            area.SelectAllTreatmentUnits();
            var category = ControlCategory.GetDefault(project);
            category.GetControlTable<Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.TpgControlTable>().ManagementSystem = management;
            // The legal minimum final felling ages are not among the program's files: the user's own.
            category.GetControlTable<TreatmentModelControlTable>().MinFinalFellingAges = new SpeciesIntCollection(70);
            analysis.PlanningHorizon = 3;
            // The project's price list, as the project's price lists page adds and saves it.
            var page = new Teldevex.Heureka.DomainLayer.ValueModel.UI.ProjectPricelistsEditorControl(project);
            page.AddPricelist().Name = "Mill";
            Assert.True(page.Save(out string message), message);
            return (project, analysis, ResultConfiguration.GetResultConfiguration(project));
        }
    }

    public class SimulationTests : ImportedStandsHarness
    {

        // The simulation as a user starts it: Generate treatment programs, the price list question
        // answered Yes, the forest data and the treatments checked in the result types dialog, OK;
        // under continuous management (an even-aged program regenerates, which needs the absent
        // crop-tree model) over three periods.
        [Fact]
        public void EachPeriodsResultsLandInTheResultDatabaseAsTheStandsGrowAndAreFelled()
        {
            var (project, analysis, configuration) = importedStands(TreatmentManagement.Continuous);
            Step = () =>
            {
                var box = MessageBox();
                if (box != null)
                    Post(box, () => Find<Button>(box).First(b => b.Text.Replace("&", "") == "Yes" || b.Text == "OK").PerformClick());
                var select = Open<Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog>();
                if (select == null)
                    return false;
                select.ResultControl.CheckType(typeof(ForestData));
                select.ResultControl.CheckType(typeof(Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentData));
                Post(select, () => Find<Button>(select).Single(b => b.Name == "okButton").PerformClick());
                return true;
            };
            new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI.GenerateTreatmentProgramsCommand(null, null).Do();
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                var programs = db.Results.Include(r => r.ResultForestData).Include(r => r.ResultTreatmentData).ToList()
                    .GroupBy(r => (r.TreatmentUnitGuid, r.AlternativeNo)).Select(p => p.OrderBy(r => r.Period).ToList()).ToList();
                Func<ResultEntity, bool> thinned = r => r.ResultTreatmentData.Any(t => t.Treatment == (int)TreatmentType.Selection);
                Assert.Equal(3, programs[0].Count);
                Assert.Contains(programs, p => p.Any(thinned));
                foreach (var program in programs)
                    for (int period = 1; period < program.Count; period++)
                    {
                        ResultEntity before = program[period - 1], after = program[period];
                        // The stand grows until it is felled; a selection felling takes the stems
                        // it cut, from above (the mean diameter cut over the one left, above 1).
                        if (!thinned(before))
                            Assert.True(after.ResultForestData.VolumeBefore > before.ResultForestData.VolumeBefore, $"{before.ResultForestData.VolumeBefore} -> {after.ResultForestData.VolumeBefore}");
                        else
                        {
                            var felling = before.ResultTreatmentData.Single();
                            Assert.True(felling.StemsCutTotal > 0 && felling.ThinningForm > 1, $"{felling.StemsCutTotal}, {felling.ThinningForm}");
                            Assert.True(after.ResultForestData.NoOfStemsBefore <= before.ResultForestData.NoOfStemsBefore - felling.StemsCutTotal + 1e-3);
                        }
                    }
            }
        }

        // The result types dialog, as its Load (raised by the window, not by the program) builds it,
        // lists the program's result types to check.
        [Fact]
        public void TheResultTypesDialogListsTheProgramsResultTypes()
        {
            NewProject("Types");
            using (var select = new Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesDialog("StrategicTPG"))
            {
                select.Show();
                System.Windows.Forms.Application.DoEvents();
                Assert.Contains(typeof(ForestData), select.ResultControl.GetAllTypes());
            }
        }
    }

    // Monte Carlo runs of the strategic simulation over the same stands (started as Generate Monte
    // Carlo treatment programs starts them): each run draws its own stochastic mortality.
    public class MonteCarloTests : ImportedStandsHarness
    {
        [Fact]
        public void EachMonteCarloRunSavesItsProgramsOverTheHorizonWithItsOwnDraws()
        {
            var (project, analysis, configuration) = importedStands(TreatmentManagement.Continuous);
            // Continuous management: even-aged programs regenerate, which needs the absent crop-tree model.
            var production = ControlCategory.GetDefault(project).GetControlTable<Teldevex.Heureka.DomainLayer.ProductionModel.ProductionModelControlTable>();
            production.MortalityModel = Teldevex.Heureka.DomainLayer.ProductionModel.MortalityImplementationType.Stochastic;
            // Ten times the model's mortality (the user's mortality factor): at the model's own rates of
            // 1-40 % a tree both runs kill the same trees in the first period one time in eleven, at ten
            // times them one time in 19000.
            production.AdjustmentFactors.MortalityFactorSettings = new Teldevex.Heureka.DomainLayer.ProductionModel.AdjustmentFactorsSettings(10);
            analysis.NumMonteCarloSimulations = 2;
            var volume = typeof(ForestData).GetProperty("Volume");
            var creator = new SimulationCreatorWorker(configuration.SimulationManager, SimulationType.Strategic,
                new Dictionary<Type, IList<ResultProperty>> { { typeof(ForestData), new List<ResultProperty> { new ResultProperty(volume, TreatmentUnitResultType.Before) } } }, "Monte Carlo");
            creator.DoWork();
            // Run as the program runs it, in its progress dialog's worker: the parallel runs write to the
            // output window, which waits for the window's thread.
            using (var progress = new Teldevex.Heureka.BaseLayer.HeurekaForms.ProgressForm(new Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.MonteCarloTreatmentProgramManager(project, analysis, creator.Simulation)))
                Assert.True(progress.ShowDialog(Form) == System.Windows.Forms.DialogResult.OK, progress.Error?.ToString());
            Assert.True(Errors.Count == 0, string.Join("\n", Errors));
            using (var db = configuration.TargetDb.CreateResultContext())
            {
                var runs = db.Results.Include(r => r.ResultForestData).ToList().GroupBy(r => r.SimulationGuid).ToList();
                Assert.Equal(2, runs.Count);
                Assert.All(runs, run => Assert.All(run.GroupBy(r => (r.TreatmentUnitGuid, r.AlternativeNo)), program =>
                    Assert.Equal(new[] { 0, 1, 2 }, program.Select(r => r.Period).OrderBy(p => p))));
                Assert.All(runs, run => Assert.Equal(2, run.Select(r => r.TreatmentUnitGuid).Distinct().Count()));
                // The stands start alike in both runs; what died in the first period differs. Each stand's
                // first program: how many more a run makes depends on its draws.
                Func<int, IEnumerable<double>> volumes = period => runs.Select(run => run.Where(r => r.Period == period && r.AlternativeNo == 1)
                    .OrderBy(r => r.TreatmentUnitGuid).Sum(r => (double)r.ResultForestData.VolumeBefore)).ToList();
                Assert.Single(volumes(0).Distinct());
                Assert.Equal(2, volumes(1).Distinct().Count());
            }
        }
    }
}
