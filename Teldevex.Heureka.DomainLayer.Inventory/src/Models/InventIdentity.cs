/*
 * Supplies the plot identity shared by inventory records: map, department, treatment unit and plot
 * ids at positions 1–17, with the first three tied as foreign key to InventTreatmentUnit. The
 * ignored strings join the ids with spaces, so ids 12, 3, 4 and plot 7 give "12 3 4" and "12 3 4
 * 7".
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Teldevex.Heureka.DomainLayer.Inventory.Models
{
  public abstract class InventIdentity : IInventItem
  {
    #region accessors

    [InventField(1, 6)]
    [ForeignKey("InventTreatmentUnit")]
    public virtual int MapId { get; set; }

    [InventField(7, 12)]
    [ForeignKey("InventTreatmentUnit")]
    public virtual int DeptId { get; set; }

    [InventField(13, 14)]
    [ForeignKey("InventTreatmentUnit")]
    public virtual int TreatmentUnitId { get; set; }

    [InventField(15, 17)]
    public virtual int PlotId { get; set; }

    [InventIgnore]
    public string TreatmentUnitIdString => MapId + " " + DeptId + " " + TreatmentUnitId;

    [InventIgnore]
    public string ReferenceUnitIdString => TreatmentUnitIdString + " " + PlotId;

    #endregion
  }
}
