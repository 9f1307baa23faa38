/*
 * A mutable point of two doubles; == compares X and Y with double.Equals, so NaN equals NaN and
 * 0.0 equals -0.0.
 */
namespace Teldevex.Heureka.BaseLayer.Geometry2d;

public struct PointD
{
    public PointD(double x1, double y1)
    {
        x = x1;
        y = y1;
    }

    private double x;
    private double y;

    public double X
    {
        get => x;
        set => x = value;
    }

    public double Y
    {
        get => y;
        set => y = value;
    }

    public static bool operator ==(PointD p1, PointD p2)
    {
        return p1.X.Equals(p2.X) && p1.Y.Equals(p2.Y);
    }

    public static bool operator !=(PointD p1, PointD p2)
    {
        return !(p1 == p2);
    }
}
