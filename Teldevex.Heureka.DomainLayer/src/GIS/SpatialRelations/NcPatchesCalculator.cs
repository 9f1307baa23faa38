/*
 * Builds a new polygon layer that holds two separate features for every source stand that received
 * a patch: its remaining production area and its conservation patch. Stands are processed in
 * parallel. Each worker reads the stand's NCproportion, lets CreatePatch cut the patch and shrink
 * the stand's own geometry, and drops both shapes into a thread-safe bag. The bag is then copied
 * into a fresh feature set with its own two-column table and the source projection.
 */
using DotSpatial.Data;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Threading.Tasks;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    /// <summary>
    /// Calculates conservation patches for each feature in a forest stand feature set.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class processes a feature set containing forest stands, creating conservation patches 
    /// within each stand based on the stand's assigned conservation proportion (NCproportion attribute).
    /// </para>
    /// <para>
    /// For each stand in the input feature set, this class:
    /// </para>
    /// <list type="number">
    /// <item><description>Creates a conservation patch of the specified size using NCPatchCreatorExtension</description></item>
    /// <item><description>Adds the remaining stand area as a feature with IsPatch=0</description></item>
    /// <item><description>Adds the conservation patch as a feature with IsPatch=1</description></item>
    /// </list>
    /// <para>
    /// The resulting feature set preserves the spatial reference system of the input and
    /// includes standard attributes like StandId and IsPatch for identifying spatial objects.
    /// </para>
    /// </remarks>
    public class NcPatchesCalculator
    {
        private readonly IFeatureSet _sourceFeatureSet;

        public NcPatchesCalculator(IFeatureSet sourceFeatureSet)
        {
            _sourceFeatureSet = sourceFeatureSet;
        }


        /// <summary>
        /// Creates a new feature set with both stand remainders and conservation patches.
        /// </summary>
        /// <returns>A feature set containing stand polygons with conservation patches, or null if the source feature set 
        /// doesn't contain the required NCproportion column.</returns>
        /// <exception cref="ApplicationException">Thrown when an error occurs during patch creation.</exception>
        /// <remarks>
        /// <para>
        /// The method processes features in parallel using Parallel.ForEach for improved performance.
        /// </para>
        /// <para>
        /// The resulting feature set preserves the spatial reference system of the input and
        /// includes standard attributes like StandId and IsPatch.
        /// </para>
        /// </remarks>
        public IFeatureSet CreateNewFeatureSet()
        {
            // Without the NCproportion column no stand is touched and null is returned.
            if (!_sourceFeatureSet.DataTable.Columns.Contains("NCproportion"))
            {
                return null;
            }

            // A ConcurrentBag is used because parallel workers add to it at the same time. It
            // keeps no order, so a stand's remainder and patch need not end up next to each other
            // in the result.
            var newFeatures = new ConcurrentBag<tempFeature>();
            Parallel.ForEach(_sourceFeatureSet.Features, (feature) =>
            {
                try
                {
                    // The cast unboxes, so the column must hold double values; a DBNull or another
                    // numeric type throws here and is rethrown below.
                    var ncPropTarget = (double)feature.DataRow["NCproportion"];
                    // On success CreatePatch overwrites feature.Geometry with the remainder, which
                    // is why the remainder is read from feature.Geometry after this call. Stands
                    // that get no patch are left out of the result altogether.
                    var patch = NCPatchCreatorExtension.CreatePatch(feature, ncPropTarget);
                    if (patch != null)
                    {
                        newFeatures.Add(new tempFeature(false, feature.Geometry));
                        newFeatures.Add(new tempFeature(true, patch.Geometry));
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is kept. Parallel.ForEach gathers exceptions from its
                    // workers into an AggregateException thrown to the caller.
                    throw new ApplicationException(ex.Message);
                }
            });


            var result = new FeatureSet
            {
                FeatureType = FeatureType.Polygon,
                Projection = _sourceFeatureSet.Projection
            };

            // None of the source attribute columns are carried over; the result has only these
            // two.
            result.DataTable = new DataTable();
            result.DataTable.Columns.Add("StandId", typeof(string));
            result.DataTable.Columns.Add("IsPatch", typeof(int));
            
            foreach (var feature in newFeatures)
            {
                var f = new Feature(feature.Geometry);
                result.Features.Add(f);

                // StandId is built from the new feature's Fid in the result, giving values such as
                // "3_NC", not from any source attribute, so it does not tie a patch to its stand.
                f.DataRow["StandId"] = $"{f.Fid}_NC";
                f.DataRow["IsPatch"] = feature.IsPatch ? 1 : 0;
            }

            return result;


        }



        /// <summary>
        /// Internal class used to temporarily store generated features before adding them to the result feature set.
        /// </summary>
        private class tempFeature
        {
            /// <summary>
            /// Keeps the flag and geometry together so that the parallel workers never touch the
            /// result feature set.
            /// </summary>
            public tempFeature(bool isPatch, NetTopologySuite.Geometries.Geometry geom) 
            {
                Geometry = geom;
                IsPatch = isPatch;
            }

            /// <summary>
            /// Gets a value indicating whether this feature is a conservation patch (true) or a stand remainder (false).
            /// </summary>
            public bool IsPatch { get; }
            
            /// <summary>
            /// Gets the geometry of this feature.
            /// </summary>
            public NetTopologySuite.Geometries.Geometry Geometry { get; }

        }



    }
}
