// Part of the DotSpatial replacement, written from the program's calls: well-known binary read
// into feature sets by shape kind, through NetTopologySuite's WKBReader.
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace DotSpatial.Data
{
    public class FeatureSetPack
    {
        public IFeatureSet Points { get; } = new FeatureSet(FeatureType.Point);
        public IFeatureSet Lines { get; } = new FeatureSet(FeatureType.Line);
        public IFeatureSet Polygons { get; } = new FeatureSet(FeatureType.Polygon);

        internal void Add(Geometry g)
        {
            switch (Feature.FeatureTypeOf(g))
            {
                case FeatureType.Point:
                case FeatureType.MultiPoint:
                    Points.AddFeature(g);
                    break;
                case FeatureType.Line:
                    Lines.AddFeature(g);
                    break;
                case FeatureType.Polygon:
                    Polygons.AddFeature(g);
                    break;
                default:
                    for (var i = 0; i < g.NumGeometries; i++) Add(g.GetGeometryN(i));
                    break;
            }
        }
    }

    public static class WKBFeatureReader
    {
        public static FeatureSetPack GetFeatureSets(byte[] wkb)
        {
            var pack = new FeatureSetPack();
            pack.Add(new WKBReader().Read(wkb));
            return pack;
        }
    }

    /// <summary>The same reader under the name later DotSpatial versions give it.</summary>
    public static class WkbFeatureReader
    {
        public static FeatureSetPack GetFeatureSets(byte[] wkb) => WKBFeatureReader.GetFeatureSets(wkb);
    }
}
