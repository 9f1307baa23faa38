/*
 * Holds up to nine BiPlantGroup records for one plot, each exposed as a fixed slot property backed
 * by a single nine-element array. The identity fields at positions 1–17 come from InventIdentity,
 * and this type adds positions 20–23. The nine slots follow at 24–86, each seven positions wide to
 * match a group's own 1–7 layout, and BiPlants reads the filled slots back as one sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Inventory.Models
{
  public class InventBiPlants : InventIdentity
  {
    private BiPlantGroup[] _biPlants;

    #region constructors

    public InventBiPlants()
    {
      // All nine slots start null, and any slot never assigned stays null and is left out of
      // BiPlants.
      _biPlants = new BiPlantGroup[9];
    }

    #endregion


    #region literator

    [InventField(20, 21)]
    public int BiPlantsPostId { get; set; }

    [InventField(22, 23)]
    public int NumberOfBiPlantGroups { get; set; }

    [InventField(24, 30)]
    public BiPlantGroup BiPlantGroup1
    {
      get { return _biPlants[0]; }
      set { _biPlants[0] = value; }
    }

    [InventField(31, 37)]
    public BiPlantGroup BiPlantGroup2
    {
      get { return _biPlants[1]; }
      set { _biPlants[1] = value; }
    }

    [InventField(38, 44)]
    public BiPlantGroup BiPlantGroup3
    {
      get { return _biPlants[2]; }
      set { _biPlants[2] = value; }
    }

    [InventField(45, 51)]
    public BiPlantGroup BiPlantGroup4
    {
      get { return _biPlants[3]; }
      set { _biPlants[3] = value; }
    }

    [InventField(52, 58)]
    public BiPlantGroup BiPlantGroup5
    {
      get { return _biPlants[4]; }
      set { _biPlants[4] = value; }
    }

    [InventField(59, 65)]
    public BiPlantGroup BiPlantGroup6
    {
      get { return _biPlants[5]; }
      set { _biPlants[5] = value; }
    }

    [InventField(66, 72)]
    public BiPlantGroup BiPlantGroup7
    {
      get { return _biPlants[6]; }
      set { _biPlants[6] = value; }
    }

    [InventField(73, 79)]
    public BiPlantGroup BiPlantGroup8
    {
      get { return _biPlants[7]; }
      set { _biPlants[7] = value; }
    }

    [InventField(80, 86)]
    public BiPlantGroup BiPlantGroup9
    {
      get { return _biPlants[8]; }
      set { _biPlants[8] = value; }
    }

    #endregion
    
    #region accessors

    public IEnumerable<BiPlantGroup> BiPlants
    {
      // The filter runs lazily over the live array, so it sees later slot assignments; it yields
      // non-null slots in slot order without consulting NumberOfBiPlantGroups.
      get { return _biPlants.Where(p => p != null); }
    }

    #endregion
  }
}
