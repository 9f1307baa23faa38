using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.GIS;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.GIS2
{
    /// <summary>
    /// Compares projections by the coordinate system they describe rather than by instance, for use
    /// in hash-based collections.
    /// </summary>
    public class ProjectionInfoEqualityComparer : IEqualityComparer<ProjectionInfo>
    {
        public bool Equals(ProjectionInfo proj1, ProjectionInfo proj2)
        {
            return GISHelpers.IsSameProjection(proj1, proj2);
        }

        /// <summary>
        /// A constant hash puts every projection in one bucket, so lookups fall back to Equals and
        /// run in linear time.
        /// </summary>
        public int GetHashCode(ProjectionInfo obj)
        {
            // Equal projections may be distinct instances, so the hash must not depend on identity.
            return 0;
        }
    }
}
