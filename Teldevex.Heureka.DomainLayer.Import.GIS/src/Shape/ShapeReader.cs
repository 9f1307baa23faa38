/*
 * Reads the polygon records of an ESRI shapefile (.shp) for Region: one ShapeField a record, in
 * file order, holding each polygon's outer ring with its holes, and the record's bounding box.
 * The file is read through NetTopologySuite.IO.Esri.Shapefile.
 */
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using Teldevex.Heureka.DomainLayer.GIS.Data;
using Shapefile = NetTopologySuite.IO.Esri.Shapefile;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class ShapeReader
    {
        public List<ShapeField> GetData(string shapePathFileName)
        {
            var fields = new List<ShapeField>();
            using (var reader = Shapefile.OpenRead(shapePathFileName))
            {
                while (reader.Read(out _))
                {
                    var field = new ShapeField { RecordNumber = (uint)fields.Count + 1 };
                    for (int i = 0; i < reader.Geometry.NumGeometries; i++)
                    {
                        if (!(reader.Geometry.GetGeometryN(i) is NetTopologySuite.Geometries.Polygon polygon))
                            continue;
                        var shapePolygon = new ShapePolygon { Dots = dots(polygon.ExteriorRing) };
                        shapePolygon.PolygonHole = polygon.InteriorRings.Select(hole => new ShapePolygonHole { Dots = dots(hole) }).ToList();
                        shapePolygon.HasHole = shapePolygon.PolygonHole.Count > 0;
                        field.Polygon.Add(shapePolygon);
                    }
                    field.UpdateBoundingBox();
                    fields.Add(field);
                }
            }
            return fields;
        }

        private static List<ShapeDot> dots(LineString ring)
        {
            return ring.Coordinates.Select(c => new ShapeDot { X = c.X, Y = c.Y }).ToList();
        }
    }
}
