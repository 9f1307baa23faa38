/*
 * Renders a map view as a Bitmap by stitching 512×512 tile images stored in database tables for
 * road, terrain and ortho maps. GetImage routes on the map name to one of three render methods
 * that differ only in table and level rule. Each picks a pyramid level from the view's real-world
 * size, capped by the table's highest level. It then loads the tiles overlapping the view and
 * places them on a grid anchored by the tile with the largest row and the one with the smallest
 * column. Finally it washes the result with translucent white. The constructor reads level-one
 * tile scales once, and every render queries the database again for the level cap and the tiles.
 */
using System;
using Teldevex.Heureka.BaseLayer.DbHandling;
using System.Data;
using System.Drawing;
using System.IO;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    internal class MapImage
    {
        /// <summary>
        /// Connection settings passed to DBFactory for every query. The constructor and each render
        /// open their own connection with it.
        /// </summary>
        private DBInfo _dbInfo;
        /// <summary>
        /// xScale of a level-1 road tile, read once in the constructor; it is 1 when no row exists
        /// or the query throws.
        /// </summary>
        private double _scaleLevel1Road;
        /// <summary>
        /// xScale of a level-1 terrain tile. Both the terrain and the ortho level choices divide by
        /// it.
        /// </summary>
        private double _scaleLevel1Terrain;

        /// <summary>
        /// Runs two database queries at construction, so _dbInfo must point at a reachable database
        /// holding GIS_MAP_ROAD and GIS_MAP_TERRAIN; failures there are swallowed and leave the
        /// scales at 1.
        /// </summary>
        public MapImage(DBInfo dbInfo)
        {
            _dbInfo = dbInfo;
            _scaleLevel1Road = ScaleLevelOne(1, "GIS_MAP_ROAD");
            _scaleLevel1Terrain = ScaleLevelOne(1, "GIS_MAP_TERRAIN");
        }
        /// <summary>
        /// Plain holder for a min/max rectangle in x and y; it has no methods and nothing shown in
        /// this class reads or writes it.
        /// </summary>
        public struct BoundingBox
        {
            private double _xMin;
            private double _xMax;
            private double _yMin;
            private double _yMax;
            public double xMin { get { return _xMin; } set { _xMin = value; } }
            public double xMax { get { return _xMax; } set { _xMax = value; } }
            public double yMin { get { return _yMin; } set { _yMin = value; } }
            public double yMax { get { return _yMax; } set { _yMax = value; } }
        }
        /// <summary>
        /// handle of the part of image to be shown when the image is bigger than the visible area
        /// </summary>
        /// <param name="mapHeight">height of the map in real world</param>
        /// <param name="mapWidth">width of the map in real world</param>
        /// <param name="leftCornerX">x of the left corner</param>
        /// <param name="leftCornerY">y of the left corner</param>
        /// <param name="scale">the scale of the image</param>
        /// <param name="map">the type of image</param>
        /// <param name="transparency">alpha of the white overlay</param>
        /// <returns>handle to the image</returns>
        public Bitmap GetImage(int mapHeight, int mapWidth, double leftCornerX, double leftCornerY, double scale, string map, int transparency)
        {
            // Matching is case-insensitive ("roadmap" and "RoadMap" both hit the first case); a
            // null map throws NullReferenceException before any database work.
            switch (map.ToUpper())
            {
                case "ROADMAP":
                    return GetImageFromRoadMap(mapHeight, mapWidth, leftCornerX, leftCornerY, scale, transparency);
                case "TERRAINMAP":
                    return GetImageFromTerrainMap(mapHeight, mapWidth, leftCornerX, leftCornerY, scale, transparency);
                case "ORTOMAP":
                    return GetImageFromOrtoMap(mapHeight, mapWidth, leftCornerX, leftCornerY, scale, transparency);
                // Any unrecognised name renders the road map rather than failing.
                default:
                    return GetImageFromRoadMap(mapHeight, mapWidth, leftCornerX, leftCornerY, scale, transparency);
            }

        }

        /// <summary>
        /// mapWidth and mapHeight are output pixels, scale is world units per pixel, and
        /// (leftCornerX, leftCornerY) is the world point drawn at pixel (0,0). Transparency must
        /// lie in 0–255. The caller owns and must dispose the returned Bitmap.
        /// </summary>
        private Bitmap GetImageFromRoadMap(int mapHeight, int mapWidth, double leftCornerX, double leftCornerY, double scale, int transparency)
        {

            int pyramidLevel = DescidePyramidLevelRoadMap(mapHeight, mapWidth, scale);
            // World window of the view. y falls as pixel rows go down, so wyMax is the window's
            // lowest y and wyMin its highest. Example: leftCornerY 5000, mapHeight 600, scale 2
            // gives wyMin 5000 and wyMax 3800.
            double wxMin = leftCornerX;
            double wxMax = leftCornerX + scale * mapWidth;
            double wyMin = leftCornerY;
            double wyMax = leftCornerY - scale * mapHeight;
            double mapX;
            double mapY;
            int resX = 0;
            int resY = 0;
            double mapXScale;
            double mapYScale;
            int wx0 = 0;
            int wy0 = 0;
            // Tiles are stored as 512×512 images; this size converts a tile's per-pixel scale into
            // its world extent.
            const double imageDim = 512;
            int maxRow = int.MinValue;
            int minCol = int.MaxValue;
            int minRow = int.MinValue;
            int maxCol = int.MaxValue;
            int wx, wy;
            Bitmap image = new Bitmap(mapWidth, mapHeight);
            Graphics g = Graphics.FromImage(image);
            // The whole 512×512 source tile is taken and stretched or shrunk into the wx0×wy0
            // destination cell.
            Rectangle srcRect = new Rectangle(0, 0, 512, 512);
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                // Standard rectangle-overlap test: a tile is kept when it starts left of the
                // window's right edge, ends right of its left edge, and likewise in y. Decimal
                // commas from comma-decimal cultures are turned into dots so the numbers read as
                // SQL literals. The ORDER BY fixes both drawing order (later tiles paint over
                // earlier ones) and which tile wins ties in the anchor loop below.
                string sql = "SELECT " +
                "xMin, xMax, yMin, yMax, xScale, yScale, [row], [col], mapImage, pyramidLevel, [fileName] " +
                " FROM GIS_MAP_Road " +
                " WHERE pyramidLevel = " + pyramidLevel.ToString() +
                " AND  xMin < " + wxMax.ToString().Replace(",", ".") +
                " AND  xMax > " + wxMin.ToString().Replace(",", ".") +
                " AND  yMax > " + wyMax.ToString().Replace(",", ".") +
                " AND  yMin < " + wyMin.ToString().Replace(",", ".") +
                " ORDER BY yMax, yMin, xMin, xMax ";
                db.Open();
                dsGis maps = new dsGis();
                System.Data.Common.DbDataAdapter da = db.BuildDbAdapter(sql);
                // All matching tiles, including their image blobs, are loaded into memory at once.
                da.Fill(maps, "mapTable");
                // First pass finds the anchors. The first tile with the highest row sets the
                // vertical pixel offset and tile height, and the first tile with the lowest column
                // sets the horizontal offset and tile width. With no rows, both passes are skipped
                // and the image stays blank before the overlay.
                for (int i = 0; i < maps.Tables["mapTable"].Rows.Count; i++)
                {
                    if (Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["row"]) > maxRow)
                    {
                        maxRow = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["row"]);
                        mapY = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["yMax"]);
                        // Pixel row of the anchor tile's top edge. Example: leftCornerY 5000, tile
                        // yMax 4980, scale 2 gives resY 10.
                        resY = Convert.ToInt32((leftCornerY - mapY) / scale);
                        mapYScale = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["yScale"]);
                        // Tile height in output pixels, using the anchor tile's yScale for all
                        // tiles. The negation gives a positive height only when yScale is
                        // negative. Example: yScale -1, scale 2 gives 512·1/2 = 256.
                        wy0 = Convert.ToInt32(-imageDim * mapYScale / scale);
                    }
                    if (Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["col"]) < minCol)
                    {
                        minCol = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["col"]);
                        mapX = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["xMin"]);
                        // Pixel column of the leftmost tile's left edge; it is negative when that
                        // tile starts left of the view. Example: xMin 980, leftCornerX 1000, scale
                        // 2 gives -10.
                        resX = Convert.ToInt32((mapX - leftCornerX) / scale);
                        mapXScale = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["xScale"]);
                        // Tile width in output pixels from the leftmost tile's xScale. Every tile
                        // is drawn at this width, so all tiles at one level are assumed to share
                        // one scale.
                        wx0 = Convert.ToInt32(imageDim * mapXScale / scale);
                    }
                }

                // Second pass decodes and draws every tile at its grid cell relative to the
                // anchors.
                for (int i = 0; i < maps.Tables["mapTable"].Rows.Count; i++)
                {
                    byte[] imageArray = (byte[])maps.Tables["mapTable"].Rows[i]["mapImage"];
                    // Despite their names, minRow and maxCol here hold the current tile's own row
                    // and column; their initial values are never read.
                    minRow = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["row"]);
                    maxCol = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["col"]);
                    // Each column past minCol moves the tile right by one tile width. Each row
                    // below maxRow moves it up by one tile height, so the grid is built from the
                    // anchor row upward.
                    wx = (maxCol - minCol) * wx0;
                    wy = (maxRow - minRow) * wy0;
                    // Example: resX -10, resY 10, wx0 = wy0 = 256, tile two columns right of
                    // minCol and one row below maxRow gives a cell at (502, -246), 256×256.
                    Rectangle destRect = new Rectangle(resX + wx, resY - wy, wx0, wy0);
                    // The stream must outlive the Bitmap decoded from it; the nested usings keep
                    // it open until drawing finishes and then dispose both.
                    using (MemoryStream ms = new MemoryStream(imageArray))
                    using (Bitmap img = new Bitmap(ms))
                        g.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
                }
                db.Close();
                // A single rectangle covering the whole image, so the fill mode has no effect on
                // the result.
                System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Alternate);
                System.Drawing.Graphics trgp = System.Drawing.Graphics.FromImage(image);
                Rectangle r = new Rectangle(0, 0, mapWidth, mapHeight);
                gp.AddRectangle(r);
                // Color.FromArgb throws ArgumentException for alpha outside 0–255. Alpha 0 leaves
                // the tiles unchanged, and 255 hides them under solid white.
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(transparency, 255, 255, 255)))
                    trgp.FillPath(brush, gp);
                gp.Reset();
                gp.Dispose();
                trgp.Dispose();
                // The first Graphics stays alive through the overlay and is released last. The
                // image itself is not disposed because it is handed to the caller.
                g.Dispose();
                return image;
            }
        }
        /// <summary>
        /// Counts how many level-1 tiles would span the view in each direction, then halves that
        /// count until it is at most 6, moving one level up per halving. The larger of the width
        /// and height levels is used, capped by the highest level in the road table. Both
        /// directions divide by the level-1 xScale.
        /// </summary>
        private int DescidePyramidLevelRoadMap(int mapHeight, int mapWidth, double scale)
        {
            const double imageDim = 512;
            double widthRealWord = mapWidth * scale;
            double heightRealWorld = mapHeight * scale;
            // Example: mapWidth 800, scale 10, level-1 xScale 1 gives 8000/512 ≈ 15.6 tiles,
            // halved to 7.8 (level 2) and then 3.9 (level 3). Height 600 gives 11.7, halved to 5.9
            // (level 2), so level 3 is chosen.
            double pyramidLevel1 = widthRealWord / (imageDim * _scaleLevel1Road);
            double pyramidLevel2 = heightRealWorld / (imageDim * _scaleLevel1Road);
            int returnLevel;
            int pyramidPixelLevel1 = 1;
            // A count of 6 or less stays at level 1, so small views never go below level 1.
            while (pyramidLevel1 > 6)
            {
                pyramidLevel1 = pyramidLevel1 / 2;
                pyramidPixelLevel1 = pyramidPixelLevel1 + 1;
            }
            int pyramidPixelLevel2 = 1;
            while (pyramidLevel2 > 6)
            {
                pyramidLevel2 = pyramidLevel2 / 2;
                pyramidPixelLevel2 = pyramidPixelLevel2 + 1;
            }
            // The coarser of the two levels wins, so the larger dimension decides.
            if (pyramidPixelLevel1 > pyramidPixelLevel2) returnLevel = pyramidPixelLevel1;
            else returnLevel = pyramidPixelLevel2;
            // Each level decision costs an extra database round trip. An empty table yields 1, so
            // the result is then always 1.
            int maxLevel = getMaxLevel("GIS_MAP_ROAD");
            if (maxLevel < returnLevel) return maxLevel;
            else return returnLevel;

        }

        /// <summary>
        /// Same steps as the road render, reading GIS_MAP_Terrain and choosing the level with the
        /// terrain rule.
        /// </summary>
        private Bitmap GetImageFromTerrainMap(int mapHeight, int mapWidth, double leftCornerX, double leftCornerY, double scale, int transparency)
        {

            int pyramidLevel = DescidePyramidLevelTerrainMap(mapHeight, mapWidth, scale);
            double wxMin = leftCornerX;
            double wxMax = leftCornerX + scale * mapWidth;
            double wyMin = leftCornerY;
            double wyMax = leftCornerY - scale * mapHeight;
            double mapX;
            double mapY;
            int resX = 0;
            int resY = 0;
            double mapXScale;
            double mapYScale;
            int wx0 = 0;
            int wy0 = 0;
            const double imageDim = 512;
            int maxRow = int.MinValue;
            int minCol = int.MaxValue;
            int minRow = int.MinValue;
            int maxCol = int.MaxValue;
            int wx, wy;
            Bitmap image = new Bitmap(mapWidth, mapHeight);
            Graphics g = Graphics.FromImage(image);
            Rectangle srcRect = new Rectangle(0, 0, 512, 512);
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                // Same overlap filter and ordering as the road query; db.Open runs at the end of
                // this statement line before the adapter is built.
                string sql = "SELECT " +
                "xMin, xMax, yMin, yMax, xScale, yScale, [row], [col], mapImage, pyramidLevel, [fileName] " +
                " FROM GIS_MAP_Terrain " +
                " WHERE pyramidLevel = " + pyramidLevel.ToString() +
                " AND  xMin < " + wxMax.ToString().Replace(",", ".") +
                " AND  xMax > " + wxMin.ToString().Replace(",", ".") +
                " AND  yMax > " + wyMax.ToString().Replace(",", ".") +
                " AND  yMin < " + wyMin.ToString().Replace(",", ".") +
                " ORDER BY yMax, yMin, xMin, xMax "; db.Open();
                dsGis maps = new dsGis();
                System.Data.Common.DbDataAdapter da = db.BuildDbAdapter(sql);
                da.Fill(maps, "mapTable");
                for (int i = 0; i < maps.Tables["mapTable"].Rows.Count; i++)
                {
                    if (Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["row"]) > maxRow)
                    {
                        maxRow = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["row"]);
                        mapY = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["yMax"]);
                        resY = Convert.ToInt32((leftCornerY - mapY) / scale);
                        mapYScale = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["yScale"]);
                        wy0 = Convert.ToInt32(-imageDim * mapYScale / scale);
                    }
                    if (Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["col"]) < minCol)
                    {
                        minCol = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["col"]);
                        mapX = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["xMin"]);
                        resX = Convert.ToInt32((mapX - leftCornerX) / scale);
                        mapXScale = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["xScale"]);
                        wx0 = Convert.ToInt32(imageDim * mapXScale / scale);
                    }
                }

                for (int i = 0; i < maps.Tables["mapTable"].Rows.Count; i++)
                {
                    byte[] imageArray = (byte[])maps.Tables["mapTable"].Rows[i]["mapImage"];
                    minRow = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["row"]);
                    maxCol = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["col"]);
                    wx = (maxCol - minCol) * wx0;
                    wy = (maxRow - minRow) * wy0;
                    Rectangle destRect = new Rectangle(resX + wx, resY - wy, wx0, wy0);
                    using (MemoryStream ms = new MemoryStream(imageArray))
                    using (Bitmap img = new Bitmap(ms))
                        g.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
                }
                db.Close();
                System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Alternate);
                System.Drawing.Graphics trgp = System.Drawing.Graphics.FromImage(image);
                Rectangle r = new Rectangle(0, 0, mapWidth, mapHeight);
                gp.AddRectangle(r);
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(transparency, 255, 255, 255)))
                    trgp.FillPath(brush, gp);
                gp.Reset();
                gp.Dispose();
                trgp.Dispose();
                g.Dispose();
                return image;
            }
        }
        /// <summary>
        /// Same halving rule as the road map (threshold 6), using the terrain level-1 scale and the
        /// terrain table's highest level as the cap.
        /// </summary>
        private int DescidePyramidLevelTerrainMap(int mapHeight, int mapWidth, double scale)
        {
            const double imageDim = 512.0;
            double widthRealWord = mapWidth * scale;
            double heightRealWorld = mapHeight * scale;
            double pyramidLevel1 = widthRealWord / (imageDim * _scaleLevel1Terrain);
            double pyramidLevel2 = heightRealWorld / (imageDim * _scaleLevel1Terrain);
            int returnLevel;
            int pyramidPixelLevel1 = 1;
            while (pyramidLevel1 > 6)
            {
                pyramidLevel1 = pyramidLevel1 / 2;
                pyramidPixelLevel1 = pyramidPixelLevel1 + 1;
            }
            int pyramidPixelLevel2 = 1;
            while (pyramidLevel2 > 6)
            {
                pyramidLevel2 = pyramidLevel2 / 2;
                pyramidPixelLevel2 = pyramidPixelLevel2 + 1;
            }
            if (pyramidPixelLevel1 > pyramidPixelLevel2) returnLevel = pyramidPixelLevel1;
            else returnLevel = pyramidPixelLevel2;
            int maxLevel = getMaxLevel("GIS_MAP_TERRAIN");
            if (maxLevel < returnLevel) return maxLevel;
            else return returnLevel;

        }

        /// <summary>
        /// Same steps as the road render, reading GIS_MAP_Orto and choosing the level with the
        /// ortho rule.
        /// </summary>
        private Bitmap GetImageFromOrtoMap(int mapHeight, int mapWidth, double leftCornerX, double leftCornerY, double scale, int transparency)
        {

            int pyramidLevel = DescidePyramidLevelOrtoMap(mapHeight, mapWidth, scale);
            double wxMin = leftCornerX;
            double wxMax = leftCornerX + scale * mapWidth;
            double wyMin = leftCornerY;
            double wyMax = leftCornerY - scale * mapHeight;
            double mapX;
            double mapY;
            int resX = 0;
            int resY = 0;
            double mapXScale;
            double mapYScale;
            int wx0 = 0;
            int wy0 = 0;
            const double imageDim = 512;
            int maxRow = int.MinValue;
            int minCol = int.MaxValue;
            int minRow = int.MinValue;
            int maxCol = int.MaxValue;
            int wx, wy;
            Bitmap image = new Bitmap(mapWidth, mapHeight);
            Graphics g = Graphics.FromImage(image);
            Rectangle srcRect = new Rectangle(0, 0, 512, 512);
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                // Same overlap filter and ordering as the other two tile queries, against the
                // ortho table.
                string sql = "SELECT " +
                "xMin, xMax, yMin, yMax, xScale, yScale, row, col, mapImage, pyramidLevel, [fileName] " +
                " FROM GIS_MAP_Orto " +
                " WHERE pyramidLevel = " + pyramidLevel.ToString() +
                " AND  xMin < " + wxMax.ToString().Replace(",", ".") +
                " AND  xMax > " + wxMin.ToString().Replace(",", ".") +
                " AND  yMax > " + wyMax.ToString().Replace(",", ".") +
                " AND  yMin < " + wyMin.ToString().Replace(",", ".") +
                " ORDER BY yMax, yMin, xMin, xMax ";
                db.Open();
                dsGis maps = new dsGis();
                System.Data.Common.DbDataAdapter da = db.BuildDbAdapter(sql);
                da.Fill(maps, "mapTable");

                for (int i = 0; i < maps.Tables["mapTable"].Rows.Count; i++)
                {
                    if (Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["row"]) > maxRow)
                    {
                        maxRow = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["row"]);
                        mapY = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["yMax"]);
                        resY = Convert.ToInt32((leftCornerY - mapY) / scale);
                        mapYScale = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["yScale"]);
                        wy0 = Convert.ToInt32(-imageDim * mapYScale / scale);
                    }
                    if (Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["col"]) < minCol)
                    {
                        minCol = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["col"]);
                        mapX = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["xMin"]);
                        resX = Convert.ToInt32((mapX - leftCornerX) / scale);
                        mapXScale = Convert.ToDouble(maps.Tables["mapTable"].Rows[i]["xScale"]);
                        wx0 = Convert.ToInt32(imageDim * mapXScale / scale);
                    }
                }

                for (int i = 0; i < maps.Tables["mapTable"].Rows.Count; i++)
                {
                    byte[] imageArray = (byte[])maps.Tables["mapTable"].Rows[i]["mapImage"];
                    minRow = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["row"]);
                    maxCol = Convert.ToInt32(maps.Tables["mapTable"].Rows[i]["col"]);
                    wx = (maxCol - minCol) * wx0;
                    wy = (maxRow - minRow) * wy0;
                    Rectangle destRect = new Rectangle(resX + wx, resY - wy, wx0, wy0);
                    using (MemoryStream ms = new MemoryStream(imageArray))
                    using (Bitmap img = new Bitmap(ms))
                        g.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
                }
                db.Close();
                System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Alternate);
                System.Drawing.Graphics trgp = System.Drawing.Graphics.FromImage(image);
                Rectangle r = new Rectangle(0, 0, mapWidth, mapHeight);
                gp.AddRectangle(r);
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(transparency, 255, 255, 255)))
                    trgp.FillPath(brush, gp);
                gp.Reset();
                gp.Dispose();
                trgp.Dispose();
                g.Dispose();
                return image;
            }
        }
        /// <summary>
        /// Ortho variant of the level choice. It divides by the terrain level-1 scale, halves until
        /// the count is at most 4, and caps at the ortho table's highest level.
        /// </summary>
        private int DescidePyramidLevelOrtoMap(int mapHeight, int mapWidth, double scale)
        {
            const double imageDim = 512.0;
            double widthRealWord = mapWidth * scale;
            double heightRealWorld = mapHeight * scale;
            double pyramidLevel1 = widthRealWord / (imageDim * _scaleLevel1Terrain);
            double pyramidLevel2 = heightRealWorld / (imageDim * _scaleLevel1Terrain);
            int returnLevel;
            int pyramidPixelLevel1 = 1;
            // The lower threshold reaches a coarser level sooner. Example: a count of 15.6 becomes
            // 7.8 and then 3.9, giving level 3, the same as the road rule; a count of 5 becomes
            // level 2 here but stays at level 1 under the road rule.
            while (pyramidLevel1 > 4)
            {
                pyramidLevel1 = pyramidLevel1 / 2;
                pyramidPixelLevel1 = pyramidPixelLevel1 + 1;
            }
            int pyramidPixelLevel2 = 1;
            while (pyramidLevel2 > 4)
            {
                pyramidLevel2 = pyramidLevel2 / 2;
                pyramidPixelLevel2 = pyramidPixelLevel2 + 1;
            }
            if (pyramidPixelLevel1 > pyramidPixelLevel2) returnLevel = pyramidPixelLevel1;
            else returnLevel = pyramidPixelLevel2;
            int maxLevel = getMaxLevel("GIS_MAP_ORTO");
            if (maxLevel < returnLevel) return maxLevel;
            else return returnLevel;

        }
        /// <summary>
        /// Returns the xScale of an arbitrary tile at the given level, since TOP 1 has no ORDER BY.
        /// It falls back to 1 when the table has no such row or any exception is thrown, and the
        /// catch swallows all errors.
        /// </summary>
        private double ScaleLevelOne(int level, string map)
        {
            double scale = 1;
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                try
                {
                    db.Open();
                    // The table name and level are concatenated into the SQL, so map must be a
                    // valid table name.
                    IDataReader reader = db.GetReader("SELECT TOP 1 xScale FROM " + map + " WHERE pyramidLevel =" + level.ToString());
                    if (reader.Read())
                    {
                        scale = reader.GetDouble(0);
                        reader.Close();
                        db.Close();
                    }
                }
                catch
                {

                }
            }
            return scale;
        }
        /// <summary>
        /// Returns the highest pyramidLevel stored in the given table, or 1 when the table is
        /// empty. Unlike ScaleLevelOne, it lets database exceptions propagate to the render call.
        /// </summary>
        private int getMaxLevel(string map)
        {
            int maxLevel = 1;
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();
                // The aggregate returns exactly one row, and that row holds NULL when the table is
                // empty.
                IDataReader reader = db.GetReader("SELECT max(pyramidLevel) as MAXLEVEL FROM " + map);
                using (reader)
                {
                    while (reader.Read())
                    {
                        // The NULL check keeps the default of 1 for an empty table instead of
                        // throwing from GetInt32.
                        if (!reader.IsDBNull(0)) maxLevel = reader.GetInt32(0);
                    }
                    reader.Close();
                }
                db.Close();
            }

            return maxLevel;
        }

    }
}
