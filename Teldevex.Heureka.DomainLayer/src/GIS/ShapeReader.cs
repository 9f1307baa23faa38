/*
 * Reads stand polygons as DotSpatial features keyed by treatment unit GUID. This overload takes
 * treatment units, turns them into their GUIDs and passes them to the GetPolygons overload that
 * takes GUIDs, which does the database work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.IntegratedNDM;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Class handling the reading of shape (polygon) files.
    /// </summary>
    public static partial class ShapeReader
    {
        /// <summary>
        /// Returns all <see cref="IFeature"/>s stored respectively GUID (taken from stand_di) in the database.
        /// </summary>
        /// <param name="dbinfo">The database with polygons.</param>
        /// <param name="treatmentUnits">All treatment units whose polygons should be returned. For buffer zone treatment units, related polygons are returned.</param>
        /// <returns>All <see cref="IFeature"/>s stored respectively GUID in the database.</returns>
        public static IDictionary<Guid, IFeature> GetPolygons(DBInfo dbinfo, IEnumerable<TreatmentUnit> treatmentUnits)
        {
            // Select is lazy, so the GUIDs are only enumerated when the other overload reads them;
            // duplicate units are passed through unchanged.
            return GetPolygons(dbinfo, treatmentUnits.Select(t => t.TreatmentUnitGuid));
        }
    }
}
