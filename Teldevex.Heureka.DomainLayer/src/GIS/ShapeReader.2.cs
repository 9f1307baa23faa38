/*
 * Loads the polygons of treatment units from GIS_Polygon_New as DotSpatial features, keyed by
 * TreatmentUnitGuid. All queries share one connection. Each group from Split(100) becomes one IN
 * query. Each row's SqlGeometry is turned into WKB, and the first polygon feature WKBFeatureReader
 * finds in it is kept.
 */
using DotSpatial.Data;
using System.Collections.Generic;
using System.Data;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Microsoft.SqlServer.Types;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Utilities;
using System.Text;
using System.Data.SqlClient;
using System;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    public static class ShapeReader
    {
        public static IDictionary<Guid, IFeature> GetPolygons(DBInfo dbinfo, IEnumerable<DomainLayer.Forest.TreatmentUnit> treatmentUnits)
        {
            // Projects the treatment units to their GUIDs and defers to the GUID overload.
            return GetPolygons(dbinfo, treatmentUnits.Select(t => t.TreatmentUnitGuid));
        }

        public static IDictionary<Guid, IFeature> GetPolygons(DBInfo dbinfo, IEnumerable<Guid> treatmentUnitGuids)
        {
            Dictionary<Guid, IFeature> retDict = new Dictionary<Guid, IFeature>();
            using (DBBase db = DBFactory.GetDB(dbinfo))
            {
                db.Open();
                foreach (var subcollection in treatmentUnitGuids.Split(100))
                {
                    StringBuilder sql = new StringBuilder();
                    sql.Append(" SELECT GIS_Polygon_NEW.TreatmentUnitGuid, Shape, TREATMENTUNIT.[Description], Area.[Description], TREATMENTUNIT.TreatmentUnitGuid FROM GIS_Polygon_New ")
                    .Append(" LEFT JOIN TREATMENTUNIT ON TREATMENTUNIT.TreatmentUnitGuid = GIS_Polygon_New.TreatmentUnitGuid ")
                    .Append(" LEFT JOIN AREA ON AREA.AreaGUID = TREATMENTUNIT.AreaGUID ")
                    .Append(" WHERE GIS_Polygon_New.TreatmentUnitGuid in (");

                    // The GUIDs are written into the SQL text as quoted literals.
                    sql.Append(string.Join(",", subcollection.Select(g => $"'{g}'"))).Append(")");

                    using (IDataReader dr = db.GetReader(sql.ToString()))
                    {
                        while (dr.Read())
                        {
                            Guid treatmentUnitGuid = dr.GetGuid(0);
                            SqlGeometry geo = (SqlGeometry)dr.GetValue(1);

                            FeatureSetPack pack = WKBFeatureReader.GetFeatureSets(geo.STAsBinary().Buffer);

                            // GUIDs with no row are missing from the result. A GUID returned
                            // twice, whether by two rows or because it was repeated in the input,
                            // makes Add throw ArgumentException.
                            retDict.Add(treatmentUnitGuid, pack.Polygons.GetFeature(0));
                        }
                        dr.Close();
                    }
                }
                db.Close();
            }
            return retDict;
        }
    }
}
