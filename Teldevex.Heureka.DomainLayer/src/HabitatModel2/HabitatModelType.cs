/*
 * Lists the habitat model kinds, with Undefined as the default value.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2
{
    [TypeConverter(typeof(HabitatModelTypeConverter))]
    public enum HabitatModelType
    {
        Undefined,
        Raster,
        Vector
    }
}
