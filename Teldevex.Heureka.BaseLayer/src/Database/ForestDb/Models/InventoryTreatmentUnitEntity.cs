/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Holds one treatment unit of an inventory, linked by InventoryGUID and InventoryStandObjectGuid,
/// with its area, plot layout and codes, and its correction factors and reference units as child
/// lists.
/// </summary>
public class InventoryTreatmentUnitEntity
{
    public Guid InventoryStandObjectGuid { get; set; }
    public Guid InventoryGUID { get; set; }
    public string? Description { get; set; }
    public float Area { get; set; }
    public float? AreaFactor { get; set; }
    public float RepresentativeArea { get; set; }
    public DateTime? Created { get; set; }
    public int InventoryYear { get; set; }
    public int? SurveyorCode { get; set; }
    public int Spacing { get; set; }
    public double P1 { get; set; }
    public double P2 { get; set; }
    public double P3 { get; set; }
    public int? ManagementCode { get; set; }
    public int? MaturityClassCode { get; set; }
    /// <summary>
    /// Plot radii are whole numbers here, while StratumStandObjectEntity keeps TreePlotRadius and
    /// PlantPlotRadius as double, so copying from there needs an explicit cast that drops the
    /// fraction.
    /// </summary>
    public int PlotRadiusPlant { get; set; }
    public int PlotRadiusTree { get; set; }
    public int? Mixed { get; set; }
    public int? Checked { get; set; }
    public int? MapId { get; set; }
    public int? DeptId { get; set; }
    public int? SplitId { get; set; }
    public Guid? TreatmentUnitParentGUID { get; set; }
    public Guid InventoryTreatmentUnitGuid { get; set; }
    /// <summary>
    /// The navigation is virtual and nullable, and it stays null unless the related stand object
    /// row is loaded.
    /// </summary>
    public virtual InventoryStandObjectEntity? InvStandObject { get; set; }
    /// <summary>
    /// Both lists start empty rather than null, so code can add to them or loop over them without a
    /// null check.
    /// </summary>
    public virtual List<InvCorrectionFactorEntity> InvCorrectionFactors { get; set; } = [];
    public virtual List<InvReferenceUnitEntity> InvReferenceUnits { get; set; } = [];
}
