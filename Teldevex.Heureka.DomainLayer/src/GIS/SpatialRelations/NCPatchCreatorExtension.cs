/*
 * Carves a rectangular patch out of a stand polygon so that the patch's overlap with the stand
 * matches a set share of the stand's area, then replaces the stand's geometry with what is left.
 * CreatePatch makes up to five tries. Each try calls the rectangle search with the try number,
 * which can shift the rectangle away from the stand centroid, and then subtracts the result from
 * the stand. The search bisects a single scale that sets both sides of the rectangle at the stand
 * envelope's aspect ratio, and judges each candidate by the area of its intersection with the
 * stand. The input feature is changed only when both a patch and a remainder were produced.
 */
using DotSpatial.Data;
using DotSpatial.NTSExtension;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    /// <summary>
    /// Extension methods for creating conservation patches within a forest stand.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class provides functionality for partitioning forest stand polygons into
    /// conservation patches, which are areas set aside for protection of biodiversity.
    /// </para>
    /// <para>
    /// In the Heureka system, conservation patches represent a proportion  of each stand that is allocated for 
    /// conservation purposes rather than production forestry. These patches can be
    /// treated with constraints or explicitly modeled in the simulation.
    /// </para>
    /// <para>
    /// The current implementation supports two shapes for patches: circular (not recommended by many ecologists) and rectangular (recommended).
    /// </para>
    /// </remarks>
    public static class NCPatchCreatorExtension
    {


        /// <summary>
        /// Creates a conservation patch from a forest stand polygon.
        /// </summary>
        /// <param name="standPolygon">The forest stand polygon feature.</param>
        /// <param name="targetAreaProportion">Proportion of the stand to be allocated as conservation patch (0.0-1.0).</param>
        /// <param name="tolerance">Allowable error in patch size as a proportion of target area (default: 0.001).</param>
        /// <returns>The conservation patch feature, or null if creation failed.</returns>
        /// <exception cref="Exception">Thrown when target proportion exceeds 1.0.</exception>
        /// <remarks>
        /// <para>
        /// This method modifies the input stand polygon by removing the conservation patch 
        /// from it, so that the stand polygon only represents the production forest area.
        /// </para>
        /// <para>
        /// A rectangular patch with a slightly randomized position is created. Patch size is adjusted iteratively until the target area is achieved
        /// within the specified tolerance or the maximum number of attempts is reached.
        /// </para>
        /// <para>
        /// Rectangle shape is recommended by ecologists over the circular (blob) shape to provide protection for natural processes, such as fires.
        /// </para>
        /// </remarks>

        public static IFeature CreatePatch(this IFeature standPolygon, double targetAreaProportion, double tolerance = 0.001)
        {
            // Proportions above 1 are rejected outright, while negative ones yield null and leave
            // the stand untouched; a proportion of exactly 1 passes through.
            if (targetAreaProportion > 1.0 )
            {
                throw new Exception("Target proportion of concservation patch must be <= 1.0");
            }
            else if (targetAreaProportion < 0)
            {
                return null;
            }

            double srcArea = standPolygon.Geometry.Area;
            Geometry geomStand = standPolygon.Geometry;
            // Example: a stand area of 40000 with proportion 0.1 gives targetArea 4000, and with
            // the default tolerance the search accepts any overlap between 3996 and 4004.
            double targetArea = srcArea * targetAreaProportion;

            Geometry patch = null;
            Geometry subtractedStand = null;
            
            // Each of the five tries starts a fresh search. Try 0 is centred on the centroid, and
            // later tries add a random shift of up to i units, so a try that failed or threw can
            // succeed at another position.
            for (int i = 0; i < 5; i++) {
                try
                {
                    patch = createRectangularPatch(geomStand, targetArea, tolerance, attempt : i);
                    if (patch != null)
                    {
                        // The remainder is always taken from the original stand geometry, so
                        // nothing from an earlier try carries over.
                        subtractedStand = geomStand.Difference(patch);
                        if(subtractedStand!=null)   break;
                    }
                }
                catch (TopologyException tex)
                {
                    // A topology failure in the intersection or the difference abandons only this
                    // try. The result below is null unless some try reached the break with both
                    // geometries set.
                    continue;
                }

            }

            if (patch != null && subtractedStand != null)
            {
                // From here on the caller's feature holds only the production area;
                // NcPatchesCalculator reads this changed geometry back as the stand remainder.
                standPolygon.Geometry = subtractedStand.Copy();
                // The patch comes back as a new feature built from the geometry alone, carrying
                // none of the stand's attribute values.
                return new Feature(patch);
            }

            return null;

            //No Exception is thrown if patch cannot be created within the treatment unit; this is a common problem for small treatmant unites.
        }


        /// <summary>
        /// Creates a circular conservation patch from a forest stand polygon.
        /// </summary>
        /// <param name="geometry">The forest stand geometry.</param>
        /// <param name="targetPatchArea">Target area for the conservation patch.</param>
        /// <param name="tolerance">Allowable error in patch size as a proportion of target area.</param>
        /// <returns>The conservation patch geometry, or null if creation failed.</returns>
        /// <remarks>
        /// The circular patch is placed at the center of the stand's bounding box and 
        /// adjusted iteratively until its area is within the specified tolerance of the target area.
        /// </remarks>
        private static Geometry createCircularPatch(Geometry geometry, double targetPatchArea, double tolerance)
        {
            //1) Fit circular patch inside polygon's rectangular envelope. Patch is initially placed at center of polygon.
            Geometry patch;
            var entwlope = geometry.EnvelopeInternal.ToExtent();
            var cp = new Feature(FeatureType.Point, new List<Coordinate>{entwlope.Center});

            // 2) Apply binary search to adjust circular patch since buffer is 'inaccurate' regarding area.
            double low = Math.Sqrt(targetPatchArea / Math.PI);
            double high = Math.Sqrt(entwlope.Height * entwlope.Height + entwlope.Width * entwlope.Width);

            while (true)
            {
                double radius = 0.5 * (low + high);
                var circle = cp.Buffer(radius);

                //Check area of intersection between circle and stand polygon to adjust circular patch to a proper size.
                patch = geometry.Intersection(circle.Geometry);
                double patchArea = patch?.Area ?? 0.0;
                if (patchArea > (1 + tolerance) * targetPatchArea)
                {
                    high = radius;
                    continue;
                }
                if (patchArea < (1 - tolerance) * targetPatchArea)
                {
                    low = radius;
                    continue;
                }
                break;
            }
            return patch;
        }


        /// <summary>
        /// Creates a rectangular conservation patch from a forest stand polygon.
        /// </summary>
        /// <param name="geometry">The forest stand geometry.</param>
        /// <param name="targetPatchArea">Target area for the conservation patch.</param>
        /// <param name="tolerance">Allowable error in patch size as a proportion of target area.</param>
        /// <param name="attempt">The current attempt number, used to adjust patch placement.</param>
        /// <returns>The conservation patch geometry, or null if creation failed after maximum attempts.</returns>
        /// <remarks>
        /// <para>
        /// The rectangular patch is placed at the centroid of the stand with slight 
        /// randomization based on the attempt number. Patch dimensions are adjusted iteratively
        /// until its area is within the specified tolerance of the target area.
        /// </para>
        /// <para>
        /// This method implements a binary search algorithm to find the correct scale and
        /// a random placement offset to achieve a patch area close to the target.
        /// </para>
        /// </remarks>
        private static Geometry createRectangularPatch(Geometry geometry, double targetPatchArea, double tolerance, int attempt=0)
        {
            //1) Fit rectangular patch inside polygon's rectangular envelope. 
            //Initially, the patch height and width will have constant aspect ratio, but will work as two parameters for
            //fitting the area of the patch to the target area.
            Geometry patch;
            var entwlope = geometry.EnvelopeInternal.ToExtent();
            GeometryFactory gf = geometry.Factory;

            // The rectangle keeps the envelope's shape: its x extent is scale and its y extent is
            // scale times this ratio, so its area is scale squared times aspectRatio.
            double aspectRatio = entwlope.Height / entwlope.Width;
            // Going by the code, height and width are the upper and lower bounds of the scale
            // search. At this upper bound, with no shift, the rectangle covers the whole envelope.
            double height = entwlope.Width;
            // The lower bound is the scale at which the full rectangle has exactly the target
            // area. The overlap with the stand can never exceed the rectangle, so smaller scales
            // are always too small. Example: an envelope 200 wide and 100 high gives ratio 0.5,
            // and a target of 5000 gives a lower bound of 100 against an upper bound of 200.
            double width = Math.Sqrt(targetPatchArea/aspectRatio);


            //We place the patch in the center of the stand and then, if the patch size is within the proper range, we then randomize the patch pposition a little
            Random rnd = new Random();
            // Offsets lie between 0 and the try number in coordinate units, always in the positive
            // x and y direction. They are drawn once per call, so they stay fixed for the whole
            // search.
            double randomXffset = attempt == 0 ? 0.0 : rnd.NextDouble() * (attempt);
            double randomYffset = attempt == 0 ? 0.0 : rnd.NextDouble() * (attempt);
            

            // 2) Apply binary search to adjust rectangular patch to the target area.

            //We need to check max size of patch given that it has to be within the envelope.
            var centroid = geometry.Centroid;

            int loop = 0;
            do
            {
                // Each pass tests the midpoint of the bounds. In the example above the first
                // rectangle is 150 by 75, with area 11250; if its overlap with the stand exceeds
                // 5005, the upper bound drops to 150.
                double scale = 0.5 * (width + height);
                double patchWidth = scale * aspectRatio;
                // Envelope takes minX, maxX, minY, maxY, so the rectangle is centred on the
                // shifted centroid.
                var rectangle = gf.CreateGeometry(new Envelope(
                    randomXffset + centroid.X - 0.5 * scale, randomXffset + centroid.X + 0.5 * scale, 
                    randomYffset + centroid.Y - 0.5 * patchWidth, randomYffset + centroid.Y + 0.5 * patchWidth).ToPolygon());

                //Check area of intersection between rectangle and stand polygon to adjust rectangular patch to a proper size.
                patch = geometry.Intersection(rectangle);
                // A null or empty intersection counts as zero area, so it raises the lower bound.
                double patchArea = patch?.Area ?? 0.0;
                if (patchArea > (1 + tolerance) * targetPatchArea)
                {
                    // A continue inside a do-while jumps to the loop condition, so every pass,
                    // accepted or not, counts toward loop.
                    height = scale;
                    continue;
                }
                if (patchArea < (1 - tolerance) * targetPatchArea)
                {
                    width = scale;
                    continue;
                }
                // The first rectangle whose overlap falls inside the tolerance band is returned at
                // once.
                return patch;
            } while (++loop <= 20 || !(Math.Abs(height - width) < 1e-6));

            // Reaching here means more than 20 passes ran and the bounds came within 1e-6 of each
            // other without an overlap inside the band; CreatePatch treats the null as a failed
            // try.
            patch = null; //we don't find the right rectangular shape within the attempts...

            return patch;
        }
    }
}
