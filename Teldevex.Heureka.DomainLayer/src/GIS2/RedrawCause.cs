/*
 * Reasons a map is redrawn; FirstDraw is zero and thus the default.
 */
namespace Teldevex.Heureka.DomainLayer.GIS2
{
  public enum RedrawCause
  {
    FirstDraw,
    PolygonsChanged,
    MapPropertyChanged,
    PeriodChanged
  }
}
