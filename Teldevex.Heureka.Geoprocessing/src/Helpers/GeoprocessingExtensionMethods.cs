using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DotSpatial.Data;
using IGeometry = NetTopologySuite.Geometries.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Overlay;
using NetTopologySuite.Operation.Union;
using NetTopologySuite.Operation.Buffer;

using NetTopologySuite.Precision;

namespace Teldevex.Heureka.Geoprocessing.Helpers
{
    public static class GeoprocessingExtensionMethods
    {
        // Determines whether the feature is within the given distance of any feature in the feature set.
        public static bool IsWithinDistanceOf(this IFeature feature, IFeatureSet featureSet, double distance)
        {
            // An empty feature set gives false.
            return featureSet.Features.Any(f => f.Geometry.IsWithinDistance(feature.Geometry, distance));
        }

        public static DataTable CloneDataTable(this DataTable sourceTable)
        {
            DataTable destinationTable = sourceTable.Clone();
            // This is due to the way Clone() handles setting the DataType for DataColumns.  Since DotSpatial.Data.FeatureDataTable
            // reserves columns in the DataTable for feature geometries, these column types are not set and 
            // an exception is thrown when trying to add values in this column.
            destinationTable.Columns.Clear();
            foreach (DataColumn column in sourceTable.Columns)
            {
                // Only name and type are carried over, so keys, constraints, defaults and
                // expressions are dropped, and no rows are copied.
                destinationTable.Columns.Add(new DataColumn(column.ColumnName, column.DataType));
            }
            return destinationTable;
        }

        // Used to make case-insensitive comparisons
        public static DataColumn GetColumnCaseInsensitive(this DataTable dt, string columnName)
        {
            // Returns the first match under the current culture, or null when no column matches.
            foreach (DataColumn dc in dt.Columns)
                if (string.Equals(dc.ColumnName, columnName, StringComparison.CurrentCultureIgnoreCase))
                    return dc;
            return null;
        }


        /// <summary>
        /// Buffers geometry using NetTopology suite. Faster than DotSpatial
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static IFeature NTSBuffer(this IFeature feature, double distance)
        {
            // A negative distance shrinks polygons. Only the geometry goes into the new feature,
            // not the attributes of the input.
            var bufferGeometry = BufferOp.Buffer(feature.Geometry, distance);
            return new Feature(bufferGeometry);
        }

        /// <summary>
        /// Finds intersection using NTS intersection, which is faster than DotSpatial
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="otherFeature"></param>
        /// <returns></returns>
        public static IFeature NTSIntersection(this IFeature feature, IFeature otherFeature)
        {
            IGeometry thisGeom = feature.Geometry;
            IGeometry otherGeom = otherFeature.Geometry;
            // The result may be an empty geometry when the inputs do not overlap.
            var result = OverlayOp.Overlay(thisGeom, otherGeom, SpatialFunction.Intersection);
            return new Feature(result);
        }

        /// <summary>
        /// Overloaded method to find intersection using OverlayOp.Overlay.
        /// </summary>
        /// <param name="thisGeom"></param>
        /// <param name="otherGeom"></param>
        /// <returns></returns>
        public static IGeometry NTSIntersection(this IGeometry thisGeom, IGeometry otherGeom)
        {
            return OverlayOp.Overlay(thisGeom, otherGeom, SpatialFunction.Intersection);
        }

        /// <summary>
        /// The intersection is returned in both the ntsIntersecion object and as a feature
        /// </summary>
        /// <param name="thisGeom"></param>
        /// <param name="otherGeom"></param>
        /// <param name="ntsIntersecion"></param>
        /// <returns></returns>
        public static IFeature NTSIntersection(this IGeometry thisGeom, IGeometry otherGeom, out IGeometry ntsIntersecion)
        {
            ntsIntersecion = OverlayOp.Overlay(thisGeom, otherGeom, SpatialFunction.Intersection);
            return new Feature(ntsIntersecion);
        }


        /// <summary>
        /// Use Enhanced intersection - can fix ArgumentExceptions when using Overlay.Intersection (which doesn't work for "empty" intersections)
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="otherFeature"></param>
        /// <returns></returns>
        public static IFeature NTSIntersectionEnhancedPrecision(this IFeature feature, IFeature otherFeature)
        {
            IGeometry thisGeom = feature.Geometry;
            IGeometry otherGeom = otherFeature.Geometry;
            // EnhancedPrecisionOp first tries the plain overlay and falls back to a common-bits
            // precision method if that throws.
            var result = EnhancedPrecisionOp.Intersection(thisGeom, otherGeom);
            return new Feature(result);
        }

        /// <summary>
        /// Unions a single feature with another single feature using NTS
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="otherFeature"></param>
        /// <returns></returns>
        public static IFeature NTSUnion(this IFeature feature, IFeature otherFeature)
        {
            IGeometry thisGeom = feature.Geometry;
            IGeometry otherGeom = otherFeature.Geometry;
            // The result may be a multi-geometry when the two inputs do not touch.
            var result = UnaryUnionOp.Union(new IGeometry[] { thisGeom, otherGeom });
            return new Feature(result);
        }

        /// <summary>
        /// Unions a featureSet using UnaryUnionOp on an array. Arrays are usually preferred as it seems NTS methods usually
        /// aren't well suited for processsing large lists (out of memory exceptions)
        /// </summary>
        /// <param name="featureSet"></param>
        /// <returns></returns>
        public static IFeature NTSUnion(this IFeatureSet featureSet)
        {
            // Materialised as an array before the union, as the summary above explains.
            var result = UnaryUnionOp.Union(featureSet.Features.Select(f => f.Geometry).ToArray());
            return new Feature(result);
        }

        public static IGeometry NTSUnion(this IGeometry[] geomArray)
        {
            return UnaryUnionOp.Union(geomArray);
        }

        /// <summary>
        /// Dotspatial implementation of buffer is slow - only use when creating new buffers, not when iterating over a function or in other cases when speed is important
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static IFeature DSBuffer(this IFeature feature, double distance)
        {
            return FeatureExt.Buffer(feature, distance);
        }

        /// <summary>
        /// Replaces each MultiPolygon with its parts as separate features. Polygons and all other
        /// geometry types are left as they are.
        /// </summary>
        public static void SplitMultipolygonsToSinglePolygons(this IFeatureSet fs)
        {
            // Parts and ids are collected first, because changing fs.Features while enumerating it
            // would throw.
            var fidToRemove = new List<int>();
            var polygonsFromMultiPolygon = new List<IGeometry>();
            foreach (var feature in fs.Features)
            {
                if (feature.Geometry.OgcGeometryType == OgcGeometryType.MultiPolygon)
                {
                    for (var i = 0; i < feature.Geometry.NumGeometries; i++)
                    {
                        var subGeometry = feature.Geometry.GetGeometryN(i);
                        polygonsFromMultiPolygon.Add(subGeometry);
                    }
                    fidToRemove.Add(feature.Fid);
                }
            }
            if (fidToRemove.Count > 0)
            {
                fs.RemoveShapesAt(fidToRemove);
                foreach (var geom in polygonsFromMultiPolygon)
                {
                    // Parts are appended at the end, so the feature order changes.
                    fs.Features.Add(geom);
                }
            }

            // Envelopes are refreshed for every feature, including the ones that were not split.
            foreach (var feature in fs.Features)
            {
                feature.UpdateEnvelope();
            }
        }
    }
}
