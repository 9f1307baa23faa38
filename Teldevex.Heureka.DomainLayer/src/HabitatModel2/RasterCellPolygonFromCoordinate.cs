/*
 * Overlays features on a DotSpatial IRaster. An extension method turns a (row, col) cell into its
 * rectangle, and RasterClipper uses it to read the values under a feature, scale them by covered
 * area, or write a feature attribute into cells. Unlike HeurekaRasterHandler, rows here count
 * downward from the extent's top edge, Value is indexed [row, col], and dictionary keys are (row,
 * col) tuples. Each query scans only the rows and columns that the feature's envelope reaches.
 */
using DotSpatial.Data;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2
{
    public static class RasterCellPolygonFromCoordinate
    {
        /// <summary>
        /// Takes the cell centre from CellToProj and goes half a cell each way, with width and
        /// height kept apart so non-square cells give rectangles. The ring closes on its first
        /// corner.
        /// </summary>
        public static Polygon CreateFromCell(this IRaster raster, int row, int col)
        {
            var cellCentre = raster.CellToProj(row, col);

            return new Polygon(new LinearRing(new[]
                                          {
                                              new Coordinate(cellCentre.X - 0.5 * raster.CellWidth, cellCentre.Y - 0.5 * raster.CellHeight),
                                              new Coordinate(cellCentre.X - 0.5 * raster.CellWidth, cellCentre.Y + 0.5 * raster.CellHeight),
                                              new Coordinate(cellCentre.X + 0.5 * raster.CellWidth, cellCentre.Y + 0.5 * raster.CellHeight),
                                              new Coordinate(cellCentre.X + 0.5 * raster.CellWidth, cellCentre.Y - 0.5 * raster.CellHeight),
                                              new Coordinate(cellCentre.X - 0.5 * raster.CellWidth, cellCentre.Y - 0.5 * raster.CellHeight)
                                          }));
        }
    }
    /// <summary>
    /// Wraps one IRaster. Cell size, extent and row and column counts are read once in the
    /// constructor and used for every index calculation afterwards.
    /// </summary>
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
        /// True only when the feature's centroid falls in a raster cell whose value is zero or
        /// more. A centroid outside the raster gives an empty RcIndex and false.
        /// </summary>
        public bool FeatureBelongToRaster(IFeature feature)
        {
            
            RcIndex cellRef = _sourceRaster.ProjToCell(feature.Centroid().Coordinates.FirstOrDefault());
            if (cellRef.IsEmpty()) return false;
            if( _sourceRaster.Value[cellRef.Row,cellRef.Column] >= 0)
            {
                return true;
            }
            return false;
           
        }

        /// <summary>
        /// Each touched cell's value times the covered share of its area, keyed (row, col). For
        /// example, value 6 with half the cell covered gives 3.
        /// </summary>
        public IDictionary<Tuple<int,int>,double> GetAreaProportionValueDictionary(IFeature feature)
        {
            var firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            var lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);

            var firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
            var lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

            var returnDictionary = new Dictionary<Tuple<int, int>, double>();
            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    var cell = _sourceRaster.CreateFromCell(row, col);

                    if (feature.Intersects(cell))
                    {
                        var porportion = feature.Intersection(cell).Area() / cell.Area;

                        var value = _sourceRaster.Value[row, col] * porportion;

                        returnDictionary.Add(new Tuple<int, int>(row, col), value);
                    }
                }
            }
            return returnDictionary;
        }

        /// <summary>
        /// Every cell in the envelope's range gets an entry: the covered area share for a positive,
        /// touched cell, and 1.0 for any other cell.
        /// </summary>
        public IDictionary<Tuple<int,int>,double> GetIntersectingCellsAreaDictionary(IFeature feature)
        {
            double totArea = 0.0;
            var firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            var lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);

            var firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
            var lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

            var returnDictionary = new Dictionary<Tuple<int, int>, double>();
            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {

                    var cell = _sourceRaster.CreateFromCell(row, col); 

                    double porportion;

                    if(_sourceRaster.Value[row, col] > 0 && feature.Intersects(cell))
                    {
                        var intersectArea = feature.Intersection(cell).Area();
                        porportion = intersectArea / cell.Area;

                        totArea += intersectArea;
                        returnDictionary.Add(new Tuple<int, int>(row, col), porportion);
                    }
                    else
                    {
                        returnDictionary.Add(new Tuple<int, int>(row, col), 1.0);
                        totArea += cell.Area; 
                    }

                }
            }
            return returnDictionary;
        }

        /// <summary>
        /// Current values of the cells whose centre lies in the feature, keyed (row, col).
        /// </summary>
        public IDictionary<Tuple<int,int>,double> GetIntersectingCenterCellsValueDictionary(IFeature feature)
        {
            var firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            var lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);

            var firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
            var lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

            var returnDictionary = new Dictionary<Tuple<int, int>, double>();
            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    var cell = _sourceRaster.CreateFromCell(row, col);

                    if (feature.Contains(cell.Centroid))
                    {
                        returnDictionary.Add(new Tuple<int, int>(row, col), _sourceRaster.Value[row, col]);
                    }
                }
            }
            return returnDictionary;
        }

        /// <summary>
        /// Writes the feature's columnName attribute, which must be a boxed double, into every cell
        /// whose centre lies in the feature, changing the IRaster given to the constructor. Nothing
        /// records which feature set a cell, so a later feature overwrites an earlier one.
        /// </summary>
        public void SetIntersectingCenterCellsValue(IFeature feature, string columnName)
        {
            var firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            var lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);

            var firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
            var lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

            for (int row = firstRow; row < lastRow; row++)
            {
                for (int col = firstCol; col < lastCol; col++)
                {
                    var cell = _sourceRaster.CreateFromCell(row, col);

                    if (feature.Contains(cell.Centroid))
                    {
                        _sourceRaster.Value[row, col] = (double)feature.DataRow[columnName];
                    }    
                }
            }
        }

        /// <summary>
        /// Adds only the values above raster.NoDataValue, over rows firstRow up to lastRow and
        /// columns firstCol up to lastCol, with both stops exclusive.
        /// </summary>
        private double getRasterSum(IRaster raster, int firstRow, int lastRow, int firstCol, int lastCol)
        {
            double sum = 0.0;
            for (int iy = firstRow; iy < lastRow; iy++)
            {
                for (int ix = firstCol; ix < lastCol; ix++)
                {
                    if (raster.Value[iy, ix] > raster.NoDataValue)
                    {
                        sum += raster.Value[iy, ix];
                    }
                }
            }
            return sum;
        }

        /// <summary>
        /// Passes StartRow, EndRow, StartColumn and EndColumn unchanged as the bounds of the
        /// overload above.
        /// </summary>
        private double getRasterSum(IRaster raster)
        {
            var firstRow = raster.StartRow;
            var lastRow = raster.EndRow;

            var firstCol = raster.StartColumn;
            var lastCol = raster.EndColumn;

            return getRasterSum(raster, firstRow, lastRow, firstCol, lastCol);
        }


        /// <summary>
        /// Rows count down from the extent's MaxY, so the envelope's top edge gives the first row,
        /// and Math.Max keeps it at 0 or more. With MaxY 1000, cell height 10 and an envelope from
        /// y 942 to 975, this gives (int)2.5 = 2. getLastRowIndex gives Ceiling(5.8) = 6, so rows 2
        /// to 5 are scanned.
        /// </summary>
        private int getFirstRowIndex(Envelope polygonExtent)
        {
           return Math.Max(0, (int)((_sourceRasterExtent.MaxY - polygonExtent.MaxY) / _cellHeight));
        }

        private int getLastRowIndex(Envelope polygonExtent)
        {
            // The bottom edge gives the stop row. It is clamped to _nbRows, so the last raster
            // row is still visited by the exclusive loops.
            var lastRow = (int)Math.Ceiling((_sourceRasterExtent.MaxY - polygonExtent.MinY) / _cellHeight);
            if (lastRow > _nbRows)
            {
                lastRow = _nbRows;
            }
            return lastRow;
        }

        /// <summary>
        /// Columns count rightward from the extent's MinX. Truncation gives the column holding the
        /// envelope's left edge, kept at 0 or more.
        /// </summary>
        private int getFirstColIndex(Envelope polygonExtent)
        {
            return Math.Max(0, (int)((polygonExtent.MinX - _sourceRasterExtent.MinX) / _cellWidth));
        }

        /// <summary>
        /// Ceiling counts a partly covered right-hand column, and the exclusive stop is clamped to
        /// _nbColumns.
        /// </summary>
        private int getLastColIndex(Envelope polygonExtent)
        {
            var lastCol = (int)Math.Ceiling((polygonExtent.MaxX - _sourceRasterExtent.MinX) / _cellWidth);
            if (lastCol > _nbColumns)
            {
                lastCol = _nbColumns;
            }
            return lastCol;
        }
    }
}
