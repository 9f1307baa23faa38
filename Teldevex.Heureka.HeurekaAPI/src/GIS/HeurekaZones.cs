/*
 * Looks up which polygon of one of three bundled shapefiles contains each given east/north point,
 * and turns the stored attribute into a climate code, a county code or a near-coast flag. When a
 * source projection is given, each public method first reprojects its points to the cached
 * SWEREF99 projection. It then hands the points to GetZoneCodes, which scans the shapefile's
 * features and returns one string per point, empty where no feature contains it. The callers map
 * empty strings to a fallback value and parse the rest.
 */
using System.Collections.Generic;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.HeurekaAPI.Helpers;
using Teldevex.Heureka.BaseLayer.GIS;

// ReSharper disable once CheckNamespace
namespace Teldevex.Heureka.HeurekaAPI.GIS {
    public class HeurekaZones {
        /// <summary>
        /// These paths are resolved through PathHelper when the type is initialized. If any of the
        /// three files is not found, the FileNotFoundException surfaces as a
        /// TypeInitializationException and the class cannot be used for the rest of the process.
        /// </summary>
        private static readonly string CLIMATE_SHAPEFILE = PathHelper.GetLocalPath(@"EmbeddedShapeFiles\Klimat.shp");

        private static readonly string CLIMATE_COLNAME = "KLIMATZON";

        private static readonly string COUNTIES_SHAPEFILE = PathHelper.GetLocalPath(@"EmbeddedShapeFiles\RISCountyCodes.shp");

        private static readonly string COUNTIES_COLNAME = "DLANSKOD";
        private static readonly string CLOSE_TO_COAST_SHAPEFILE = PathHelper.GetLocalPath(@"EmbeddedShapeFiles\Kust_inom50km.shp");
        private static readonly string CLOSE_TO_COAST_COLNAME = "OBJECTID";

        private static ProjectionInfo _sweref;

        /// <summary>
        /// Built on first access and reused by every later call.
        /// </summary>
        private static ProjectionInfo Sweref99 {
            get {
                if (_sweref == null)
                    _sweref = GISHelpers.GetSWEREFf99_Projection();
                return _sweref;
            }
        }

        /// <summary>
        /// klimatzon SWEREFF99
        /// </summary>
        public static IList<ClimateCode> GetClimateCodes(IList<Point> points, ProjectionInfo projection = null) {
            // Converts the caller's Point objects in place, so after the call they hold SWEREF99
            // coordinates. No projection is passed on to GetZoneCodes, which keeps the points from
            // being converted twice.
            if (projection != null) {
                //Transform coords from local projection to SWEREFF 99
                foreach (var p in points) {
                    ConvertToProjection(projection, Sweref99, p);
                }
            }

            var zones = GetZoneCodes(points, CLIMATE_SHAPEFILE, CLIMATE_COLNAME);

            var result = new List<ClimateCode>();
            foreach (var zone in zones) {
                // Points outside every polygon map to Other.
                if (string.IsNullOrEmpty(zone))
                    result.Add(ClimateCode.Other);
                else {
                    // Enum.Parse accepts a member name or a number and throws ArgumentException
                    // for a value that matches neither, so one unexpected attribute fails the
                    // whole call.
                    var code = (ClimateCode)System.Enum.Parse(typeof(ClimateCode), zone);
                    result.Add(code);
                }
            }

            return result;
        }


        /// <summary>
        /// klimatzon SWEREFF99
        /// </summary>
        public static ClimateCode GetClimateCode(double eastCoord, double northCoord, ProjectionInfo projection = null) {
            // The ref conversion changes only this method's parameter copies, so the caller's
            // values stay as they were.
            if (projection != null) {
                //Transform coords from local projection to SWEREFF 99
                ConvertToProjection(projection, Sweref99, ref eastCoord, ref northCoord);
            }

            var zones = GetZoneCodes(new List<Point> { new Point(eastCoord, northCoord) }, CLIMATE_SHAPEFILE, CLIMATE_COLNAME);

            var climateCode = ClimateCode.Other;
            var zone = zones.First();
            if (!string.IsNullOrEmpty(zone)) {
                climateCode = (ClimateCode)System.Enum.Parse(typeof(ClimateCode), zone);
            }

            return climateCode;
        }

        /// <summary>
        /// Länskod SWEREFF99
        /// </summary>
        public static IList<CountyCode> GetCountyCodes(IList<Point> points, ProjectionInfo projection = null) {
            if (projection != null) {
                //Transform coords from local projection to SWEREFF 99
                foreach (var p in points) {
                    ConvertToProjection(projection, Sweref99, p);
                }
            }

            var zones = GetZoneCodes(points, COUNTIES_SHAPEFILE, COUNTIES_COLNAME);

            var result = new List<CountyCode>();
            foreach (var zone in zones) {
                // Empty means no county polygon contains the point, including a point exactly on a
                // border, which Contains treats as outside.
                if (string.IsNullOrEmpty(zone))
                    result.Add(CountyCode.Undefined);
                else {
                    var code = (CountyCode)System.Enum.Parse(typeof(CountyCode), zone);
                    result.Add(code);
                }
            }

            return result;
        }

        /// <summary>
        /// Länskod SWEREFF99
        /// </summary>
        public static CountyCode GetCountyCode(double eastCoord, double northCoord, ProjectionInfo projection = null) {
            if (projection != null) {
                //Transform coords from local projection to SWEREFF 99
                ConvertToProjection(projection, Sweref99, ref eastCoord, ref northCoord);
            }

            var zones = GetZoneCodes(new List<Point> { new Point(eastCoord, northCoord) }, COUNTIES_SHAPEFILE, COUNTIES_COLNAME);

            var countyCode = CountyCode.Undefined;
            var zone = zones.First();
            if (!string.IsNullOrEmpty(zone)) {
                countyCode = (CountyCode)System.Enum.Parse(typeof(CountyCode), zone);
            }

            return countyCode;
        }

        /// <summary>
        /// Kustnära (inom 50 km) SWEREFF99
        /// </summary>
        public static IList<bool> GetCloseToCoastIndicators(IList<Point> points, ProjectionInfo projection = null) {
            if (projection != null) {
                //Transform coords from local projection to SWEREFF 99
                foreach (var p in points) {
                    ConvertToProjection(projection, Sweref99, p);
                }
            }

            var zones = GetZoneCodes(points, CLOSE_TO_COAST_SHAPEFILE, CLOSE_TO_COAST_COLNAME);

            var result = new List<bool>();
            foreach (var zone in zones) {
                if (string.IsNullOrEmpty(zone))
                    result.Add(false);
                else {
                    // Only an attribute value of 1 counts as near the coast and any other integer
                    // gives false; a non-numeric value makes int.Parse throw FormatException.
                    var code = int.Parse(zone);
                    result.Add(code == 1 ? true : false);
                }
            }

            return result;
        }

        /// <summary>
        /// Kustnära (inom 50 km) SWEREFF99
        /// </summary>
        public static bool GetCloseToCoastIndicator(double eastCoord, double northCoord, ProjectionInfo projection = null) {
            if (projection != null) {
                //Transform coords from local projection to SWEREFF99
                ConvertToProjection(projection, Sweref99, ref eastCoord, ref northCoord);
            }

            var zones = GetZoneCodes(new List<Point> { new Point(eastCoord, northCoord) }, CLOSE_TO_COAST_SHAPEFILE, CLOSE_TO_COAST_COLNAME);

            var closeToCoast = false;
            var zone = zones.First();
            if (!string.IsNullOrEmpty(zone)) {
                closeToCoast = int.Parse(zone) == 1;
            }

            return closeToCoast;
        }

        /// <summary>
        /// Reprojection here is optional and in place; the public methods pass no projection
        /// because they have already converted.
        /// </summary>
        public static IList<string> GetZoneCodes(IList<Point> points, string shapeFileName, string columnName, ProjectionInfo projection = null) {
            // A null list gives null; an empty list gives an empty result because the feature loop
            // stops at once.
            if (points == null) return null;

            if (projection != null) {
                //Transform coords from local projection to SWEREFF99
                foreach (var p in points) {
                        ConvertToProjection(projection, Sweref99, p);
                }
            }

            // The shapefile is opened on every call and closed before returning.
            var fileSet = FeatureSet.OpenFile(shapeFileName);
            var countPoints = points.Count;

            var result = new List<string>();
            for (var i = 0; i < countPoints; i++) {
                // Pre-filled so that an unmatched point keeps an empty string and the result lines
                // up index for index with the input.
                result.Add("");
            }

            var processed = new bool[countPoints];

            var countUncompletedItems = countPoints;

            // Each point takes its value from the first feature in file order that contains it,
            // and later overlapping features are skipped for it. Example: if features A and B both
            // contain point 0, point 0 gets A's value. With three points, the scan ends as soon as
            // the third is matched, and the remaining features are not read.
            foreach (var f in fileSet.Features) {
                if (countUncompletedItems <= 0) break;

                for (var i = 0; i < countPoints; i++) {
                    if (!processed[i]) {
                        var point = points[i];

                        if (f.Geometry.Contains(point)) {
                            result[i] = f.DataRow[columnName].ToString();
                            processed[i] = true;
                            countUncompletedItems--;
                            // This break only leaves the point loop; the check at the top of the
                            // feature loop then ends the scan.
                            if (countUncompletedItems <= 0)
                                break;
                        }
                    }
                }
            }

            fileSet.Close();

            return result;
        }

        /// <summary>
        /// The array holds x then y for one point. The call reprojects one point starting at index
        /// 0 and overwrites the array before the values are copied back.
        /// </summary>
        private static void ConvertToProjection(ProjectionInfo from, ProjectionInfo to, ref double eastCoord, ref double northCoord) {
            var p = new[] { eastCoord, northCoord };
            var zValues = new double[] { 10.0 };
            Reproject.ReprojectPoints(p, zValues, from, to, 0, 1);
            eastCoord = p[0];
            northCoord = p[1];
        }

        /// <summary>
        /// Writes the converted coordinates into the given Point, so the caller's object changes.
        /// </summary>
        private static void ConvertToProjection(ProjectionInfo from, ProjectionInfo to, Point point) {
            var p = new [] {point.X, point.Y};
            Reproject.ReprojectPoints(p, new double[] { 10.0 }, from, to, 0, 1);
            point.X = p[0];
            point.Y = p[1];
        }
    }
}
