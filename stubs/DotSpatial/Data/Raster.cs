// Part of the DotSpatial replacement, written from the program's calls: a grid of cell values over
// an extent, row 0 at the top, and the conversions between cells and map coordinates.
using DotSpatial.Projections;
using NetTopologySuite.Geometries;

namespace DotSpatial.Data
{
    public interface IExtent
    {
        double MinX { get; }
        double MinY { get; }
        double MaxX { get; }
        double MaxY { get; }
    }

    public partial class Extent : IExtent
    {
    }

    public struct RcIndex
    {
        public RcIndex(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; set; }
        public int Column { get; set; }

        public static RcIndex Empty => new RcIndex(-1, -1);

        public bool IsEmpty() => Row < 0 || Column < 0;
    }

    public interface IValueGrid
    {
        double this[int row, int column] { get; set; }
    }

    public interface IRaster
    {
        int NumRows { get; }
        int NumColumns { get; }
        double CellWidth { get; }
        double CellHeight { get; }
        double NoDataValue { get; set; }
        Extent Extent { get; }
        IValueGrid Value { get; }
        ProjectionInfo Projection { get; set; }
        int StartRow { get; }
        int EndRow { get; }
        int StartColumn { get; }
        int EndColumn { get; }
    }

    public class Raster : IRaster, IValueGrid
    {
        private readonly double[,] _values;

        public Raster(Extent extent, int numRows, int numColumns)
        {
            Extent = extent;
            NumRows = numRows;
            NumColumns = numColumns;
            _values = new double[numRows, numColumns];
        }

        public int NumRows { get; }
        public int NumColumns { get; }
        /// <summary>The raster is whole, never a window of a larger one: its rows and columns run from 0 to the last.</summary>
        public int StartRow => 0;
        public int EndRow => NumRows - 1;
        public int StartColumn => 0;
        public int EndColumn => NumColumns - 1;
        public double CellWidth => Extent.Width / NumColumns;
        public double CellHeight => Extent.Height / NumRows;
        public double NoDataValue { get; set; } = -9999;
        public Extent Extent { get; }
        public IValueGrid Value => this;
        public ProjectionInfo Projection { get; set; }

        public double this[int row, int column]
        {
            get => _values[row, column];
            set => _values[row, column] = value;
        }
    }

    public static class RasterExt
    {
        /// <summary>The cell holding the coordinate, or an empty index outside the raster.</summary>
        public static RcIndex ProjToCell(this IRaster raster, Coordinate c)
        {
            if (c == null) return RcIndex.Empty;
            var row = (int)Math.Floor((raster.Extent.MaxY - c.Y) / raster.CellHeight);
            var col = (int)Math.Floor((c.X - raster.Extent.MinX) / raster.CellWidth);
            return row < 0 || col < 0 || row >= raster.NumRows || col >= raster.NumColumns ? RcIndex.Empty : new RcIndex(row, col);
        }

        /// <summary>The centre of a cell.</summary>
        public static Coordinate CellToProj(this IRaster raster, int row, int column) =>
            new Coordinate(raster.Extent.MinX + (column + 0.5) * raster.CellWidth, raster.Extent.MaxY - (row + 0.5) * raster.CellHeight);
    }
}
