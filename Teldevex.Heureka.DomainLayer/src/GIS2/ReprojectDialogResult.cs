/*
 * Two outcomes of a reprojection choice: reproject the area or the map.
 */
namespace Teldevex.Heureka.DomainLayer.GIS2
{
  public enum ReprojectDialogResult
  {
    ReprojectArea,
    ReprojectMap
  }
}
