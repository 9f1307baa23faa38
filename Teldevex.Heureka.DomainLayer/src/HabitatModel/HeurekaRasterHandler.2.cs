/*
 * Fills a HeurekaRaster grid from polygon features and exports it. SetIntersectingCenterCellsValue
 * gives each cell whose center lies inside a feature that feature's column value, and records the
 * feature's treatment-unit Guid in the raster's CellTreatmentUnitDictionary.
 * SetIntersectingCenterCellsValueFromDictionary rewrites values through that ownership map, so it
 * must run after the first method. SetReductionFactorInteriorEdge replaces values near a feature's
 * edge, and SaveRasterFeatureSet writes each cell as a polygon with its value and owner; cells are
 * addressed as Value[col, row], with rows counted upward from MinY.
 */
namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using DotSpatial.Analysis;
    using DotSpatial.Data;
    using DotSpatial.Symbology;
    using NetTopologySuite.Geometries;
    using Teldevex.Heureka.DomainLayer.HabitatModel.Models;
    using Color = System.Drawing.Color;

    public class HeurekaRasterHandler
    {
        /// <summary>
        /// The grid being filled; its Value array and CellTreatmentUnitDictionary are the state
        /// that every method here reads or changes.
        /// </summary>
        private HeurekaRaster _raster;
        /// <summary>
        /// Column holding the treatment-unit Guid, read from feature rows and written to the
        /// export; the constructor always replaces this default.
        /// </summary>
        private string _treatmentUnitGuidColumnName = "TuGuid";
        /// <summary>
        /// Names the value column of the exported table only; nothing here reads it from features.
        /// </summary>
        private string _habScoreColumnName = "HabScore";

        public HeurekaRasterHandler(HeurekaRaster raster, string treatmentUnitGuidColumnName)
        {
            this._raster = raster;
            this._treatmentUnitGuidColumnName = treatmentUnitGuidColumnName;
        }

        /// <summary>
        /// Only cells inside the feature's envelope window are tested, and a cell is claimed when
        /// its center lies inside the geometry rather than on its boundary. Each cell is visited
        /// once per call, so a cell already in CellTreatmentUnitDictionary means another feature or
        /// a repeated call claimed it, and that throws. The window is not clamped below zero, so
        /// the feature is expected to start at or above the raster's MinX and MinY.
        /// </summary>
        public void SetIntersectingCenterCellsValue(IFeature feature, string columnName)
        {
            int firstRow = this.getFirstRowIndex(feature.Geometry.EnvelopeInternal);
            int lastRow = this.getLastRowIndex(feature.Geometry.EnvelopeInternal);
            int firstCol = this.getFirstColIndex(feature.Geometry.EnvelopeInternal);
            int lastCol = this.getLastColIndex(feature.Geometry.EnvelopeInternal);

            for (int row = firstRow; row <= lastRow; row++)
            {
                for (int col = firstCol; col <= lastCol; col++)
                {
                    double[] coordinates = this._raster.GetCenterFromCell(col, row);
                    Point p = new Point(coordinates[0], coordinates[1]);
                    if (feature.Geometry.Contains(p))
                    {
                        Tuple<int, int> key = new Tuple<int, int>(col, row);
                        if (this._raster.CellTreatmentUnitDictionary.ContainsKey(key))
                        {
                            throw new Exception(string.Format("Map contains overlapping geometries. The overlap was found at the coordinates {0}, {1}.", coordinates[0], coordinates[1]));
                        }

                        // The cast needs the column to hold a boxed double; an int or decimal
                        // value throws InvalidCastException.
                        this._raster.Value[col, row] = (double)feature.DataRow[columnName];
                        // The Guid is parsed from the column's text, so an invalid value throws
                        // FormatException after the cell's value has already been written.
                        this._raster.CellTreatmentUnitDictionary.Add(new Tuple<int, int>(col, row), new Guid(feature.DataRow[this._treatmentUnitGuidColumnName].ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Only owned cells change, and each takes the value mapped to its treatment unit. A Guid
        /// missing from tUnitValues throws KeyNotFoundException partway through, leaving earlier
        /// cells already updated, and cells outside every feature keep their values.
        /// </summary>
        public void SetIntersectingCenterCellsValueFromDictionary(IDictionary<Guid, double> tUnitValues)
        {
            foreach (KeyValuePair<Tuple<int, int>, Guid> kvp in this._raster.CellTreatmentUnitDictionary)
            {
                Tuple<int, int> key = kvp.Key;
                this._raster.Value[key.Item1, key.Item2] = tUnitValues[kvp.Value];
            }
        }

        /// <summary>
        /// Writes every cell, including unowned ones, as a square polygon in RT90 2.5 gon V. Each
        /// feature gets the Guid of the cell's treatment unit, or an empty Guid when the cell is
        /// unowned.
        /// </summary>
        public void SaveRasterFeatureSet(string fileName)
        {
            FeatureSet fs = new FeatureSet();
            fs.Projection = DotSpatial.Projections.KnownCoordinateSystems.Projected.NationalGridsSweden.RT9025gonV;
            var treatmentNameColumn = new DataColumn(this._habScoreColumnName, typeof(double));
            var treatmentIdCOlumn = new DataColumn(this._treatmentUnitGuidColumnName, typeof(string));
            fs.DataTable.Columns.Add(treatmentIdCOlumn);
            fs.DataTable.Columns.Add(treatmentNameColumn);

            var minRow = 0;
            var maxRow = this._raster.NumRows;
            var minCol = 0;
            var maxCol = this._raster.NumColumns;
            for (int r = minRow; r < maxRow; r++)
            {
                for (int c = minCol; c < maxCol; c++)
                {
                    // The loop variables are passed as (r, c), which matches createFromCell's
                    // (row, col) parameters.
                    Feature f = new Feature(createFromCell(this._raster, r, c));
                    fs.Features.Add(f);
                    f.DataRow[this._habScoreColumnName] = this._raster.Value[c, r];
                    Tuple<int, int> cellKey = new Tuple<int, int>(c, r);
                    f.DataRow[this._treatmentUnitGuidColumnName] = this._raster.CellTreatmentUnitDictionary.ContainsKey(cellKey) ? this._raster.CellTreatmentUnitDictionary[cellKey] : Guid.Empty;
                }
            }

            // The second argument lets an existing file at fileName be overwritten.
            fs.SaveAs(fileName, true);
        }

        /// <summary>
        /// The ring lists four corners and repeats the first to close it.
        /// </summary>
        private static Polygon createFromCell(HeurekaRaster raster, int row, int col)
        {
            // GetCenterFromCell takes (col, row). Example: center (1012.5, 2012.5) with CellSize
            // 25 gives corners from (1000, 2000) to (1025, 2025).
            var coord = raster.GetCenterFromCell(col, row);
            return new Polygon(new LinearRing(new Coordinate[] {
            new Coordinate(coord[0]- 0.5 * raster.CellSize, coord[1]- 0.5 * raster.CellSize),
            new Coordinate(coord[0]- 0.5 * raster.CellSize, coord[1]+ 0.5 * raster.CellSize),
            new Coordinate(coord[0]+ 0.5 * raster.CellSize, coord[1]+ 0.5 * raster.CellSize),
            new Coordinate(coord[0]+ 0.5 * raster.CellSize, coord[1]- 0.5 * raster.CellSize),
            new Coordinate(coord[0]- 0.5 * raster.CellSize, coord[1]- 0.5 * raster.CellSize),
            }));
        }

        /// <summary>
        /// Truncates the offset from MinY in cells, giving the row whose band holds the envelope's
        /// bottom edge. Example: MinY 0, CellSize 25, envelope MinY 30 gives row 1.
        /// </summary>
        private int getFirstRowIndex(Envelope polygonExtent)
        {
            return (int)((polygonExtent.MinY - this._raster.MinY) / this._raster.CellSize);
        }

        private int getLastRowIndex(Envelope polygonExtent)
        {
            // Example: envelope MaxY 110 with MinY 0 and CellSize 25 gives Ceiling(4.4) - 1 = 4,
            // so rows 1 to 4 cover y 25 to 125. An edge on a cell boundary, MaxY 100, gives 3 and
            // adds no extra row.
            int index = (int)Math.Ceiling((polygonExtent.MaxY - this._raster.MinY) / this._raster.CellSize) - 1;
            if (index > this._raster.NumRows - 1)
            {
                index = this._raster.NumRows - 1;
            }

            return index;
        }

        private int getFirstColIndex(Envelope polygonExtent)
        {
            return (int)((polygonExtent.MinX - this._raster.MinX) / this._raster.CellSize);
        }

        private int getLastColIndex(Envelope polygonExtent)
        {
            int index = (int)Math.Ceiling((polygonExtent.MaxX - this._raster.MinX) / this._raster.CellSize) - 1;
            if (index > this._raster.NumColumns - 1)
            {
                index = this._raster.NumColumns - 1;
            }

            return index;
        }

        /// <summary>
        /// Method that handels the reduction of the habitat value (the raster) near interior edges.
        /// </summary>
        internal void SetReductionFactorInteriorEdge(IFeature feature, ReductionFactorInteriorEdge reductionFactor, IFeatureSet affectingFeatures)
        {
            try
            {
                int firstRow = this.getFirstRowIndex(feature.Geometry.EnvelopeInternal);
                int lastRow = this.getLastRowIndex(feature.Geometry.EnvelopeInternal);
                int firstCol = this.getFirstColIndex(feature.Geometry.EnvelopeInternal);
                int lastCol = this.getLastColIndex(feature.Geometry.EnvelopeInternal);

                // The FeatureSet containing the original shape
                FeatureSet orgFs = new FeatureSet();
                orgFs.AddFeature(feature.Geometry);
                //The FeatureSet containing the reduced shape
                FeatureSet reducedFs = new FeatureSet();

                //Buffer to create the small polygon that shall reduce the shape
                Buffer.AddBuffer(orgFs, -reductionFactor.Distance, reducedFs, null);

                // Cells whose center is inside the feature but outside the inward buffer form a
                // band Distance wide along its edge, and only those are candidates. If reducedFs
                // holds no features, no cell of this feature changes.
                for (int row = firstRow; row <= lastRow; row++)
                {
                    for (int col = firstCol; col <= lastCol; col++)
                    {
                        double[] coordinates = this._raster.GetCenterFromCell(col, row);
                        Point p = new Point(new Coordinate(coordinates[0], coordinates[1]));
                        bool wihinShape = feature.Geometry.Contains(p);

                        // If the point is within the original shape
                        if (wihinShape)
                        {
                            // But not within the reduced shape. Check distance to affecting shapes and change value if near.
                            foreach (IFeature fReduced in reducedFs.Features)
                            {
                                // With several buffered features, the checks run once for each one
                                // that does not contain the center, so a cell can be tested more
                                // than once but ends with the same value.
                                bool withinOrgShape = fReduced.Geometry.Contains(p);
                                if (!withinOrgShape)
                                {
                                    bool reductionApplied = false;
                                    foreach (IFeature checkFeature in affectingFeatures.Features)
                                    {
                                        // The first affecting feature strictly nearer than
                                        // Distance sets the cell value to Factor, replacing it
                                        // rather than multiplying it, and the search stops there.
                                        double distance = checkFeature.Geometry.Distance(p);
                                        if (distance < reductionFactor.Distance)
                                        {
                                            this._raster.Value[col, row] = reductionFactor.Factor;
                                            reductionApplied = true;
                                            break;
                                        }
                                    }

                                    // The missing-data fallback is tried only when no affecting
                                    // feature was near enough and HandleMissingDataAsOpenLand is
                                    // set.
                                    if (!reductionApplied && reductionFactor.HandleMissingDataAsOpenLand &&
                                        this.noDataCloseBy(reductionFactor.Distance, col, row))
                                    {
                                        this._raster.Value[col, row] = reductionFactor.Factor;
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
        /// Distance is converted to a square window of cells. With Distance 50 and cell size 25 the
        /// window is ±2 cells. Any window cell off the grid counts as missing data at once, without
        /// the circular distance test. Inside the grid, negative values count as missing data, and
        /// the check compares Euclidean distance in cells (dx, dy), scaled by the cell size, with d
        /// in map units.
        /// </summary>
        private bool noDataCloseBy(int distance, int ix, int iy)
        {
            int d = distance;
            double cs = this._raster.CellSize;
            // Math.Round rounds halves to even: d 50 with cell size 20 gives 2.5, which rounds to
            // 2, and d 70 gives 3.5, which rounds to 4.
            int pixelSize = (int)Math.Round(d / cs);
            for (int x = ix - pixelSize; x <= ix + pixelSize; x++)
            {
                for (int y = iy - pixelSize; y <= iy + pixelSize; y++)
                {
                    // This bound check also keeps the Value read below from using out-of-range
                    // indexes.
                    if (x < 0 || y < 0 || x > this._raster.NumColumns - 1 || y > this._raster.NumRows - 1)
                    {
                        return true;
                    }

                    // Value is indexed [x, y] as [col, row]. The cell itself is in the window, so
                    // a negative value at (ix, iy) gives distance 0 and returns true.
                    if (this._raster.Value[x, y] < 0)
                    {
                        int dx = ix - x;
                        int dy = iy - y;
                        if (Math.Sqrt((dx * dx) + (dy * dy)) * cs <= d)
                        {
                            return true;
                        }
                    }
                }
            }

            // Reached only when the whole window lies inside the grid and no negative cell is
            // within d.
            return false;
        }
    }
}
