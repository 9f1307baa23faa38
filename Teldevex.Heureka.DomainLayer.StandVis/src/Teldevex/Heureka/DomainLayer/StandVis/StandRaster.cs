/*
 * Divides the bounding box of a stand polygon into a grid of square cells, creating every cell up
 * front with its center coordinates. Cells are then looked up by row and column, by a single
 * row-major index, or by a point. Centers are measured from the grid's own corner at (0,0), with X
 * across columns and Y along rows. An optional progress reporter counts creation row by row.
 */
using System;
using System.Drawing;
using DotSpatial.Data;
using Teldevex.Heureka.BaseLayer.UICommands;


namespace Teldevex.Heureka.DomainLayer.StandVis

{
    /// <summary>
    /// Raster of cells covering the extent of a stand polygon
    /// </summary>
    public class StandRaster
    {
        private int _cellSize;
        private Cell[,] _raster;
        private int _ncols;
        private int _nrows;

        /// <summary>
        /// Creates a raster for polygon poly
        /// </summary>
        /// <param name="poly"></param>
        /// <param name="cellSize">cell size of the raster</param>
        public StandRaster(IFeature poly,int cellSize, IProgressReporter progressReporter)
        {
            _cellSize = cellSize;
            // Ceiling makes the grid cover the whole envelope: a 25 wide envelope with cellSize 10
            // gives 3 columns, the last reaching past the edge.
            _ncols = (int)Math.Ceiling( poly.Geometry.EnvelopeInternal.Width / cellSize);
            _nrows = (int)Math.Ceiling(poly.Geometry.EnvelopeInternal.Height / cellSize);
            _raster = new Cell[_nrows, _ncols];
            try
            {
                if (progressReporter!=null)
                {
                    progressReporter.Start(_nrows);
                    progressReporter.Message("Creating cells...");
                }
                for (int i = 0; i < _nrows; ++i)
                {
                    for (int j = 0; j < _ncols; ++j)
                    {
                        _raster[i, j] = new Cell(i, j, _cellSize);
                        // Centers sit half a cell in from each cell's corner, so column 2 with
                        // cellSize 10 gives X = 25; dividing by 2f keeps odd sizes exact (5 gives
                        // 2.5).
                        _raster[i, j].X = (_cellSize * j) + (_cellSize/2f);
                        _raster[i, j].Y = (_cellSize * i) + (_cellSize/2f);
                    }
                    if (progressReporter!=null)
                    {
                        progressReporter.IncreaseProgress();
                    }
                }
            }
            finally
            {
                // Runs in finally, so the reporter is stopped even if cell creation throws.
                if (progressReporter != null)
                {
                    progressReporter.Stop();
                    progressReporter.Message("Raster created");
                }
            }
        }

        public int CellSize
        {
            get
            {
                return _cellSize;
            }
        }

        public int Columns
        {
            get
            {
                return _ncols;
            }
        }

        public int Rows
        {
            get
            {
                return _nrows;
            }
        }

        /// <summary>
        /// Returns the cell at the given row and column
        /// </summary>
        /// <param name="r">row</param>
        /// <param name="c">column</param>
        /// <returns></returns>
        public Cell this[int r, int c]
        {
            get
            {
                return _raster[r, c];
            }
        }
        public Cell this[int n]
        {
            get
            {
                // Row-major lookup: with 3 columns, n = 7 gives row 2, column 1.
                return _raster[n / Columns, n % Columns];
            }
        }

        /// <summary>
        /// Finds the cell containg this point
        /// </summary>
        /// <param name="point">The point</param>
        /// <returns>The cell at point</returns>
        public Cell GetCell(PointF point)
        {
            // Subtracting 0.001 before truncating puts a point on a boundary into the lower cell:
            // with cellSize 10, X = 30 gives 29.999, then 29, then column 2, the same column as X
            // = 25.
            int x = Convert.ToInt32(Math.Truncate(point.X - 0.001));
            x = x / _cellSize;
            int y = Convert.ToInt32(Math.Truncate(point.Y - 0.001));
            y = y/ _cellSize;
            return this[y,x];
        }

        public void Draw(Graphics g)
        {
        }

    }
}
