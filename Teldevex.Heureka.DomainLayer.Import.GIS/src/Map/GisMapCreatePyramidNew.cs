/*
 * Builds a multi-level tile pyramid from a directory of georeferenced TIFF images that each have a
 * .tfw world file. Create parses the world files, computes their combined bounding box, and cuts
 * that box into 512-pixel tiles saved under folder 001. It then merges each 2×2 block of the
 * previous level's tiles into one half-scale tile in folders 002, 003 and so on. Every generated
 * tile gets its own world file, whose path is added to _filesToImport. _filesPastLevel and
 * _currenLevel carry the last finished level into the next one, so the steps must run in the order
 * Create calls them.
 */
using System;
using System.Collections;
using System.IO;

using System.Drawing;
using Teldevex.Heureka.BaseLayer.DbHandling;
using System.Drawing.Imaging;
using System.Globalization;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Map
{
    /// <summary>
    /// Class representing an image pyramid
    /// </summary>
    public class GisMapCreatePyramidNew
    {

        /// <summary>
        /// Holds the six world-file values in file order (x pixel size, two rotation terms, y pixel
        /// size, upper-left x and y), plus the path they were read from and the image size in
        /// pixels.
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
            /// <summary>
            /// Not among the six standard world-file lines: for source files it comes from the
            /// matching TIFF, and for generated tiles from the two extra lines that writeWorldFile
            /// appends.
            /// </summary>
            public int imageHeight;
            public int imageWidth;
        }

        /// <summary>
        /// Pairs an image name with its parsed world-file values.
        /// </summary>
        private struct importFiles
        {
            private string _imageName;
            private worldFile _parameters;

            public string imageName
            {
                get
                {
                    return _imageName;
                }
                set
                {
                    _imageName = value;
                }
            }
            public worldFile parameters
            {
                get
                {
                    return _parameters;
                }
                set
                {
                    _parameters = value;
                }
            }
        }

        private string _pathToMapFiles;
        private string _destinationPath;
        /// <summary>
        /// Full paths of the *.tfw files found in _pathToMapFiles, in directory-listing order;
        /// _worldFileParameters holds their parsed values at the same indexes.
        /// </summary>
        private ArrayList _worldFiles;   
        private ArrayList _graphicalFile;
        private ArrayList _worldFileParameters;
        /// <summary>
        /// Path of every .tfw written, across all levels, in the order the tiles were produced.
        /// </summary>
        private ArrayList _filesToImport;
        /// <summary>
        /// Bounding box of all source images in world units; _yMax is the top edge and tile rows
        /// count downward from it.
        /// </summary>
        private double _xMin;
        private double _xMax;    
        private double _yMin;
        private double _yMax;

        /// <summary>
        /// Values of whichever source world file comes last in the listing; higher levels scale its
        /// pixel sizes to get their own.
        /// </summary>
        private worldFile _lastWorldFile;
        /// <summary>
        /// Set of the .tif tile paths written by the previous level, with each path stored as both
        /// key and value. The next level looks its child tiles up here instead of probing the disk.
        /// </summary>
        private Hashtable _filesPastLevel;
        /// <summary>
        /// Number of the level whose tiles are in _filesPastLevel; it names the child files read
        /// while the next level is built.
        /// </summary>
        private int _currenLevel;
        private int _numberOfLevels;
        private int _numberOrRowsLevelOne;
        private int _numberOfColsLevelOne;

        private DBInfo _dbInfo;

        /// <summary>
        /// X pixel size of the last source drawn at level one; higher levels derive their tile
        /// origins from it.
        /// </summary>
        private double _pixelSizeLevelOne;

        /// <summary>
        /// Only stores the paths; nothing is read or written until Create runs.
        /// </summary>
        public GisMapCreatePyramidNew(string pathToMapFiles, string destinationPath, DBInfo dbInfo)
        {
            _dbInfo = dbInfo;
            _pathToMapFiles = pathToMapFiles;
            _destinationPath = destinationPath;

            _pixelSizeLevelOne = 0;
        }

        public void Create()
        {
            getWorldFiles();
            getGraphicalFiles();
            getCoordinatesFromWorldFiles();
            // createPyramidLevel also uses a literal 512 for tile coordinates and image size, so
            // this argument and those literals must change together.
            createPyramidLevelOne(512);
            // _numberOfLevels is set inside createPyramidLevelOne, so this loop must come after
            // it; levels 2 through _numberOfLevels are built in rising order because each level
            // reads the one below.
            for (int i = 2; i < _numberOfLevels + 1; i++)
            {
                createPyramidLevel(i, 512);
            }
        }

        private void getWorldFiles()
        {
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(_pathToMapFiles);
            System.IO.FileInfo[] fileInfo = dirInfo.GetFiles("*.tfw");
            _worldFiles = new ArrayList();
            foreach (System.IO.FileInfo item in fileInfo)
            {
                _worldFiles.Add(item.FullName);
            }
        }

        private void getGraphicalFiles()
        {
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(_pathToMapFiles);
            System.IO.FileInfo[] fileInfo = dirInfo.GetFiles("*.tif");
            _graphicalFile = new ArrayList();
            foreach (System.IO.FileInfo item in fileInfo)
            {
                _graphicalFile.Add(item.FullName);
            }
        }

        private void getCoordinatesFromWorldFiles()
        {
            int tempHeight = 0;
            int tempWidth = 0;
            StreamReader streamReader;
            worldFile item = new worldFile();
            char decimalSeparator = Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            _worldFileParameters = new ArrayList();
            if (_worldFiles != null)
            {
                for (int i = 0; i < _worldFiles.Count; i++)
                {
                    // Each world file must have at least six lines; a shorter file makes ReadLine
                    // return null and the Replace call throw.
                    streamReader = File.OpenText((string)_worldFiles[i]);
                    item.fileName = (string)_worldFiles[i];
                    item.pixelSizeXdirection = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                    item.roationYaxis = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                    item.roationXaxis = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                    item.pixelSizeYdirection = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                    item.xCoordinateUpperLeftpixel = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                    item.yCoordinateUpperLeftpixel = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                    streamReader.Close();

                    // Only the first world file's TIFF is opened for its size, and those
                    // dimensions are copied into every later entry, so all sources are treated as
                    // the same size.
                    if (i == 0)
                    {
                        Bitmap tempBitmap = new Bitmap(Path.ChangeExtension(item.fileName, ".tif"));

                        tempHeight = tempBitmap.Height;
                        tempWidth = tempBitmap.Width;
                        tempBitmap.Dispose();
                    }
                    item.imageHeight = tempHeight;
                    item.imageWidth = tempWidth;

                    _worldFileParameters.Add(item);
                }

                // Second pass grows the bounding box over all sources. pixelSizeYdirection is
                // added to the top edge to reach the bottom edge, which gives a lower y only when
                // that size is negative, as in usual north-up files.
                worldFile item2 = new worldFile();
                for (int i = 0; i < _worldFiles.Count; i++)
                {
                    item2 = (worldFile)_worldFileParameters[i];
                    if (i == 0)
                    {
                        _xMin = item2.xCoordinateUpperLeftpixel;
                        _xMax = item2.xCoordinateUpperLeftpixel + (item2.imageWidth * item2.pixelSizeXdirection);
                        _yMin = item2.yCoordinateUpperLeftpixel + (item2.imageHeight * item2.pixelSizeYdirection);
                        _yMax = item2.yCoordinateUpperLeftpixel;
                        tempHeight = item2.imageHeight;
                        tempWidth = item2.imageWidth;
                    }
                    else
                    {
                        if (item2.xCoordinateUpperLeftpixel < _xMin)
                        {
                            _xMin = item2.xCoordinateUpperLeftpixel;
                        }
                        if (item2.xCoordinateUpperLeftpixel + (item2.imageWidth * item2.pixelSizeXdirection) > _xMax)
                        {
                            _xMax = item2.xCoordinateUpperLeftpixel + (item2.imageWidth * item2.pixelSizeXdirection);
                        }
                        if (item2.yCoordinateUpperLeftpixel + (item2.imageHeight * item2.pixelSizeYdirection) < _yMin)
                        {
                            _yMin = item2.yCoordinateUpperLeftpixel + (item2.imageHeight * item2.pixelSizeYdirection);
                        }
                        if (item2.yCoordinateUpperLeftpixel > _yMax)
                        {
                            _yMax = item2.yCoordinateUpperLeftpixel;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cuts the bounding box into square tiles of pixelSize pixels at the first source's
        /// resolution. Each tile is composed from every source that overlaps it, then saved to 001
        /// as 1_row_col.tif with a matching world file.
        /// </summary>
        private void createPyramidLevelOne(int pixelSize)
        {
            double x1;
            double x2;
            double y1;
            double y2;
            ArrayList aktueltArray = new ArrayList();
            int xStart;
            int yStart;
            int count = 0;
            string filename = string.Empty;
            Bitmap importBitmap = new Bitmap(1, 1);

            _currenLevel = 1;

            worldFile parameters = new worldFile();
            parameters = (worldFile)_worldFileParameters[0]; //temp solution real solution max area is used
            double pixelSizeX = parameters.pixelSizeXdirection;
            double pixelSizeY = parameters.pixelSizeYdirection;

            // Grid size rounds up so the last row and column cover the box edge. For example, a
            // 10000-unit width at pixel size 1 gives 10000/512 = 19.53, so 20 columns.
            _numberOfColsLevelOne = Convert.ToInt32(Math.Ceiling((_xMax - _xMin) / (pixelSize * Math.Abs(parameters.pixelSizeXdirection))));
            _numberOrRowsLevelOne = Convert.ToInt32(Math.Ceiling((_yMax - _yMin) / (pixelSize * Math.Abs(parameters.pixelSizeYdirection))));

            _filesPastLevel = new Hashtable();
            _filesToImport = new ArrayList();

            // Level count is the truncated log2 of the larger grid side plus one. For a 20×12
            // grid, log2 20 = 4.32 gives 4 and log2 12 = 3.58 gives 3, so 5 levels.
            if ((int)Convert.ToDouble(Math.Log(_numberOfColsLevelOne, 2)) > (int)Convert.ToDouble(Math.Log(_numberOrRowsLevelOne, 2)))
            {
                _numberOfLevels = (int)Convert.ToDouble(Math.Log(_numberOfColsLevelOne, 2)) + 1;
            }
            else
            {
                _numberOfLevels = (int)Convert.ToDouble(Math.Log(_numberOrRowsLevelOne, 2)) + 1;
            }

            // Empties the destination before any tile is written, since tile names repeat between
            // runs.
            cleanupDirectories();

            Bitmap bitmap1;
            Graphics gra1;

            for (int i = 0; i < _numberOrRowsLevelOne; i++)
            {
                for (int j = 0; j < _numberOfColsLevelOne; j++)
                {
                    // x1..x2 and y1..y2 are the tile's extent in world units, with y counting down
                    // from the top. For example, at pixel size 1, row 1 spans _yMax − 1024 to
                    // _yMax − 512.
                    x1 = _xMin + (pixelSize * j) * Math.Abs(pixelSizeX);
                    x2 = _xMin + (pixelSize * j) * Math.Abs(pixelSizeX) + pixelSize * Math.Abs(pixelSizeX);
                    y1 = _yMax - (pixelSize * i) * Math.Abs(pixelSizeY) - pixelSize * Math.Abs(pixelSizeY);
                    y2 = _yMax - (pixelSize * i) * Math.Abs(pixelSizeY);

                    aktueltArray.Clear();

                    for (int a = 0; a < _worldFiles.Count; a++)
                    {
                        parameters = new worldFile();
                        parameters = (worldFile)_worldFileParameters[a];
                        // Runs for each source while building the first tile, so _lastWorldFile
                        // ends up holding the last source in the list.
                        if (i == 0 & j == 0)
                        {
                            _lastWorldFile = parameters;
                        }

                        double height = Math.Abs(parameters.imageHeight * parameters.pixelSizeYdirection);
                        double weidth = Math.Abs(parameters.imageWidth * parameters.pixelSizeXdirection);

                        // Overlap test against the source's extent, with its top at
                        // yCoordinateUpperLeftpixel and its bottom at that value minus its height
                        // in world units. Touching edges count as overlap.
                        if (x1 <= (parameters.xCoordinateUpperLeftpixel + weidth) && x2 >= parameters.xCoordinateUpperLeftpixel
                        && y1 <= parameters.yCoordinateUpperLeftpixel && y2 >= (parameters.yCoordinateUpperLeftpixel - height))
                        {
                            aktueltArray.Add(parameters);
                        }
                    }

                    if (aktueltArray.Count > 0)
                    {
                        bitmap1 = new Bitmap(pixelSize, pixelSize);
                        gra1 = Graphics.FromImage(bitmap1);

                        for (int a = 0; a < aktueltArray.Count; a++)
                        {
                            parameters = (worldFile)aktueltArray[a];
                            string imagePath = Path.ChangeExtension(parameters.fileName, ".tif");
                            // filename survives across tiles, so a source that is still loaded is
                            // reused rather than decoded again.
                            if (imagePath != filename)
                            {
                                importBitmap.Dispose();
                                importBitmap = new Bitmap(imagePath);
                            }

                            // Offset of the tile's top-left corner within the source, in source
                            // pixels. With a source upper-left of (1000, 6000), pixel size 1 and
                            // x1 = 1512, xStart is 512.
                            xStart = (int)((x1 - parameters.xCoordinateUpperLeftpixel) / parameters.pixelSizeXdirection);
                            yStart = (int)((parameters.yCoordinateUpperLeftpixel - y2) / Math.Abs(parameters.pixelSizeYdirection));

                            Rectangle sectorToCopy = new Rectangle(xStart, yStart, pixelSize, pixelSize);
                            Rectangle destinationSector = new Rectangle(0, 0, pixelSize, pixelSize);
                            gra1.DrawImage(importBitmap, destinationSector, sectorToCopy, GraphicsUnit.Pixel);
                            filename = imagePath;
                        }
                        // The key must be built exactly as createPyramidLevel rebuilds it
                        // (destination, \001\, "1_row_col.tif"), because level two finds its
                        // children by string lookup.
                        _filesPastLevel.Add(_destinationPath + @"\001\" + "1_" + Convert.ToString(i) + "_" + Convert.ToString(j) + ".tif",
                            _destinationPath + @"\001\" + "1_" + Convert.ToString(i) + "_" + Convert.ToString(j) + ".tif");

                        bitmap1.Save(_destinationPath + @"\001\" + "1_" + Convert.ToString(i) + "_" + Convert.ToString(j) + ".tif", ImageFormat.Tiff);
                        // The world file takes the pixel sizes of the last overlapping source
                        // drawn and places the tile's upper-left corner at (x1, y2). pixelSize is
                        // passed as both height and width.
                        writeWorldFile(_destinationPath + @"\001\" + "1_" + Convert.ToString(i) + "_" + Convert.ToString(j) + ".tfw"
                                        , parameters.pixelSizeXdirection, parameters.pixelSizeYdirection, pixelSize, pixelSize, x1, y2);

                        // Stays 0 if no tile overlaps any source, which then puts every
                        // higher-level tile origin at (_xMin, _yMax).
                        _pixelSizeLevelOne = parameters.pixelSizeXdirection;

                        _filesToImport.Add(_destinationPath + @"\001\" + "1_" + Convert.ToString(i) + "_" + Convert.ToString(j) + ".tfw");

                        bitmap1.Dispose();
                        gra1.Dispose();
                        bitmap1 = null;
                        gra1 = null;
                        // Forces a full collection, and waits for finalizers, before the next tile.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        count++;
                    }
                }
            }
            importBitmap.Dispose();
        }

        /// <summary>
        /// Builds one level by reading the previous level's tiles in 2×2 blocks, scaling each
        /// 512-pixel child into a 256-pixel quadrant, and saving the result as level_row_col.tif.
        /// It must be called for consecutive levels starting at 2, because child names use
        /// _currenLevel, which has to equal level − 1.
        /// </summary>
        private void createPyramidLevel(int level, int pixelSize)
        {
            Hashtable tempHashtabel = new Hashtable();
            int newPixelSize;
            string filePath1;
            Bitmap importBitmap = new Bitmap(1, 1);

            // Folder names are zero-padded to three digits, so level 2 reads from 001 and writes
            // to 002.
            string sourcePath = _destinationPath + @"\" + Convert.ToString(level - 1).PadLeft(3, '0') + @"\";
            string destinationPath = _destinationPath + @"\" + Convert.ToString(level).PadLeft(3, '0') + @"\";

            bool someIsPresent = false;
            bool coordinateIsIncluded = false;
            Bitmap bitmap1 = new Bitmap(1, 1);
            Graphics gra1 = Graphics.FromImage(bitmap1);


            newPixelSize = pixelSize / 2;

            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            // Grid bounds are taken generously, and blocks whose children are missing are simply
            // skipped. Convert.ToInt32 rounds rather than truncates. For example, 20 level-one
            // rows at level 2 give (10 + 1) × 2 = 22, so i runs 0, 2, … 20.
            int numberOfRows = (Convert.ToInt32(_numberOrRowsLevelOne / Math.Pow(2, (level - 1))) + 1) * 2;
            int numbeOfColumns = (Convert.ToInt32(_numberOfColsLevelOne / Math.Pow(2, (level - 1))) + 1) * 2;

            for (int i = 0; i < numberOfRows; i = i + 2)
            {
                for (int j = 0; j < numbeOfColumns; j = j + 2)
                {
                    worldFile item = new worldFile();
                    bitmap1 = new Bitmap(pixelSize, pixelSize);
                    gra1 = Graphics.FromImage(bitmap1);
                    someIsPresent = false;
                    // Only the first child found, tried in the order NE, NW, SE, SW, has its world
                    // file read. A found child whose .tfw is missing makes GetCoordinateFromFile
                    // throw.
                    coordinateIsIncluded = true;

                    //NE
                    filePath1 = sourcePath + _currenLevel.ToString() + "_" + Convert.ToString(i).ToString() + "_" + Convert.ToString(j).ToString() + ".tif";


                    if (_filesPastLevel.ContainsKey(filePath1))
                    {
                        someIsPresent = true;
                        Rectangle imageSize = new Rectangle(0, 0, pixelSize, pixelSize);
                        // Child (i, j) fills the top-left quadrant; the following blocks put (i,
                        // j+1) top right, (i+1, j) bottom left and (i+1, j+1) bottom right.
                        Rectangle destinationSector = new Rectangle(0, 0, newPixelSize, newPixelSize);
                        importBitmap = new Bitmap(filePath1);
                        gra1.DrawImage(importBitmap, destinationSector, imageSize, GraphicsUnit.Pixel);
                        importBitmap.Dispose();

                        if (coordinateIsIncluded)
                        {
                            item = GetCoordinateFromFile(sourcePath + _currenLevel.ToString() + "_" + Convert.ToString(i).ToString() + "_" + Convert.ToString(j).ToString() + ".tfw");
                            coordinateIsIncluded = false;
                        }
                    }

                    //NW
                    filePath1 = sourcePath + _currenLevel.ToString() + "_" + Convert.ToString(i).ToString() + "_" + Convert.ToString(j + 1).ToString() + ".tif";
                    if (_filesPastLevel.ContainsKey(filePath1))
                    {
                        someIsPresent = true;
                        Rectangle imageSize = new Rectangle(0, 0, pixelSize, pixelSize);
                        Rectangle destinationSector = new Rectangle(newPixelSize, 0, newPixelSize, newPixelSize);
                        importBitmap = new Bitmap(filePath1);
                        gra1.DrawImage(importBitmap, destinationSector, imageSize, GraphicsUnit.Pixel);
                        importBitmap.Dispose();
                        if (coordinateIsIncluded)
                        {
                            item = GetCoordinateFromFile(sourcePath + _currenLevel.ToString() + "_" + Convert.ToString(i).ToString() + "_" + Convert.ToString(j + 1).ToString() + ".tfw");
                            item.xCoordinateUpperLeftpixel = item.xCoordinateUpperLeftpixel + (item.pixelSizeXdirection * item.imageWidth) * 2;
                            coordinateIsIncluded = false;
                        }
                    }

                    //SE
                    filePath1 = sourcePath + _currenLevel.ToString() + "_" + Convert.ToString(i + 1).ToString() + "_" + Convert.ToString(j).ToString() + ".tif";
                    if (_filesPastLevel.ContainsKey(filePath1))
                    {
                        someIsPresent = true;
                        Rectangle imageSize = new Rectangle(0, 0, pixelSize, pixelSize);
                        Rectangle destinationSector = new Rectangle(0, newPixelSize, newPixelSize, newPixelSize);
                        importBitmap = new Bitmap(filePath1);
                        gra1.DrawImage(importBitmap, destinationSector, imageSize, GraphicsUnit.Pixel);
                        importBitmap.Dispose();
                        if (coordinateIsIncluded)
                        {
                            item = GetCoordinateFromFile(sourcePath + _currenLevel.ToString() + "_" + Convert.ToString(i + 1).ToString() + "_" + Convert.ToString(j).ToString() + ".tfw");
                            item.yCoordinateUpperLeftpixel = item.yCoordinateUpperLeftpixel + (item.pixelSizeYdirection * item.imageHeight) * 2;
                            coordinateIsIncluded = false;
                        }
                    }
                    //SW
                    filePath1 = sourcePath + _currenLevel.ToString() + "_" + Convert.ToString(i + 1).ToString() + "_" + Convert.ToString(j + 1).ToString() + ".tif";
                    if (_filesPastLevel.ContainsKey(filePath1))
                    {
                        someIsPresent = true;
                        Rectangle imageSize = new Rectangle(0, 0, pixelSize, pixelSize);
                        Rectangle destinationSector = new Rectangle(newPixelSize, newPixelSize, newPixelSize, newPixelSize);
                        importBitmap = new Bitmap(filePath1);
                        gra1.DrawImage(importBitmap, destinationSector, imageSize, GraphicsUnit.Pixel);
                        importBitmap.Dispose();
                        if (coordinateIsIncluded)
                        {
                            item = GetCoordinateFromFile(sourcePath + _currenLevel.ToString() + "_" + Convert.ToString(i + 1).ToString() + "_" + Convert.ToString(j + 1).ToString() + ".tfw");
                            item.xCoordinateUpperLeftpixel = item.xCoordinateUpperLeftpixel + (item.pixelSizeXdirection * item.imageWidth) * 2;
                            item.yCoordinateUpperLeftpixel = item.yCoordinateUpperLeftpixel + (item.pixelSizeYdirection * item.imageHeight) * 2;
                            coordinateIsIncluded = false;
                        }
                    }
                    item.roationXaxis = 0;
                    item.roationYaxis = 0;
                    item.imageHeight = 512;
                    item.imageWidth = 512;
                    // The tile origin written to the world file is computed from the grid
                    // position: with j even, j/2 is the output column and each output tile spans
                    // 2^(level−1) × 512 level-one pixels. For example, level 2, j = 4 and pixel
                    // size 1 give _xMin + 2048. The y value uses the same x pixel size.
                    item.xCoordinateUpperLeftpixel = _xMin + j * Math.Pow(2, (level - 1)) * _pixelSizeLevelOne * 512L / 2.0;
                    item.yCoordinateUpperLeftpixel = _yMax - i * Math.Pow(2, (level - 1)) * _pixelSizeLevelOne * 512L / 2.0;



                    // Blocks with no children present write nothing, so the output grid can have
                    // gaps wherever no source data exists.
                    if (someIsPresent)
                    {
                        // i and j step by 2, so halving them gives the output tile's row and
                        // column; for example, i = 6 and j = 4 at level 3 write 3_3_2.tif.
                        bitmap1.Save(destinationPath + Convert.ToString(level) + "_" + Convert.ToString(i / 2) + "_" + Convert.ToString(j / 2) + ".tif", ImageFormat.Tiff);

                        // Pixel size doubles with each level: for a base size of 0.5, level 3
                        // writes 0.5 × 4 = 2.
                        writeWorldFile(destinationPath + Convert.ToString(level) + "_" + Convert.ToString(i / 2) + "_" + Convert.ToString(j / 2) + ".tfw",
                                        _lastWorldFile.pixelSizeXdirection * Convert.ToDouble(Math.Pow(2, (level - 1))),
                                        _lastWorldFile.pixelSizeYdirection * Convert.ToDouble(Math.Pow(2, (level - 1))), pixelSize, pixelSize,
                                        item.xCoordinateUpperLeftpixel, item.yCoordinateUpperLeftpixel);

                        tempHashtabel.Add(destinationPath + Convert.ToString(level) + "_" + Convert.ToString(i / 2) + "_" + Convert.ToString(j / 2) + ".tif",
                                            destinationPath + Convert.ToString(level) + "_" + Convert.ToString(i / 2) + "_" + Convert.ToString(j / 2) + ".tif");

                        _filesToImport.Add(destinationPath + Convert.ToString(level) + "_" + Convert.ToString(i / 2) + "_" + Convert.ToString(j / 2) + ".tfw");

                        bitmap1.Dispose();
                        gra1.Dispose();
                        bitmap1 = null;
                        gra1 = null;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    else
                    {
                        bitmap1.Dispose();
                        gra1.Dispose();
                    }
                }
            }
            // The tiles just written become the lookup set for the next level, and the increment
            // below keeps _currenLevel matching it.
            _filesPastLevel.Clear();
            _filesPastLevel = tempHashtabel;

            _currenLevel++;
            if (bitmap1 != null)
            {
                bitmap1.Dispose();
            }
            if (gra1 != null)
            {
                gra1.Dispose();
            }
            importBitmap.Dispose();
        }

        /// <summary>
        /// Reads an eight-line world file as written by writeWorldFile, including the two trailing
        /// lines for image height and width. It throws HeurekaIOErrorException if the file is
        /// absent.
        /// </summary>
        private  worldFile GetCoordinateFromFile(string worldFileName)
        {
            StreamReader streamReader;
            worldFile item = new worldFile();
            char decimalSeparator = Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            
            if (File.Exists(worldFileName))
            {
                streamReader = File.OpenText(worldFileName);
                item.fileName = worldFileName;
                item.pixelSizeXdirection = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                item.roationYaxis = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                item.roationXaxis = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                item.pixelSizeYdirection = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                item.xCoordinateUpperLeftpixel = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                item.yCoordinateUpperLeftpixel = Convert.ToDouble(streamReader.ReadLine().Replace(Convert.ToChar(","), decimalSeparator).Replace(Convert.ToChar("."), decimalSeparator));
                item.imageHeight = Convert.ToInt32(streamReader.ReadLine());
                item.imageWidth = Convert.ToInt32(streamReader.ReadLine());
                streamReader.Close();
            }
            else
            {
                throw new Heureka.HeurekaIOErrorException("File does not exist: " + worldFileName);
            }
            return item;
        }

        /// <summary>
        /// Ensures the destination folder exists, then deletes each of its subfolders after
        /// removing the files directly inside them. Files directly in _destinationPath are left
        /// alone. Directory.Delete here is not recursive, so a subfolder that holds its own
        /// subfolder makes it throw. The 001 folder is then recreated for level one.
        /// </summary>
        private void cleanupDirectories()
        {
            if (!Directory.Exists(_destinationPath))
            {
                Directory.CreateDirectory(_destinationPath);
            }
            string[] files = Directory.GetDirectories(_destinationPath);
            for (int i = 0; i < files.Length; i++)
            {
                string[] innerFiles = Directory.GetFiles(files[i]);
                foreach (string innerFile in innerFiles)
                {
                    File.Delete(innerFile);
                }

                Directory.Delete(files[i]);
            }

            if (!Directory.Exists(_destinationPath + @"\001\"))
            {
                Directory.CreateDirectory(_destinationPath + @"\001\");
            }
        }

        /// <summary>
        /// Writes the six world-file lines with both rotation terms fixed at "0", then image height
        /// and width as two extra lines. Numbers use the current culture's format, which the
        /// readers accept because they normalize ',' and '.'.
        /// </summary>
        private void writeWorldFile(string fileName, double xScale, double yScale, double imageHeight, double imageWidth, double xCoordinate, double yCoordinate)
        {
            // Any existing file at this path is deleted first, so an earlier run's world file is
            // replaced.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            StreamWriter streamWriter = new StreamWriter(fileName);

            streamWriter.WriteLine(Convert.ToString(xScale));
            streamWriter.WriteLine("0");
            streamWriter.WriteLine("0");
            streamWriter.WriteLine(Convert.ToString(yScale));
            streamWriter.WriteLine(Convert.ToString(xCoordinate));
            streamWriter.WriteLine(Convert.ToString(yCoordinate));
            streamWriter.WriteLine(Convert.ToString(imageHeight));
            streamWriter.WriteLine(Convert.ToString(imageWidth));
            streamWriter.Close();
        }
    }
}
