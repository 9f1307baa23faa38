/*
 * A tile of a raster map pyramid (GIS_MAP_ROAD, GIS_MAP_TERRAIN, GIS_MAP_ORTO): the columns of the GIS
 * import part's dsGis, which GisMapImportPyramid writes and MapImage reads; the three tables share them.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class GIS_MAP_Tile
{
    public double xMin { get; set; }
    public double xMax { get; set; }
    public double yMin { get; set; }
    public double yMax { get; set; }
    public double xScale { get; set; }
    public double yScale { get; set; }
    public short pyramidLevel { get; set; }
    public string fileName { get; set; } = null!;
    public int row { get; set; }
    public int col { get; set; }
    public byte[] mapImage { get; set; } = null!;
}

public class GIS_MAP_ROAD : GIS_MAP_Tile { }

public class GIS_MAP_TERRAIN : GIS_MAP_Tile { }

public class GIS_MAP_ORTO : GIS_MAP_Tile { }
