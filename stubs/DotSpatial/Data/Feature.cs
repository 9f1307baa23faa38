// Replacement for DotSpatial.Data's features, written from the program's calls: a feature is a
// NetTopologySuite geometry with a row of its feature set's attribute table.
using System.Data;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;

namespace DotSpatial.Data
{
    public enum FeatureType
    {
        Unspecified,
        Point,
        Line,
        Polygon,
        MultiPoint
    }

    /// <summary>How attributes of two features are combined in an overlay.</summary>
    public enum FieldJoinType
    {
        None,
        LocalOnly,
        ForeignOnly,
        All
    }

    public interface IFeature : ICloneable, IComparable<IFeature>
    {
        Geometry Geometry { get; set; }
        DataRow DataRow { get; set; }
        int Fid { get; }
        IFeatureSet ParentFeatureSet { get; set; }
        FeatureType FeatureType { get; }
        void UpdateEnvelope();
        void CopyAttributes(IFeature source);
    }

    public class Feature : IFeature
    {
        private Geometry _geometry;

        public Feature()
        {
        }

        public Feature(Geometry geometry)
        {
            _geometry = geometry;
        }

        public Feature(Geometry geometry, IFeatureSet parent) : this(geometry)
        {
            parent?.Features.Add(this);
        }

        public Feature(Coordinate c) : this(GeometryFactory.Default.CreatePoint(c))
        {
        }

        /// <summary>A point (the first coordinate), line, polygon or multi-point of the coordinates.</summary>
        public Feature(FeatureType featureType, IEnumerable<Coordinate> coordinates)
        {
            var f = GeometryFactory.Default;
            var cs = coordinates.ToArray();
            switch (featureType)
            {
                case FeatureType.Point:
                    _geometry = f.CreatePoint(cs[0]);
                    break;
                case FeatureType.MultiPoint:
                    _geometry = f.CreateMultiPointFromCoords(cs);
                    break;
                case FeatureType.Line:
                    _geometry = f.CreateLineString(cs);
                    break;
                default:
                    if (!cs[0].Equals2D(cs[cs.Length - 1])) cs = cs.Concat(new[] { cs[0].Copy() }).ToArray();
                    _geometry = f.CreatePolygon(cs);
                    break;
            }
        }

        public Geometry Geometry
        {
            get => _geometry;
            set
            {
                _geometry = value;
                ParentFeatureSet?.InvalidateExtent();
            }
        }

        public DataRow DataRow { get; set; }

        public IFeatureSet ParentFeatureSet { get; set; }

        /// <summary>The place of the feature in its feature set, or -1 outside one.</summary>
        public int Fid => ParentFeatureSet?.Features.IndexOf(this) ?? -1;

        public FeatureType FeatureType => FeatureTypeOf(_geometry);

        internal static FeatureType FeatureTypeOf(Geometry g)
        {
            switch (g)
            {
                case null: return FeatureType.Unspecified;
                case Point _: return FeatureType.Point;
                case MultiPoint _: return FeatureType.MultiPoint;
                case LineString _:
                case MultiLineString _: return FeatureType.Line;
                case Polygon _:
                case MultiPolygon _: return FeatureType.Polygon;
                default: return FeatureType.Unspecified;
            }
        }

        public void UpdateEnvelope()
        {
            _geometry?.GeometryChanged();
            ParentFeatureSet?.InvalidateExtent();
        }

        /// <summary>Copies the source's attribute values into the columns of the same name.</summary>
        public void CopyAttributes(IFeature source)
        {
            if (source?.DataRow == null) return;
            if (DataRow == null)
            {
                DataRow = source.DataRow.Table.Clone().NewRow();
            }
            foreach (DataColumn col in source.DataRow.Table.Columns)
            {
                if (DataRow.Table.Columns.Contains(col.ColumnName))
                {
                    DataRow[col.ColumnName] = source.DataRow[col];
                }
            }
        }

        /// <summary>A copy with its own geometry and a detached copy of the attributes.</summary>
        public object Clone()
        {
            var copy = new Feature(_geometry?.Copy());
            if (DataRow != null)
            {
                copy.DataRow = DataRow.Table.Clone().NewRow();
                copy.DataRow.ItemArray = DataRow.ItemArray;
            }
            return copy;
        }

        public int CompareTo(IFeature other) => Fid.CompareTo(other?.Fid ?? -1);
    }

    /// <summary>Geometry operations on features, each returning a new feature.</summary>
    public static class FeatureExt
    {
        public static IFeature Buffer(this IFeature self, double distance) =>
            new Feature(BufferOp.Buffer(self.Geometry, distance));

        public static IFeature Buffer(this IFeature self, double distance, IFeatureSet destination)
        {
            var f = Buffer(self, distance);
            destination.Features.Add(f);
            f.CopyAttributes(self);
            return f;
        }

        public static IFeature Intersection(this IFeature self, Geometry other)
        {
            var g = self.Geometry.Intersection(other);
            return g == null || g.IsEmpty ? null : new Feature(g);
        }

        public static IFeature Intersection(this IFeature self, IFeature other) => Intersection(self, other.Geometry);

        /// <summary>Adds the intersection to the destination with the attributes the join type asks for.</summary>
        public static IFeature Intersection(this IFeature self, IFeature other, IFeatureSet destination, FieldJoinType joinType)
        {
            var f = Intersection(self, other.Geometry);
            if (f == null) return null;
            destination.Features.Add(f);
            if (joinType == FieldJoinType.All || joinType == FieldJoinType.LocalOnly) f.CopyAttributes(self);
            if (joinType == FieldJoinType.All || joinType == FieldJoinType.ForeignOnly) f.CopyAttributes(other);
            return f;
        }

        public static IFeature Difference(this IFeature self, Geometry other) => new Feature(self.Geometry.Difference(other));

        public static IFeature Difference(this IFeature self, IFeature other) => Difference(self, other.Geometry);

        public static IFeature Union(this IFeature self, Geometry other) => new Feature(self.Geometry.Union(other));

        public static Point Centroid(this IFeature self) => self.Geometry.Centroid;

        public static double Area(this IFeature self) => self.Geometry.Area;

        public static double Distance(this IFeature self, Geometry other) => self.Geometry.Distance(other);

        public static double Distance(this IFeature self, Coordinate c) => self.Geometry.Distance(self.Geometry.Factory.CreatePoint(c));

        public static bool Contains(this IFeature self, Geometry other) => self.Geometry.Contains(other);

        public static bool Intersects(this IFeature self, IFeature other) => self.Geometry.Intersects(other.Geometry);

        public static bool Intersects(this IFeature self, Geometry other) => self.Geometry.Intersects(other);

        /// <summary>A copy with its own geometry and attributes.</summary>
        public static IFeature Copy(this IFeature self) => (IFeature)self.Clone();
    }
}
