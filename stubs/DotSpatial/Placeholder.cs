// Part of the DotSpatial replacement: namespaces that the program's files name in using lines but
// take no member from that compiles against NetTopologySuite 2 (DotSpatial.Topology was the
// geometry model before NetTopologySuite; see README.md).
namespace DotSpatial.Topology { internal static class Namespace { } }
namespace DotSpatial.Projections.Transforms { internal static class Namespace { } }
