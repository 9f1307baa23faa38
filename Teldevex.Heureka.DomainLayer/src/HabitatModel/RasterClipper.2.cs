/*
 * Reads and writes an IRaster through polygon features. The constructor caches the raster's cell
 * size, extent and row and column counts, so later changes to them are not seen. Each public
 * method turns a feature's envelope into a row and column window, with rows counted down from the
 * extent's MaxY and exclusive upper bounds. It then builds each cell's polygon with CreateFromCell
 * to test it against the feature, and results are dictionaries keyed by (row, col), with Value
 * indexed [row, col].
 */
namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DotSpatial.Analysis;
    using DotSpatial.Data;
    using NetTopologySuite.Geometries;
    using Teldevex.Heureka.DomainLayer.HabitatModel.Models;

    public class RasterClipper
    {
        private readonly IRaster _sourceRaster;
        private readonly double _cellWidth;
        private readonly double _cellHeight;
        private readonly Extent _sourceRasterExtent;
        private readonly int _nbRows;
        private readonly int _nbColumns;

        public RasterClipper(IRaster sourceRaster)
        {
            _sourceRaster = sourceRaster;
            _cellWidth = _sourceRaster.CellWidth;
            _cellHeight = _sourceRaster.CellHeight;
            _sourceRasterExtent = _sourceRaster.Extent;
            _nbRows = _sourceRaster.NumRows;
            _nbColumns = _sourceRaster.NumColumns;
        }

        /// <summary>
        /// True only when the feature's centroid falls on a raster cell whose value is zero or
        /// more. An empty index from ProjToCell, or a negative cell, gives false.
        /// </summary>
        public bool FeatureBelongToRaster(IFeature feature)
        {
            // For a non-empty geometry the centroid has a single coordinate, which FirstOrDefault
            // takes.
            RcIndex sourceRasterIndex =
                _sourceRaster.ProjToCell(feature.Geometry.Centroid.Coordinates.FirstOrDefault());
            if (sourceRasterIndex.IsEmpty())
        {
                return false;
        }

            if (_sourceRaster.Value[sourceRasterIndex.Row, sourceRasterIndex.Column] >= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only cells the feature intersects get an entry, valued at the cell value times the share
        /// of the cell that the feature covers. Example: value 8 and an overlap of 250 in a cell of
        /// area 625 gives 8 × 0.4 = 3.2.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetAreaProportionValueDictionary(IFeature feature)
        {
            int firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            int lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);
            int firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
            int lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

            Dictionary<Tuple<int, int>, double> cellFeatureIntersectionAreaDictionary =
                new Dictionary<Tuple<int, int>, double>();

            // Here the loops use an exclusive upper bound; the last indexes are clamped to the row
            // and column counts, so the last row and last column are still visited.
            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    Polygon pixel = _sourceRaster.CreateFromCell(row, col);
                    if (feature.Geometry.Intersects(pixel))
                    {
                        // A cell that only touches the feature passes Intersects but has overlap
                        // area 0, so its entry is 0.
                        double intersectingPixelArea = feature.Intersection(pixel).Geometry.Area;
                        double intersectionRatio = intersectingPixelArea / pixel.Area;
                        double cellValue = _sourceRaster.Value[row, col] * intersectionRatio;
                        cellFeatureIntersectionAreaDictionary.Add(new Tuple<int, int>(row, col), cellValue);
                    }
                }
            }

            return cellFeatureIntersectionAreaDictionary;
        }

        /// <summary>
        /// Every cell in the window gets an entry. A cell with a positive value that intersects the
        /// feature gets the covered fraction of its area, for example 0.4 when 250 of 625 is
        /// covered; every other cell, including those with zero or negative values and those
        /// outside the feature, gets 1.0.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetIntersectingCellsAreaDictionary(IFeature feature)
        {
            double sumArea = 0;
            int firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            int lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);
            int firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
            int lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

            Dictionary<Tuple<int, int>, double> cellFeatureIntersectionAreaDictionary =
                new Dictionary<Tuple<int, int>, double>();

            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    Polygon pixel = _sourceRaster.CreateFromCell(row, col);
                    
                    // if value in raster is zero no treatment is applicable
                    if (_sourceRaster.Value[row, col] > 0 && feature.Geometry.Intersects(pixel))
                    {
                        double intersectingPixelArea = feature.Intersection(pixel).Geometry.Area;
                        double intersectionRatio = intersectingPixelArea / pixel.Area;
                        sumArea += intersectingPixelArea;
                        cellFeatureIntersectionAreaDictionary.Add(new Tuple<int, int>(row, col), intersectionRatio);
                    }
                    else
                    {
                        cellFeatureIntersectionAreaDictionary.Add(new Tuple<int, int>(row, col), 1.0);
                        sumArea += pixel.Area;
                    }
                }
            }

            return cellFeatureIntersectionAreaDictionary;
        }

        /// <summary>
        /// Keeps the raw value of each cell whose center lies inside the feature; a center exactly
        /// on the boundary is not contained, so that cell is left out.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetIntersectingCenterCellsValueDictionary(IFeature feature)
        {
            int firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            int lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);
            int firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
            int lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

            Dictionary<Tuple<int, int>, double> cellFeatureIntersectionAreaDictionary =
                new Dictionary<Tuple<int, int>, double>();

            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    Polygon pixel = _sourceRaster.CreateFromCell(row, col);
                    if (feature.Geometry.Contains(pixel.Centroid))
                    {
                        cellFeatureIntersectionAreaDictionary.Add(new Tuple<int, int>(row, col), _sourceRaster.Value[row, col]);
                    }
                }
            }

            return cellFeatureIntersectionAreaDictionary;
        }

        /// <summary>
        /// Writes the feature's column value, which must be a boxed double, into each cell whose
        /// center lies inside it. Ownership isn't tracked here, so a later feature overwrites an
        /// earlier one's cells without error.
        /// </summary>
        public void SetIntersectingCenterCellsValue(IFeature feature, string columnName)
        {
            int firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            int lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);
            int firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
            int lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    Polygon pixel = _sourceRaster.CreateFromCell(row, col);
                    if (feature.Geometry.Contains(pixel.Centroid))
                    {
                        _sourceRaster.Value[row, col] = (double)feature.DataRow[columnName];
                    }
                }
            }
        }

        /// <summary>
        /// Sums the cells in [firstRow, lastRow) × [firstCol, lastCol) whose value is strictly
        /// above NoDataValue; cells equal to it are skipped.
        /// </summary>
        private double getRasterSum(IRaster raster, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            double val = 0;
            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    if (raster.Value[row, col] > raster.NoDataValue)
                    {
                        val += raster.Value[row, col];
                    }
                }
            }

            return val;
        }

        private double getRasterSum(IRaster raster)
        {
            // The raster's own end row and end column are passed on as the exclusive upper bounds
            // of the overload above.
            int firstRow = raster.StartRow;
            int lastRow = raster.EndRow;
            int firstCol = raster.StartColumn;
            int lastCol = raster.EndColumn;

            return getRasterSum(raster, firstRow, lastRow, firstCol, lastCol);
        }

        private int getFirstRowIndex(Envelope polygonExtent)
        {
            // Rows count down from the extent's top edge. Example: MaxY 1000, cell height 25 and
            // envelope MaxY 960 give (int)1.6 = 1; a feature reaching above the raster is clamped
            // to row 0.
            return Math.Max(0, (int)((this._sourceRasterExtent.MaxY - polygonExtent.MaxY) / this._cellHeight));
        }

        /// <summary>
        /// Continuing the example, envelope MinY 890 gives Ceiling(4.4) = 5, so rows 1 to 4 are
        /// visited, covering y from 975 down to 875.
        /// </summary>
        private int getLastRowIndex(Envelope polygonExtent)
        {
            // Unlike the column version, no 1 is subtracted after Ceiling, so the bottom row
            // reached can be one past the polygon; the clamp keeps it within the row count.
            int index = (int)Math.Ceiling((this._sourceRasterExtent.MaxY - polygonExtent.MinY) / this._cellHeight);
            if (index > this._nbRows)
            {
                index = this._nbRows;
            }

            return index;
        }

        private int getFirstColIndex(Envelope polygonExtent)
        {
            // Columns count from the extent's left edge and are clamped at 0 for features that
            // start left of the raster.
            return Math.Max(0, (int)((polygonExtent.MinX - this._sourceRasterExtent.MinX) / this._cellWidth));
        }

        private int getLastColIndex(Envelope polygonExtent)
        {
            // As with rows, Ceiling serves as an exclusive bound: MaxX 110 from MinX 0 with width
            // 25 gives 5, so columns up to 4 are visited.
            int index = (int)Math.Ceiling((polygonExtent.MaxX - this._sourceRasterExtent.MinX) / this._cellWidth);
            if (index > this._nbColumns)
            {
                index = this._nbColumns;
            }

            return index;
        }
    }
}
