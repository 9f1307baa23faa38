/*
 * A plant group's species code, mean height and plant count, laid out over positions 1–7.
 */
namespace Teldevex.Heureka.DomainLayer.Inventory.Models
{
  public class BiPlantGroup
  {
    [InventField(1, 2)]
    public int SpeciesCode { get; set; }

    [InventField(3, 5)]
    public int MeanHeight { get; set; }

    [InventField(6, 7)]
    public int NumberOfPlants { get; set; }
  }
}
