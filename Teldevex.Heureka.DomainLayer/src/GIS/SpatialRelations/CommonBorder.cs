using System;
using DotSpatial.Data;
using NetTopologySuite.Geometries;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    public static class CommonBorder
    {
        /// <summary>
        /// Calculate the length of the border between two polygons in whole meters (rounded up)
        /// </summary>
        /// <param name="f1">Polygon</param>
        /// <param name="f2">Polygon</param>
        /// <returns>Null if no common border could be determined, otherwise length in meters</returns>
        public static int? Calculate(IFeature f1, IFeature f2)
        {
            // Polygons that only touch still intersect in a line or point, so a shared edge shows
            // up here as line geometry rather than area.
            IFeature result = f1.Intersection(f2);
            if (result != null)
                return calculateBorder(result.Geometry);

            return null;
        }

        /// <summary>
        /// Recursive function to calculate the total length of a complex geometry
        /// </summary>
        /// <param name="geometry">Geometry</param>
        /// <returns>Total length in whole meters (rounded up)</returns>
        private static int? calculateBorder(Geometry geometry)
        {
            if (geometry is LineString)
                return (int) Math.Ceiling(((LineString) geometry).Length);
            if (geometry is MultiLineString)
                return (int)Math.Ceiling(((MultiLineString)geometry).Length);
            // A corner-only contact counts as a border of length 0, which is still reported as
            // neighbours rather than null.
            if (geometry is Point || geometry is MultiPoint)
                return 0;
            if (geometry is GeometryCollection)
            {
                // Stays null until some part yields a length, so a collection with no line or
                // point parts returns null, not 0.
                int? total = null;
                foreach (var geom in ((GeometryCollection)geometry).Geometries)
                {
                    var b = calculateBorder(geom);
                    if (b != null)
                    {
                        if(total == null)
                            total = 0;
                        total += b;
                    }
                }
                return total;
            }
            // Anything else, such as a polygon from overlapping areas, gives null and is not
            // treated as a border.
            return null;
        }

    }
}
