using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

using NetTopologySuite.Geometries;

using Teldevex.Heureka.BaseLayer.ComponentModel;
using DotSpatial.Data;
using DotSpatial.Projections;

using DotSpatial.Controls;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.DbHandling;

using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Forest = Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2
{
    /// <summary>
    /// Shows HabitatModelType values using localized names from the resources.
    /// </summary>
    internal class HabitatModelTypeConverter : ResourceEnumConverter
    {
        public HabitatModelTypeConverter()
            : base(typeof(HabitatModelType), Properties.Resources.ResourceManager)
        {
        }
    }
    /// <summary>
    /// Grid of cells.
    /// </summary>
    public class HeurekaRaster
    {
        public HeurekaRaster()
        {
        }
        /// <summary>
        /// The dictionary is shared by reference when one is passed in, so clones share the
        /// cell-to-unit mapping. The array values are copied.
        /// </summary>
        public HeurekaRaster(double minX, double minY, double maxX, double maxY,
            double cellSize, int numRows, int numColumns, IDictionary<Tuple<int, int>, Guid> cellTreatmentUnitDictionary = null, double[,] value = null)
        {
            this.MinX = minX;
            this.MinY = minY;
            this.MaxX = maxX;
            this.MaxY = maxY;
            this.CellSize = cellSize;
            this.NumRows = numRows;
            this.NumColumns = numColumns;
            this.CellTreatmentUnitDictionary = cellTreatmentUnitDictionary == null ?
                new ConcurrentDictionary<Tuple<int, int>, Guid>() : cellTreatmentUnitDictionary;

            // Value is indexed [column, row], and cells default to -1.
            this.Value = SetDefaultValue(numRows, numColumns);
            if (value != null)
                Array.Copy(value, this.Value, value.Length);

        }
        private static double[,] SetDefaultValue(int numRows, int numColumns)
        {
            double[,] newValue = new double[numColumns, numRows];
            for (int i = 0; i < numColumns; i++)
            {
                for (int j = 0; j < numRows; j++)
                {
                    newValue[i, j] = -1.0;
                }
            }
            return newValue;
        }
        public double[,] Value { get; set; }
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public double CellSize { get; set; }
        public int NumRows { get; set; }
        public int NumColumns { get; set; }

        public IDictionary<Tuple<int, int>, Guid> CellTreatmentUnitDictionary { get; set; }

        /// <summary>
        /// Floor maps a point to the cell that contains it, a point on a cell's lower edge
        /// belonging to that cell. Example: MinX 0, CellSize 10, X 15 gives 1, and X 10 gives 1. The result
        /// is {x, y}.
        /// </summary>
        public int[] getCellFromCoordinate(double X, double Y)
        {
            return new int[] { (int)Math.Floor((X - MinX) / CellSize), (int)Math.Floor((Y - MinY) / CellSize) };
        }
        /// <summary>
        /// Returns the centre of cell (x, y). Example: MinX 0, CellSize 10, x 2 gives 25.
        /// </summary>
        public double[] getCenterFromCell(int x, int y)
        {
            return new double[] { MinX + (double)x * CellSize + CellSize / 2, MinY + (double)y * CellSize + CellSize / 2 };
        }

        /// <summary>
        /// Gives the four cell corners as x,y pairs in clockwise order starting at the lower-left.
        /// </summary>
        public double[] CellToProj(int x, int y)
        {
            double[] coords = new double[8];
            coords[0] = MinX + (double)x * CellSize;
            coords[1] = MinY + (double)y * CellSize;
            coords[2] = MinX + (double)x * CellSize;
            coords[3] = MinY + (double)y * CellSize + CellSize;

            coords[4] = MinX + (double)x * CellSize + CellSize;
            coords[5] = MinY + (double)y * CellSize + CellSize;

            coords[6] = MinX + (double)x * CellSize + CellSize;
            coords[7] = MinY + (double)y * CellSize;


            return coords;
        }

        /// <summary>
        /// The clone shares CellTreatmentUnitDictionary with the original, while Value is copied.
        /// </summary>
        public HeurekaRaster Clone()
        {
            return new HeurekaRaster(this.MinX, this.MinY, this.MaxX, this.MaxY,
                this.CellSize, this.NumRows, this.NumColumns, this.CellTreatmentUnitDictionary, this.Value);
        }

        /// <summary>
        /// Sets every cell to 0, not to the -1 default.
        /// </summary>
        public void ResetValue()
        {
            Array.Clear(Value, 0, Value.Length);
        }

        /// <summary>
        /// The ring runs through the four corners and back to the first, as a closed LinearRing
        /// requires.
        /// </summary>
        public Polygon CreatePolygonFromCellCenter(Point center)
        {
            return new Polygon(new LinearRing(new[]
            {
                new Coordinate(center.X - 0.5 * CellSize, center.Y - 0.5 * CellSize),
                new Coordinate(center.X - 0.5 * CellSize, center.Y + 0.5 * CellSize),
                new Coordinate(center.X + 0.5 * CellSize, center.Y + 0.5 * CellSize),
                new Coordinate(center.X + 0.5 * CellSize, center.Y -  0.5 * CellSize),
                new Coordinate(center.X - 0.5 * CellSize, center.Y - 0.5 * CellSize)
            }));
        }
    }
}
