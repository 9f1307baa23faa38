using System;

namespace Teldevex.Heureka.BaseLayer.Geometry2d;

public struct Line
{
    /// <summary>
    ///     Line construction with two points
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    public Line(PointD p1, PointD p2)
    {
        // Vertical is tested first, so a zero-length segment counts as vertical.
        if (Math.Abs(p1.X - p2.X) < float.Epsilon)
        {
            //! Vertical line
            vertical = true;
            m = 0f;
            b = 0f;
            horizontal = false;
        }
        else if (Math.Abs(p1.Y - p2.Y) < float.Epsilon)
        {
            horizontal = true;
            vertical = false;
            m = 0f;
            // Horizontal lines keep b as their Y, so Y(x) still works; vertical lines have m and b
            // at 0, so Y(x) returns 0 and is meaningless.
            b = p1.Y;
        }
        else
        {
            //! Sloped
            m = (p1.Y - p2.Y) / (p1.X - p2.X);
            b = p1.Y - m * p1.X;
            horizontal = false;
            vertical = false;
        }
        // True when the run in X is greater than the rise in Y.
        horizontalBias = Math.Abs(p1.X - p2.X) > Math.Abs(p1.Y - p2.Y);
        refPoint1 = p1;
        refPoint2 = p2;
    }

    /// <summary>
    ///     m-value (slope)
    /// </summary>
    public double m;

    /// <summary>
    ///     b-value (where it crosses x or y axis)
    /// </summary>
    public double b;

    /// <summary>
    ///     Flag for non-calculatable linear functions
    /// </summary>
    public bool horizontal, vertical;

    public PointD refPoint1, refPoint2;

    public bool horizontalBias;

    /// <summary>
    ///     First reference point in Line definition
    /// </summary>
    public PointD Point1 => refPoint1;

    /// <summary>
    ///     Second reference point in Line definition
    /// </summary>
    public PointD Point2 => refPoint2;

    /// <summary>
    ///     Get X coordinate from a Y value
    /// </summary>
    /// <param name="y"></param>
    /// <returns></returns>
    public double X(double y)
    {
        // Dividing a double by zero gives infinity or NaN and does not throw, so a horizontal line
        // yields ±∞ or NaN from the division itself.
        if (vertical) return refPoint1.X;
        try
        {
            return (y - b) / m;
        }
        catch (DivideByZeroException)
        {
            return double.NaN;
        }
    }

    public double Y(double x)
    {
        return m * x + b;
    }
}
