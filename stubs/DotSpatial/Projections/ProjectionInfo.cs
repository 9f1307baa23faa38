// Replacement for DotSpatial.Projections, written from the program's calls: a coordinate system
// read from ESRI/OGC WKT, an EPSG code of the known systems, or a proj4 string's WKT twin, with the
// transformation work handed to ProjNET.
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace DotSpatial.Projections
{
    public class ProjectionInfo
    {
        private static readonly CoordinateSystemFactory Factory = new CoordinateSystemFactory();

        internal ProjectionInfo(CoordinateSystem cs, string authority = null, int code = 0)
        {
            CoordinateSystem = cs;
            Name = cs.Name;
            Authority = authority ?? (string.IsNullOrEmpty(cs.Authority) ? null : cs.Authority);
            AuthorityCode = code != 0 ? code : (int)Math.Max(0, cs.AuthorityCode);
        }

        /// <summary>The ProjNET coordinate system that does the work.</summary>
        public CoordinateSystem CoordinateSystem { get; }

        public string Name { get; set; }
        public string Authority { get; set; }
        public int AuthorityCode { get; set; }

        public bool IsLatLon => CoordinateSystem is GeographicCoordinateSystem;

        /// <summary>The map projection of a projected system; null for a geographic one.</summary>
        public IProjection Transform => (CoordinateSystem as ProjectedCoordinateSystem)?.Projection;

        public static ProjectionInfo FromEpsgCode(int code) => FromAuthorityCode("EPSG", code);

        public static ProjectionInfo FromAuthorityCode(string authority, int code)
        {
            if (string.Equals(authority, "EPSG", StringComparison.OrdinalIgnoreCase))
            {
                var known = KnownCoordinateSystems.ByEpsgCode(code);
                if (known != null) return known;
            }
            throw new ArgumentOutOfRangeException(nameof(code), authority + ":" + code + " is not a known coordinate system");
        }

        /// <summary>
        /// Reads ESRI or OGC WKT. A system that equals a known one (ESRI files carry no datum
        /// shift) gets the known definition, with its datum shift and EPSG code.
        /// </summary>
        public static ProjectionInfo FromEsriString(string wkt)
        {
            var cs = (CoordinateSystem)Factory.CreateFromWkt(wkt.Trim());
            var parsed = new ProjectionInfo(cs);
            var known = KnownCoordinateSystems.Matching(parsed);
            return known ?? parsed;
        }

        public string ToEsriString() => CoordinateSystem.WKT;

        /// <summary>Writes the projection as an ESRI .prj file.</summary>
        public void SaveAs(string prjFilename) => File.WriteAllText(prjFilename, ToEsriString());

        public string ToProj4String() => Proj4(true);

        /// <summary>The proj4 string of the system, with or without its datum shift to WGS 84.</summary>
        internal string Proj4(bool withDatumShift)
        {
            var f = CultureInfo.InvariantCulture;
            var geo = CoordinateSystem as GeographicCoordinateSystem ?? ((ProjectedCoordinateSystem)CoordinateSystem).GeographicCoordinateSystem;
            var parts = new List<string>();
            if (CoordinateSystem is ProjectedCoordinateSystem pcs)
            {
                var p = pcs.Projection;
                string name = p.ClassName.ToLowerInvariant().Replace(' ', '_');
                parts.Add("+proj=" + (name.Contains("transverse") ? "tmerc" : name.Contains("mercator") ? "merc" : name.Contains("lambert") ? "lcc" : name.Contains("albers") ? "aea" : name));
                void Param(string key, params string[] names)
                {
                    foreach (var n in names)
                    {
                        var pp = p.GetParameter(n);
                        if (pp != null)
                        {
                            parts.Add("+" + key + "=" + pp.Value.ToString("R", f));
                            return;
                        }
                    }
                }
                Param("lat_0", "latitude_of_origin");
                Param("lon_0", "central_meridian", "longitude_of_center");
                Param("lat_1", "standard_parallel_1");
                Param("lat_2", "standard_parallel_2");
                Param("k", "scale_factor");
                Param("x_0", "false_easting");
                Param("y_0", "false_northing");
            }
            else
            {
                parts.Add("+proj=longlat");
            }
            var e = geo.HorizontalDatum.Ellipsoid;
            parts.Add("+a=" + e.SemiMajorAxis.ToString("R", f));
            parts.Add("+rf=" + e.InverseFlattening.ToString("R", f));
            var w = geo.HorizontalDatum.Wgs84Parameters;
            if (withDatumShift && w != null && w.HasZeroValuesOnly == false)
            {
                parts.Add("+towgs84=" + string.Join(",", new[] { w.Dx, w.Dy, w.Dz, w.Ex, w.Ey, w.Ez, w.Ppm }.Select(v => v.ToString("R", f))));
            }
            if (!IsLatLon) parts.Add("+units=m");
            parts.Add("+no_defs");
            return string.Join(" ", parts);
        }

        public override string ToString() => Name;
    }

    /// <summary>Reprojection of interleaved x/y arrays in place.</summary>
    public static class Reproject
    {
        private static readonly CoordinateTransformationFactory TransformationFactory = new CoordinateTransformationFactory();

        /// <summary>
        /// Reprojects numPoints points of xy (x at 2i, y at 2i+1) from startIndex on; z, when
        /// given, holds one height per point and is transformed with them.
        /// </summary>
        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest, int startIndex, int numPoints)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (dest == null) throw new ArgumentNullException(nameof(dest));
            if (ReferenceEquals(source, dest) || source.ToProj4String() == dest.ToProj4String()) return;
            var mt = TransformationFactory.CreateFromCoordinateSystems(source.CoordinateSystem, dest.CoordinateSystem).MathTransform;
            for (var i = startIndex; i < startIndex + numPoints; i++)
            {
                double x = xy[2 * i], y = xy[2 * i + 1];
                if (z != null)
                {
                    double h = z[i];
                    mt.Transform(ref x, ref y, ref h);
                    z[i] = h;
                }
                else
                {
                    mt.Transform(ref x, ref y);
                }
                xy[2 * i] = x;
                xy[2 * i + 1] = y;
            }
        }
    }
}
