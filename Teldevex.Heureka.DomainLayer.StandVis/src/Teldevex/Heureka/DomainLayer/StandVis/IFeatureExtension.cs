namespace Teldevex.Heureka.DomainLayer.StandVis
{
    using System;
    using System.Linq;
    using DotSpatial.Data;
    using Teldevex.Heureka.BaseLayer.Geometry2d;
    using NetTopology = NetTopologySuite.Geometries;

    public static class IFeatureExtension
    {
        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Determines if the specified point is inside the current feature polygon(-s).
        /// </summary>
        /// ------------------------------------------------------------------------------------
        public static bool IsPointInside(this IFeature feature, PointD point)
        {
            var p = new NetTopology.Point(point.X, point.Y);
            return feature.Geometry.Contains(p);
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Finds how much of the input circle that is inside this feature (i.e. inside one of
        /// its polygons).
        /// NOTE: Only works for featuers without donut shaped polygons.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        public static double PercentageOfCircleInside(this IFeature feature, CircleF circle)
        {
            if (feature == null)
                return 0;

            var a = new NetTopology.Point(circle.Center.X, circle.Center.Y);
            var c = a.Buffer(circle.Radius);
            var intersectionFeature = feature.Intersection(c);
            var circleArea = circle.Radius * circle.Radius * Math.PI;
            return  intersectionFeature.Geometry.Area / circleArea;
        }
    }
}
