/*
 * Habitat model kinds, with Undefined as zero so an unset value reads as Undefined; a custom type
 * converter is attached.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using System.Windows.Forms;
using System.ComponentModel;
using DotSpatial.Projections;
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
  [TypeConverter(typeof(HabitatModelTypeConverter))]
  public enum HabitatModelType
  {
    Undefined = 0,
    Raster = 1,
    Vector = 2
  }
}
