/*
 * Builds a tiled image pyramid from a folder of georeferenced TIFF images and their .tfw world
 * files. Create reads every world file into worldFile records and computes the combined map
 * extent. It then cuts that extent into 512-pixel tiles for level one, drawing each tile from
 * every source image that overlaps it. Each higher level merges a 2×2 block of the previous
 * level's tiles into one half-resolution tile, so the area a tile covers doubles per level. Tiles
 * are saved as TIFFs in three-digit level folders, named level_row_col, each with an eight-line
 * world file. State passes between the steps through fields, so they must run in the order Create
 * calls them.
 */
namespace Teldevex.Heureka.DomainLayer.Import.GIS.Map
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;

    using Teldevex.Heureka.BaseLayer;
    using Teldevex.Heureka.BaseLayer.DbHandling;

    public class GisMapCreatePyramid
    {
        /// <summary>
        /// Source folder searched for *.tfw and *.tif; only getWorldFiles and getGraphicalFiles
        /// read it.
        /// </summary>
        private string _pathToMapFiles;
        /// <summary>
        /// Root of the output; cleanupDirectories empties and removes its subfolders, and each
        /// level writes into a three-digit subfolder such as 001.
        /// </summary>
        private string _destinationPath;
        /// <summary>
        /// Full paths of the source .tfw files in the order GetFiles returned them; index i here
        /// matches index i in _worldFileParameters.
        /// </summary>
        private System.Collections.ArrayList _worldFiles;
        private System.Collections.ArrayList _graphicalFile;
        /// <summary>
        /// One boxed worldFile per entry of _worldFiles, filled by getCoordinatesFromWorldFiles.
        /// </summary>
        private System.Collections.ArrayList _worldFileParameters;

        /// <summary>
        /// Mostly for debug
        /// </summary>
		private System.Collections.ArrayList _filesToImport;

        // world file info
        private double _xMin;
        /// <summary>
        /// _xMin through _yMax are the bounding box of all source images in map units; _yMax is the
        /// top edge, from which level-one rows count downward.
        /// </summary>
        private double _xMax;
        private double _yMin;
        private double _yMax;

        /// <summary>
        /// Set during level one to the last entry of _worldFileParameters; its pixel sizes, scaled
        /// by 2^(level-1), go into every higher-level world file.
        /// </summary>
        private worldFile _lastWorldFile;
        /// <summary>
        /// Keys are the .tif paths saved for the most recent level, with the same path as value;
        /// the next level checks membership to know which of its four children exist.
        /// </summary>
        private System.Collections.Hashtable _filesPastLevel;
        /// <summary>
        /// Level whose tiles are in _filesPastLevel: set to 1 by level one and incremented after
        /// each higher level, so it equals level - 1 inside createPyramidLevel and is the prefix of
        /// the child file names.
        /// </summary>
        private int _currenLevel;
        /// <summary>
        /// Set in level one from the grid size; Create builds levels 2 up to and including this
        /// number.
        /// </summary>
        private int _numberOfLevels;
        private int _numberOrRowsLevelOne;
        private int _numberOfColsLevelOne;
        private DBInfo _dbInfo;
        /// <summary>
        /// X pixel size of the last level-one tile written, zero if none was written; higher levels
        /// compute tile origins from it.
        /// </summary>
        private double _pixelSizeLevelOne;

        /// <summary>
        /// Holds the six numbers of a world file in file order (x pixel size, two rotation terms, y
        /// pixel size, upper-left x, upper-left y), followed by the pixel height and width of the
        /// image.
        /// </summary>
        public struct worldFile
        {
            public string fileName;
            public double pixelSizeXdirection;
            public double roationYaxis;
            public double roationXaxis;
            public double pixelSizeYdirection;
            public double xCoordinateUpperLeftpixel;
            public double yCoordinateUpperLeftpixel;
            public int imageHeight;
            public int imageWidth;
        }

		/// <summary>
		/// Pairs an image name with its worldFile parameters through plain get and set properties.
		/// </summary>
		private struct importFiles {
			private string _imageName;
			private worldFile _parameters;

			//Accessors
			public string imageName {
				set {
					_imageName = value;
				}
				get {
					return _imageName;
				}
			}

			public worldFile parameters {
				set {
					_parameters = value;
				}
				get {
					return _parameters;
				}
			}


		}

        /// <summary>
        /// Only stores its arguments; no file or folder is touched until Create runs.
        /// </summary>
        public GisMapCreatePyramid(string pathToMapFiles, string destinationPath, DBInfo dbInfo)
        {
            _dbInfo = dbInfo;

            _pathToMapFiles = pathToMapFiles;
            _destinationPath = destinationPath;
            _pixelSizeLevelOne = 0;
        }

        /// <summary>
        /// Runs the whole build; a second call deletes the previous output through
        /// cleanupDirectories before writing again.
        /// </summary>
        public void Create()
        {
            // Read world files
            getWorldFiles();
            // Image paths used later are derived from each world file by changing its extension,
            // not taken from this list.
            getGraphicalFiles();
            // Must follow getWorldFiles, because it parses exactly the files listed in
            // _worldFiles.
            getCoordinatesFromWorldFiles();

            // Create images for level 1
            createPyramidLevelOne(512);
            // _numberOfLevels is set inside createPyramidLevelOne, so the bound is known only
            // after it; with 4 levels this builds levels 2, 3 and 4, each from the one before.
            for (int i = 2; i < _numberOfLevels + 1; i++) {
                createPyramidLevel(i, 512);
            }
        }

        #region Private methods

        /// <summary>
        /// Get all files with extension tfw from directory
        /// </summary>
        private void getWorldFiles()
        {
            System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(_pathToMapFiles);
            // Only the top level of the folder is searched, not its subfolders.
            System.IO.FileInfo[] worldFileInfo = directoryInfo.GetFiles("*.tfw");
            _worldFiles = new ArrayList();

            foreach (System.IO.FileInfo fileinfo in worldFileInfo) {
                _worldFiles.Add(fileinfo.FullName);
            }
        }

        /// <summary>
        /// Fills _graphicalFile with the full paths of the folder's .tif files, the same way
        /// getWorldFiles collects .tfw files.
        /// </summary>
        private void getGraphicalFiles()
        {
            System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(_pathToMapFiles);
            System.IO.FileInfo[] worldFileInfo = directoryInfo.GetFiles("*.tif");
            _graphicalFile = new ArrayList();
            foreach (System.IO.FileInfo fileinfo in worldFileInfo) {
                _graphicalFile.Add(fileinfo.FullName);
            }
        }
        /// <summary>
        /// Get coordinates from worldFiles
        /// </summary>
        /// 
        private void getCoordinatesFromWorldFiles()
        {
            // height and width carry the first image's size into every later entry, and the second
            // loop reuses them for the first entry's size.
            int height = 0;
            int width = 0;
            System.IO.StreamReader sr;
            worldFile wldFiles = new worldFile();
            char decimalSepareter = System.Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            _worldFileParameters = new ArrayList();

            if (_worldFiles != null) {
                for (int i = 0; i < _worldFiles.Count; i++) {
                    // Only the first six lines are read; if a file has fewer, ReadLine returns
                    // null and the Replace call on it throws.
                    sr = System.IO.File.OpenText((string)_worldFiles[i]);

                    wldFiles.fileName = (string)_worldFiles[i];
                    wldFiles.pixelSizeXdirection = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                    wldFiles.roationYaxis = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                    wldFiles.roationXaxis = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                    wldFiles.pixelSizeYdirection = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                    wldFiles.xCoordinateUpperLeftpixel = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                    wldFiles.yCoordinateUpperLeftpixel = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                    sr.Close();
                    // Only the first world file's image is opened, and every entry, later ones
                    // included, gets that image's height and width.
                    if (i == 0) {
                        // The image path is the world file path with its extension changed to
                        // ".tif".
                        Bitmap images = new Bitmap(System.IO.Path.ChangeExtension(wldFiles.fileName, ".tif"));
                        height = images.Height;
                        width = images.Width;
                        // The bitmap is disposed at once because only its size is needed, which
                        // also releases the TIFF file.
                        images.Dispose();
                    }
                    wldFiles.imageHeight = height;
                    wldFiles.imageWidth = width;

                    // worldFile is a struct, so Add stores a boxed copy and the next pass can
                    // overwrite wldFiles.
                    _worldFileParameters.Add(wldFiles);
                }

                worldFile tempWorldFile = new worldFile();


                // Builds the union of all image footprints: right edge = upper-left x + width × x
                // size, bottom edge = upper-left y + height × y size. With x size 2 and y size -2,
                // a 500×500 image at (100, 1000) spans x 100 to 1100 and y 0 to 1000.
                for (int i = 0; i < _worldFiles.Count; i++) {
                    tempWorldFile = (worldFile)_worldFileParameters[i];
                    // The first entry seeds the box; later entries can only widen it.
                    if (i == 0) {
                        _xMin = tempWorldFile.xCoordinateUpperLeftpixel;
                        _xMax = tempWorldFile.xCoordinateUpperLeftpixel + (tempWorldFile.imageWidth * tempWorldFile.pixelSizeXdirection);
                        _yMin = tempWorldFile.yCoordinateUpperLeftpixel + (tempWorldFile.imageHeight * tempWorldFile.pixelSizeYdirection);
                        _yMax = tempWorldFile.yCoordinateUpperLeftpixel;
                        height = tempWorldFile.imageHeight;
                        width = tempWorldFile.imageWidth;
                    } else {
                        if (tempWorldFile.xCoordinateUpperLeftpixel < _xMin) { _xMin = tempWorldFile.xCoordinateUpperLeftpixel; }
                        if (tempWorldFile.xCoordinateUpperLeftpixel + (tempWorldFile.imageWidth * tempWorldFile.pixelSizeXdirection) > _xMax) { _xMax = tempWorldFile.xCoordinateUpperLeftpixel + (tempWorldFile.imageWidth * tempWorldFile.pixelSizeXdirection); };
                        if (tempWorldFile.yCoordinateUpperLeftpixel + (tempWorldFile.imageHeight * tempWorldFile.pixelSizeYdirection) < _yMin) { _yMin = tempWorldFile.yCoordinateUpperLeftpixel + (tempWorldFile.imageHeight * tempWorldFile.pixelSizeYdirection); }
                        if (tempWorldFile.yCoordinateUpperLeftpixel > _yMax) { _yMax = tempWorldFile.yCoordinateUpperLeftpixel; }
                    }

                }

            }
        }

        /// <summary>
        /// Cuts the combined extent into squares of pixelSize source pixels, row 0 at the top and
        /// column 0 at the left, and writes each square that overlaps a source to 001/1_row_col.tif
        /// with its world file. It also sets the level count, _lastWorldFile, _pixelSizeLevelOne
        /// and _filesPastLevel for the higher levels. With no world files, reading element 0 of
        /// _worldFileParameters throws.
        /// </summary>
        private void createPyramidLevelOne(int pixelSize)
        {
            double xMin;
            double xMax;
            double yMin;
            double yMax;
            ArrayList overlapFiles = new ArrayList();
            int startXPos;
            int startYPos;
            int numberOfWrittenFiles = 0;
            worldFile aWldFile;


            // With lastImage this caches one open source image, kept across tiles, so consecutive
            // draws from the same file do not reopen it.
            string lastImageFileName = string.Empty;


            // Draw tile by tile from files
            Bitmap lastImage = new Bitmap(1, 1);


            _currenLevel = 1;
            aWldFile = new worldFile();
            // Grid cell size comes from the first entry's pixel sizes; the extent is in map units,
            // so a cell is pixelSize × |pixel size| units wide.
            aWldFile = (worldFile)_worldFileParameters[0];
            double xPixelSize = aWldFile.pixelSizeXdirection;
            double yPixelSize = aWldFile.pixelSizeYdirection;

            // Example: extent 4000, x size 1 gives 4000 / 512 = 7.81.
            // Math.Ceiling rounds up, giving 8 columns, so a last partial tile is still made.
            _numberOfColsLevelOne = System.Convert.ToInt32(Math.Ceiling((_xMax - _xMin) / (pixelSize * Math.Abs(aWldFile.pixelSizeXdirection))));
            _numberOrRowsLevelOne = System.Convert.ToInt32(Math.Ceiling((_yMax - _yMin) / (pixelSize * Math.Abs(aWldFile.pixelSizeYdirection))));
            _filesPastLevel = new Hashtable();
            _filesToImport = new ArrayList();

            // Determine the number of levles of the pyramid
            if ((int)Math.Log(_numberOfColsLevelOne, 2) > (int)Math.Log(_numberOrRowsLevelOne, 2)) {
                _numberOfLevels = (int)Math.Log(_numberOfColsLevelOne, 2) + 1;
            } else {
                _numberOfLevels = (int)Math.Log(_numberOrRowsLevelOne, 2) + 1;
            }


            // Runs before any tile is written, removing the output of an earlier run and
            // recreating 001.
            cleanupDirectories(); // if old files is present delete them
            Bitmap tileImage;
            Graphics graph;
            for (int row = 0; row < _numberOrRowsLevelOne; row++) {
                for (int col = 0; col < _numberOfColsLevelOne; col++) {
                    // Tile bounds in map units: x grows right from _xMin and y falls from _yMax.
                    // With pixelSize 512 and pixel size 1, row 1 col 2 spans x _xMin+1024 to
                    // _xMin+1536 and y _yMax-1024 to _yMax-512.
                    xMin = _xMin + (pixelSize  * col) * Math.Abs(xPixelSize);
                    xMax = _xMin + (pixelSize  * col) * Math.Abs(xPixelSize) + pixelSize * Math.Abs(xPixelSize);
                    yMin = _yMax - (pixelSize * row) * Math.Abs(yPixelSize) - pixelSize * Math.Abs(yPixelSize);
                    yMax = _yMax - (pixelSize * row) * Math.Abs(yPixelSize);

                    // Cleared per tile; it receives copies of the worldFile records that touch
                    // this tile.
                    overlapFiles.Clear();
                    for (int i = 0; i < _worldFiles.Count; i++) {
                        aWldFile = new worldFile();
                        aWldFile = (worldFile)_worldFileParameters[i];
                        // On the first tile this runs for every entry, so _lastWorldFile ends as
                        // the last entry of _worldFileParameters.
                        if ((row == 0) && (col == 0)) { _lastWorldFile = aWldFile; }

                        // Footprint sizes use absolute values, so the test below works for either
                        // sign of the y pixel size.
                        double yTileHeight = Math.Abs(aWldFile.imageHeight * aWldFile.pixelSizeYdirection);
                        double xTileWidth = Math.Abs(aWldFile.imageWidth * aWldFile.pixelSizeXdirection);

                        // Inclusive comparisons on all four sides, so a source that only touches
                        // the tile along an edge still counts as overlapping and is drawn.
                        if ((xMin <= aWldFile.xCoordinateUpperLeftpixel + xTileWidth) &
                            (xMax >= aWldFile.xCoordinateUpperLeftpixel) &
                            (yMin <= aWldFile.yCoordinateUpperLeftpixel) &
                            (yMax >= aWldFile.yCoordinateUpperLeftpixel - yTileHeight)) {
                            overlapFiles.Add(aWldFile);
                        }
                    }
                    // Create levelOne files
                    if (overlapFiles.Count > 0) {
                        tileImage = new Bitmap(pixelSize, pixelSize);
                        graph = Graphics.FromImage(tileImage);
                        // Sources are drawn in _worldFileParameters order, so where two overlap
                        // the later one paints over the earlier.
                        for (int i = 0; i < overlapFiles.Count; i++) {
                            aWldFile = (worldFile)overlapFiles[i];
                            string imagePath = System.IO.Path.ChangeExtension(aWldFile.fileName, ".tif");
                            // Reopens only when the path differs from the last one loaded,
                            // disposing the previous bitmap first.
                            if (imagePath != lastImageFileName) {
                                lastImage.Dispose();
                                lastImage = new Bitmap(imagePath);
                            }

                            // Pixel offset of the tile's top-left corner inside the source: tile
                            // xMin 1024, upper-left x 0 and x size 2 give startXPos 512. When the
                            // tile starts left of or above the image the offset is negative.
                            startXPos = (int)(((double)xMin - aWldFile.xCoordinateUpperLeftpixel) / aWldFile.pixelSizeXdirection);
                            startYPos = (int)(((double)aWldFile.yCoordinateUpperLeftpixel - yMax) / Math.Abs(aWldFile.pixelSizeYdirection));


                            // draw part of image on the tile
                            System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(startXPos, startYPos, pixelSize, pixelSize);
                            System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, pixelSize, pixelSize);

                            // Both rectangles are pixelSize square, so the block at the computed
                            // offset is copied onto the whole tile at one-to-one scale.
                            graph.DrawImage(lastImage, destRect, srcRect, GraphicsUnit.Pixel);

                            lastImageFileName = imagePath;
                        }
                        // Save the image.

                        _filesPastLevel.Add(_destinationPath + Path.DirectorySeparatorChar + "001" + Path.DirectorySeparatorChar + "1_" + System.Convert.ToString(row) + "_" + System.Convert.ToString(col) + ".tif", _destinationPath + Path.DirectorySeparatorChar + "001" + Path.DirectorySeparatorChar + "1_" + System.Convert.ToString(row) + "_" + System.Convert.ToString(col) + ".tif");
                        tileImage.Save(_destinationPath + Path.DirectorySeparatorChar + "001" + Path.DirectorySeparatorChar + "1_" + System.Convert.ToString(row) + "_" + System.Convert.ToString(col) + ".tif", ImageFormat.Tiff);
                        // The world file takes the pixel sizes of the last source drawn on this
                        // tile and uses the tile's top-left corner (xMin, yMax) as origin.
                        writeWorldFile(_destinationPath + Path.DirectorySeparatorChar + "001" + Path.DirectorySeparatorChar + "1_" + System.Convert.ToString(row) + "_" + System.Convert.ToString(col) + ".tfw", aWldFile.pixelSizeXdirection, aWldFile.pixelSizeYdirection, pixelSize, pixelSize, xMin, yMax);
                        // Overwritten for every saved tile, so it ends as the x size used by the
                        // last tile written.
                        _pixelSizeLevelOne = aWldFile.pixelSizeXdirection;
                        _filesToImport.Add(_destinationPath + Path.DirectorySeparatorChar + "001" + Path.DirectorySeparatorChar + "1_" + System.Convert.ToString(row) + "_" + System.Convert.ToString(col) + ".tfw");
                        tileImage.Dispose();
                        graph.Dispose();
                        tileImage = null;
                        graph = null;
                        // Forces a full collection and waits for finalizers after each tile,
                        // trading speed for a lower peak of image memory.
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        numberOfWrittenFiles++;
                    }
                }
            }
            // Releases the cached source image, or the 1×1 placeholder if nothing was drawn.
            lastImage.Dispose();
        }

        /// <summary>
        /// Builds one level from the previous one: output tile (r, c) combines previous tiles (2r,
        /// 2c), (2r, 2c+1), (2r+1, 2c) and (2r+1, 2c+1), each shrunk into a quadrant. Only tiles
        /// with at least one existing child are saved. It relies on _filesPastLevel and
        /// _currenLevel left by the previous level, so levels must run in ascending order with no
        /// gaps.
        /// </summary>
        private void createPyramidLevel(int level, int pixelSize)
        {
            // Collects this level's tile paths; it replaces _filesPastLevel at the end so the next
            // level finds them.
            Hashtable filesMadeFiles = new Hashtable();
            int uperRigthSize;
            string filePath;

            // Draw tile by tile from files
            Bitmap lastImage = new Bitmap(1, 1);

            // Folder names are the level padded to three digits, so level 2 reads from 001 and
            // writes to 002.
            string previousLevelDestinationPath = _destinationPath + Path.DirectorySeparatorChar + System.Convert.ToString(level - 1).PadLeft(3, '0') + Path.DirectorySeparatorChar;
            string currentDestinationPath = _destinationPath + Path.DirectorySeparatorChar + System.Convert.ToString(level).PadLeft(3, '0') + Path.DirectorySeparatorChar;

            bool addTile = false;
            bool recalulateCoordinateCurrentTile = false;

            // create level pyramids
            uperRigthSize = pixelSize / 2;

            // Created on demand, since cleanupDirectories recreates only 001; uperRigthSize is the
            // quadrant edge each child is shrunk to.
            if (!System.IO.Directory.Exists(currentDestinationPath)) {
                System.IO.Directory.CreateDirectory(currentDestinationPath);
            }

            // Upper bound of previous-level rows to scan in steps of 2. Convert.ToInt32 rounds to
            // nearest with ties to even: 5 level-one rows at level 2 give 2.5, rounded to 2, then
            // (2 + 1) × 2 = 6, so rows 0, 2 and 4 are visited; indices without a tile just aren't
            // found.
            int numberOfRows = ((System.Convert.ToInt32(_numberOrRowsLevelOne / (Math.Pow(2, level - 1)))) + 1) * 2;
            int numberOfCols = ((System.Convert.ToInt32(_numberOfColsLevelOne / (Math.Pow(2, level - 1)))) + 1) * 2;

            Bitmap tileImage;
            Graphics graph;

            // row and col index the previous level; the output tile is row / 2, col / 2.
            for (int row = 0; row < numberOfRows; row += 2) {
                for (int col = 0; col < numberOfCols; col += 2) {
                    worldFile currentWorldFile = new worldFile();
                    tileImage = new Bitmap(pixelSize, pixelSize);
                    graph = Graphics.FromImage(tileImage);

                    addTile = false;
                    recalulateCoordinateCurrentTile = true;
                    // top left
                    filePath = previousLevelDestinationPath + _currenLevel.ToString() + "_" + System.Convert.ToString(row).ToString() + "_" + System.Convert.ToString(col).ToString() + ".tif";
                    // A child counts only if the previous level saved it; a missing child leaves
                    // its quadrant blank.
                    if (_filesPastLevel.ContainsKey(filePath)) {
                        addTile = true;
                        System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, pixelSize, pixelSize);
                        System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(0, 0, uperRigthSize, uperRigthSize);
                        lastImage = new Bitmap(filePath);

                        // Graphics.DrawImage takes the destination rectangle before the source, so
                        // the whole child held in destRect is scaled into the half-size quadrant
                        // held in srcRect, here (0, 0, 256, 256) for pixelSize 512.
                        graph.DrawImage(lastImage, srcRect, destRect, GraphicsUnit.Pixel);
                        lastImage.Dispose();
                        if (recalulateCoordinateCurrentTile) {
                            // Reads the child's world file, throwing HeurekaIOErrorException if it
                            // is missing; the flag limits this to the first child found.
                            currentWorldFile = GetCoordinateFromFile(previousLevelDestinationPath + _currenLevel.ToString() + "_" + System.Convert.ToString(row).ToString() + "_" + System.Convert.ToString(col).ToString() + ".tfw");
                            recalulateCoordinateCurrentTile = false;
                        }
                    }

                    // top rigth
                    filePath = previousLevelDestinationPath + _currenLevel.ToString() + "_" + System.Convert.ToString(row).ToString() + "_" + System.Convert.ToString(col + 1).ToString() + ".tif";
                    if (_filesPastLevel.ContainsKey(filePath)) {
                        addTile = true;
                        System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, pixelSize, pixelSize);
                        // Top-right child lands in the quadrant starting at (256, 0) for pixelSize
                        // 512.
                        System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(uperRigthSize, 0, uperRigthSize, uperRigthSize);
                        lastImage = new Bitmap(filePath);

                        graph.DrawImage(lastImage, srcRect, destRect, GraphicsUnit.Pixel);
                        lastImage.Dispose();
                        if (recalulateCoordinateCurrentTile) {
                            currentWorldFile = GetCoordinateFromFile(previousLevelDestinationPath + _currenLevel.ToString() + "_" + System.Convert.ToString(row).ToString() + "_" + System.Convert.ToString(col + 1).ToString() + ".tfw");
                            currentWorldFile.xCoordinateUpperLeftpixel = currentWorldFile.xCoordinateUpperLeftpixel + (currentWorldFile.pixelSizeXdirection * currentWorldFile.imageWidth * 2);
                            recalulateCoordinateCurrentTile = false;
                        }
                    }

                    //  lower left
                    filePath = previousLevelDestinationPath + _currenLevel.ToString() + "_" + System.Convert.ToString(row + 1).ToString() + "_" + System.Convert.ToString(col).ToString() + ".tif";
                    if (_filesPastLevel.ContainsKey(filePath)) {
                        addTile = true;
                        System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, pixelSize, pixelSize);
                        // Lower-left child lands in the quadrant starting at (0, 256).
                        System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(0, uperRigthSize, uperRigthSize, uperRigthSize);
                        lastImage = new Bitmap(filePath);

                        graph.DrawImage(lastImage, srcRect, destRect, GraphicsUnit.Pixel);
                        lastImage.Dispose();
                        if (recalulateCoordinateCurrentTile) {
                            currentWorldFile = GetCoordinateFromFile(previousLevelDestinationPath + _currenLevel.ToString() + "_" + System.Convert.ToString(row + 1).ToString() + "_" + System.Convert.ToString(col).ToString() + ".tfw");
                            currentWorldFile.yCoordinateUpperLeftpixel = currentWorldFile.yCoordinateUpperLeftpixel + (currentWorldFile.pixelSizeYdirection * currentWorldFile.imageHeight * 2);
                            recalulateCoordinateCurrentTile = false;
                        }
                    }
                    // lower rigth
                    filePath = previousLevelDestinationPath + _currenLevel.ToString() + "_" + System.Convert.ToString(row + 1).ToString() + "_" + System.Convert.ToString(col + 1).ToString() + ".tif";
                    if (_filesPastLevel.ContainsKey(filePath)) {
                        addTile = true;
                        System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, pixelSize, pixelSize);
                        // Lower-right child lands in the quadrant starting at (256, 256).
                        System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(uperRigthSize, uperRigthSize, uperRigthSize, uperRigthSize);
                        lastImage = new Bitmap(filePath);

                        graph.DrawImage(lastImage, srcRect, destRect, GraphicsUnit.Pixel);
                        lastImage.Dispose();
                        if (recalulateCoordinateCurrentTile) {
                            currentWorldFile = GetCoordinateFromFile(previousLevelDestinationPath + _currenLevel.ToString() + "_" + System.Convert.ToString(row + 1).ToString() + "_" + System.Convert.ToString(col + 1).ToString() + ".tfw");
                            currentWorldFile.xCoordinateUpperLeftpixel = currentWorldFile.xCoordinateUpperLeftpixel + (currentWorldFile.pixelSizeXdirection * currentWorldFile.imageWidth * 2);
                            currentWorldFile.yCoordinateUpperLeftpixel = currentWorldFile.yCoordinateUpperLeftpixel + (currentWorldFile.pixelSizeYdirection * currentWorldFile.imageHeight * 2);
                            recalulateCoordinateCurrentTile = false;
                        }
                    }

                    // Create images for the current level
                    currentWorldFile.roationXaxis = 0;
                    currentWorldFile.roationYaxis = 0;
                    currentWorldFile.imageHeight = 512;
                    currentWorldFile.imageWidth = 512;
                    // Origin is set from the grid position, whatever the children gave: x = _xMin
                    // + col × 2^(level-1) × _pixelSizeLevelOne × 256, and y falls from _yMax by
                    // the same formula with the same x pixel size. At level 2 with size 1,
                    // previous col 2 (output col 1) gives _xMin + 1024.
                    currentWorldFile.xCoordinateUpperLeftpixel = _xMin + (col * Math.Pow(2, level - 1)) * _pixelSizeLevelOne * 512 / 2;
                    currentWorldFile.yCoordinateUpperLeftpixel = _yMax - (row * Math.Pow(2, level - 1)) * _pixelSizeLevelOne * 512 / 2;

                    // Tiles with no child are discarded, so holes in coverage carry up through
                    // every higher level.
                    if (addTile) {
                        // Save the image.
                        tileImage.Save(currentDestinationPath + System.Convert.ToString(level) + "_" + System.Convert.ToString(row / 2) + "_" + System.Convert.ToString(col / 2) + ".tif", ImageFormat.Tiff);
                        // Pixel size is 2^(level-1) times the last source file's size, so level 3
                        // tiles use four times the level-one size.
                        writeWorldFile(currentDestinationPath + System.Convert.ToString(level) + "_" + System.Convert.ToString(row / 2) + "_" + System.Convert.ToString(col / 2) + ".tfw", _lastWorldFile.pixelSizeXdirection * Math.Pow(2, level - 1), _lastWorldFile.pixelSizeYdirection * Math.Pow(2, level - 1), pixelSize, pixelSize, currentWorldFile.xCoordinateUpperLeftpixel, currentWorldFile.yCoordinateUpperLeftpixel);
                        filesMadeFiles.Add(currentDestinationPath + System.Convert.ToString(level) + "_" + System.Convert.ToString(row / 2) + "_" + System.Convert.ToString(col / 2) + ".tif", currentDestinationPath + System.Convert.ToString(level) + "_" + System.Convert.ToString(row / 2) + "_" + System.Convert.ToString(col / 2) + ".tif");
                        _filesToImport.Add(currentDestinationPath + System.Convert.ToString(level) + "_" + System.Convert.ToString(row / 2) + "_" + System.Convert.ToString(col / 2) + ".tfw");
                        // cleanup
                        tileImage.Dispose();
                        graph.Dispose();
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    } else {
                        tileImage.Dispose();
                        graph.Dispose();
                    }
                }
            }
            // Swaps in this level's file set and advances _currenLevel so the next call finds its
            // children.
            _filesPastLevel.Clear();
            _filesPastLevel = filesMadeFiles;
            _currenLevel++;

            // If no child was loaded this releases the 1×1 placeholder; otherwise the last child
            // bitmap was already disposed after its draw.
            lastImage.Dispose();
        }

        /// <summary>
        /// Funktion to read the world file again
        /// </summary>
        /// <param name="worldFileName"></param>
        /// 
        private worldFile GetCoordinateFromFile(string worldFileName)
        {
            System.IO.StreamReader sr;
            worldFile wldFiles = new worldFile();
            // Parses the eight-line files writeWorldFile produces: six numbers with the same
            // separator handling as the source files, then height and width.
            char decimalSepareter = System.Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            if (System.IO.File.Exists(worldFileName)) {
                sr = System.IO.File.OpenText(worldFileName);
                wldFiles.fileName = worldFileName;
                wldFiles.pixelSizeXdirection = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                wldFiles.roationYaxis = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                wldFiles.roationXaxis = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                wldFiles.pixelSizeYdirection = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                wldFiles.xCoordinateUpperLeftpixel = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                wldFiles.yCoordinateUpperLeftpixel = System.Convert.ToDouble(sr.ReadLine().Replace(System.Convert.ToChar(","), decimalSepareter).Replace(System.Convert.ToChar("."), decimalSepareter));
                // The seventh and eighth lines are the size values writeWorldFile appends; they
                // are whole numbers, so no separator replacement is done.
                wldFiles.imageHeight = System.Convert.ToInt32(sr.ReadLine());
                wldFiles.imageWidth = System.Convert.ToInt32(sr.ReadLine());
                sr.Close();
            } else {
                // A missing file raises HeurekaIOErrorException rather than returning an empty
                // record.
                throw new HeurekaIOErrorException("File does not exist: " + worldFileName);
            }
            return wldFiles;
        }

        /// <summary>
        /// Ensures _destinationPath exists, deletes the files in each immediate subfolder and then
        /// the subfolder, and recreates 001. Directory.Delete without recursion needs an empty
        /// folder, so a subfolder holding further folders makes it throw.
        /// </summary>
        private void cleanupDirectories()
        {
            if (!System.IO.Directory.Exists(_destinationPath)) {
                System.IO.Directory.CreateDirectory(_destinationPath);
            }

            string[] pathsToLevels = System.IO.Directory.GetDirectories(_destinationPath);
            for (int i = 0; i < pathsToLevels.Length; i++) {
                string[] files = System.IO.Directory.GetFiles(pathsToLevels[i]);
                foreach (string file in files) {
                    System.IO.File.Delete(file);
                }
                System.IO.Directory.Delete(pathsToLevels[i]);
            }
            // Level one writes straight into 001, so it must exist after the subfolders are
            // removed.
            if (!System.IO.Directory.Exists(_destinationPath + Path.DirectorySeparatorChar + "001" + Path.DirectorySeparatorChar)) {
                System.IO.Directory.CreateDirectory(_destinationPath + Path.DirectorySeparatorChar + "001" + Path.DirectorySeparatorChar);
            }
        }

        /// <summary>
        /// Writes an eight-line world file: x scale, two zero rotation terms, y scale, upper-left x
        /// and y, then imageHeight and imageWidth. Any existing file is deleted first. Numbers use
        /// the current culture's format, which GetCoordinateFromFile reads back through its
        /// separator replacement.
        /// </summary>
        private void writeWorldFile(string fileName, double xScale, double yScale, double imageHeight, double imageWidth, double xCoordinate, double yCoordinate)
        {
            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }
            System.IO.StreamWriter tfwFile = new System.IO.StreamWriter(fileName );
            tfwFile.WriteLine(System.Convert.ToString(xScale));
            tfwFile.WriteLine("0");
            tfwFile.WriteLine("0");
            tfwFile.WriteLine(System.Convert.ToString(yScale));
            tfwFile.WriteLine(System.Convert.ToString(xCoordinate));
            tfwFile.WriteLine(System.Convert.ToString(yCoordinate));
            tfwFile.WriteLine(System.Convert.ToString(imageHeight));
            tfwFile.WriteLine(System.Convert.ToString(imageWidth));
            tfwFile.Close();
        }

        #endregion

    }

}
