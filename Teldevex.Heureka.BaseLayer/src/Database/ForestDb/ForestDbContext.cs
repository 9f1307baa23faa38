/*
 * The EF Core context of the forest database: areas, treatment units, stand objects, reference
 * units with their trees, the stored initial state of each treatment unit, and the GIS and
 * reference tables that the program reads. OnModelCreating gives each entity its key, its table
 * and its relationships; ModelConventions adds what both databases share.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.DatabaseCopying;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb;

/// <summary>
/// Besides the sets and the model, the context has raw-command helpers. hasTable and readDbInfo
/// each open and close the context's own connection around one command, and CopyDataTo copies table
/// by table into another ForestDbContext.
/// </summary>
public class ForestDbContext : DbContext
{
    /// <summary>
    /// The engine and connection come only from the options passed in, such as
    /// ContextOptions.Create builds for a DbProvider.
    /// </summary>
    public ForestDbContext(DbContextOptions<ForestDbContext> options) : base(options)
    {
    }

    /// <summary>
    /// Each set is one table. A set whose entity gets no ToTable below takes its table name from
    /// the property name, as EF Core does, before ApplyTableConventions runs.
    /// </summary>
    public virtual DbSet<AreaEntity> Areas { get; set; }
    public virtual DbSet<BstamHugin> Bstam_hugin { get; set; }
    public virtual DbSet<CellEntity> Cells { get; set; }
    public virtual DbSet<CliqueEntity> Cliques { get; set; }
    public virtual DbSet<CoastShapeEntity> CoastShapes { get; set; }
    public virtual DbSet<CorrectionFactorEntity> CorrectionFactors { get; set; }
    public virtual DbSet<CountyEntity> Counties { get; set; }
    public virtual DbSet<DeadTreeEntity> DeadTrees { get; set; }
    public virtual DbSet<GIS_Polygon> GIS_Polygons { get; set; }
    public virtual DbSet<GIS_MAP_ROAD> GIS_MAP_ROAD { get; set; }
    public virtual DbSet<GIS_MAP_TERRAIN> GIS_MAP_TERRAIN { get; set; }
    public virtual DbSet<GIS_MAP_ORTO> GIS_MAP_ORTO { get; set; }
    public virtual DbSet<HarvestClusterEntity> HarvestClusters { get; set; }
    public virtual DbSet<HstamHugin> Hstam_hugin { get; set; }
    public virtual DbSet<InitialState_BiomassData> InitialState_BiomassData { get; set; }
    public virtual DbSet<InitialState_CarbonAndNitrogenData> InitialState_CarbonAndNitrogenData { get; set; }
    public virtual DbSet<InitialState_DamageRiskData> InitialState_DamageRiskData { get; set; }
    public virtual DbSet<InitialState_DeadWoodData> InitialState_DeadWoodData { get; set; }
    public virtual DbSet<InitialState_EvenAgedData> InitialState_EvenAgedData { get; set; }
    public virtual DbSet<InitialState_ForestData> InitialState_ForestData { get; set; }
    public virtual DbSet<InitialState_LandUseData> InitialState_LandUseData { get; set; }
    public virtual DbSet<InitialState_PredictionUnit> InitialState_PredictionUnits { get; set; }
    public virtual DbSet<InitialState_RecreationData> InitialState_RecreationData { get; set; }
    public virtual DbSet<InitialState_SiteData> InitialState_SiteData { get; set; }
    public virtual DbSet<InitialState_SpeciesData> InitialState_SpeciesData { get; set; }
    public virtual DbSet<InitialState_StatisticsData> InitialState_StatisticsData { get; set; }
    public virtual DbSet<InitialState_TreatmentUnit> InitialState_TreatmentUnits { get; set; }
    public virtual DbSet<IpakRegionEntity> IpakRegions { get; set; }
    public virtual DbSet<IpakTreatmentUnitEntity> IpakTreatmentUnits { get; set; }
    public virtual DbSet<ReferenceUnitEntity> ReferenceUnits { get; set; }
    public virtual DbSet<RT_DlanskodEntity> RT_Dlanskoder { get; set; }
    public virtual DbSet<RT_KlimatzonEntity> RT_Klimatzoner { get; set; }
    public virtual DbSet<ScenarioBiomassEffectEntity> ScenarioBiomassEffects { get; set; }
    public virtual DbSet<ScenarioCellEntity> ScenarioCells { get; set; }
    public virtual DbSet<ScenarioEntity> Scenarios { get; set; }
    public virtual DbSet<SitePositionEntity> SitePositions { get; set; }
    public virtual DbSet<SpeciesEntity> Species { get; set; }
    public virtual DbSet<SpeciesTypeEntity> SpeciesTypes { get; set; }
    public virtual DbSet<StandObjectLayerEntity> StandObjectLayers { get; set; }
    public virtual DbSet<StandObjectShapeEntity> StandObjectShapes { get; set; }
    public virtual DbSet<StandNeighbourhoodEntity> StandNeighbourhoods { get; set; }
    public virtual DbSet<StandObjectCellEntity> StandObjectCells { get; set; }
    public virtual DbSet<StandObjectEntity> StandObjects { get; set; }
    public virtual DbSet<StandRegisterColumnAliasEntity> StandRegisterColumnAliases { get; set; }
    public virtual DbSet<StandRegisterEntity> StandRegisters { get; set; }
    public virtual DbSet<TaxReferenceUnitConverterEntity> TaxReferenceUnitConverters { get; set; }
    public virtual DbSet<TaxTreatmentUnitConverterEntity> TaxTreatmentUnitConverters { get; set; }
    public virtual DbSet<TreatmentHistoryEntity> TreatmentHistories { get; set; }
    public virtual DbSet<TreatmentProposalEntity> TreatmentProposals { get; set; }
    public virtual DbSet<TreatmentUnitProposalEntity> TreatmentUnitProposals { get; set; }
    public virtual DbSet<TreatmentUnitCircumferenceEntity> TreatmentUnitCircumferences { get; set; }
    public virtual DbSet<TreatmentUnitExternalInfoEntity> TreatmentUnitExternalInfos { get; set; }
    public virtual DbSet<TreatmentUnitNeighbourEntity> TreatmentUnitNeighbours { get; set; }
    public virtual DbSet<TreatmentUnitEntity> TreatmentUnits { get; set; }
    public virtual DbSet<TreeLayerDistributionEntity> TreeLayerDistributions { get; set; }
    public virtual DbSet<TreeLayerEntity> TreeLayers { get; set; }
    public virtual DbSet<TreeEntity> Trees { get; set; }
    public virtual DbSet<TrialSerieRevisionEntity> TrialSerieRevisions { get; set; }
    public virtual DbSet<TrialSerieTreatmentEntity> TrialSerieTreatments { get; set; }
    public virtual DbSet<TrialSerieTreeEntity> TrialSerieTrees { get; set; }
    public virtual DbSet<Ytor_hugin> Ytor_hugin { get; set; }
    // The inventory and sample design (stratification package) tables, as their DataSets read and write them.
    public virtual DbSet<InventoryEntity> Inventories { get; set; }
    public virtual DbSet<InventoryTemplateEntity> InventoryTemplates { get; set; }
    public virtual DbSet<InventoryStandObjectEntity> InventoryStandObjects { get; set; }
    public virtual DbSet<InventoryPlotEntity> InventoryPlots { get; set; }
    public virtual DbSet<InventoryTreatmentUnitEntity> InvTreatmentUnits { get; set; }
    public virtual DbSet<InvCorrectionFactorEntity> InvCorrectionFactors { get; set; }
    public virtual DbSet<InvReferenceUnitEntity> InvReferenceUnits { get; set; }
    public virtual DbSet<InvReferenceUnitSiteDataEntity> InvReferenceUnitSiteData { get; set; }
    public virtual DbSet<InvReferenceUnitTreeEntity> InvReferenceUnitTrees { get; set; }
    public virtual DbSet<InvReferenceUnitPlantEntity> InvReferenceUnitPlants { get; set; }
    public virtual DbSet<InvPlantBiEntity> InvPlantBis { get; set; }
    public virtual DbSet<InvPlantMainEntity> InvPlantMains { get; set; }
    public virtual DbSet<InvSitePositionEntity> InvSitePositions { get; set; }
    public virtual DbSet<InvTreatmentHistoryEntity> InvTreatmentHistorys { get; set; }
    public virtual DbSet<InvTreeEntity> InvTrees { get; set; }
    public virtual DbSet<InvTreeDeadEntity> InvTreeDeads { get; set; }
    public virtual DbSet<InvTreeSampleEntity> InvTreeSamples { get; set; }
    public virtual DbSet<StratificationEntity> Stratifications { get; set; }
    public virtual DbSet<StratificationDomainEntity> StratificationDomains { get; set; }
    public virtual DbSet<StratumEntity> Strata { get; set; }
    public virtual DbSet<StratumStandObjectEntity> StratumStandObjects { get; set; }
    public virtual DbSet<ContingencyTableEntity> ContingencyTables { get; set; }
    public virtual DbSet<ContingencyTableCellEntity> ContingencyTableCells { get; set; }
    /// <summary>
    /// ContingencyClassEntity rows go to the table ClassDescription, set below, not to a table
    /// named after this property.
    /// </summary>
    public virtual DbSet<ContingencyClassEntity> ClassDescriptions { get; set; }

    /// <summary>
    /// The entity types of every table, for copying a whole forest database.
    /// </summary>
    public static Type[] AllTables => _allTables ??= typeof(ForestDbContext).GetProperties()
        .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
        .Select(p => p.PropertyType.GetGenericArguments()[0])
        .ToArray();
    /// <summary>
    /// Filled on the first read of AllTables and reused afterwards. It holds the type argument of
    /// every public DbSet property in the order reflection returns them, and CopyDataTo reorders
    /// that list by foreign keys.
    /// </summary>
    private static Type[]? _allTables;

    /// <summary>
    /// Creates the database and its tables from the model when it does not exist yet.
    /// </summary>
    public void CreateDatabase() => Database.EnsureCreated();

    /// <summary>
    /// EnsureCreated leaves a database that already has tables as it is, so a table added to the
    /// model later is not made there. A database with no tables gets all of them.
    /// </summary>
    public Task CreateDatabaseAsync() => Database.EnsureCreatedAsync();

    /// <summary>
    /// Copies every table this forest database holds into the target, each table after the tables
    /// its rows refer to (a data file, such as the default data, holds only the tables it fills).
    /// </summary>
    public async Task CopyDataTo(ForestDbContext dst)
    {
        // The order is worked out on the whole model first and filtered afterwards, so a table
        // still follows its parents when some tables are absent from this database. Types that
        // refer to each other in a cycle are put down together, in the order they remain.
        foreach (var entityType in DatabaseCopy.InDependencyOrder(Model, AllTables).Where(hasTable))
        {
            // Tables are copied one after another and each is saved on its own. Tables copied
            // before one that fails stay in dst.
            await DatabaseCopy.CopyTable(this, dst, entityType);
        }
    }

    /// <summary>
    /// True when the table the model maps the type to can be queried in this database. Only a
    /// DbException counts as a missing table.
    /// </summary>
    private bool hasTable(Type entityType)
    {
        try
        {
            // Opened here so the command runs on the context's connection. The CloseConnection in
            // finally pairs with it on every path.
            Database.OpenConnection();
            using var command = Database.GetDbConnection().CreateCommand();
            // WHERE 1 = 0 returns no row, so only the table's presence is tried, whatever its
            // size. The name is the model's final table name, after ToTable and the table
            // conventions, and the double quotes make the engine read it as a name.
            command.CommandText = $"SELECT 1 FROM \"{Model.FindEntityType(entityType).GetTableName()}\" WHERE 1 = 0";
            // The result, null for no row, is not used; only whether the command runs matters.
            command.ExecuteScalar();
            return true;
        }
        catch (DbException)
        {
            // A table that is not there makes the engine raise a DbException. Other exceptions
            // pass to the caller.
            return false;
        }
        finally
        {
            Database.CloseConnection();
        }
    }

    /// <summary>
    /// The version that the database's DbInfo table holds (property ApplicationVersion), where
    /// the older database code keeps it; null when there is none. 0.1.0.0 counts as 1.0.0.0.
    /// </summary>
    public Version? GetDatabaseVersion()
    {
        // readDbInfo gives null for a missing DbInfo table, a missing row or a value that is not
        // text.
        var version = readDbInfo("ApplicationVersion");
        return version == null ? null : new Version(version == "0.1.0.0" ? "1.0.0.0" : version);
    }

    /// <summary>
    /// True when the DbInfo table says NeverUpgrade = TRUE (in any letter case).
    /// </summary>
    public bool GetNeverUpgradeFlag() => string.Equals(readDbInfo("NeverUpgrade"), "TRUE", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Reads one value of the DbInfo table by its Property key, passed as a parameter, on the
    /// context's own connection.
    /// </summary>
    private string? readDbInfo(string property)
    {
        try
        {
            Database.OpenConnection();
            using var command = Database.GetDbConnection().CreateCommand();
            // The table and column names are quoted, so the engine reads them exactly as written.
            command.CommandText = "SELECT \"Value\" FROM \"DbInfo\" WHERE \"Property\" = @property";
            var parameter = command.CreateParameter();
            parameter.ParameterName = "@property";
            parameter.Value = property;
            command.Parameters.Add(parameter);
            // A NULL value arrives as DBNull and a missing row as null. The as string cast turns
            // both, and any value that is not text, into null.
            return command.ExecuteScalar() as string;
        }
        catch (DbException)
        {
            return null;
        }
        finally
        {
            Database.CloseConnection();
        }
    }

    /// <summary>
    /// Column conventions go first and table conventions last, so the latter see every entity and
    /// each ToTable below. Every entity gets its key explicitly here.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyColumnConventions();
        // An area may sit under a parent area through ParentAreaGuid, with no collection back. It
        // owns its treatment units through their AreaGuid.
        modelBuilder.Entity<AreaEntity>(e =>
        {
            e.HasKey(x => x.AreaGuid);
            e.HasOne(x => x.ParentArea).WithMany().HasForeignKey(x => x.ParentAreaGuid);
            e.HasMany(x => x.TreatmentUnits).WithOne(x => x.AreaNavigation).HasForeignKey(x => x.AreaGuid);
        });
        // Each InitialState row hangs one-to-one off a treatment unit. Its foreign key
        // TreatmentUnitGuid is also its key (set below), so a unit has at most one row of each
        // kind.
        modelBuilder.Entity<TreatmentUnitEntity>(e =>
        {
            e.HasKey(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_BiomassData).WithOne().HasForeignKey<InitialState_BiomassData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_CarbonAndNitrogenData).WithOne().HasForeignKey<InitialState_CarbonAndNitrogenData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_DamageRiskData).WithOne().HasForeignKey<InitialState_DamageRiskData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_DeadWoodData).WithOne().HasForeignKey<InitialState_DeadWoodData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_EvenAgedData).WithOne().HasForeignKey<InitialState_EvenAgedData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_ForestData).WithOne().HasForeignKey<InitialState_ForestData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_LandUseData).WithOne().HasForeignKey<InitialState_LandUseData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_RecreationData).WithOne().HasForeignKey<InitialState_RecreationData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_SiteData).WithOne().HasForeignKey<InitialState_SiteData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_SpeciesData).WithOne().HasForeignKey<InitialState_SpeciesData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_StatisticsData).WithOne().HasForeignKey<InitialState_StatisticsData>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.InitialState_TreatmentUnit).WithOne().HasForeignKey<InitialState_TreatmentUnit>(x => x.TreatmentUnitGuid);
            // Prediction units are one-to-many instead: they have their own key,
            // PredictionUnitGuid, so a unit can have several.
            e.HasMany(x => x.InitialState_PredictionUnits).WithOne().HasForeignKey(x => x.TreatmentUnitGuid);
            // The polygon is keyed by Id, so TreatmentUnitGuid is only its foreign key. For a
            // one-to-one, EF Core makes that column unique.
            e.HasOne(x => x.GIS_Polygon).WithOne().HasForeignKey<GIS_Polygon>(x => x.TreatmentUnitGuid);
            e.HasOne(x => x.TreatmentUnitExternalInfo).WithOne().HasForeignKey<TreatmentUnitExternalInfoEntity>(x => x.TreatmentUnitGuid);
            // Many treatment units may share one stand object, which has no collection back.
            e.HasOne(x => x.StandObject).WithMany().HasForeignKey(x => x.StandObjectGuid);
            e.HasMany(x => x.Cells).WithOne().HasForeignKey(x => x.TreatmentUnitGuid);
            e.HasMany(x => x.TreatmentUnitNeighbours).WithOne().HasForeignKey(x => x.TreatmentUnitGuid);
            // Correction factors are keyed by PrimaryId (set below), so a unit may have many.
            e.HasMany(x => x.CorrectionFactors).WithOne(x => x.TreatmentUnit).HasForeignKey(x => x.TreatmentUnitGuid);
        });
        // These keys equal the foreign keys declared above, which makes each relationship a
        // shared-key one-to-one.
        modelBuilder.Entity<InitialState_BiomassData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_CarbonAndNitrogenData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_DamageRiskData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_DeadWoodData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_EvenAgedData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_ForestData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_LandUseData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_PredictionUnit>().HasKey(x => x.PredictionUnitGuid);
        modelBuilder.Entity<InitialState_RecreationData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_SiteData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_SpeciesData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_StatisticsData>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<InitialState_TreatmentUnit>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<GIS_Polygon>().HasKey(x => x.Id);
        // The map tiles have no key of their own (a tile imported twice is two rows): a row number keys them.
        modelBuilder.Entity<GIS_MAP_ROAD>(e => { e.Property<int>("Id"); e.HasKey("Id"); });
        // Id is a shadow property, so the tile classes carry no key value. Rows read with no
        // tracking, as DatabaseCopy.CopyTable reads them, lose it, and the target numbers them
        // anew.
        modelBuilder.Entity<GIS_MAP_TERRAIN>(e => { e.Property<int>("Id"); e.HasKey("Id"); });
        modelBuilder.Entity<GIS_MAP_ORTO>(e => { e.Property<int>("Id"); e.HasKey("Id"); });
        modelBuilder.Entity<TreatmentUnitExternalInfoEntity>().HasKey(x => x.TreatmentUnitGuid);
        // A neighbour pair is stored once per direction: (A, B) and (B, A) are different keys, and
        // the same pair twice is refused.
        modelBuilder.Entity<TreatmentUnitNeighbourEntity>().HasKey(x => new { x.TreatmentUnitGuid, x.TreatmentUnitNeighbourGuid });
        modelBuilder.Entity<CellEntity>(e =>
        {
            e.HasKey(x => x.CellGuid);
            // Many cells may point at one reference unit.
            e.HasOne(x => x.ReferenceUnit).WithMany().HasForeignKey(x => x.ReferenceUnitGuid);
            // Site positions belong to a cell through CellGuid, and Cell is the navigation back.
            e.HasMany(x => x.SitePositions).WithOne(x => x.Cell).HasForeignKey(x => x.CellGuid);
            // A cell's county is not tied to the County table (a cell may name a county code the
            // table lacks): the county's region falls back to the county code.
            e.Ignore(x => x.DirectCountyCodeNavigation);
        });
        // The counties (NFI direct county codes) with their 2009 region, from the default data.
        modelBuilder.Entity<CountyEntity>(e =>
        {
            e.HasKey(x => x.DirectCountyCode);
            // County codes are written as given. Without this line, EF Core could treat the key as
            // one it generates.
            e.Property(x => x.DirectCountyCode).ValueGeneratedNever();
        });
        modelBuilder.Entity<SitePositionEntity>().HasKey(x => x.SitePositionGuid);
        modelBuilder.Entity<ReferenceUnitEntity>(e =>
        {
            e.HasKey(x => x.ReferenceUnitGuid);
            // Trees and treatment histories belong to their reference unit through
            // ReferenceUnitGuid.
            e.HasMany(x => x.Trees).WithOne().HasForeignKey(x => x.ReferenceUnitGuid);
            e.HasMany(x => x.TreatmentHistories).WithOne().HasForeignKey(x => x.ReferenceUnitGuid);
            // IpakRegion on the reference unit is the foreign key to IpakRegionEntity, whose key
            // has the same name (set below).
            e.HasOne(x => x.IpakRegionNavigation).WithMany().HasForeignKey(x => x.IpakRegion);
        });
        modelBuilder.Entity<TreeEntity>().HasKey(x => x.TreeGuid);
        modelBuilder.Entity<DeadTreeEntity>().HasKey(x => x.DeadTreeGuid);
        modelBuilder.Entity<TreatmentHistoryEntity>().HasKey(x => x.TreatmentHistoryGuid);
        // The stand register's proposals, in the table the older importers write.
        modelBuilder.Entity<TreatmentProposalEntity>().ToTable("StandObjectTreatmentProposal").HasKey(x => x.StandObjectTreatmentProposalGuid);
        // The treatment units' proposals (TreatmentProposalImporter, TreatmentProposalEditorDialog).
        modelBuilder.Entity<TreatmentUnitProposalEntity>().ToTable("TreatmentProposal").HasKey(x => x.TreatmentProposalGuid);
        modelBuilder.Entity<TreeLayerEntity>(e =>
        {
            e.HasKey(x => x.TreeLayerGuid);
            // Distributions belong to a tree layer through TreeLayerGuid, with TreeLayer as the
            // navigation back.
            e.HasMany(x => x.TreeLayerDistributions).WithOne(x => x.TreeLayer).HasForeignKey(x => x.TreeLayerGuid);
        });
        modelBuilder.Entity<TreeLayerDistributionEntity>().HasKey(x => x.TreeLayerDistributionGuid);
        modelBuilder.Entity<StandRegisterEntity>(e =>
        {
            e.HasKey(x => x.StandRegisterId);
            e.HasMany(x => x.StandObjects).WithOne(x => x.StandRegister).HasForeignKey(x => x.StandRegisterId);
            // The column alias row shares StandRegisterId as its key (set below), so a register
            // has at most one.
            e.HasOne(x => x.StandRegisterColumnAlias).WithOne().HasForeignKey<StandRegisterColumnAliasEntity>(x => x.StandRegisterId);
        });
        modelBuilder.Entity<StandRegisterColumnAliasEntity>().HasKey(x => x.StandRegisterId);
        modelBuilder.Entity<StandObjectEntity>(e =>
        {
            e.HasKey(x => x.StandObjectGuid);
            // Two self-references: a stand object may name an overstorey stand object and a
            // retention stand object, each through its own guid, with no collection back.
            e.HasOne(x => x.OverstoreyStandObjectData).WithMany().HasForeignKey(x => x.OverstoreyStandObjectGuid);
            e.HasOne(x => x.RetentionStandObjectData).WithMany().HasForeignKey(x => x.RetentionStandObjectGuid);
            e.HasMany(x => x.Shapes).WithOne().HasForeignKey(x => x.StandObjectGuid);
            e.HasMany(x => x.StandObjectLayers).WithOne().HasForeignKey(x => x.StandObjectGuid);
            // County is not mapped, so it is neither read from nor written to the table.
            e.Ignore(x => x.County);
        });
        modelBuilder.Entity<StandObjectLayerEntity>().HasKey(x => x.StandObjectLayerGuid);
        // Shapes are keyed by Id and linked to their stand object through StandObjectGuid, as
        // declared above.
        modelBuilder.Entity<StandObjectShapeEntity>().ToTable("StandObjectShape").HasKey(x => x.Id);
        // There is one row per clique and member treatment unit, so a clique spreads over several
        // rows. Harvest clusters below work the same way.
        modelBuilder.Entity<CliqueEntity>().HasKey(x => new { x.CliqueGuid, x.TreatmentUnitGuid });
        modelBuilder.Entity<HarvestClusterEntity>().HasKey(x => new { x.HarvestClusterGuid, x.TreatmentUnitGuid });
        modelBuilder.Entity<CorrectionFactorEntity>().HasKey(x => x.PrimaryId);
        modelBuilder.Entity<IpakRegionEntity>().HasKey(x => x.IpakRegion);
        modelBuilder.Entity<IpakTreatmentUnitEntity>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<SpeciesEntity>().HasKey(x => x.SpeciesGuid);
        // Species types are keyed by Species, one row per species value.
        modelBuilder.Entity<SpeciesTypeEntity>().HasKey(x => x.Species);
        modelBuilder.Entity<TaxReferenceUnitConverterEntity>().HasKey(x => x.ReferenceUnitGuid);
        // Both converters are keyed by their unit's guid, so there is one row per unit.
        modelBuilder.Entity<TaxTreatmentUnitConverterEntity>().HasKey(x => x.TreatmentUnitGuid);
        modelBuilder.Entity<TrialSerieRevisionEntity>(e =>
        {
            e.HasKey(x => x.TrialSerieGuid);
            // Treatments and trees belong to a trial serie through TrialSerieGuid.
            e.HasMany(x => x.TrialSerieTreatments).WithOne().HasForeignKey(x => x.TrialSerieGuid);
            e.HasMany(x => x.TrialSerieTrees).WithOne().HasForeignKey(x => x.TrialSerieGuid);
        });
        modelBuilder.Entity<TrialSerieTreatmentEntity>().HasKey(x => x.TrialSerieTreatmentGuid);
        modelBuilder.Entity<TrialSerieTreeEntity>().HasKey(x => x.TrialSerieTreeGuid);
        modelBuilder.Entity<ScenarioEntity>().HasKey(x => x.ScenarioGuid);
        modelBuilder.Entity<ScenarioCellEntity>().HasKey(x => x.ScenarioCellGuid);
        modelBuilder.Entity<ScenarioBiomassEffectEntity>().HasKey(x => x.ScenarioBiomassEffectGuid);
        // Keyed by CellGuid alone, so there is one stand object row per cell.
        modelBuilder.Entity<StandObjectCellEntity>().HasKey(x => x.CellGuid);
        modelBuilder.Entity<TreatmentUnitCircumferenceEntity>().HasKey(x => x.TreatmentUnitGuid);
        // One row per treatment unit and each unit within its radius.
        modelBuilder.Entity<StandNeighbourhoodEntity>().HasKey(x => new { x.TreatmentUnitGuid, x.TreatmentUnitInRadiusGuid });
        // The young-forest plots that the regeneration simulator draws from, and their saplings.
        modelBuilder.Entity<Ytor_hugin>().ToTable("YTOR_HUGIN").HasKey(x => x.HuginId);
        // The table names are set in upper case, not taken from the property names.
        modelBuilder.Entity<HstamHugin>().ToTable("HSTAM_HUGIN").HasKey(x => x.Id);
        modelBuilder.Entity<BstamHugin>().ToTable("BSTAM_HUGIN").HasKey(x => x.Id);
        modelBuilder.Entity<RT_DlanskodEntity>().HasKey(x => x.DLANSKOD);
        modelBuilder.Entity<RT_KlimatzonEntity>().HasKey(x => x.Id);
        modelBuilder.Entity<CoastShapeEntity>().HasKey(x => x.Id);

        // The inventory and sample design tables: InvTreatmentUnit and ClassDescription keep the names the
        // inventory's SQL gives them; StratumStandObject.RepresentativeArea is nullable, as the inventory reads it
        // through a LEFT JOIN (SQLite tells the DataAdapter a NOT NULL column stays so there).
        modelBuilder.Entity<InventoryEntity>().HasKey(x => x.InventoryGuid);
        // One template row per inventory, table name and column name.
        modelBuilder.Entity<InventoryTemplateEntity>().HasKey(x => new { x.InventoryGUID, x.TableName, x.ColumnName });
        modelBuilder.Entity<InventoryStandObjectEntity>().HasKey(x => x.InventoryStandObjectGuid);
        modelBuilder.Entity<InventoryPlotEntity>().HasKey(x => x.InventoryPlotGuid);
        // The inventory treatment unit takes the inventory stand object's guid as its key. The
        // one-to-one below uses that key as its foreign key, so there is at most one per inventory
        // stand object.
        modelBuilder.Entity<InventoryTreatmentUnitEntity>().ToTable("InvTreatmentUnit").HasKey(x => x.InventoryStandObjectGuid);
        // One correction factor per inventory stand object, correction type and species group.
        modelBuilder.Entity<InvCorrectionFactorEntity>().HasKey(x => new { x.InventoryStandObjectGUID, x.CorrectionType, x.SpeciesGroup });
        modelBuilder.Entity<InvReferenceUnitEntity>().HasKey(x => x.ReferenceUnitGuid);
        modelBuilder.Entity<InvReferenceUnitSiteDataEntity>().HasKey(x => x.ReferenceUnitSiteDataGUID);
        modelBuilder.Entity<InvReferenceUnitTreeEntity>().HasKey(x => x.ReferenceUnitTreeGuid);
        modelBuilder.Entity<InvReferenceUnitPlantEntity>().HasKey(x => x.ReferenceUnitPlantGUID);
        modelBuilder.Entity<InvPlantBiEntity>().HasKey(x => x.PlantGUID);
        modelBuilder.Entity<InvPlantMainEntity>().HasKey(x => x.PlantGUID);
        modelBuilder.Entity<InvSitePositionEntity>().HasKey(x => x.SitePositionGUID);
        modelBuilder.Entity<InvTreatmentHistoryEntity>().HasKey(x => x.TreatmentHistoryGuid);
        modelBuilder.Entity<InvTreeEntity>().HasKey(x => x.TreeGUID);
        modelBuilder.Entity<InvTreeDeadEntity>().HasKey(x => x.TreeDeadGuid);
        modelBuilder.Entity<InvTreeSampleEntity>().HasKey(x => x.TreeSampleGUID);
        modelBuilder.Entity<StratificationEntity>().HasKey(x => x.StratificationGuid);
        modelBuilder.Entity<StratificationDomainEntity>().HasKey(x => x.StratificationDomainGuid);
        modelBuilder.Entity<StratumEntity>().HasKey(x => x.StratumGuid);
        // The key order, stand object then stratum, is the order in which InventoryStandObject
        // lists the columns of its foreign key.
        modelBuilder.Entity<StratumStandObjectEntity>().HasKey(x => new { x.StandObjectGUID, x.StratumGUID });
        modelBuilder.Entity<ContingencyTableEntity>().HasKey(x => x.TableGuid);
        modelBuilder.Entity<ContingencyTableCellEntity>().HasKey(x => x.CellGuid);
        modelBuilder.Entity<ContingencyClassEntity>().ToTable("ClassDescription").HasKey(x => x.ClassGuid);

        // A second Entity call on the same type adds to the key given above and does not replace
        // it.
        modelBuilder.Entity<InventoryEntity>(e =>
        {
            e.HasOne(x => x.Stratification).WithMany().HasForeignKey(x => x.StratificationGUID);
            e.HasMany(x => x.InventoryStandObjects).WithOne().HasForeignKey(x => x.InventoryGUID);
            e.HasMany(x => x.InvTreatmentUnits).WithOne().HasForeignKey(x => x.InventoryGUID);
            e.HasMany(x => x.InventoryTemplates).WithOne().HasForeignKey(x => x.InventoryGUID);
        });
        modelBuilder.Entity<InventoryStandObjectEntity>(e =>
        {
            e.HasOne(x => x.StandObject).WithMany().HasForeignKey(x => x.StandObjectGuid);
            // This composite foreign key pairs with the StratumStandObject key in order:
            // StandObjectGuid with StandObjectGUID, StratumGuid with StratumGUID. StandObjectGuid
            // also serves the StandObject link above.
            e.HasOne(x => x.StratumStandObject).WithMany().HasForeignKey(x => new { x.StandObjectGuid, x.StratumGuid });
            e.HasMany(x => x.InventoryPlots).WithOne().HasForeignKey(x => x.InventoryStandObjectGuid);
        });
        modelBuilder.Entity<InventoryTreatmentUnitEntity>(e =>
        {
            // The class's InventoryTreatmentUnitGuid gets no column; the row is identified by
            // InventoryStandObjectGuid.
            e.Ignore(x => x.InventoryTreatmentUnitGuid);
            e.HasOne(x => x.InvStandObject).WithOne().HasForeignKey<InventoryTreatmentUnitEntity>(x => x.InventoryStandObjectGuid);
            // Correction factors are found by InventoryStandObjectGUID, the first part of their
            // key.
            e.HasMany(x => x.InvCorrectionFactors).WithOne().HasForeignKey(x => x.InventoryStandObjectGUID);
        });
        modelBuilder.Entity<InvReferenceUnitEntity>(e =>
        {
            e.Ignore(x => x.InventoryTreatmentUnitGuid);
            // Reference units hang off the inventory treatment unit through
            // InventoryStandObjectGUID, which is its key, with InvReferenceUnits as the collection
            // back.
            e.HasOne(x => x.InventoryTreatmentUnit).WithMany(x => x.InvReferenceUnits).HasForeignKey(x => x.InventoryStandObjectGUID);
            // The plants, site data, trees, site positions, histories and dead trees below all
            // belong to an inventory reference unit through its guid.
            e.HasMany(x => x.InvReferenceUnitPlants).WithOne().HasForeignKey(x => x.ReferenceUnitGuid);
            e.HasMany(x => x.InvReferenceUnitSiteData).WithOne().HasForeignKey(x => x.ReferenceUnitGuid);
            e.HasMany(x => x.InvReferenceUnitTrees).WithOne().HasForeignKey(x => x.ReferenceUnitGuid);
            e.HasMany(x => x.InvSitePositions).WithOne().HasForeignKey(x => x.ReferenceUnitGUID);
            e.HasMany(x => x.InvTreatmentHistories).WithOne().HasForeignKey(x => x.ReferenceUnitGuid);
            e.HasMany(x => x.InvTreeDeads).WithOne().HasForeignKey(x => x.ReferenceUnitGuid);
        });
        modelBuilder.Entity<StratificationEntity>(e =>
        {
            // A stratification points at two tables, one for the number of plots and one for the
            // plot radius, each through its own foreign key.
            e.HasOne(x => x.NoOfPlotsTable).WithMany().HasForeignKey(x => x.NoOfPlotsTableGuid);
            e.HasOne(x => x.PlotRadiusTable).WithMany().HasForeignKey(x => x.PlotRadiusTableGuid);
            e.HasMany(x => x.StratificationDomains).WithOne().HasForeignKey(x => x.StratificationGuid);
        });
        modelBuilder.Entity<StratificationDomainEntity>(e =>
        {
            // Strata belong to a domain, and a domain may point at a table through TableGuid.
            e.HasMany(x => x.Strata).WithOne().HasForeignKey(x => x.StratificationDomainGUID);
            e.HasOne(x => x.Table).WithMany().HasForeignKey(x => x.TableGuid);
        });
        // These guid properties get no column.
        modelBuilder.Entity<InvReferenceUnitSiteDataEntity>().Ignore(x => x.InvReferenceUnitSiteDataGuid);
        modelBuilder.Entity<InvReferenceUnitPlantEntity>().Ignore(x => x.InvReferenceUnitPlantGuid);
        // Stand object rows of a stratum are found through StratumGUID, the second part of their
        // key.
        modelBuilder.Entity<StratumEntity>().HasMany(x => x.StratumStandObjects).WithOne().HasForeignKey(x => x.StratumGUID);
        modelBuilder.Entity<ContingencyTableEntity>(e =>
        {
            // ContingencyTableGuid gets no column; the table is keyed by TableGuid.
            e.Ignore(x => x.ContingencyTableGuid);
            e.HasMany(x => x.ContingencyTableCells).WithOne().HasForeignKey(x => x.TableGuid);
            // A contingency table names a row class and a column class, each through its own
            // foreign key.
            e.HasOne(x => x.RowClass).WithMany().HasForeignKey(x => x.RowClassGuid);
            e.HasOne(x => x.ColumnClass).WithMany().HasForeignKey(x => x.ColumnClassGuid);
        });

        // The flag is true only when the context runs on Npgsql. This call comes last, so it sees
        // every table mapped above.
        modelBuilder.ApplyTableConventions(Database.IsNpgsql());
    }
}
