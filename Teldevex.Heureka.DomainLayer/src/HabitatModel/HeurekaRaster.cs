/*
 * Holds a grid of double values laid over a rectangular extent, with a map from each cell (column,
 * row) to the treatment unit that owns it. Values start at -1 in cells no unit has set.
 * GetCenterFromCell turns a cell index back into map coordinates for containment tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DotSpatial.Data;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class HeurekaRaster
    {
        public HeurekaRaster() { }

        /// <summary>
        /// Copy a existing raster instance or create your own custom raster with <paramref name="extent"/> and <paramref name="cellSize"/>.
        /// If any change to the value is to be make, see <see cref="Clone"/>.
        /// </summary>
        /// <param name="extent"></param>
        /// <param name="cellSize"></param>
        /// <param name="cellTreatmentUnitDictionary"></param>
        public HeurekaRaster(IExtent extent, double cellSize, IDictionary<Tuple<int, int>, Guid> cellTreatmentUnitDictionary = null, double[,] value = null)
        {
            this.MinX = extent.MinX;
            this.MinY = extent.MinY;
            this.MaxX = extent.MaxX;
            this.MaxY = extent.MaxY;
            this.CellSize = cellSize;
            // The counts round up, so the grid covers the whole extent: a height of 105 with a
            // cell size of 10 gives 11 rows.
            this.NumRows = (int)Math.Ceiling((MaxY - MinY) / CellSize);
            this.NumColumns = (int)Math.Ceiling((MaxX - MinX) / CellSize);
            this.CellTreatmentUnitDictionary = cellTreatmentUnitDictionary ?? new ConcurrentDictionary<Tuple<int, int>, Guid>();

            // Value is indexed [column, row], matching the x, y order used by GetCenterFromCell.
            this.Value = setDefaultValue(NumRows, NumColumns);

            if(value != null)
            {
                // Array.Copy copies the first value.Length elements in row-major order. A source
                // of the same shape copies cell for cell, and a larger one throws
                // ArgumentException.
                Array.Copy(value, Value, value.Length);
            }
        }

        private static double[,] setDefaultValue(int numRows, int numColumns)
        {
            var value = new double[numColumns, numRows];

            for (int x = 0; x < numColumns; x++)
            {
                for (int y = 0; y < numRows; y++)
                {
                    value[x, y] = -1;
                }
            }

            return value;
        }


        public double[,] Value { get; set; }

        public double MinX { get; }
        public double MinY { get; }
        public double MaxX { get; }
        public double MaxY { get; }
        public double CellSize { get; }
        public int NumRows { get; set; }
        public int NumColumns { get; set; }
        public IDictionary<Tuple<int, int>, Guid> CellTreatmentUnitDictionary { get; set; }

        public double[] GetCenterFromCell(int x, int y)
        {
            // Example: MinX 1000, cell size 10 and column 2 give x = 1000 + 20 + 5 = 1025.
            return new[] { MinX + x * CellSize + CellSize / 2, MinY + y * CellSize + CellSize / 2 };
        }

        /// <summary>
        /// Creates a shallow cloned instance of HeurekaRaster
        /// </summary>
        /// <returns></returns>
        public HeurekaRaster Clone()
        {
            // The clone shares the Value array and the cell dictionary with this instance;
            // ResetValue on either one gives only that instance a fresh array.
            return (HeurekaRaster)this.MemberwiseClone();
        }

        public void ResetValue()
        {
            this.Value = setDefaultValue(NumRows, NumColumns);
        }
    }
}
