/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Maps one treatment unit of the forest database to its table. ModelConventions names that table
/// TreatmentUnit by its suffix rule unless a name is set explicitly, and lower-cases it on
/// PostgreSQL. Scalar members become columns of the same name. The virtual members are navigations
/// to the unit's initial-state data, cells, polygon, stand object, external info, neighbours, area
/// and correction factors. Renaming the class or a property renames the table or column that the
/// program's SQL reads.
/// </summary>
public class TreatmentUnitEntity
{
    /// <summary>
    /// ApplyColumnConventions stores this DateOnly as a DateTime at midnight, so 2020-06-15 is
    /// written as 2020-06-15 00:00. A stored 2020-06-15 14:30 reads back as 2020-06-15, and null
    /// stays null.
    /// </summary>
    public DateOnly? Date { get; set; }
    public string? Description { get; set; }
    public virtual InitialState_BiomassData? InitialState_BiomassData { get; set; }
    public virtual InitialState_CarbonAndNitrogenData? InitialState_CarbonAndNitrogenData { get; set; }
    public virtual InitialState_DamageRiskData? InitialState_DamageRiskData { get; set; }
    public virtual InitialState_DeadWoodData? InitialState_DeadWoodData { get; set; }
    public virtual InitialState_EvenAgedData? InitialState_EvenAgedData { get; set; }
    public virtual InitialState_ForestData? InitialState_ForestData { get; set; }
    public virtual InitialState_LandUseData? InitialState_LandUseData { get; set; }
    /// <summary>
    /// This list starts empty rather than null, so a new unit can be filled before it is saved;
    /// Cells, TreatmentUnitNeighbours and CorrectionFactors start the same way.
    /// </summary>
    public virtual List<InitialState_PredictionUnit> InitialState_PredictionUnits { get; set; } = [];
    public virtual InitialState_RecreationData? InitialState_RecreationData { get; set; }
    public virtual InitialState_SiteData? InitialState_SiteData { get; set; }
    public virtual InitialState_SpeciesData? InitialState_SpeciesData { get; set; }
    public virtual InitialState_StatisticsData? InitialState_StatisticsData { get; set; }
    public virtual InitialState_TreatmentUnit? InitialState_TreatmentUnit { get; set; }
    /// <summary>
    /// TreatmentUnitNeighbour, TreatmentUnitExternalInfo, TreatmentUnitCircumference,
    /// TreatmentUnitProposal and TrialSerieRevision rows carry this value in their own
    /// TreatmentUnitGuid.
    /// </summary>
    public Guid TreatmentUnitGuid { get; set; }
    /// <summary>
    /// Area is non-nullable, so its column is required, while a null AreaFactor is stored as NULL.
    /// </summary>
    public float Area { get; set; }
    public float? AreaFactor { get; set; }
    public Guid AreaGuid { get; set; }
    public virtual List<CellEntity> Cells { get; set; } = [];
    public string? CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    /// <summary>
    /// DateFrom goes through the same midnight DateTime conversion as Date.
    /// </summary>
    public DateOnly? DateFrom { get; set; }
    public virtual GIS_Polygon? GIS_Polygon { get; set; }
    public bool? IsCircular { get; set; }
    public bool? IsSamplePlot { get; set; }
    public int? OwnerType { get; set; }
    public int? SetAsideType { get; set; }
    public Guid? SetAsideWithinTreatmentUnit { get; set; }
    public virtual StandObjectEntity? StandObject { get; set; }
    public Guid? StandObjectGuid { get; set; }
    public virtual TreatmentUnitExternalInfoEntity? TreatmentUnitExternalInfo { get; set; }
    /// <summary>
    /// Each neighbour row names this unit in TreatmentUnitGuid and the other unit in
    /// TreatmentUnitNeighbourGuid, with their CommonBorderLength as a whole number.
    /// </summary>
    public virtual List<TreatmentUnitNeighbourEntity> TreatmentUnitNeighbours { get; set; } = [];
    public virtual AreaEntity? AreaNavigation { get; set; }
    public virtual List<CorrectionFactorEntity> CorrectionFactors { get; set; } = [];
}
