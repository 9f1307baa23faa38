/*
 * Adds an IRaster extension that turns one cell into a square polygon.
 */
using DotSpatial.Data;
using NetTopologySuite.Geometries;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public static class RasterCellPolygonFromCoordinate
    {
        public static Polygon CreateFromCell(this IRaster raster, int row, int col)
        {
            // The square spans half a cell width and height each way from the point CellToProj
            // gives, and the ring closes on its first coordinate.
            var p = RasterExt.CellToProj(raster, row, col);

            return new Polygon(new LinearRing(new Coordinate[]{
                    new Coordinate(p.X - 0.5*raster.CellWidth, p.Y - 0.5*raster.CellHeight),
                    new Coordinate(p.X - 0.5*raster.CellWidth, p.Y + 0.5*raster.CellHeight),
                    new Coordinate(p.X + 0.5*raster.CellWidth, p.Y + 0.5*raster.CellHeight),
                    new Coordinate(p.X + 0.5*raster.CellWidth, p.Y - 0.5*raster.CellHeight),
                    new Coordinate(p.X - 0.5*raster.CellWidth, p.Y - 0.5*raster.CellHeight)
                }));
        }
    }
}
