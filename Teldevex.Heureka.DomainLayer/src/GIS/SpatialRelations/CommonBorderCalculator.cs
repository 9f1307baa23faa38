/*
 * Measures how long the shared border of two features is by intersecting them with DotSpatial and
 * adding up the lengths of the line parts of the result. Calculate runs the intersection and
 * handles its failures, and calculateBorder walks the resulting NetTopologySuite geometry
 * recursively.
 */
namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    using DotSpatial.Data;
    using NetTopologySuite.Geometries;

    public static class CommonBorderCalculator
    {
        /// <summary>
        /// Determine the elngth of the border between two treatment unit shape files. Shape files are generated in SweHarvestPrepTool.
        /// </summary>
        /// <param name="f1">File of the first TU</param>
        /// <param name="f2">File of the second TU</param>
        /// <param name="checklineOnly">Indicates wether only lines are considered (RoadPoints are measured as Point, thus they are not meant for measurement).</param>
        /// <returns>Length of the border between f1 and f2 in meter</returns>
        public static double? Calculate(IFeature f1, IFeature f2, bool checklineOnly = false)
        {
            try // f1.Intersection(...) may throw an exception
            {
                var resultFeatureSet = new FeatureSet();
                // A null intersection leads to the null return below, while a TopologyException
                // yields 0 instead.
                var intersectionFeature = f1.Intersection(f2, resultFeatureSet, FieldJoinType.All);
                if (intersectionFeature != null)
                {
                    return calculateBorder(intersectionFeature.Geometry, checklineOnly);
                }
            }
            catch (TopologyException)
            {
                // Occurs if to treatment units overlap on a corner
                return 0d;
            }

            return null;
        }
        /// <summary>
        /// Lines give their length, and points give 0, or null when checkLineOnly is set.
        /// Collections sum the children that gave a value and return null if none did, and any
        /// other geometry, such as a polygon-shaped overlap, gives null. For example, a collection
        /// of a 12.5 line and a point gives 12.5, while a lone point with checkLineOnly set gives
        /// null.
        /// </summary>
        private static double? calculateBorder(Geometry geometry, bool checkLineOnly = false)
        {
            if (geometry is LineString)
            {
                return ((LineString)geometry).Length;
            }
            if (geometry is MultiLineString)
            {
                return ((MultiLineString)geometry).Length;
            }
            if (geometry is Point || geometry is MultiPoint)
            {
                // Due to rounding errors we may find point only situations.
                return checkLineOnly ? (double?)null : 0d;
            }
            if (geometry is GeometryCollection)
            {
                double? result = null;
                var collection = (GeometryCollection)geometry;
                foreach (var child in collection.Geometries)
                {
                    var currentResult = calculateBorder(child, checkLineOnly);
                    if (currentResult.HasValue)
                    {
                        result = (result ?? 0) + currentResult;
                    }
                }
                return result;
            }

            return null;
        }
    }
}
