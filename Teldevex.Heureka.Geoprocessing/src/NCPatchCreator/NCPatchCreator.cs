/*
 * Cuts a patch covering a given proportion of a polygon's area out of a stand feature. CreatePatch
 * computes the target area and searches for a rectangle, centred on the stand's bounding-box
 * centre with the same height-to-width ratio, whose intersection with the stand matches that area
 * within a relative tolerance. The patch is returned as a new feature, while the stand feature
 * keeps only the remainder. A circular variant searches the same way over a buffer radius around
 * the bounding-box centre.
 */
using IGeometry = NetTopologySuite.Geometries.Geometry;
using IGeometryFactory = NetTopologySuite.Geometries.GeometryFactory;
using System;
using DotSpatial.Data;
using DotSpatial.Serialization;
using DotSpatial.NTSExtension;
using NetTopologySuite.Geometries;

namespace Teldevex.Heureka.Geoprocessing.NCPatchCreator
{
    public static class NCPatchCreator
    {
        #region extension for IFeature

        public static IFeature CreatePatch(this IFeature standPolygon, double targetAreaProportion, double tolerance = 0.0001)
        {
            // Proportions above 1 throw, and negative ones return null with the stand left
            // unchanged.
            if (targetAreaProportion > 1)
            {
                throw new Exception("Target proportion of concservation patch must be <= 1.0");
            }

            if (targetAreaProportion < 0)
            {
                return null;
            }

            var ntsstand = standPolygon.Geometry;
            var polygonAreaStand = ntsstand.Area;
            var standpolygon = standPolygon.Geometry;

            // For a 2,000 m² stand and a proportion of 0.1, the target is 200 m², and it is
            // accepted when the patch area lies within 199.98–200.02 m² at the default tolerance.
            var targetPatchArea = polygonAreaStand * targetAreaProportion;
            var customRectPatch = createRectangularPatch(standpolygon, targetPatchArea, tolerance);
            // The input feature is modified: its geometry is replaced by a copy of the stand minus
            // the patch.
            var standPolygonNew = standpolygon.Difference(customRectPatch);
            standPolygon.Geometry = standPolygonNew.Copy();
            return new Feature(customRectPatch);
        }

        /// <summary>
        /// Creates a circular patch using the Bounding box center as the centroid. Optimizes the circle size using bisection.
        /// </summary>
        /// <param name="geometry">Geometry to get the patch for</param>
        /// <param name="targetPatchArea">Target patch area</param>
        /// <param name="tolerance">patch area tolerance, default 0.0001</param>
        /// <returns></returns>
        private static IGeometry createCircularPatch(IGeometry geometry, double targetPatchArea, double tolerance)
        {
            IGeometry customPatch;
            var env = geometry.EnvelopeInternal.ToExtent();
            Coordinate c = env.Center;
            var bufferPoint = new Feature(FeatureType.Point, new System.Collections.Generic.List<Coordinate> { c });
            // The search radius starts between the radius of a full circle of the target area and
            // the bounding-box diagonal; a clip that is too large lowers the upper bound, and one
            // that is too small raises the lower bound.
            double lowerLimit = Math.Sqrt(targetPatchArea / Math.PI);
            double upperLimit = Math.Sqrt((env.Height * env.Height) + (env.Width * env.Width));
            while (true)
            {
                var bufferWidth = 0.5 * (lowerLimit + upperLimit);
                var buffer = FeatureExt.Buffer(bufferPoint, bufferWidth);
                customPatch = geometry.Intersection(buffer.Geometry);
                var area = customPatch?.Area ?? 0;
                if (area > (1+tolerance) * targetPatchArea)
                {
                    upperLimit = bufferWidth;
                }
                else if (area < (1-tolerance)*targetPatchArea)
                {
                    lowerLimit = bufferWidth;
                }
                else
                {
                    break;
                }
            }
            return customPatch;
        }



        /// <summary>
        /// Creates a rectangular patch using the Bounding box center as the centroid. Optimizes the rectangle size using bisection.
        /// </summary>
        /// <param name="geometry">Geometry to get the patch for</param>
        /// <param name="targetPatchArea">Target patch area</param>
        /// <param name="tolerance">patch area tolerance, default 0.0001</param>
        /// <returns></returns>
        private static IGeometry createRectangularPatch(IGeometry geometry, double targetPatchArea, double tolerance)
        {
            IGeometry customPatch;
            var env = geometry.EnvelopeInternal.ToExtent();
            IGeometryFactory factory = geometry.Factory;

            // Here the bounds are reversed in meaning: lowerLimit starts at the full envelope
            // width and upperLimit at the width of an aspect-matched rectangle whose own area
            // equals the target, so a clip that is too large moves lowerLimit down.
            double heightWidthRatio = env.Height / env.Width;
            double lowerLimit = env.Width;
            // With a 100 × 50 envelope and a 1,000 m² target, this is √(1000/0.5) ≈ 44.7, so the
            // first trial width is about 72.4 and its height 36.2.
            double upperLimit = Math.Sqrt(targetPatchArea / heightWidthRatio);

            while (true)
            {
                var width = 0.5 * (upperLimit + lowerLimit);
                var height = width * heightWidthRatio;
                var buffPolygon = new Envelope(env.Center.X - (0.5 * width), env.Center.X + (0.5 * width), env.Center.Y - (0.5*height), env.Center.Y + (0.5 * height));
                var rectanglePatch = factory.CreateGeometry(buffPolygon.ToPolygon());
                customPatch = geometry.Intersection(rectanglePatch);
                var area = customPatch?.Area ?? 0;
                if (area > (1+ tolerance) * targetPatchArea)
                {
                    lowerLimit = width;
                }
                else if (area < (1 - tolerance) * targetPatchArea)
                {
                    upperLimit = width;
                }
                else
                {
                    break;
                }
            }
            return customPatch;
        }

        #endregion

    }
}
