/*
 * Matches map polygons against a habitat raster by cell row and column. The constructor caches the
 * raster's cell size, extent and dimensions. Each public method turns a feature's bounding
 * envelope into a row and column range through the private index helpers, builds a polygon for
 * each cell in that range and tests it against the feature's geometry. Results come back as
 * dictionaries keyed by a (row, column) tuple, except SetIntersectingCenterCellsValue, which
 * writes feature attribute values into the shared raster's cells.
 */
using NetTopologySuite.Geometries;
using DotSpatial.Data;
using System;
using Teldevex.Heureka.BaseLayer;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class RasterClipper
    {
        /// <summary>
        /// Cell size, extent and dimensions are read once in the constructor, so the index helpers
        /// assume the raster's layout does not change afterwards.
        /// </summary>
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
        /// Only the feature's centroid is checked: its first coordinate is projected to a cell, a
        /// position off the grid gives an empty index and false, and otherwise the cell must hold a
        /// value of zero or more.
        /// </summary>
        public bool FeatureBelongToRaster(IFeature feature)
        {

            RcIndex ind = _sourceRaster.ProjToCell(feature.Geometry.Centroid.Coordinates.FirstOrDefault());
            if (ind.IsEmpty()) return false;
            return _sourceRaster.Value[ind.Row, ind.Column] >= 0;

        }

        /// <summary>
        /// Maps each cell the feature intersects to the cell value scaled by the covered share of
        /// that cell; for example, a cell of area 100 overlapped by 25 with value 8 gives 0.25 * 8
        /// = 2.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetAreaProportionValueDictionary(IFeature feature)
        {
            Envelope polygonExtent = feature.Geometry.EnvelopeInternal;
            int firstRow = getFirstRowIndex(polygonExtent);
            int lastRow = getLastRowIndex(polygonExtent);
            int firstCol = getFirstColIndex(polygonExtent);
            int lastCol = getLastColIndex(polygonExtent);

            
            Dictionary<Tuple<int, int>, double> areaProportionValueDictionary = new Dictionary<Tuple<int, int>, double>();
            
            // The end row and end column from the helpers are exclusive bounds of these loops.
            for (int row = firstRow; row < lastRow; row++)
            {

                for (int col = firstCol; col < lastCol; col++)
                {
                    Polygon cell = RasterCellPolygonFromCoordinate.CreateFromCell(_sourceRaster, row, col);

                    if (feature.Geometry.Intersects(cell))
                    {
                        // Intersection is taken on the feature and returns a feature whose
                        // geometry holds the overlapping part.
                        double proportion = feature.Intersection(cell).Geometry.Area / cell.Area;
                        double areaAndValue = _sourceRaster.Value[row, col] * proportion;
                        areaProportionValueDictionary.Add(new Tuple<int, int>(row, col), areaAndValue);
                    }
                }
            }
            return areaProportionValueDictionary;
        }

        /// <summary>
        /// Gives every cell in the feature's index range an entry; for a cell whose value is above
        /// zero and which the feature intersects, the entry is the overlapped area divided by the
        /// cell area.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetIntersectingCellsAreaDictionary(IFeature feature)
        {

            double rasterArea = 0;
            
            Envelope polygonExtent = feature.Geometry.EnvelopeInternal;
            int firstRow = getFirstRowIndex(polygonExtent);
            int lastRow = getLastRowIndex(polygonExtent);
            int firstCol = getFirstColIndex(polygonExtent);
            int lastCol = getLastColIndex(polygonExtent);

            Dictionary<Tuple<int, int>, double> areaDictionary = new Dictionary<Tuple<int, int>, double>();

            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    Polygon cell = RasterCellPolygonFromCoordinate.CreateFromCell(_sourceRaster, row, col);

                    if (_sourceRaster.Value[row, col] > 0 && feature.Geometry.Intersects(cell))
                    {

                        double areaOfInterest = feature.Intersection(cell).Geometry.Area;
                        double proportion = areaOfInterest / cell.Area;
                        rasterArea += areaOfInterest;

                        areaDictionary.Add(new Tuple<int, int>(row, col), proportion);
                    }
                    else
                    {
                        areaDictionary.Add(new Tuple<int, int>(row, col), 1);
                        rasterArea += cell.Area;
                    }
                }
            }

            return areaDictionary;
        }

        /// <summary>
        /// Cells are picked by whether the feature contains the cell's centroid rather than by any
        /// overlap, so among features that do not overlap each other, each cell is taken by at most
        /// one; the raw cell value is stored.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetIntersectingCenterCellsValueDictionary(IFeature feature)
        {

            Envelope polygonExtent = feature.Geometry.EnvelopeInternal;
            int firstRow = getFirstRowIndex(polygonExtent);
            int lastRow = getLastRowIndex(polygonExtent);
            int firstCol = getFirstColIndex(polygonExtent);
            int lastCol = getLastColIndex(polygonExtent);

            Dictionary<Tuple<int, int>, double> dictionary = new Dictionary<Tuple<int, int>, double>();

            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    Polygon cell = RasterCellPolygonFromCoordinate.CreateFromCell(_sourceRaster, row, col);

                    if (feature.Geometry.Contains(cell.Centroid))
                    {
                        dictionary.Add(new Tuple<int, int>(row, col), _sourceRaster.Value[row, col]);
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Uses the same centroid rule to overwrite raster cells with the feature's value in the
        /// named attribute column; the unboxing cast needs that column to hold a double, and any
        /// other type, including DBNull, throws InvalidCastException.
        /// </summary>
        public void SetIntersectingCenterCellsValue(IFeature feature, string columnName)
        {

            Envelope polygonExtent = feature.Geometry.EnvelopeInternal;
            int firstRow = getFirstRowIndex(polygonExtent);
            int lastRow = getLastRowIndex(polygonExtent);
            int firstCol = getFirstColIndex(polygonExtent);
            int lastCol = getLastColIndex(polygonExtent);

            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    Polygon cell = RasterCellPolygonFromCoordinate.CreateFromCell(_sourceRaster, row, col);

                    if (feature.Geometry.Contains(cell.Centroid))
                    {
                        _sourceRaster.Value[row, col] = (double)feature.DataRow[columnName];
                    }
                }
            }
        }


        private double getRasterSum(IRaster raster, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            double result = 0;
            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    if (raster.Value[row, col] > raster.NoDataValue)
                    {
                        result += raster.Value[row, col];
                    }
                }
            }

            return result;
        }

        private double getRasterSum(IRaster raster)
        {
            int firstRow = raster.StartRow;
            int lastRow = raster.EndRow;
            int firstCol = raster.StartColumn;
            int lastCol = raster.EndColumn;

            return getRasterSum(raster, firstRow, lastRow, firstCol, lastCol);
        }

        /// <summary>
        /// Rows count down from the raster's top edge, so the first row comes from the envelope's
        /// top: with raster MaxY 1000, envelope MaxY 975 and cell height 10, (1000 - 975) / 10 =
        /// 2.5 truncates to row 2.
        /// </summary>
        private int getFirstRowIndex(Envelope polygonExtent)
        {
            int rowIndex = Math.Max(0, (int)((_sourceRasterExtent.MaxY - polygonExtent.MaxY) / _cellHeight));

            return rowIndex;
        }

        private int getLastRowIndex(Envelope polygonExtent)
        {
            // The envelope's bottom gives the exclusive end row, rounded up so a partly covered
            // row is included: envelope MinY 942 gives ceiling(58 / 10) = 6.
            int rowIndex = (int)Math.Ceiling((_sourceRasterExtent.MaxY - polygonExtent.MinY) / _cellHeight);

            if (rowIndex > _nbRows)
            {
                rowIndex = _nbRows;
            }

            return rowIndex;
        }

        private int getFirstColIndex(Envelope polygonExtent)
        {

            // Columns count right from the raster's left edge: raster MinX 0, envelope MinX 23 and
            // cell width 10 give 2.3, which truncates to column 2.
            int colIndex = Math.Max(0, (int)((polygonExtent.MinX - _sourceRasterExtent.MinX) / _cellWidth));

            return colIndex;
        }

        private int getLastColIndex(Envelope polygonExtent)
        {
            // This is rounded up like the end row: envelope MaxX 47 gives ceiling(4.7) = 5, which
            // is then capped at the number of columns.
            int colIndex = (int)Math.Ceiling((polygonExtent.MaxX - _sourceRasterExtent.MinX) / _cellWidth);

            if (colIndex > _nbColumns)
            {
                colIndex = _nbColumns;
            }

            return colIndex;
        }
    }
}
