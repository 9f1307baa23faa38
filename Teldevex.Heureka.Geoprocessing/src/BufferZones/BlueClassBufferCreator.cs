/*
 * Buffers each water feature by a width taken from a chosen numeric column, or else from the
 * default width of its blue target class, and then resolves overlaps so the buffers form one
 * output feature set. Run works in three passes over the same working set. The first pass merges
 * touching buffers of the same class and drops any buffer lying wholly inside a buffer of a higher
 * class value. The second cuts from each buffer the area it shares with any buffer of a higher
 * class value, and the third removes slivers under ten square units. The static helpers list a
 * layer's attribute columns so a caller can pick the class and width columns, with "None" offered
 * to switch the width column off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotSpatial.Data;
using IGeometry = NetTopologySuite.Geometries.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Precision;

namespace Teldevex.Heureka.Geoprocessing.BufferZones
{
    public class BlueClassBufferCreator : BufferCreator
    {
        /// <summary>
        /// Name of the class column written to the output table; also the fallback name for the
        /// input class column when the buffer file item gives none.
        /// </summary>
        public const string COLNAME_BLUETARGET = "BlueClass";

        /// <summary>
        /// Both defaults are overwritten by the constructor, so they only matter for code that
        /// reads them before construction finishes.
        /// </summary>
        public string ColumnNameBlueTargetClass { get; set; } = "BlueClass";
        public string ColumnNameBufferWidth { get; set; } = "BufferWid";

        private IFeatureSet _waterFeatureSet;
        private readonly IDictionary<BlueTargetClassEnum, BlueTargetClass> _blueTargetClasses;

        public BlueClassBufferCreator(BlueClassBufferFileItem bufferFileItem, IFeatureSet standPolygons)
            : base(bufferFileItem, standPolygons)
        {
            ColumnNameBlueTargetClass = bufferFileItem.BlueClassColname ?? COLNAME_BLUETARGET;
            // May be null; Run treats null, empty or "None" as having no width column and falls
            // back to class default widths.
            ColumnNameBufferWidth = bufferFileItem.BufferWidthsColumnName;
            _waterFeatureSet = bufferFileItem.FeatureSet;
            // ToDictionary throws if two definitions share a class type, and Run throws
            // KeyNotFoundException for any feature whose class has no definition here.
            _blueTargetClasses = bufferFileItem.BlueTargetClassDefs.ToDictionary(s => s.BlueTargetClassType, s => s);
        }

        public override IFeatureSet Run(BufferCreatorAlt? version = BufferCreatorAlt.BlueTargetClass)
        {
            // A scale of 1,000,000 snaps coordinates to a grid of 0.000001 units; the reducer is
            // applied only around the Difference calls in the second pass.
            PrecisionModel pm = new PrecisionModel(1000000);
            GeometryPrecisionReducer gpr = new GeometryPrecisionReducer(pm);

            FeatureSet only_dissolve = new FeatureSet()
            {
                // Copy the projection from the original to the new feature
                Projection = _waterFeatureSet.Projection
            };

            // Output schema: FID holds the source water feature's Fid, the class is stored as its
            // integer value, and Width records the buffer distance actually used.
            only_dissolve.DataTable = new System.Data.DataTable();

            only_dissolve.DataTable.Columns.Add(new System.Data.DataColumn("FID", typeof(int)));
            only_dissolve.DataTable.Columns.Add(new System.Data.DataColumn(COLNAME_BLUETARGET, typeof(int)));
            only_dissolve.DataTable.Columns.Add(new System.Data.DataColumn("Width", typeof(double)));

            // The width column is used only if it is named, is not the "None" placeholder that
            // GetColNameCandidates offers, and exists in the water table.
            bool hasWidthAttrib = ColumnNameBufferWidth != "None" &&
                                  !string.IsNullOrEmpty(ColumnNameBufferWidth) &&
                                  _waterFeatureSet.DataTable.Columns.Contains(ColumnNameBufferWidth);

            // Buffra hydrologi med aktuella bredder
            foreach (var f in _waterFeatureSet.Features)
            {
                BlueTargetClassEnum? blueTargetClassEnum = null;
                string blueTargetClassAsString = f.DataRow[ColumnNameBlueTargetClass].ToString();

                // Enum.TryParse accepts a class name such as a member name, and int.TryParse is
                // the fallback; if neither succeeds the exception aborts the whole run.
                if (Enum.TryParse(blueTargetClassAsString, out BlueTargetClassEnum bc))
                {
                    blueTargetClassEnum = bc;
                }
                else if (int.TryParse(blueTargetClassAsString, out int o))
                {
                    blueTargetClassEnum = (BlueTargetClassEnum)o;
                }

                if (!blueTargetClassEnum.HasValue)
                    throw new Exception("Blue target class could not be parsed from value '" + blueTargetClassAsString + "'");

                BlueTargetClass blueTargetClassDef = _blueTargetClasses[blueTargetClassEnum.Value];

                // double.Parse follows the current culture and throws on an empty or non-numeric
                // cell, so one bad width value also stops the run.
                double width = hasWidthAttrib
                    ? double.Parse(f.DataRow[ColumnNameBufferWidth].ToString())
                    : blueTargetClassDef.DefaultWidth;
                var bufferedWaterFeature = f.Buffer(width);

                only_dissolve.Features.Add(bufferedWaterFeature);

                bufferedWaterFeature.DataRow[COLNAME_BLUETARGET] = (int)blueTargetClassEnum.Value;
                bufferedWaterFeature.DataRow["FID"] = f.Fid;
                bufferedWaterFeature.DataRow["Width"] = width;
            }

            // is_removed holds the Fids of buffers already absorbed or dropped so later iterations
            // skip them; rem_features keeps the references so removal can wait until the loop ends
            // and the list is not changed while enumerated.
            List<int> is_removed = new List<int>();
            List<IFeature> rem_features = new List<IFeature>();

            foreach (IFeature f in only_dissolve.Features)
            {
                if( is_removed.Contains(f.Fid))
                    continue;

                // The envelope query is coarse: it returns candidates whose bounding boxes meet
                // f's, including f itself, which is why each candidate is checked again below.
                List<IFeature> overlapping_bufferfz = only_dissolve.Select(f.Geometry.EnvelopeInternal.ToExtent());

                int water_type = int.Parse(f.DataRow[COLNAME_BLUETARGET].ToString());

                if (overlapping_bufferfz == null)
                    continue;

                foreach (IFeature bufferfz in overlapping_bufferfz)
                {
                    if (bufferfz.Fid == f.Fid || is_removed.Contains(bufferfz.Fid))
                        continue;

                    int bufferfz_ownedWaterType = int.Parse(bufferfz.DataRow[COLNAME_BLUETARGET].ToString());

                    // Same class: the neighbour is absorbed into f by union and marked removed.
                    // The candidate list was taken from f's envelope before it grew, so buffers
                    // reached only through the new area are left for their own iteration.
                    if (bufferfz_ownedWaterType == water_type)
                    {
                        if (bufferfz.Intersection(f.Geometry) != null)
                        {
                            IGeometry newUnion = f.Geometry.Union(bufferfz.Geometry);
                            f.Geometry = newUnion;
                            is_removed.Add(bufferfz.Fid);
                            rem_features.Add(bufferfz);
                        }
                    }
                    else if (bufferfz_ownedWaterType < water_type)
                    {
                        if (f.Geometry.Contains(bufferfz.Geometry))
                        {
                            is_removed.Add(bufferfz.Fid);
                            rem_features.Add(bufferfz);
                        }
                    }
                    else // bufferfz_ownedWaterType > water_type
                    {
                        // If f lies wholly inside a buffer of higher class value, f itself is
                        // dropped, and the break stops it absorbing or dropping anything more.
                        // Example: a 5 m class 1 buffer entirely inside a class 3 buffer
                        // disappears.
                        if (bufferfz.Geometry.Contains(f.Geometry))
                        {
                            is_removed.Add(f.Fid);
                            rem_features.Add(f);
                            break;
                        }
                    }
                }
            }

            IFeatureList new_features = only_dissolve.Features;

            // remove hidden features (done by reference)
            foreach (IFeature f in rem_features)
            {
                new_features.Remove(f);
            }

            // Refreshes the set's extent after the removals so the following envelope queries work
            // on the reduced set.
            only_dissolve.UpdateExtent();

            // The lists are emptied and reused to collect slivers in the last pass.
            rem_features.Clear();
            is_removed.Clear();

            // Second pass: each buffer with a lower class value than f loses f's area. For
            // example, where class 2 and class 4 overlap, the class 2 buffer has the shared part
            // cut out and class 4 keeps it. Equal-class buffers and f itself are left alone.
            foreach (IFeature f in only_dissolve.Features)
            {
                List<IFeature> overlapping_bufferfz = only_dissolve.Select(f.Geometry.EnvelopeInternal.ToExtent());
                int water_type = int.Parse(f.DataRow[COLNAME_BLUETARGET].ToString());

                if (overlapping_bufferfz == null)
                    continue;

                foreach (IFeature bufferfz in overlapping_bufferfz)
                {
                    if (int.Parse(bufferfz.DataRow[COLNAME_BLUETARGET].ToString()) < water_type) // bufferfz_ownedWaterType < water_type
                    {
                        // Snapping f to the grid before Difference and the result after it keeps
                        // the cut edges on the same fixed coordinates.
                        IGeometry waterInSmallerWaterGeom = gpr.Reduce(f.Geometry);
                        IGeometry waterInBiggerWaterGeom = bufferfz.Geometry.Difference(waterInSmallerWaterGeom);
                        IGeometry waterInBiggerWaterCorrGeom = gpr.Reduce(waterInBiggerWaterGeom);
                        if (waterInBiggerWaterCorrGeom != null)
                            bufferfz.Geometry = waterInBiggerWaterCorrGeom;
                    }
                }
            }

            foreach (IFeature f in only_dissolve.Features)
            {
                // The threshold is in the projection's area units and also catches buffers that
                // the differences emptied to zero area.
                if( f.Geometry.Area < 10)
                {
                    rem_features.Add(f);
                    is_removed.Add(f.Fid);
                }
            }

            // new_features is the same list as only_dissolve.Features, so these removals change
            // the set that is returned.
            foreach (IFeature f in rem_features)
            {
                new_features.Remove(f);
            }

            return only_dissolve;
        }

        public static IList<string> GetColumnNames(string shapeFileName, bool numericOnly = false, bool stringAndIntegerOnly = false)
        {
            // The set opened here is closed again before returning, since only its column list is
            // needed.
            IFeatureSet featureSet = FeatureSet.OpenFile(shapeFileName);
            IList<string> names = GetColumnNames(featureSet, numericOnly, stringAndIntegerOnly);
            featureSet.Close();
            return names;
        }

        /// <summary>
        /// Gets the avilable column names from the stand polygon featureset
        /// </summary>
        /// <param name="featureSet"></param>
        /// <param name="numericOnly">True if only numeric columns</param>
        /// <param name="stringAndIntegerOnly">True if only string and integer columns</param>
        /// <returns></returns>
        public static IList<string> GetColumnNames(IFeatureSet featureSet, bool numericOnly = false, bool stringAndIntegerOnly = false)
        {
            // numericOnly takes precedence when both flags are true; int and byte columns count as
            // both numeric and integer, so they appear in either filtered list. Column captions
            // are returned rather than column names.
            IList<string> columns = numericOnly
                ? featureSet.GetColumns().Where(s => s.DataType == typeof(double) || s.DataType == typeof(float) || s.DataType == typeof(int) || s.DataType == typeof(byte)).Select(s => s.Caption).ToList()
                : stringAndIntegerOnly
                ? featureSet.GetColumns().Where(s => s.DataType == typeof(string) || s.DataType == typeof(char) || s.DataType == typeof(int) || s.DataType == typeof(byte)).Select(s => s.Caption).ToList()
                : featureSet.GetColumns().Select(s => s.Caption).ToList();
            // The feature set passed in is left open; the caller owns it.
            // Identifier and geometry-measure columns are never offered as candidates, compared
            // case-insensitively.
            var ignore = new List<string>() { "objectid", "oid", "fid", "shape_len", "shape_area", "avdid", "standid" };
            var names = new List<string>();

            foreach (var c in columns)
            {
                if (!ignore.Contains(c.ToLower()))
                    names.Add(c);
            }

            return names;
        }

        /// <summary>
        /// Gets available column names for the buffer width and blue class attribute columns.
        /// Returns an array with two lists of strings
        /// [0] is numeric columns, with "None" first - for buffer width candidates
        /// [1] is int and string columns - for blue class candidates
        /// </summary>
        /// <returns></returns>
        public static IList<string>[] GetColNameCandidates(IFeatureSet bufferFeatureSet)
        {
            IList<string> numericCols = GetColumnNames(bufferFeatureSet, true);
            // "None" is placed first as the choice for no width column, the same string Run checks
            // to fall back to class default widths.
            numericCols.Insert(0, "None");

            IList<string> stringAndIntegerCols = GetColumnNames(bufferFeatureSet, false, true);

            return new IList<string>[] { numericCols, stringAndIntegerCols };
        }
    }
}
