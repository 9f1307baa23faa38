/*
 * Cuts a patch with a given share of a polygon's area out of a feature. The patch is the
 * intersection of the polygon with a rectangle shaped like its envelope and centred on the
 * centroid, and the rectangle's width is found by bisection. CreatePatch makes up to five
 * attempts, moving the rectangle by a random offset after the first. On success it replaces the
 * feature's geometry with the remainder and returns the patch as a new feature.
 * createCircularPatch runs the same kind of bisection on the radius of a buffer around the
 * envelope centre.
 */
using System;
using DotSpatial.Data;
using DotSpatial.NTSExtension;
using DotSpatial.Serialization;
using IGeometry = NetTopologySuite.Geometries.Geometry;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
	public static class NCPatchCreatorExtension
	{
		/// <summary>
		/// Sets geometry to new, smaller geometry.
		/// A new polygon is returned with the rest of the geometry.
		/// This is somewhat optimised due to the nature of patches.
		/// But this is the only patch creator method available.
		/// </summary>
		/// <param name="standPolygon">The extended geometry</param>
		/// <param name="targetAreaProportion">the BE</param>
		/// <param name="tolerance">The tolerances.</param>
		/// <returns>Size reduced polygon consisting of i.e. the heureka geometry</returns>
		public static IFeature CreatePatch(this IFeature standPolygon,
		    double targetAreaProportion,
		    double tolerance = 0.001)
		{
			// A proportion above 1 throws and a negative one returns null; 0 still runs, with a
			// target area of 0.
			if (targetAreaProportion > 1d)
				throw new Exception("Target proportion of concservation patch must be <= 1.0");
			if (targetAreaProportion < 0)
				return null;

			var stra = standPolygon.Geometry.Area;
			var g = standPolygon.Geometry;
			var targetArea = stra * targetAreaProportion;

			IGeometry subPoly = null;
			IGeometry remainingGeometry = null;
			// Attempt 0 is centred on the centroid; attempts 1 to 4 shift the rectangle. A null
			// patch or a TopologyException moves on to the next attempt.
			for (int count = 0; count < 5; count++)
			{
				try
				{
					subPoly = createRectangularPatch(g, targetArea, tolerance, count);
					if (subPoly == null)
					{
						continue;
					}

					remainingGeometry = g.Difference(subPoly);
					if (remainingGeometry != null)
					{
						break;
					}
				}
				catch (TopologyException)
				{
					/* Ignore */
				}
			}
			if (subPoly != null && remainingGeometry != null)
			{
				// The caller's feature is modified: afterwards its geometry is only the part left
				// outside the patch.
				standPolygon.Geometry = remainingGeometry.Copy();
				IFeature feat = new Feature(subPoly);
				return feat;
			}
			return null;
		}

		private static IGeometry createCircularPatch(
		    IGeometry geometry,
		    double targetPatchArea,
		    double tolerance)
		{
				IGeometry intersection;
				var env = geometry.EnvelopeInternal.ToExtent();
				var ptg = new Feature(FeatureType.Point, new[] { env.Center });
				// The radius of a circle of exactly the target area is the lower bound, because
				// the intersection cannot be larger than the circle. For example, a target of
				// 314.16 gives 10. The envelope diagonal is the upper bound.
				var minRadius = Math.Sqrt(targetPatchArea / Math.PI);
				var maxRadius = Math.Sqrt(env.Height * env.Height + env.Width * env.Width);
				// There is no iteration limit: the loop ends only when the patch area falls within
				// the tolerance band around the target.
				while (true)
				{
					var avgRadius = 0.5 * (minRadius + maxRadius);
					var buf = ptg.Buffer(avgRadius);
					
					intersection = geometry.Intersection(buf.Geometry);

					var patchArea = intersection != null ? intersection.Area : 0;
					if (patchArea > (1 + tolerance) * targetPatchArea)
						maxRadius = avgRadius;
					else
					{
						if (patchArea < (1 - tolerance) * targetPatchArea)
							minRadius = avgRadius;
						else
							break;
					}
				}

				return intersection;
		}

		private static IGeometry createRectangularPatch(
		    IGeometry geometry,
		    double targetPatchArea,
		    double tolerance,
		    int attempt = 0)
		{
				IGeometry intersection;
				var env = geometry.EnvelopeInternal.ToExtent();
				var factory = geometry.Factory;
				// Every trial rectangle keeps this height-to-width ratio, so it is shaped like the
				// envelope.
				double ratio = env.Height/env.Width;
				// minWidth starts at the envelope width and maxWidth at the width whose rectangle
				// area equals the target. For example, an envelope of 100×50 with a target of 500
				// gives ratio 0.5, minWidth 100 and maxWidth √1000 ≈ 31.6.
				double minWidth = env.Width;
				double maxWidth = Math.Sqrt(targetPatchArea / ratio);
				var rand = new Random();
				// The offset is zero on the first attempt; on later attempts it lies in [0,
				// attempt) for each axis.
				var offsetX = attempt == 0 ? 0 : rand.NextDouble() * attempt;
				var offsetY = attempt == 0 ? 0 : rand.NextDouble() * attempt;
				var ptg = geometry.Centroid;
				int fInnerCtr = 0;
				do
				{
					var width = 0.5 * (maxWidth + minWidth);
					var height = width*ratio;
					var rect = factory.CreateGeometry(new Envelope(
					    offsetX + ptg.X - 0.5 * width, 
					    offsetX + ptg.X + 0.5 * width,
					    offsetY + ptg.Y - 0.5 * height, 
					    offsetY + ptg.Y + 0.5 * height).ToPolygon());
			
					intersection = geometry.Intersection(rect);

					var patchArea = intersection != null ? intersection.Area : 0;
					// A patch that is too large replaces minWidth and one that is too small
					// replaces maxWidth, so the bounds close in on a width whose patch is within
					// the tolerance band.
					if (patchArea > (1 + tolerance) * targetPatchArea)
						minWidth = width;
					else
					{
						if (patchArea < (1 - tolerance) * targetPatchArea)
							maxWidth = width;
						else
							return intersection;
					}

					fInnerCtr++;
				} while(fInnerCtr <= 20 || 
				        !(Math.Abs(minWidth - maxWidth) < 1e-6));

				return null;
		}
	}
}
