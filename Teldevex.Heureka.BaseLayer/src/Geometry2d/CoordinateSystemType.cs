/*
 * Coordinate system choices Rt90 and Sweref99, with values 0 and 1.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    public enum CoordinateSystemType { Rt90, Sweref99 }
}
