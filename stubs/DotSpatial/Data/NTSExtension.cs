// Part of the DotSpatial replacement, written from the program's calls: the envelope-to-polygon
// conversion of DotSpatial.NTSExtension.
using NetTopologySuite.Geometries;

namespace DotSpatial.NTSExtension
{
    public static class EnvelopeExt
    {
        public static Polygon ToPolygon(this Envelope env) => (Polygon)GeometryFactory.Default.ToGeometry(env);
    }
}
