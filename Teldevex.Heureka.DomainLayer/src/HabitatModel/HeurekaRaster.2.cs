/*
 * Holds a grid of doubles over a rectangular extent, where cell (x, y) covers the square starting
 * at MinX + x * CellSize, MinY + y * CellSize. It also keeps an optional map from cells to
 * treatment unit guids. Unset cells hold -1, and ResetValue restores that state.
 */
using DotSpatial.Data;
using DotSpatial.NTSExtension;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class HeurekaRaster
    {
        public HeurekaRaster() { }

        //x : {0, 1, ..., NumColumns -1}
        //y : {0, 1, ..., NumRows -1}
        //CellTreatmentUnitDictionary : <Tuple<cell_x, cell_y>, TreatmentUnitGuid>
        public HeurekaRaster(IExtent extent, double cellSize, IDictionary<Tuple<int,int>, Guid> cellTreatmentUnitDictionary = null, double[,] value = null)
        {
            this.MinX = extent.MinX;
            this.MinY = extent.MinY;
            this.MaxX = extent.MaxX;
            this.MaxY = extent.MaxY;
            this.CellSize = cellSize;
            // Partial cells count as whole ones: an extent 100 wide and 45 high with CellSize 10
            // gives 10 columns and 5 rows.
            this.NumRows = (int)Math.Ceiling((MaxY - MinY) / CellSize);
            this.NumColumns = (int)Math.Ceiling((MaxX - MinX) / CellSize);
            this.CellTreatmentUnitDictionary = cellTreatmentUnitDictionary ?? new ConcurrentDictionary<Tuple<int, int>, Guid>();
            Value = setDefaultValue(NumRows,NumColumns);
            if (value != null)
            {
                // Array.Copy copies value flat in index order, so it keeps its x, y layout only
                // when its second length equals NumRows. A value longer than Value makes the copy
                // throw.
                Array.Copy(value, Value, value.Length);
            }
        }

        private static double[,] setDefaultValue(int numRows, int numColumns)
        {
            var value = new double[numColumns, numRows];
            for (int i = 0; i < numColumns; i++)
            {
                for (int j = 0; j < numRows; j++)
                {
                    value[i, j] = -1;
                }
            }
            return value;
        }

        public double[,] Value { get; set; } //Value[x,y] x:0, 1, ..., (columns - 1)
        public double MinX { get; }
        public double MinY { get; }
        public double MaxX { get; }
        public double MaxY { get; }
        public double CellSize { get; }
        public int NumRows { get; set; }
        public int NumColumns { get; set; }
        public IDictionary<Tuple<int, int>, Guid> CellTreatmentUnitDictionary { get; set;}


        /// <summary>
        /// Returns the world coordinates {x, y} of the cell centre. With MinX 0, MinY 0 and
        /// CellSize 10, cell (2, 3) gives (25, 35).
        /// </summary>
        public double[] GetCenterFromCell(int x, int y)
        {
            return new[] { MinX + x * CellSize + CellSize / 2, MinY + y * CellSize + CellSize / 2 };
        }

        public HeurekaRaster Clone()
        {
            // MemberwiseClone is shallow, so the clone shares Value and
            // CellTreatmentUnitDictionary with the original until ResetValue or the Value setter
            // gives it a new array.
            return ((HeurekaRaster)this.MemberwiseClone());
        }

        public void ResetValue()
        {
            Value = setDefaultValue(NumRows, NumColumns);
        }
    }
}
