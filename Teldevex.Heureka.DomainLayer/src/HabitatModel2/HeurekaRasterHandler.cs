/*
 * Maps vector features onto a HeurekaRaster grid and back. Each cell is chosen by testing its
 * centre or its square against a feature, and only the rows and columns that the feature's
 * envelope covers are scanned. Rows here count upward from Raster.MinY, Raster.Value is indexed
 * [col, row], and every dictionary key is a (col, row) tuple. SetIntersectingCenterCellsValue
 * fills Raster.CellTreatmentUnitDictionary, which the two FromDictionary methods read, so it must
 * run first for them to see any cells. Other methods read the cell values under a feature, scale
 * them by covered area, lower edge cells by a reduction factor, or write the grid out as a polygon
 * shapefile.
 */
using DotSpatial.Analysis;
using DotSpatial.Data;
using DotSpatial.NTSExtension;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.HabitatModel.Models;
using Teldevex.Heureka.DomainLayer.HabitatModel2.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2
{
    /// <summary>
    /// Most methods read or write Raster in place, so calls made through one handler see each
    /// other's changes.
    /// </summary>
    public class HeurekaRasterHandler
    {
        public HeurekaRasterHandler(HeurekaRaster raster)
        {
            Raster = raster;
        }

        public HeurekaRaster Raster { get; set; }


        /// <summary>
        /// Gives each cell whose centre lies inside the feature that feature's columnName
        /// attribute, and records the cell's treatment unit from the TreatmentUnitGuid column. The
        /// attribute must hold a boxed double for the cast to succeed. Dictionary.Add throws
        /// ArgumentException when a cell is already recorded. A repeat call, or a feature whose
        /// centre cells overlap an earlier one, therefore stops part-way with some cells already
        /// written.
        /// </summary>
        public void SetIntersectingCenterCellsValue(IFeature feature, string columnName)
        {
            try
            {
                // Example with Raster.MinY 0 and CellSize 10: an envelope from y 25 to y 47 gives
                // firstRow 2 and lastRow 5, so rows 2, 3 and 4 are tested. Columns work the same
                // way from Raster.MinX.
                var firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
                var lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);

                var firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
                var lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

                // Both loop bounds are exclusive; the last index is clamped to NumRows (NumColumns).
                for (int row = firstRow; row < lastRow; row++)
                {
                    for (int col = firstCol; col < lastCol; col++)
                    {
                        var center = Raster.getCenterFromCell(col, row);
                        var cellCentroid = new Point(new Coordinate(center[0], center[1]));

                        if (feature.Contains(cellCentroid))
                        {
                            Raster.Value[col, row] = (double)feature.DataRow[columnName];
                            Raster.CellTreatmentUnitDictionary.Add(new Tuple<int, int>(col, row), (Guid)feature.DataRow["TreatmentUnitGuid"]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // throw; rethrows with the original stack trace, so this try block does not change
                // which exceptions reach the caller.
                throw;
            }
        }

        /// <summary>
        /// Overwrites each cell recorded in CellTreatmentUnitDictionary with the value given for
        /// its treatment unit, and cells never recorded keep their value. Every recorded Guid must
        /// be a key of tUnitValues, otherwise the indexer throws KeyNotFoundException after earlier
        /// cells have already changed.
        /// </summary>
        public void SetIntersectingCenterCellsValueFromDictionary(IDictionary<Guid, double> tUnitValues)
        {
            try
            {
                foreach (var dict in Raster.CellTreatmentUnitDictionary)
                {
                    var cellReference = dict.Key;
                    Raster.Value[cellReference.Item1, cellReference.Item2] = tUnitValues[dict.Value];
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        

        /// <summary>
        /// Writes the whole grid as a shapefile with one square feature per cell and the cell value
        /// in a double habScore column, tagged with the RT90 2.5 gon V Swedish national grid. A 200
        /// by 300 grid gives 60000 features, and SaveAs with true overwrites an existing file.
        /// </summary>
        public void SaveRasterFeatureSet(string fileName)
        {
            try
            {
                var raster = new FeatureSet();

                raster.Projection = DotSpatial.Projections.KnownCoordinateSystems.Projected.NationalGridsSweden.RT9025gonV;

                const string columnName = "habScore";
                DataColumn column = new DataColumn(columnName, typeof(double));
                raster.DataTable.Columns.Add(column);

                for (int row = 0; row < Raster.NumRows; row++)
                {
                    for (int col = 0; col < Raster.NumColumns; col++)
                    {
                        // CreateFromCell takes the row first while Raster.Value takes the column
                        // first; both refer to the same cell here.
                        var feature = new Feature(CreateFromCell(Raster, row, col));
                        raster.Features.Add(feature);
                        feature.DataRow[columnName] = Raster.Value[col, row];
                    }
                }

                raster.SaveAs(fileName, true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the cell's square from its centre, half a cell each way. For example, with centre
        /// (100, 200) and CellSize 10 the corners run from (95, 195) to (105, 205). The ring ends on
        /// its first corner, as a closed LinearRing requires.
        /// </summary>
        public static Polygon CreateFromCell(HeurekaRaster raster, int row, int col)
        {
            // getCenterFromCell takes the column then the row, the reverse of this method's
            // parameters.
            var cellCentre = raster.getCenterFromCell(col,row);

            return new Polygon(new LinearRing(new[]
                                          {
                                              new Coordinate(cellCentre[0] - 0.5 * raster.CellSize, cellCentre[1] - 0.5 * raster.CellSize),
                                              new Coordinate(cellCentre[0] - 0.5 * raster.CellSize, cellCentre[1] + 0.5 * raster.CellSize),
                                              new Coordinate(cellCentre[0] + 0.5 * raster.CellSize, cellCentre[1] + 0.5 * raster.CellSize),
                                              new Coordinate(cellCentre[0] + 0.5 * raster.CellSize, cellCentre[1] - 0.5 * raster.CellSize),
                                              new Coordinate(cellCentre[0] - 0.5 * raster.CellSize, cellCentre[1] - 0.5 * raster.CellSize)
                                          }));
        }

        /// <summary>
        /// The envelope's bottom edge, measured from Raster.MinY in cells and truncated, gives the
        /// first row band it reaches.
        /// </summary>
        private int getFirstRowIndex(Envelope polygonExtent)
        {
            return ((int)((polygonExtent.MinY - Raster.MinY) / Raster.CellSize));
        }

        /// <summary>
        /// Ceiling makes a partly covered top row count, and the exclusive stop is clamped to
        /// NumRows. With MinY 0 and CellSize 10, a top at y 47 gives 5, and a top exactly on the
        /// boundary at y 50 also gives 5.
        /// </summary>
        private int getLastRowIndex(Envelope polygonExtent)
        {
            var lastRow = (int)Math.Ceiling((polygonExtent.MaxY - Raster.MinY) / Raster.CellSize);
            if (lastRow > Raster.NumRows)
            {
                lastRow = Raster.NumRows;
            }
            return lastRow;
        }

        private int getFirstColIndex(Envelope polygonExtent)
        {
            return ((int)((polygonExtent.MinX - Raster.MinX) / Raster.CellSize));
        }

        /// <summary>
        /// Same rule as the row stop, measured from Raster.MinX and clamped to NumColumns.
        /// </summary>
        private int getLastColIndex(Envelope polygonExtent)
        {
            var lastCol = (int)Math.Ceiling((polygonExtent.MaxX - Raster.MinX) / Raster.CellSize);
            if (lastCol > Raster.NumColumns)
            {
                lastCol = Raster.NumColumns;
            }
            return lastCol;
        }


        /// <summary>
        /// For each cell the feature touches, returns the cell value scaled by the share of the
        /// cell that the feature covers, keyed (col, row). A 10 by 10 cell of value 8 with 25
        /// square units inside the feature gives 8 × 25 / 100 = 2. Cells the feature does not touch
        /// get no entry.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetAreaProportionValueDictionary(IFeature feature)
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
                    var cell = CreateFromCell(Raster, row, col);

                    if (feature.Intersects(cell))
                    {
                        var porportion = feature.Intersection(cell).Area() / cell.Area;

                        var value = Raster.Value[col, row] * porportion;

                        returnDictionary.Add(new Tuple<int, int>(col, row), value);
                    }
                }
            }
            return returnDictionary;
        }

        
        /// <summary>
        /// Returns an entry for every cell in the envelope's row and column range. A cell valued
        /// above zero that the feature touches gets the covered share of its area, such as 0.4 for
        /// 40 of 100 square units. Any other cell, including one the feature misses or one valued
        /// zero or below, gets 1.0.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetIntersectingCellsAreaDictionary(IFeature feature)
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
                    var cell = CreateFromCell(Raster, row, col);

                    double porportion;

                    if(Raster.Value[col, row] > 0 && feature.Intersects(cell))
                    {
                        var intersectArea = feature.Intersection(cell).Area();
                        porportion = intersectArea / cell.Area;

                        totArea += intersectArea;
                        returnDictionary.Add(new Tuple<int, int>(col, row), porportion);
                    }
                    else
                    {
                        returnDictionary.Add(new Tuple<int, int>(col, row), 1.0);
                        totArea += cell.Area;
                    }

                }
            }
            return returnDictionary;
        }

        /// <summary>
        /// Returns the current value of each cell whose centre lies in the feature, keyed (col,
        /// row), and leaves the raster and CellTreatmentUnitDictionary unchanged.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetIntersectingCenterCellsValueDictionary(IFeature feature)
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
                    var cell = CreateFromCell(Raster, row, col);

                    if (feature.Contains(cell.Centroid))
                    {
                        returnDictionary.Add(new Tuple<int, int>(col, row), Raster.Value[col, row]);
                    }
                }
            }
            return returnDictionary;
        }

        /// <summary>
        /// Sets reductionFactor.Factor on edge cells: those whose centre is inside the feature but
        /// outside the feature shrunk inward by reductionFactor.Distance. Such a cell changes when
        /// an affecting feature lies closer than Distance to its centre. It also changes when
        /// HandleMissingDataAsOpenLand is set and noDataCloseBy finds a negative cell within
        /// Distance.
        /// </summary>
        internal void SetReductionFactorInteriorEdge(IFeature feature, ReductionFactorInteriorEdge reductionFactor, IFeatureSet affectingFeatures)
        {
            try
            {
                var firstRow = getFirstRowIndex(feature.Geometry.EnvelopeInternal);
                var lastRow = getLastRowIndex(feature.Geometry.EnvelopeInternal);

                var firstCol = getFirstColIndex(feature.Geometry.EnvelopeInternal);
                var lastCol = getLastColIndex(feature.Geometry.EnvelopeInternal);

                var tmpFS = new FeatureSet();
                tmpFS.AddFeature(feature);
                var erodedFeature = new FeatureSet();
                // A negative buffer distance erodes the feature, leaving parts that lie about
                // Distance or more inside its boundary. If erosion leaves no parts, the loop over
                // erodedFeature.Features runs zero times and no cell changes.
                DotSpatial.Analysis.Buffer.AddBuffer(tmpFS, -reductionFactor.Distance, erodedFeature, null);

                for (int row = firstRow; row < lastRow; row++)
                {
                    for (int col = firstCol; col < lastCol; col++)
                    {
                        var center = Raster.getCenterFromCell(col, row);
                        var cellCentroid = new Point(new Coordinate(center[0], center[1]));

                        if (feature.Contains(cellCentroid))
                        {
                            foreach (var erodedPart in erodedFeature.Features)
                            {
                                if (!erodedPart.Contains(cellCentroid))
                                {
                                    bool withinDistance = false;
                                    // The first affecting feature within Distance is enough, and
                                    // break skips the rest.
                                    foreach (var affectedFeature in affectingFeatures.Features)
                                    {
                                        if (affectedFeature.Distance(cellCentroid) < reductionFactor.Distance)
                                        {
                                            Raster.Value[col, row] = reductionFactor.Factor;
                                            withinDistance = true;
                                            break;
                                        }
                                    }

                                    // noDataCloseBy runs only when no affecting feature was near,
                                    // because it scans a square of cells around this one.
                                    if (!withinDistance && reductionFactor.HandleMissingDataAsOpenLand && noDataCloseBy(reductionFactor.Distance, col, row, lastRow, lastCol))
                                    {
                                        Raster.Value[col, row] = reductionFactor.Factor;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Reports whether a cell with a negative value lies within distance map units of cell (ix,
        /// iy). It scans vectorMove cells on each side, clamped to 0 and to lastCol - 1 and lastRow
        /// - 1, then keeps only cells inside the circle. With distance 50 and CellSize 10,
        /// vectorMove is 5. A cell 3 columns and 4 rows away is at 5 × 10 = 50 and counts, while
        /// one 4 and 4 away, at about 56.6, does not.
        /// </summary>
        private bool noDataCloseBy(int distance, int ix, int iy, int lastRow, int lastCol)
        {
            var returnValue = false;
            var distanceToFeature = distance;
            var cellSize = Raster.CellSize;
            var vectorMove = (int)Math.Round((distanceToFeature/cellSize));

            var parallelOptions = new ParallelOptions();
            var appSettings = Teldevex.Heureka.BaseLayer.AppSettings.AppSettingsManager.Settings<PerformanceSettings>();
            if(appSettings.MaxNumberOfThreads > 0)
            {
                parallelOptions.MaxDegreeOfParallelism = appSettings.MaxNumberOfThreads;
            }
            // Columns run in parallel and rows run in order inside each column; the upper bound is
            // exclusive, hence the + 1. A MaxNumberOfThreads of zero or less keeps the default
            // degree of parallelism.
            Parallel.For(Math.Max(0, ix - vectorMove), Math.Min(lastCol - 1, ix + vectorMove) + 1, parallelOptions, (x, loopState) =>
            {
                for (int y = Math.Max(0, iy - vectorMove); y <= Math.Min(lastRow - 1, iy + vectorMove); y++)
                {
                    if (Raster.Value[x, y] < 0)
                    {
                        var dx = ix - x;
                        var dy = iy - y;

                        // dx and dy are counted in cells, so they are scaled by the cell size
                        // before being compared against a distance in map units.
                        if (Math.Sqrt(dx * dx + dy * dy) * cellSize <= distanceToFeature)
                        {
                            // Stop keeps further iterations from starting. Threads only ever write
                            // true to returnValue, so the result does not depend on which thread
                            // sets it.
                            loopState.Stop();
                            returnValue = true;
                            return;
                        }
                    }
                }
            });
            return returnValue;
        }

        /// <summary>
        /// Returns the current values of the cells recorded for treatmentUnitGuid, keyed (col,
        /// row); a Guid with no recorded cells gives an empty dictionary.
        /// </summary>
        public IDictionary<Tuple<int, int>, double> GetIntersectingCenterCellsValueDictionaryFromDictionary(Guid treatmentUnitGuid)
        {
            try
            {
                var returnDictionary = new Dictionary<Tuple<int, int>, double>();

                var referencesOfInterest = Raster.CellTreatmentUnitDictionary.Where(s => s.Value == treatmentUnitGuid).ToDictionary(dict => dict.Key, dict => dict.Value);

                foreach (var dict in referencesOfInterest)
                {
                    var cellReference = dict.Key;
                    var value = Raster.Value[cellReference.Item1, cellReference.Item2];
                    returnDictionary.Add(cellReference, value);
                }

                return returnDictionary;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns a copy of self when other is null, null when removing other leaves nothing, and
        /// otherwise a new Feature built from the remaining geometry alone.
        /// </summary>
        public IFeature Difference(IFeature self, Geometry other)
        {
            if (other == null) return self.Copy();

            Geometry value = self.Geometry.Difference(other);
            if (value == null || value.IsEmpty) return null;
            return new Feature(value);
        }

        internal void testInteriorEdgeFungerarInte(IFeatureSet featureSet)
        {
            try
            {
                FeatureSet target = new FeatureSet() { IndexMode = true };
                var poly = featureSet.Extent.ToEnvelope().ToPolygon();
                target.AddFeature(poly);
                EraseFeatures(target, featureSet);

                if (target != null)
                {
                    target.SaveAs(@"c:\temp\InteriorEdgeTest.shp", true);
                    featureSet.SaveAs(@"c:\temp\InteriorEdgeTest2.shp", true);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Subtracts every source feature from every target feature and returns what survives in a
        /// new set with the target's table schema. A source feature is subtracted only when its
        /// envelope meets the target's. A target reduced to null is left out, and a surviving one
        /// gets the original target's attributes. Null input or a cancel request returns null.
        /// </summary>
        public static FeatureSet EraseFeatures(IFeatureSet TargetFeatures, IFeatureSet SourceFeatures, ICancelProgressHandler cancelProgressHandler = null)
        {
            if (TargetFeatures == null || SourceFeatures == null) return null;

            FeatureSet output = new FeatureSet();

            output.CopyTableSchema(TargetFeatures);

            for (short i = 0; i <= TargetFeatures.ShapeIndices.Count - 1; i++)
            {
                IFeature targetFeature = TargetFeatures.GetFeature(i);

                for (short j = 0; j <= SourceFeatures.ShapeIndices.Count - 1; j++)
                {
                    IFeature otherFeature = SourceFeatures.GetFeature(j);
                    if (otherFeature.Geometry.EnvelopeInternal.Intersects(targetFeature.Geometry.EnvelopeInternal))
                        targetFeature = targetFeature.Difference(otherFeature);
                    if (targetFeature == null) break;
                }

                if (targetFeature != null)
                    output.AddFeature(targetFeature.Geometry).CopyAttributes(TargetFeatures.GetFeature(i));
                if (cancelProgressHandler != null)
                {
                    if (cancelProgressHandler.Cancel) return null;
                    // Integer division gives the percent of targets finished before this one: with
                    // 4 targets it reports 0, 25, 50 and 75.
                    int percent = Convert.ToInt32((i * 100) / TargetFeatures.ShapeIndices.Count);
                    cancelProgressHandler.Progress(string.Empty, percent, string.Empty);
                }
            }

            return output;
        }
    }
}
