namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    using DotSpatial.Data;
    using NetTopologySuite.Geometries;

    public static class RasterCellPolygonFromCoordinate
    {
        /// <summary>
        /// Argument order is (row, col), matching CellToProj. Cells may be non-square because width
        /// and height are used separately. The ring is closed back to the
        /// first corner.
        /// </summary>
        public static Polygon CreateFromCell(this IRaster raster, int row, int col)
        {
            var coord = raster.CellToProj(row, col);
            return new Polygon(new LinearRing(new Coordinate[] {
            new Coordinate(coord.X- 0.5 * raster.CellWidth, coord.Y- 0.5 * raster.CellHeight),
            new Coordinate(coord.X- 0.5 * raster.CellWidth, coord.Y+ 0.5 * raster.CellHeight),
            new Coordinate(coord.X+ 0.5 * raster.CellWidth, coord.Y+ 0.5 * raster.CellHeight),
            new Coordinate(coord.X+ 0.5 * raster.CellWidth, coord.Y- 0.5 * raster.CellHeight),
            new Coordinate(coord.X- 0.5 * raster.CellWidth, coord.Y- 0.5 * raster.CellHeight),
            }));
        }
    }
}
