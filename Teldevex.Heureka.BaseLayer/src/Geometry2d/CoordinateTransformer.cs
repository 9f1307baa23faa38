/*
 * Converts planar grid coordinates to latitude/longitude or between the RT90 and Sweref99 systems,
 * guessing the source system from the easting alone. Each public conversion first calls
 * CheckCoordinateSystemRt90orSweref, then either returns the point unchanged or hands it to the
 * matching GISHelpers routine.
 */
using System.Drawing;
using Teldevex.Heureka.BaseLayer.GIS;

namespace Teldevex.Heureka.BaseLayer.Geometry2d
{
    /// <summary>
    /// Summary description for CoordinateTransformer.
    /// </summary>
    public static class CoordinateTransformer
    {

        public const double MEAN_LONGITUDE = 16.525;
        public static PointF GetLatLongFromCoordinates(double eastCoordinate, double northCoordinate)
        {
            // Narrowing to float keeps steps of 0.125 units for eastings between 1 048 576 and 2
            // 097 152.
            PointF coordinate = new PointF((float)eastCoordinate, (float)northCoordinate);

            PointF pos;

            if(CoordinateTransformer.CheckCoordinateSystemRt90orSweref(coordinate) == CoordinateSystemType.Sweref99) {
                pos = GISHelpers.LatLongFromSweref99TM(coordinate);
            } else {
                pos = GISHelpers.LatLongFromRT90gonv(coordinate);
            }

            return pos;
        }



        public static CoordinateSystemType CheckCoordinateSystemRt90orSweref(PointF coordinate)
        {
            CoordinateSystemType result = CoordinateSystemType.Sweref99;

            // Only X is tested: X 1 500 000 gives Rt90, while 500 000, exactly 1 000 000, zero or
            // negatives give Sweref99.
            if(coordinate.X > 1000000.0f) {
                result = CoordinateSystemType.Rt90;
            }

            return result;
        }


        public static PointF ToSweref99(PointF coordinate)
        {
            PointF result;
            if(CheckCoordinateSystemRt90orSweref(coordinate) == CoordinateSystemType.Sweref99) {
                result = coordinate;
            } else {
                result = GISHelpers.Sweref99TMFromRT9025gonV(coordinate.X, coordinate.Y);
            }

            return result;
        }


        public static PointF ToRt90(PointF coordinate)
        {
            PointF result;
            if(CheckCoordinateSystemRt90orSweref(coordinate) == CoordinateSystemType.Rt90) {
                // A point detected as RT90 is returned as is, with no conversion or validation.
                result = coordinate;
            } else {
                result = GISHelpers.Rt9025gonVFromSweref99TM(coordinate.X, coordinate.Y);
            }

            return result;
        }

    }
}
