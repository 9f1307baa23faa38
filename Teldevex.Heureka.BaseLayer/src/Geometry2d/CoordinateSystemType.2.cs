/*
 * Lists the Swedish RT90 and SWEREF 99 coordinate systems.
 */
using DotSpatial.Projections;

namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public enum CoordinateSystemType
    {
        Rt90,
        Sweref99
    }
}
