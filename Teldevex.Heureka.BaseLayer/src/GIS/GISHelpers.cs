#region

using System;
using System.Drawing;
using DotSpatial.Data;
using DotSpatial.Projections;

#endregion

namespace Teldevex.Heureka.BaseLayer.GIS;

/// <summary>
/// Conversions between the Swedish grids SWEREF 99 TM and RT90 2.5 gon V and longitude/latitude,
/// and the projection lookups and comparisons the map and the imports use. Points are (east,
/// north) in the grids and (longitude, latitude) in degrees.
/// </summary>
public static class GISHelpers
{
    private static ProjectionInfo Sweref99TM => KnownCoordinateSystems.Projected.NationalGridsSweden.SWEREF99TM;

    private static ProjectionInfo Rt9025gonV => KnownCoordinateSystems.Projected.NationalGridsSweden.RT9025gonV;

    private static ProjectionInfo Wgs84 => KnownCoordinateSystems.Geographic.World.WGS1984;

    public static ProjectionInfo GetSWEREFf99_Projection() => Sweref99TM;

    /// <summary>
    /// Takes "EPSG:code"; SRIDs stored with the polygons are EPSG codes.
    /// </summary>
    public static ProjectionInfo GetSwedishProjection(string authorityAndCode)
    {
        var s = authorityAndCode.Split(':');

        return ProjectionInfo.FromAuthorityCode(s[0], int.Parse(s[1]));
    }

    public static ProjectionInfo ProjectionInfoFromSrid(int srid) => ProjectionInfo.FromEpsgCode(srid);

    /// <summary>
    /// Two projections are the same when they transform alike, whatever their names.
    /// </summary>
    public static bool IsSameProjection(ProjectionInfo proj1, ProjectionInfo proj2)
    {
        if (ReferenceEquals(proj1, proj2)) return true;
        if (proj1 == null || proj2 == null) return false;

        return proj1.ToProj4String() == proj2.ToProj4String();
    }

    public static bool IsSameProjection(IFeatureSet featureSet, ProjectionInfo projection) => IsSameProjection(featureSet.Projection, projection);

    /// <summary>
    /// Gives a projection read from a file without authority the EPSG code and name of the known
    /// system it equals; others are left as they are.
    /// </summary>
    public static void UpdateAuthorityCodeForKnowCoordinateSystem(this ProjectionInfo projection)
    {
        if (projection == null) return;

        foreach (var known in new[] { Sweref99TM, Rt9025gonV })
        {
            if (IsSameProjection(projection, known))
            {
                projection.Authority     = known.Authority;
                projection.AuthorityCode = known.AuthorityCode;
                projection.Name          = known.Name;
                return;
            }
        }
    }

    public static PointF Sweref99TMFromRT9025gonV(PointF p) => Sweref99TMFromRT9025gonV(p.X, p.Y);

    public static PointF Sweref99TMFromRT9025gonV(double east, double north) => transform(east, north, Rt9025gonV, Sweref99TM);

    public static PointF Rt9025gonVFromSweref99TM(double east, double north) => transform(east, north, Sweref99TM, Rt9025gonV);

    public static PointF LatLongFromSweref99TM(PointF p) => transform(p.X, p.Y, Sweref99TM, Wgs84);

    public static PointF LatLongFromRT90gonv(PointF p) => transform(p.X, p.Y, Rt9025gonV, Wgs84);

    public static PointF Sweref99TMFromFromLongLat(double longitude, double latitude) => transform(longitude, latitude, Wgs84, Sweref99TM);

    public static PointF Rt9025gonVFromFromLongLat(double longitude, double latitude) => transform(longitude, latitude, Wgs84, Rt9025gonV);

    public static double LatitudeFromSweref99TMCoordinate(double east, double north) => LatitudeFromCoordinate(east, north, Sweref99TM);

    public static double LatitudeFromCoordinate(double east, double north, ProjectionInfo projection)
    {
        double[] xy = { east, north };

        Reproject.ReprojectPoints(xy, null, projection, Wgs84, 0, 1);

        return xy[1];
    }

    private static PointF transform(double x, double y, ProjectionInfo source, ProjectionInfo target)
    {
        double[] xy = { x, y };

        Reproject.ReprojectPoints(xy, null, source, target, 0, 1);

        return new PointF((float)xy[0], (float)xy[1]);
    }
}
