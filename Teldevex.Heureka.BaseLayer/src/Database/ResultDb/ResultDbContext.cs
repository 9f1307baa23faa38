/*
 * The EF Core context of the result database: simulations and optimizations, and per simulated
 * alternative and period one ResultEntity with its result tables. OnModelCreating gives each
 * entity its key, its table and its relationships; ModelConventions adds what both databases
 * share.
 */
using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb;

/// <summary>
/// EF Core context of the result database. Each DbSet is a table the program queries directly. The
/// per-result tables have no DbSet and are reached through ResultEntity's navigations, while
/// OnModelCreating gives every entity its key and its links.
/// </summary>
public class ResultDbContext : DbContext
{
    /// <summary>
    /// The provider and connection come from the options the caller builds; OnModelCreating later
    /// checks whether that provider is Npgsql.
    /// </summary>
    public ResultDbContext(DbContextOptions<ResultDbContext> options) : base(options)
    {
    }

    public virtual DbSet<ControlCategoryEntity> ControlCategories { get; set; }
    public virtual DbSet<ForestDomainEntity> ForestDomains { get; set; }
    public virtual DbSet<HabitatSimulationEntity> HabitatSimulations { get; set; }
    public virtual DbSet<HabitatSimulationModelEntity> HabitatSimulationModels { get; set; }
    public virtual DbSet<HabitatSimulationResult> HabitatSimulationResults { get; set; }
    public virtual DbSet<OptimizationResultEntity> OptimizationResults { get; set; }
    public virtual DbSet<OptimizationEntity> Optimizations { get; set; }
    public virtual DbSet<ProjectEntity> Projects { get; set; }
    public virtual DbSet<ResultParameterEntity> Parameters { get; set; }
    public virtual DbSet<ResultEntity> Results { get; set; }
    public virtual DbSet<SimulationEntity> Simulations { get; set; }
    public virtual DbSet<SimulationTreatmentEntity> SimulationTreatments { get; set; }
    public virtual DbSet<TreatmentUnitResultEntity> TreatmentUnits { get; set; }
    public virtual DbSet<UserMortalityDefinitionEntity> UserMortalityDefinitions { get; set; }
    public virtual DbSet<MortalitySpeciesEntity> UserMortalitySpecies { get; set; }
    public virtual DbSet<UserResultDefinitionsEntity> UserResultDefinitions { get; set; }

    /// <summary>
    /// Creates the database and its tables from the model when it does not exist yet.
    /// </summary>
    public void CreateDatabase() => Database.EnsureCreated();

    /// <summary>
    /// Like CreateDatabase, EnsureCreatedAsync leaves a database that already exists untouched.
    /// Later changes to the model therefore do not reach an existing schema.
    /// </summary>
    public Task CreateDatabaseAsync() => Database.EnsureCreatedAsync();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Column conventions are applied before any entity is configured; table conventions are
        // applied at the very end.
        modelBuilder.ApplyColumnConventions();
        modelBuilder.Entity<ResultEntity>(e =>
        {
            // By EF convention, a long key that is not a foreign key is generated by the database
            // on insert, unless conventions set otherwise. The dependents below copy this value as
            // their own key.
            e.HasKey(x => x.ResultGuid);
            e.HasOne(x => x.Simulation).WithMany(x => x.Results).HasForeignKey(x => x.SimulationGuid);
            // The simulation's delete takes its results (above) and its treatment units (below): one cascade path a row.
            e.HasOne(x => x.TreatmentUnit).WithMany().HasForeignKey(x => new { x.SimulationGuid, x.TreatmentUnitGuid }).OnDelete(DeleteBehavior.NoAction);
            // These are one-to-one links with no back navigation. Each dependent's ResultGuid is
            // its foreign key and, further down, its primary key. For example, result 42 has at
            // most one row in each of these tables, all with ResultGuid 42, and they are deleted
            // along with it.
            e.HasOne(x => x.ResultAlternativeSummaryData).WithOne().HasForeignKey<AlternativeSummaryDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultBiomassData).WithOne().HasForeignKey<BiomassDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultCarbonAndNitrogenData).WithOne().HasForeignKey<CarbonAndNitrogenDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultDamageRiskData).WithOne().HasForeignKey<DamageRiskDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultDeadWoodData).WithOne().HasForeignKey<DeadwoodDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultEvenAgedData).WithOne().HasForeignKey<EvenAgedResultEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultForestData).WithOne().HasForeignKey<ForestDataResultEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultForestDomainData).WithOne().HasForeignKey<ForestDomainDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultGrowthData).WithOne().HasForeignKey<GrowthDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultHarvestedWoodProduct).WithOne().HasForeignKey<HarvestedWoodProductEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultLandUseData).WithOne().HasForeignKey<LandUseDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultMortalityData).WithOne().HasForeignKey<MortalityDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultRecreationData).WithOne().HasForeignKey<RecreationDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultSpeciesData).WithOne().HasForeignKey<SpeciesDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultStatisticsData).WithOne().HasForeignKey<StatisticsDataEntity>(x => x.ResultGuid);
            e.HasOne(x => x.ResultUserResultData).WithOne().HasForeignKey<UserResultDataEntity>(x => x.ResultGuid);
            // In these one-to-many links, rows share the result's ResultGuid and are told apart by
            // RowNo. Result 42 may hold rows (42, 0), (42, 1) and so on, and a repeated RowNo
            // under the same result clashes on the key.
            e.HasMany(x => x.ResultDiameterClassCuttingsData).WithOne().HasForeignKey(x => x.ResultGuid);
            e.HasMany(x => x.ResultMortalityPerDiameterClassData).WithOne().HasForeignKey(x => x.ResultGuid);
            e.HasMany(x => x.ResultTreatmentData).WithOne().HasForeignKey(x => x.ResultGuid);
            e.HasMany(x => x.ResultValueData).WithOne().HasForeignKey(x => x.ResultGuid);
        });
        // Explicit keys are needed because ResultGuid matches neither the Id pattern nor the
        // type-name-plus-Id pattern that EF uses to find a key by convention.
        modelBuilder.Entity<AlternativeSummaryDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<BiomassDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<CarbonAndNitrogenDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<DamageRiskDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<DeadwoodDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<EvenAgedResultEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<ForestDataResultEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<ForestDomainDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<GrowthDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<HarvestedWoodProductEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<LandUseDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<MortalityDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<RecreationDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<SpeciesDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<StatisticsDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<UserResultDataEntity>().HasKey(x => x.ResultGuid);
        modelBuilder.Entity<DiameterClassCuttingsDataEntity>().HasKey(x => new { x.ResultGuid, x.RowNo });
        modelBuilder.Entity<MortalityPerDiameterClassEntity>().HasKey(x => new { x.ResultGuid, x.RowNo });
        modelBuilder.Entity<TreatmentDataEntity>().HasKey(x => new { x.ResultGuid, x.RowNo });
        modelBuilder.Entity<ValueDataEntity>().HasKey(x => new { x.ResultGuid, x.RowNo });
        modelBuilder.Entity<TreatmentUnitResultEntity>(e =>
        {
            // Treatment units are keyed per simulation, so the same TreatmentUnitGuid may appear
            // once in each simulation.
            e.HasKey(x => new { x.SimulationGuid, x.TreatmentUnitGuid });
            // This link has no navigation on either side. Because SimulationGuid is non-nullable
            // the link is required, so units are deleted with their simulation.
            e.HasOne<SimulationEntity>().WithMany().HasForeignKey(x => x.SimulationGuid);
            // Site, stand-object and external data hang one-to-one off the unit's composite key,
            // and use the same pair as their own key, which is configured just after this block.
            e.HasOne(x => x.SiteData).WithOne().HasForeignKey<SiteDataResultEntity>(x => new { x.SimulationGuid, x.TreatmentUnitGuid });
            e.HasOne(x => x.StandObjectData).WithOne().HasForeignKey<StandObjectResultEntity>(x => new { x.SimulationGuid, x.TreatmentUnitGuid });
            e.HasOne(x => x.ExternalData).WithOne().HasForeignKey<TreatmentUnitExternalDataEntity>(x => new { x.SimulationGuid, x.TreatmentUnitGuid });
        });
        modelBuilder.Entity<SiteDataResultEntity>().HasKey(x => new { x.SimulationGuid, x.TreatmentUnitGuid });
        modelBuilder.Entity<StandObjectResultEntity>().HasKey(x => new { x.SimulationGuid, x.TreatmentUnitGuid });
        modelBuilder.Entity<TreatmentUnitExternalDataEntity>().HasKey(x => new { x.SimulationGuid, x.TreatmentUnitGuid });
        modelBuilder.Entity<SimulationEntity>(e =>
        {
            e.HasKey(x => x.SimulationGuid);
            // Optimizations, control categories and forest domains point back through
            // SimulationGuid; results are joined from the ResultEntity side above.
            e.HasMany(x => x.Optimizations).WithOne().HasForeignKey(x => x.SimulationGuid);
            e.HasMany(x => x.Controlcategories).WithOne().HasForeignKey(x => x.SimulationGuid);
            e.HasMany(x => x.Forestdomains).WithOne().HasForeignKey(x => x.SimulationGuid);
        });
        modelBuilder.Entity<ControlCategoryEntity>().HasKey(x => new { x.SimulationGuid, x.ControlCategoryNo });
        modelBuilder.Entity<ForestDomainEntity>().HasKey(x => new { x.SimulationGuid, x.ForestDomainNo });
        // EF treats key members as required, so ControlTable and Property must be non-null when
        // saved, even though their types allow null. The key allows one parameter value per
        // simulation, category, table and property.
        modelBuilder.Entity<ResultParameterEntity>().HasKey(x => new { x.SimulationGuid, x.ControlCategoryNo, x.ControlTable, x.Property });
        modelBuilder.Entity<OptimizationEntity>().HasKey(x => x.OptimizationGuid);
        modelBuilder.Entity<OptimizationResultEntity>(e =>
        {
            // There is one Proportion per optimization, treatment unit and alternative; a second
            // row for the same triple clashes on the key.
            e.HasKey(x => new { x.OptimizationGuid, x.TreatmentUnitGuid, x.AlternativeNo });
            // SimulationGuid is non-nullable, so this link is required too and optimization
            // results are deleted with their simulation.
            e.HasOne(x => x.Simulation).WithMany().HasForeignKey(x => x.SimulationGuid);
        });
        // Treatment rows have a single-column key and no relationship in this model;
        // SimulationGuid, TreatmentUnitGuid and AlternativeNo are plain columns.
        modelBuilder.Entity<SimulationTreatmentEntity>().HasKey(x => x.TreatmentGuid);
        modelBuilder.Entity<UserMortalityDefinitionEntity>().HasKey(x => new { x.SimulationGuid, x.RowNo });
        modelBuilder.Entity<MortalitySpeciesEntity>().HasKey(x => new { x.SimulationGuid, x.DefIndex, x.Species });
        modelBuilder.Entity<UserResultDefinitionsEntity>().HasKey(x => new { x.SimulationGuid, x.DefinitionId });
        modelBuilder.Entity<HabitatSimulationEntity>(e =>
        {
            e.HasKey(x => x.HabitatSimulationGuid);
            e.HasMany(x => x.HabitatSimulationModels).WithOne().HasForeignKey(x => x.HabitatSimulationGuid);
        });
        modelBuilder.Entity<HabitatSimulationModelEntity>().HasKey(x => x.HabitatSimulationModelGuid);
        // There is one row per habitat model and result; ResultGuid here is a plain key part, with
        // no relationship to ResultEntity configured.
        modelBuilder.Entity<HabitatSimulationResult>().HasKey(x => new { x.HabitatSimulationModelGuid, x.ResultGuid });
        modelBuilder.Entity<ProjectEntity>(e =>
        {
            e.HasKey(x => x.ProjectGuid);
            // This link is optional. By EF's default for an optional link, deleting a project sets
            // ProjectGuid to null on its loaded simulations instead of deleting them.
            e.HasMany(x => x.Simulations).WithOne().HasForeignKey(x => x.ProjectGuid);
        });

        // This runs after every entity above is in the model. IsNpgsql tells the table conventions
        // whether the provider is PostgreSQL through Npgsql.
        modelBuilder.ApplyTableConventions(Database.IsNpgsql());
    }
}
