/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Inventory plot row that holds its treatment-unit link and the plot's child collections.
/// </summary>
public class InvReferenceUnitEntity
{
    public Guid ReferenceUnitGuid { get; set; }
    public Guid InventoryStandObjectGUID { get; set; }
    public int PlotNr { get; set; }
    public int? PlotNrOriginal { get; set; }
    public int InventoryYear { get; set; }
    public int? Altitude { get; set; }
    public int? ClimateCode { get; set; }
    public int? ImpedimentPercentage { get; set; }
    /// <summary>
    /// Coordinates are float?; between 4194304 and 8388608 a float steps by 0.5, so 6543210.3 reads
    /// back as 6543210.5.
    /// </summary>
    public float? TCordEast { get; set; }
    public float? TCordNorth { get; set; }
    public float? SiteIndex { get; set; }
    public float? TotalBasalArea { get; set; }
    public int PlotType { get; set; }
    public bool IgnorePlot { get; set; }
    public int? Checked { get; set; }
    public float? GPSCordEast { get; set; }
    public float? GPSCordNorth { get; set; }
    /// <summary>
    /// Navigation and the InventoryTreatmentUnitGuid key sit side by side; in plain object code,
    /// setting one does not change the other.
    /// </summary>
    public virtual InventoryTreatmentUnitEntity? InventoryTreatmentUnit { get; set; }
    /// <summary>
    /// Collections start as new empty lists, so a fresh object can be iterated or added to without
    /// a null check.
    /// </summary>
    public virtual List<InvReferenceUnitPlantEntity> InvReferenceUnitPlants { get; set; } = [];
    public virtual List<InvReferenceUnitSiteDataEntity> InvReferenceUnitSiteData { get; set; } = [];
    public virtual List<InvReferenceUnitTreeEntity> InvReferenceUnitTrees { get; set; } = [];
    /// <summary>
    /// Non-nullable key, so it holds a value even when the navigation above is null.
    /// </summary>
    public Guid InventoryTreatmentUnitGuid { get; set; }
    public virtual List<InvSitePositionEntity> InvSitePositions { get; set; } = [];
    public virtual List<InvTreatmentHistoryEntity> InvTreatmentHistories { get; set; } = [];
    public virtual List<InvTreeDeadEntity> InvTreeDeads { get; set; } = [];
}
