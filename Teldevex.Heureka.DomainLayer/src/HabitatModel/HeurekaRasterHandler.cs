/*
 * Fills a HeurekaRaster from polygon features, lowers values near polygon edges, and writes the
 * grid out as a feature set file. A cell belongs to a feature when the cell's centre lies inside
 * the feature's geometry, and only cells within the feature's envelope are tested.
 * SetIntersectingCenterCellsValueFromDictionary relies on the cell owners recorded by
 * SetIntersectingCenterCellsValue or supplied with the raster. noDataCloseBy treats the -1 left in
 * unset cells as missing data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotSpatial.Analysis;
using DotSpatial.Data;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.DomainLayer.HabitatModel.Models;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class HeurekaRasterHandler
    {
        private HeurekaRaster _raster;
        /// <summary>
        /// The constructor always replaces this initial value; the same name is read from the input
        /// features and written as a column on save.
        /// </summary>
        private string _treatmentUnitGuidColumnName = "TuGuid";
        private string _habScoreColumnName = "HabScore";

        public HeurekaRasterHandler(HeurekaRaster raster, string treatmentUnitGuidColumnName)
        {
            _raster = raster;
            _treatmentUnitGuidColumnName = treatmentUnitGuidColumnName;
        }

        /// <summary>
        /// Each feature is tested over the cells its envelope spans. A centre already claimed by
        /// another feature throws, so input polygons must not overlap.
        /// </summary>
        public void SetIntersectingCenterCellsValue(IFeature feature, string columnName)
        {
            int iRowStart = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            int iRowEnd = getLastRowIndex(feature.Geometry.EnvelopeInternal);
            int iColStart = getFirstColIndex(feature.Geometry.EnvelopeInternal);
            int iColEnd = getLastColIndex(feature.Geometry.EnvelopeInternal);

            for (int iRow = iRowStart; iRow <= iRowEnd; iRow++)
            {
                for (int iCol = iColStart; iCol <= iColEnd; iCol++)
                {
                    var testPoint = _raster.GetCenterFromCell(iCol, iRow);
                    var point = new Point(testPoint[0], testPoint[1]);

                    if (feature.Geometry.Contains(point))
                    {
                        var cell = new Tuple<int, int>(iCol, iRow);

                        if (_raster.CellTreatmentUnitDictionary.ContainsKey(cell))
                        {
                            throw new Exception($"Map contains overlapping geometries. The overlap was found at the coordinates {testPoint[0]}, {testPoint[1]}.");
                        }

                        // The column value is unboxed straight to double, so the attribute must
                        // hold a double, and the treatment unit column must hold a Guid string.
                        _raster.Value[iCol, iRow] = (double)feature.DataRow[columnName];
                        _raster.CellTreatmentUnitDictionary.Add(new Tuple<int, int>(iCol, iRow), new Guid(feature.DataRow[_treatmentUnitGuidColumnName].ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites every owned cell with its unit's value. A unit missing from tUnitValues
        /// throws KeyNotFoundException, and cells with no owner keep their value.
        /// </summary>
        public void SetIntersectingCenterCellsValueFromDictionary(IDictionary<Guid, double> tUnitValues)
        {
            foreach (var pair in _raster.CellTreatmentUnitDictionary)
            {
                var key = pair.Key;
                _raster.Value[key.Item1, key.Item2] = tUnitValues[pair.Value];
            }
        }

        public void SaveRasterFeatureSet(string fileName)
        {
            var fs1 = new FeatureSet();
            // The output projection is fixed, whatever the projection of the input features.
            fs1.Projection = KnownCoordinateSystems.Projected.NationalGridsSweden.RT9025gonV;

            // Create columns (or attribute fields) for the FeatureSet.
            var habScoreColumn = new DataColumn(_habScoreColumnName, typeof(double));
            var treatmentUnitGuidColumn = new DataColumn(_treatmentUnitGuidColumnName, typeof(string));
            
            fs1.DataTable.Columns.Add(treatmentUnitGuidColumn);
            fs1.DataTable.Columns.Add(habScoreColumn);


            var firstRow = 0;
            var lastRow = _raster.NumRows;
            var firstCol = 0;
            var lastCol = _raster.NumColumns;

            for (var currRow = firstRow; currRow < lastRow; currRow++)
            {
                for (var currCol = firstCol; currCol < lastCol; currCol++)
                {
                    // One square feature is written per cell, including unset cells that still
                    // hold -1.
                    var polygon = createFromCell(_raster, currRow, currCol);

                    fs1.Features.Add(new Feature(polygon));
                    var lastFeature = fs1.Features.LastOrDefault();
                    lastFeature.DataRow[_habScoreColumnName] = _raster.Value[currCol, currRow];
                    // Each output cell gets its owning treatment unit from
                    // CellTreatmentUnitDictionary, or an empty Guid when no unit owns it.
                    Guid owner;
                    lastFeature.DataRow[_treatmentUnitGuidColumnName] = _raster.CellTreatmentUnitDictionary.TryGetValue(new Tuple<int, int>(currCol, currRow), out owner) ? owner.ToString() : Guid.Empty.ToString();
                }
            }
            // The second argument allows an existing file to be overwritten.
            fs1.SaveAs(fileName, true);
        }

        /// <summary>
        /// The square spans half a cell each way from the centre, and the ring ends on its first
        /// coordinate, as a closed LinearRing requires.
        /// </summary>
        private static Polygon createFromCell(HeurekaRaster raster, int row, int col)
        {
            var point = raster.GetCenterFromCell(col, row);

            return new Polygon(new LinearRing(new[]{
                    new Coordinate(point[0] - 0.5 * raster.CellSize, point[1] - 0.5 * raster.CellSize),
                    new Coordinate(point[0] - 0.5 * raster.CellSize, point[1] + 0.5 * raster.CellSize),
                    new Coordinate(point[0] + 0.5 * raster.CellSize, point[1] + 0.5 * raster.CellSize),
                    new Coordinate(point[0] + 0.5 * raster.CellSize, point[1] - 0.5 * raster.CellSize),
                    new Coordinate(point[0] - 0.5 * raster.CellSize, point[1] - 0.5 * raster.CellSize)
                }));
        }


        private int getFirstRowIndex(Envelope polygonExtent)
        {
            // Truncates to the cell holding MinY: a raster MinY of 0, a cell size of 10 and a
            // polygon MinY of 25 give row 2. There is no clamp at zero, so polygons are expected
            // to start inside the raster.
            return (int)((polygonExtent.MinY - _raster.MinY) / _raster.CellSize);
        }

        private int getLastRowIndex(Envelope polygonExtent)
        {
            // Rounds up, then steps back one: MaxY 37 gives ceil(3.7) - 1 = 3, and MaxY 40 also
            // gives 3, so an edge on a cell line adds no extra row. The result is clamped to the
            // last row.
            var lastRow = (int)Math.Ceiling((polygonExtent.MaxY - _raster.MinY) / _raster.CellSize) - 1;
            if (lastRow > (_raster.NumRows - 1))
            {
                lastRow = (_raster.NumRows - 1);
            }
            return lastRow;
        }

        private int getFirstColIndex(Envelope polygonExtent)
        {
            // Uses the same truncation as the first row, applied to x.
            return (int)((polygonExtent.MinX - _raster.MinX) / _raster.CellSize);
        }

        private int getLastColIndex(Envelope polygonExtent)
        {
            // Uses the same round-up, step-back and clamp as the last row, applied to columns.
            var lastCol = (int)Math.Ceiling((polygonExtent.MaxX - _raster.MinX) / _raster.CellSize) - 1;
            if (lastCol > (_raster.NumColumns - 1))
            {
                lastCol = (_raster.NumColumns - 1);
            }
            return lastCol;
        }

        /// <summary>
        /// Sets the reduction factors
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="reductionFactor"></param>
        /// <param name="affectingFeatures"></param>
        internal void SetReductionFactorInteriorEdge(IFeature feature, ReductionFactorInteriorEdge reductionFactor, IFeatureSet affectingFeatures)
        {
            try
            {
                int iRowStart = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
                int iRowEnd = getLastRowIndex(feature.Geometry.EnvelopeInternal);
                int iColStart = getFirstColIndex(feature.Geometry.EnvelopeInternal);
                int iColEnd = getLastColIndex(feature.Geometry.EnvelopeInternal);

                // A negative buffer shrinks the unit's geometry by Distance. Cells whose centres
                // lie inside the unit but outside that inner buffer form the edge band checked
                // below.
                var tuFeatureSet = new FeatureSet();
                tuFeatureSet.AddFeature(feature.Geometry);
                var innerBuffer = new FeatureSet();
                DotSpatial.Analysis.Buffer.AddBuffer(tuFeatureSet, (double)-reductionFactor.Distance, innerBuffer, null);

                for (int iRow = iRowStart; iRow <= iRowEnd; iRow++)
                {
                    for (int iCol = iColStart; iCol <= iColEnd; iCol++)
                    {
                        var location = _raster.GetCenterFromCell(iCol, iRow);
                        var vector = new Coordinate(location[0], location[1]);
                        var point = new Point(vector);

                        if (feature.Geometry.Contains(point))
                        {
                            // When the buffer has several parts, the check runs once per part, so
                            // a centre inside one part but outside another is still tested.
                            foreach (var buffer in innerBuffer.Features)
                            {
                                // If the point is not within the buffer.
                                if (!buffer.Geometry.Contains(point))
                                {
                                    // Check if the point is within the distance to any object in the affectingFeatureSet.
                                    var isWihinDistance = false;
                                    foreach (var affectingFeature in affectingFeatures.Features)
                                    {
                                        // The first affecting feature closer than Distance sets
                                        // the cell to Factor, which replaces the cell's value
                                        // rather than scaling it.
                                        if (affectingFeature.Geometry.Distance(point) < reductionFactor.Distance)
                                        {
                                            _raster.Value[iCol, iRow] = reductionFactor.Factor;
                                            isWihinDistance = true;
                                            break;
                                        }
                                    }

                                    // When no affecting feature is near and missing data counts as
                                    // open land, an unset or off-raster cell close by also applies
                                    // the factor.
                                    if(!isWihinDistance &&
                                       reductionFactor.HandleMissingDataAsOpenLand)
                                    {
                                        if(noDataCloseBy(reductionFactor.Distance, iCol, iRow))
                                        {
                                            _raster.Value[iCol, iRow] = reductionFactor.Factor;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Searches a square of n cells on each side of (ix, iy), with n = round(distance / cell
        /// size); a distance of 30 with a cell size of 10 gives n = 3. Any cell in the square that
        /// lies off the raster returns true at once.
        /// </summary>
        private bool noDataCloseBy(int distance, int ix, int iy)
        {
            var d = distance;
            var c = _raster.CellSize;
            var n = (int)Math.Round((double)d / c);

            for (var x = ix - n; x <= ix + n; x++) 
                for (var y = iy - n; y <= iy + n; y++)
                { 
                    if(x < 0 || y < 0 || x > _raster.NumColumns - 1 || y > _raster.NumRows - 1)
                    {
                        //A close coordinate is outside the raster, this should be considered a open field
                        return true;
                    }
                    else if(_raster.Value[x, y] < 0)
                    {
                        // A negative value marks a cell that no feature has set. It counts only if
                        // its offset from (ix, iy), measured in cells and scaled by the cell size, is within d.
                        var dx = ix - x;
                        var dy = iy - y;
                        if (Math.Sqrt(dx*dx + dy*dy) * c <= d)
                            return true;
                    }
                }
           return false;
        }
    }
}
