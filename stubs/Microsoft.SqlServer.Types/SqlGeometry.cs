// Microsoft.SqlServer.Types SqlGeometry, a replacement doing the work over NetTopologySuite (the
// served package throws PlatformNotSupportedException off Windows): well-known text in, well-known
// binary out, the SRID, and reading SQL Server's own serialized form of a geometry (points,
// figures and shapes, as a geometry column returns it). Only the members the callers use.
using System.Data.SqlTypes;
using System.IO;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace Microsoft.SqlServer.Types
{
    public class SqlGeometry
    {
        Geometry _geometry;

        public SqlGeometry() { }

        SqlGeometry(Geometry geometry) { _geometry = geometry; }

        public SqlInt32 STSrid => _geometry == null ? SqlInt32.Null : new SqlInt32(_geometry.SRID);

        public static SqlGeometry STGeomFromText(SqlChars geometryTaggedText, int srid)
        {
            Geometry geometry = new WKTReader().Read(new string(geometryTaggedText.Value));
            geometry.SRID = srid;
            return new SqlGeometry(geometry);
        }

        /// <summary>The geometry as OGC well-known binary (two dimensions, little-endian, no SRID).</summary>
        public SqlBytes STAsBinary() => _geometry == null ? SqlBytes.Null : new SqlBytes(new WKBWriter().Write(_geometry));

        /// <summary>Reads SQL Server's serialized geometry (format versions 1 and 2, straight lines only).</summary>
        public void Read(BinaryReader reader)
        {
            int srid = reader.ReadInt32();
            byte version = reader.ReadByte();
            if (version != 1 && version != 2)
                throw new FormatException($"Unknown geometry serialization version {version}.");
            byte properties = reader.ReadByte();
            bool hasZ = (properties & 0x01) != 0, hasM = (properties & 0x02) != 0;
            bool singlePoint = (properties & 0x08) != 0, singleLineSegment = (properties & 0x10) != 0;

            int pointCount = singlePoint ? 1 : singleLineSegment ? 2 : reader.ReadInt32();
            var points = new Coordinate[pointCount];
            for (int i = 0; i < pointCount; i++)
                points[i] = hasZ ? new CoordinateZ(reader.ReadDouble(), reader.ReadDouble()) : new Coordinate(reader.ReadDouble(), reader.ReadDouble());
            if (hasZ)
                foreach (Coordinate point in points)
                    point.Z = reader.ReadDouble();
            // M values are read past and dropped, so the geometry keeps only X, Y and Z;
            // Microsoft's SqlGeometry keeps them and gives them back through its M property.
            if (hasM)
                foreach (Coordinate point in points)
                    reader.ReadDouble();

            var factory = new GeometryFactory(new PrecisionModel(), srid);
            if (singlePoint || singleLineSegment)
            {
                _geometry = singlePoint ? factory.CreatePoint(points[0]) : factory.CreateLineString(points);
                return;
            }

            int figureCount = reader.ReadInt32();
            var figurePointOffsets = new int[figureCount];
            for (int i = 0; i < figureCount; i++)
            {
                reader.ReadByte(); // figure attribute: ring or stroke; straight lines only
                figurePointOffsets[i] = reader.ReadInt32();
            }
            int shapeCount = reader.ReadInt32();
            var shapes = new (int Parent, int Figure, byte Type)[shapeCount];
            for (int i = 0; i < shapeCount; i++)
                shapes[i] = (reader.ReadInt32(), reader.ReadInt32(), reader.ReadByte());

            Coordinate[] figure(int index)
            {
                int end = index + 1 < figureCount ? figurePointOffsets[index + 1] : pointCount;
                return points.Skip(figurePointOffsets[index]).Take(end - figurePointOffsets[index]).ToArray();
            }

            IEnumerable<int> figuresOf(int shape)
            {
                if (shapes[shape].Figure < 0)
                    yield break;
                int next = Enumerable.Range(shape + 1, shapeCount - shape - 1).Select(s => shapes[s].Figure).FirstOrDefault(f => f >= 0);
                int end = next > shapes[shape].Figure ? next : figureCount;
                for (int f = shapes[shape].Figure; f < end; f++)
                    yield return f;
            }

            Geometry shapeGeometry(int shape)
            {
                int[] figures = figuresOf(shape).ToArray();
                Geometry[] children() => Enumerable.Range(0, shapeCount).Where(s => s != shape && shapes[s].Parent == shape).Select(shapeGeometry).ToArray();
                switch (shapes[shape].Type)
                {
                    case 1: return figures.Length == 0 ? factory.CreatePoint() : factory.CreatePoint(figure(figures[0])[0]);
                    case 2: return figures.Length == 0 ? factory.CreateLineString() : factory.CreateLineString(figure(figures[0]));
                    case 3:
                        return figures.Length == 0 ? factory.CreatePolygon() : factory.CreatePolygon(factory.CreateLinearRing(figure(figures[0])),
                            figures.Skip(1).Select(f => factory.CreateLinearRing(figure(f))).ToArray());
                    case 4: return factory.CreateMultiPoint(children().Cast<Point>().ToArray());
                    case 5: return factory.CreateMultiLineString(children().Cast<LineString>().ToArray());
                    case 6: return factory.CreateMultiPolygon(children().Cast<Polygon>().ToArray());
                    case 7: return factory.CreateGeometryCollection(children());
                    default: throw new NotSupportedException($"Geometry shape type {shapes[shape].Type} (curves) is not supported.");
                }
            }

            _geometry = shapeCount == 0 ? factory.CreateGeometryCollection() : shapeGeometry(0);
        }
    }
}
