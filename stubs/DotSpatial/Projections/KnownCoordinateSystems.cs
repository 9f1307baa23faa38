// Part of the DotSpatial replacement: the coordinate systems the program names, defined by their
// published EPSG parameters as WKT for ProjNET.
using ProjNet.CoordinateSystems;

namespace DotSpatial.Projections
{
    public static class KnownCoordinateSystems
    {
        internal const string Sweref99TmWkt =
            "PROJCS[\"SWEREF99 TM\",GEOGCS[\"SWEREF99\",DATUM[\"SWEREF99\",SPHEROID[\"GRS 1980\",6378137,298.257222101]," +
            "TOWGS84[0,0,0,0,0,0,0]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]," +
            "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",15]," +
            "PARAMETER[\"scale_factor\",0.9996],PARAMETER[\"false_easting\",500000],PARAMETER[\"false_northing\",0]," +
            "UNIT[\"metre\",1],AUTHORITY[\"EPSG\",\"3006\"]]";

        internal const string Rt9025GonVWkt =
            "PROJCS[\"RT90 2.5 gon V\",GEOGCS[\"RT90\",DATUM[\"Rikets_koordinatsystem_1990\",SPHEROID[\"Bessel 1841\",6377397.155,299.1528128]," +
            "TOWGS84[414.1,41.3,603.1,-0.855,2.141,-7.023,0]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]," +
            "PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",15.8082777777778]," +
            "PARAMETER[\"scale_factor\",1],PARAMETER[\"false_easting\",1500000],PARAMETER[\"false_northing\",0]," +
            "UNIT[\"metre\",1],AUTHORITY[\"EPSG\",\"3021\"]]";

        private static readonly CoordinateSystemFactory Factory = new CoordinateSystemFactory();

        private static ProjectionInfo FromWkt(string wkt, int code) =>
            new ProjectionInfo((CoordinateSystem)Factory.CreateFromWkt(wkt), "EPSG", code);

        internal static ProjectionInfo ByEpsgCode(int code)
        {
            switch (code)
            {
                case 3006: return Projected.NationalGridsSweden.SWEREF99TM;
                case 3021: return Projected.NationalGridsSweden.RT9025gonV;
                case 3857: return Projected.World.WebMercator;
                case 4326: return Geographic.World.WGS1984;
                default: return null;
            }
        }

        /// <summary>The known system with the same projection and ellipsoid, or null.</summary>
        internal static ProjectionInfo Matching(ProjectionInfo p)
        {
            var key = p.Proj4(false);
            foreach (var code in new[] { 3006, 3021, 3857, 4326 })
            {
                var known = ByEpsgCode(code);
                if (known.Proj4(false) == key) return known;
            }
            return null;
        }

        /// <summary>
        /// Only four systems are defined here, where DotSpatial's KnownCoordinateSystems groups
        /// thousands by region. Each read of these properties builds a new ProjectionInfo, and
        /// SWEREF99TM and RT9025gonV parse their WKT again, where DotSpatial keeps one instance of
        /// each.
        /// </summary>
        public static class Projected
        {
            public static class NationalGridsSweden
            {
                public static ProjectionInfo SWEREF99TM => FromWkt(Sweref99TmWkt, 3006);
                public static ProjectionInfo RT9025gonV => FromWkt(Rt9025GonVWkt, 3021);
            }

            public static class World
            {
                public static ProjectionInfo WebMercator => new ProjectionInfo(ProjectedCoordinateSystem.WebMercator, "EPSG", 3857);
            }
        }

        public static class Geographic
        {
            public static class World
            {
                public static ProjectionInfo WGS1984 => new ProjectionInfo(GeographicCoordinateSystem.WGS84, "EPSG", 4326);
            }
        }
    }
}
