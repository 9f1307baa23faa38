// Part of the DotSpatial replacement: reads and writes a feature set as an ESRI shapefile (.shp,
// .shx, .dbf and .prj) through NetTopologySuite.IO.Esri.Shapefile.
using System.Data;
using DotSpatial.Projections;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using Shapefile = NetTopologySuite.IO.Esri.Shapefile;

namespace DotSpatial.Data
{
    internal static class ShapefileIO
    {
        public static FeatureSet Read(string fileName)
        {
            using var reader = Shapefile.OpenRead(fileName);
            var featureType = ToFeatureType(reader.ShapeType);
            // Only polygon files get the shapefile class here. Point and line files come back as a
            // plain FeatureSet, where DotSpatial opens them as PointShapefile and LineShapefile.
            var polygonShapefile = featureType == FeatureType.Polygon ? new PolygonShapefile() : null;
            var fs = polygonShapefile ?? new FeatureSet(featureType);
            fs.Filename = fileName;
            fs.Name = Path.GetFileNameWithoutExtension(fileName);
            var table = new DataTable();
            var dataAddress = 1;
            foreach (var field in reader.Fields)
            {
                table.Columns.Add(field.Name, DataTypeOf(field));
                if (polygonShapefile == null) continue;
                polygonShapefile.Attributes.Columns.Add(new Field(field.Name, (char)field.FieldType, field.Length, (byte)field.NumericScale) { DataAddress = dataAddress });
                dataAddress += field.Length;
            }
            fs.DataTable = table;
            while (reader.Read(out var deleted))
            {
                if (deleted) continue;
                // The reader gives every polygon and line as a multi-part geometry; one part is
                // kept as the plain polygon or line.
                var g = reader.Geometry;
                if (g is GeometryCollection gc && !(g is MultiPoint) && gc.NumGeometries == 1) g = gc.GetGeometryN(0);
                var f = fs.AddFeature(g);
                foreach (var field in reader.Fields)
                {
                    f.DataRow[field.Name] = field.Value ?? DBNull.Value;
                }
            }
            table.AcceptChanges();
            var prj = Path.ChangeExtension(fileName, ".prj");
            fs.Projection = File.Exists(prj) ? ProjectionInfo.FromEsriString(File.ReadAllText(prj)) : null;
            return fs;
        }

        // NetTopologySuite.IO.Esri 1.2.0 loses dBASE records when two shapefiles are written at
        // once (its record buffers are shared), so writes take turns.
        private static readonly object writeLock = new object();

        public static void Write(IFeatureSet fs, string fileName)
        {
            var columns = fs.DataTable.Columns.Cast<DataColumn>().ToList();
            var names = DbfNames(columns.Select(c => c.ColumnName).ToList());
            var fields = columns.Select((c, i) => DbfField.Create(names[i], DbfTypeOf(c.DataType))).ToArray();
            var options = new ShapefileWriterOptions(ShapeTypeOf(fs), fields)
            {
                Projection = fs.Projection?.ToEsriString()
            };
            lock (writeLock)
            {
                using var writer = Shapefile.OpenWrite(fileName, options);
                foreach (var f in fs.Features)
                {
                    var attributes = new AttributesTable();
                    for (var i = 0; i < columns.Count; i++)
                    {
                        var v = f.DataRow?[columns[i]];
                        attributes.Add(names[i], v is DBNull ? null : v);
                    }
                    writer.Write(new NetTopologySuite.Features.Feature(f.Geometry, attributes));
                }
            }
        }

        /// <summary>
        /// dBASE field names hold at most 10 characters: longer names are cut, and a cut name that
        /// another field already has gets a number at its end.
        /// </summary>
        private static List<string> DbfNames(List<string> columnNames)
        {
            var names = new List<string>();
            foreach (var name in columnNames)
            {
                var cut = name.Length > 10 ? name.Substring(0, 10) : name;
                for (var n = 1; names.Contains(cut, StringComparer.OrdinalIgnoreCase); n++)
                {
                    var suffix = n.ToString();
                    cut = name.Substring(0, Math.Min(name.Length, 10 - suffix.Length)) + suffix;
                }
                names.Add(cut);
            }
            return names;
        }

        private static FeatureType ToFeatureType(ShapeType t)
        {
            switch (t)
            {
                case ShapeType.Point:
                case ShapeType.PointM:
                case ShapeType.PointZM: return FeatureType.Point;
                case ShapeType.MultiPoint:
                case ShapeType.MultiPointM:
                case ShapeType.MultiPointZM: return FeatureType.MultiPoint;
                case ShapeType.PolyLine:
                case ShapeType.PolyLineM:
                case ShapeType.PolyLineZM: return FeatureType.Line;
                case ShapeType.Polygon:
                case ShapeType.PolygonM:
                case ShapeType.PolygonZM: return FeatureType.Polygon;
                default: return FeatureType.Unspecified;
            }
        }

        private static ShapeType ShapeTypeOf(IFeatureSet fs)
        {
            var type = fs.FeatureType != FeatureType.Unspecified || fs.Features.Count == 0
                ? fs.FeatureType
                : Feature.FeatureTypeOf(fs.Features[0].Geometry);
            switch (type)
            {
                case FeatureType.Point: return ShapeType.Point;
                case FeatureType.MultiPoint: return ShapeType.MultiPoint;
                case FeatureType.Line: return ShapeType.PolyLine;
                default: return ShapeType.Polygon;
            }
        }

        private static Type DataTypeOf(DbfField field)
        {
            switch (field.FieldType)
            {
                case NetTopologySuite.IO.Esri.Dbf.DbfType.Numeric:
                    return field.NumericScale > 0 ? typeof(double) : field.Length > 9 ? typeof(long) : typeof(int);
                case NetTopologySuite.IO.Esri.Dbf.DbfType.Float: return typeof(double);
                case NetTopologySuite.IO.Esri.Dbf.DbfType.Logical: return typeof(bool);
                case NetTopologySuite.IO.Esri.Dbf.DbfType.Date: return typeof(DateTime);
                default: return typeof(string);
            }
        }

        private static Type DbfTypeOf(Type t)
        {
            if (t == typeof(float) || t == typeof(decimal)) return typeof(double);
            if (t == typeof(short) || t == typeof(byte)) return typeof(int);
            if (t == typeof(Guid)) return typeof(string);
            return t;
        }
    }
}
