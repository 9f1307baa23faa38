// Replacement for DotSpatial.Data's Extent, written from the program's calls: a rectangle in map
// units that converts to and from NetTopologySuite's Envelope.
using NetTopologySuite.Geometries;

namespace DotSpatial.Data
{
    public partial class Extent : ICloneable
    {
        public Extent()
        {
            MinX = MinY = double.NaN;
            MaxX = MaxY = double.NaN;
        }

        public Extent(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        /// <summary>Takes { minX, minY, maxX, maxY }.</summary>
        public Extent(double[] xyMinMax) : this(xyMinMax[0], xyMinMax[1], xyMinMax[2], xyMinMax[3])
        {
        }

        public Extent(Envelope env) : this(env.MinX, env.MinY, env.MaxX, env.MaxY)
        {
        }

        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public double X { get => MinX; set { MaxX = value + Width; MinX = value; } }
        public double Y { get => MaxY; set { MinY = value - Height; MaxY = value; } }
        public double Width => MaxX - MinX;
        public double Height => MaxY - MinY;
        public Coordinate Center => new Coordinate((MinX + MaxX) / 2, (MinY + MaxY) / 2);

        public bool IsEmpty() => double.IsNaN(MinX) || double.IsNaN(MaxX) || MinX > MaxX || MinY > MaxY;

        public void ExpandBy(double distance) => ExpandBy(distance, distance);

        public void ExpandBy(double dx, double dy)
        {
            MinX -= dx;
            MaxX += dx;
            MinY -= dy;
            MaxY += dy;
        }

        public void ExpandToInclude(Extent other)
        {
            if (other == null || other.IsEmpty()) return;
            if (IsEmpty())
            {
                MinX = other.MinX; MinY = other.MinY; MaxX = other.MaxX; MaxY = other.MaxY;
                return;
            }
            MinX = Math.Min(MinX, other.MinX);
            MinY = Math.Min(MinY, other.MinY);
            MaxX = Math.Max(MaxX, other.MaxX);
            MaxY = Math.Max(MaxY, other.MaxY);
        }

        public void ExpandToInclude(double x, double y) => ExpandToInclude(new Extent(x, y, x, y));

        public bool Intersects(Extent other) =>
            other != null && !IsEmpty() && !other.IsEmpty() &&
            other.MinX <= MaxX && other.MaxX >= MinX && other.MinY <= MaxY && other.MaxY >= MinY;

        public bool Intersects(Coordinate c) => Intersects(c.X, c.Y);

        public bool Intersects(double x, double y) => x >= MinX && x <= MaxX && y >= MinY && y <= MaxY;

        public bool Intersects(Envelope env) => Intersects(new Extent(env));

        public bool Contains(Extent other) =>
            other.MinX >= MinX && other.MaxX <= MaxX && other.MinY >= MinY && other.MaxY <= MaxY;

        public bool Within(Extent other) => other.Contains(this);

        public void SetCenter(Coordinate center)
        {
            double w = Width, h = Height;
            MinX = center.X - w / 2;
            MaxX = center.X + w / 2;
            MinY = center.Y - h / 2;
            MaxY = center.Y + h / 2;
        }

        public Envelope ToEnvelope() => IsEmpty() ? new Envelope() : new Envelope(MinX, MaxX, MinY, MaxY);

        public object Clone() => new Extent(MinX, MinY, MaxX, MaxY);

        public override string ToString() => $"X[{MinX}|{MaxX}], Y[{MinY}|{MaxY}]";
    }

    /// <summary>The conversions between Envelope, Extent and polygons that the program calls.</summary>
    public static class ExtentExt
    {
        public static Extent ToExtent(this Envelope env) => env == null || env.IsNull ? new Extent() : new Extent(env);

        public static Polygon ToPolygon(this Extent extent) => (Polygon)GeometryFactory.Default.ToGeometry(extent.ToEnvelope());
    }
}
