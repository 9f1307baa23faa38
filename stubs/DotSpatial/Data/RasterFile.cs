// Part of the DotSpatial replacement, written from the program's calls: a raster kept in memory
// and saved as an ESRI ASCII grid (the format GDAL reads and writes as "AAIGrid"), and the
// conversion of polygon features to such a raster.
using System.Globalization;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;

namespace DotSpatial.Data
{
    /// <summary>
    /// A raster of the given size saved to its file name. Until bounds are given its cells are
    /// one map unit square with the lower left corner at the origin.
    /// </summary>
    public class BgdRaster<T> : Raster where T : struct
    {
        public BgdRaster(string fileName, int numRows, int numColumns)
            : this(fileName, new Extent(0, 0, numColumns, numRows), numRows, numColumns)
        {
        }

        public BgdRaster(string fileName, Extent extent, int numRows, int numColumns)
            : base(extent, numRows, numColumns)
        {
            Filename = fileName;
        }

        public string Filename { get; set; }

        /// <summary>The cell values are always held in memory.</summary>
        public bool IsInRam => true;

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }

        /// <summary>The smallest and largest value of the cells that hold data.</summary>
        public void GetStatistics()
        {
            Minimum = double.MaxValue;
            Maximum = double.MinValue;
            for (var row = 0; row < NumRows; row++)
            for (var col = 0; col < NumColumns; col++)
            {
                var v = this[row, col];
                if (v == NoDataValue) continue;
                Minimum = Math.Min(Minimum, v);
                Maximum = Math.Max(Maximum, v);
            }
        }

        public void Save()
        {
            using (var writer = new StreamWriter(Filename))
            {
                writer.WriteLine("ncols " + NumColumns);
                writer.WriteLine("nrows " + NumRows);
                writer.WriteLine("xllcorner " + Extent.MinX.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine("yllcorner " + Extent.MinY.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine("cellsize " + CellWidth.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine("NODATA_value " + NoDataValue.ToString(CultureInfo.InvariantCulture));
                for (var row = 0; row < NumRows; row++)
                {
                    var values = new string[NumColumns];
                    for (var col = 0; col < NumColumns; col++)
                        values[col] = this[row, col].ToString(CultureInfo.InvariantCulture);
                    writer.WriteLine(string.Join(" ", values));
                }
            }
        }
    }
}

namespace DotSpatial.Analysis
{
    using DotSpatial.Data;

    public static class VectorToRaster
    {
        /// <summary>
        /// A raster of square cells over the features' extent: a cell whose centre lies in a
        /// feature takes that feature's value of the field, the others hold no data. The raster is
        /// saved to the output file and returned.
        /// </summary>
        public static IRaster ToRaster(IFeatureSet source, double cellSize, string fieldName, string outputFileName)
        {
            var extent = source.Extent;
            var numRows = Math.Max(1, (int)Math.Ceiling(extent.Height / cellSize));
            var numColumns = Math.Max(1, (int)Math.Ceiling(extent.Width / cellSize));
            var rasterExtent = new Extent(extent.MinX, extent.MaxY - numRows * cellSize, extent.MinX + numColumns * cellSize, extent.MaxY);
            var raster = new BgdRaster<double>(outputFileName, rasterExtent, numRows, numColumns) { Projection = source.Projection };
            for (var row = 0; row < numRows; row++)
            for (var col = 0; col < numColumns; col++)
                raster[row, col] = raster.NoDataValue;
            foreach (var feature in source.Features)
            {
                if (feature.Geometry == null) continue;
                var value = Convert.ToDouble(feature.DataRow[fieldName], CultureInfo.InvariantCulture);
                var envelope = feature.Geometry.EnvelopeInternal;
                var located = new NetTopologySuite.Algorithm.Locate.IndexedPointInAreaLocator(feature.Geometry);
                var firstRow = Math.Max(0, (int)Math.Floor((rasterExtent.MaxY - envelope.MaxY) / cellSize));
                var lastRow = Math.Min(numRows - 1, (int)Math.Floor((rasterExtent.MaxY - envelope.MinY) / cellSize));
                var firstCol = Math.Max(0, (int)Math.Floor((envelope.MinX - rasterExtent.MinX) / cellSize));
                var lastCol = Math.Min(numColumns - 1, (int)Math.Floor((envelope.MaxX - rasterExtent.MinX) / cellSize));
                for (var row = firstRow; row <= lastRow; row++)
                for (var col = firstCol; col <= lastCol; col++)
                {
                    if (located.Locate(raster.CellToProj(row, col)) != Location.Exterior)
                        raster[row, col] = value;
                }
            }
            raster.Save();
            return raster;
        }
    }
}
