namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    using System;
    using System.Drawing;
    using DotSpatial.Data;
    using Teldevex.Heureka.BaseLayer.UICommands;

    public class StandRaster
    {
        private int _cellSize;
        private Cell[,] _raster;

        private int _ncols, _nrows;


        /// <summary>
        /// Stand raster building. Is not used by the StandVis plugin.
        /// </summary>
        /// <param name="poly">Stand polygon</param>
        /// <param name="cellSize">Cellsize of the raster that is to cell the stand.</param>
        /// <param name="progressReporter">Report calculation progress in UI</param>
        public StandRaster(IFeature poly, int cellSize, IProgressReporter progressReporter)
        {
            this._cellSize = cellSize;
            this._ncols = (int)Math.Ceiling(poly.Geometry.EnvelopeInternal.Width / cellSize);
            this._nrows = (int)Math.Ceiling(poly.Geometry.EnvelopeInternal.Height / cellSize);
            this._raster = new Cell[this._nrows, this._ncols];
            try
            {
                if (progressReporter != null)
                {
                    progressReporter.Start(this._nrows);
                    progressReporter.Message("Creating cells...");
                }
                for (int row = 0; row < this._nrows; row++)
                {
                    for (int column = 0; column < this._ncols; column++)
                    {
                        this._raster[row, column] = new Cell(row, column, this._cellSize);
                        this._raster[row, column].X = this._cellSize * column + this._cellSize / 2f;
                        this._raster[row, column].Y = this._cellSize * row + this._cellSize / 2f;
                    }
                    if (progressReporter != null)
                    {
                        progressReporter.IncreaseProgress();
                    }
                }
            }
            finally
            {
                if (progressReporter != null)
                {
                    progressReporter.Stop();
                    progressReporter.Message("Raster created");
                }
            }
        }

        public int CellSize
        {
            get { return this._cellSize; }
        }

        public int Columns
        {
            get { return this._ncols; }
        }

        public int Rows
        {
            get { return this._nrows; }
        }

        /// <summary>
        /// Cell indexer. 
        /// returns Cell by cell coordinates in the raster.
        /// </summary>
        /// <param name="r">Cell index in Y-directin</param>
        /// <param name="c">Cell index in X-directin</param>
        /// <returns>Cell in the raster</returns>
        public Cell this[int r, int c]
        {
            get
            {
                return this._raster[r, c];
            }
        }

        ///<summary>
        ///Cell indexer. 
        ///Returns Cell by index in the raster as if all rows of cells
        ///were concottenated into one list of cells.
        ///</summary>
        ///<param name="n">Index in raster</param>
        ///<returns>Cell</returns>
        public Cell this[int n]
        {
            get
            {
                return this[n / this.Columns, n % this.Columns];
            }
        }

        /// <summary>
        /// Cell raster coordinates of a cell by world coordinates
        /// </summary>
        /// <param name="point">Point to find cell in</param>
        /// <returns>Cell for point</returns>
        public Cell GetCell(PointF point)
        {
            // Set point with tolerance to fit cell coordinates if point is at cell border.
            int cellx = System.Convert.ToInt32(Math.Truncate(point.X - 0.001)) / this._cellSize;
            int celly = System.Convert.ToInt32(Math.Truncate(point.Y - 0.001)) / this._cellSize;
            return this[celly, cellx];
        }

        public void Draw(Graphics g)
        {
        }
    }
}
