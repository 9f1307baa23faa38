/*
 * Builds a tiled image pyramid from a folder of georeferenced TIFF sheets, each paired with a .tfw
 * world file of the same base name. The constructor does all the work in a fixed order: it lists
 * the world and image files, parses each world file and merges the sheets into one bounding
 * extent, cuts that extent into 512-pixel tiles at level one, and then builds each coarser level
 * by shrinking 2x2 blocks of the level below into one tile. Tiles go to subfolders named by level,
 * such as 001 and 002, under the destination path. Each tile gets an eight-line world file: the
 * six standard lines plus height and width. Shared fields carry the extent, grid size, previous
 * level's tile set and level counter from one step to the next, so the steps only work in this
 * order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Data;

using System.Drawing;
using System.Drawing.Imaging;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.GIS
{
	public class GisMapCreatePyramid
	{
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

		private ArrayList _worldFiles;
		private ArrayList _graphicalFile;
		private ArrayList _worldFileParameters;
		private ArrayList _filesToImport;

		private double _xMin,_xMax,_yMin,_yMax;
		/// <summary>
		/// Assigned while the first level-one tile is scanned. Every sheet is assigned in turn, so
		/// it ends as the last entry in _worldFileParameters, and its pixel sizes scale the world
		/// files of all higher levels.
		/// </summary>
		private worldFile _lastWorldFile;

		/// <summary>
		/// Paths of the .tif tiles written for the previous level, stored as both key and value so
		/// the table serves as a set for ContainsKey lookups; it is replaced by the new level's set
		/// after each level.
		/// </summary>
		private Hashtable _filesPastLevel;
		/// <summary>
		/// Number of the level whose tiles are in _filesPastLevel; the previous level's file names
		/// are built from it, so it must equal level - 1 when createPyramidLevel(level) starts.
		/// </summary>
		private int _currenLevel;
		private int _numberOfLevels;
        private int _numberOrRowsLevelOne;
        private int _numberOfColsLevelOne;
        private DBInfo _dbInfo;

		/// <summary>
		/// Level one must run first because it sets the grid size, level count, pixelSizeLevelOne,
		/// _lastWorldFile and the first tile set. Higher levels then run in ascending order, since
		/// each reads the tiles of the one before, and every level uses 512-pixel tiles.
		/// </summary>
		public GisMapCreatePyramid(string pathToMapFiles, string destinationPath, DBInfo dbInfo)
		{
			_dbInfo = dbInfo;
			_pathToMapFiles = pathToMapFiles;
			_destinationPath = destinationPath;
			pixelSizeLevelOne = 0;

			getWorldFiles();
			getGraphicalFiles();
			getCoordinatesFromWorldFiles();
			createPyramidLevelOne(512);

			for (int i=2;i<_numberOfLevels + 1;i++)
			{
				createPyramidLevel(i,512);
			}
		}

		/// <summary>
		/// Collects full paths of the .tfw files directly in the source folder. This list drives
		/// parsing and tile overlap tests, so a .tif without a matching .tfw is never drawn.
		/// </summary>
		private void getWorldFiles()
		{
			DirectoryInfo dirInfo = new DirectoryInfo(_pathToMapFiles);
			FileInfo[] fileInfo = dirInfo.GetFiles("*.tfw");
            _worldFiles = new ArrayList();

			foreach (FileInfo info in fileInfo)
			{
                _worldFiles.Add(info.FullName);
			}
		}

		/// <summary>
		/// Later steps locate each image by changing the extension of its world file rather than
		/// through this list.
		/// </summary>
		private void getGraphicalFiles()
		{
			DirectoryInfo dirInfo = new DirectoryInfo(_pathToMapFiles);
			FileInfo[] fileInfo = dirInfo.GetFiles("*.tif");
            _graphicalFile = new ArrayList();

			foreach (FileInfo info in fileInfo)
			{
                _graphicalFile.Add(info.FullName);
			}
		}

		private void getCoordinatesFromWorldFiles()
		{
			int imageHeight = 0;
			int imageWidth = 0;
			StreamReader sr;
			worldFile parameters;
			char decSeparator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

			_worldFileParameters = new ArrayList();

            if (_worldFiles != null)
            {
                for (int i = 0; i < _worldFiles.Count; i++)
                {
                    // Reads the six standard world file lines in order: x pixel size, the two
                    // rotation terms, y pixel size, then x and y of the upper-left pixel.
                    sr = File.OpenText((string)_worldFiles[i]);
                    parameters.fileName = (string)_worldFiles[i];
                    parameters.pixelSizeXdirection =
                        Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","), decSeparator).Replace(Convert.ToChar("."), decSeparator));
                    parameters.roationYaxis =
                        Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","), decSeparator).Replace(Convert.ToChar("."), decSeparator));
                    parameters.roationXaxis =
                        Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","), decSeparator).Replace(Convert.ToChar("."), decSeparator));
                    parameters.pixelSizeYdirection =
                        Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","), decSeparator).Replace(Convert.ToChar("."), decSeparator));
                    parameters.xCoordinateUpperLeftpixel =
                        Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","), decSeparator).Replace(Convert.ToChar("."), decSeparator));
                    parameters.yCoordinateUpperLeftpixel =
                        Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","), decSeparator).Replace(Convert.ToChar("."), decSeparator));
                    sr.Close();

                    // Only the first sheet's image is opened; its height and width are stored for
                    // every sheet, so all sheets are taken to share that size.
                    if (i == 0)
                    {
                        Bitmap img = new Bitmap(Path.ChangeExtension(parameters.fileName, ".tif"));
                        imageHeight = img.Height;
                        imageWidth = img.Width;
                        img.Dispose();
                    }

                    parameters.imageHeight = imageHeight;
                    parameters.imageWidth = imageWidth;

                    _worldFileParameters.Add(parameters);
                }

                // Merges the sheets into one extent. The y pixel size is treated as negative, so
                // upper-left y is the top edge (_yMax) and y + height * ySize is the bottom edge
                // (_yMin). Example: x 1000, width 2000 and x size 0.5 give an x range from 1000 to
                // 2000.
                worldFile sheet = new worldFile();
                for (int i = 0; i < _worldFiles.Count; i++)
                {
                    sheet = (worldFile)_worldFileParameters[i];
                    //checks if it is the firs world file, and then initiate the coordinates
                    if (i == 0)
                    {
                        //for now we keep the image size throuhout the pyramid levlels.
                        _xMin = sheet.xCoordinateUpperLeftpixel;
                        _xMax = sheet.xCoordinateUpperLeftpixel
							+ sheet.imageWidth * sheet.pixelSizeXdirection
							;
                        _yMin = sheet.yCoordinateUpperLeftpixel
							+ sheet.imageHeight * sheet.pixelSizeYdirection
							;
                        _yMax = sheet.yCoordinateUpperLeftpixel;

						imageHeight = sheet.imageHeight;
						imageWidth = sheet.imageWidth;
                    }
                    else
                    {
                        if (sheet.xCoordinateUpperLeftpixel < _xMin)
                        {
                            _xMin = sheet.xCoordinateUpperLeftpixel;
                        }
                        if (sheet.xCoordinateUpperLeftpixel
							+ sheet.imageWidth * sheet.pixelSizeXdirection > _xMax)
                        {
                            _xMax = sheet.xCoordinateUpperLeftpixel
								+ sheet.imageWidth * sheet.pixelSizeXdirection
								;
                        }
                        if (sheet.yCoordinateUpperLeftpixel
							+ sheet.imageHeight * sheet.pixelSizeYdirection < _yMin)
                        {
                            _yMin = sheet.yCoordinateUpperLeftpixel
								+ sheet.imageHeight * sheet.pixelSizeYdirection
								;
                        }
                        if (sheet.yCoordinateUpperLeftpixel > _yMax)
                        {
                            _yMax = sheet.yCoordinateUpperLeftpixel;
                        }
                    }
                }
            }
		}

        private double pixelSizeLevelOne;
		/// <summary>
		/// Cuts the merged extent into a grid of square tiles of pixelSize pixels at the first
		/// sheet's resolution and draws every overlapping sheet into each tile; tiles that no sheet
		/// overlaps are not written.
		/// </summary>
		private void createPyramidLevelOne(int pixelSize)
		{
			double xMinTile;
			double xMaxTile;
			double yMinTile;
			double yMaxTile;
			ArrayList intersectFiles = new ArrayList();
			int xPixel;
			int yPixel;
			int newImageNr = 0;
			string oldFile = string.Empty;
			Bitmap bmpOld = new Bitmap(1,1);

			_currenLevel = 1;

			worldFile sheet = new worldFile();
			// With no world files the list is empty and this index throws
			// ArgumentOutOfRangeException.
			sheet = (worldFile)_worldFileParameters[0];
			double pixelSizeX = sheet.pixelSizeXdirection;
			double pixelSizeY = sheet.pixelSizeYdirection;

			// Grid size rounds up so the grid covers the whole extent: a width of 10000 units at 1
			// unit per pixel gives 10000 / 512 = 19.53, so 20 columns.
			_numberOfColsLevelOne = Convert.ToInt32(Math.Ceiling((_xMax - _xMin) / (pixelSize * Math.Abs(sheet.pixelSizeXdirection))));
			_numberOrRowsLevelOne = Convert.ToInt32(Math.Ceiling((_yMax - _yMin) / (pixelSize * Math.Abs(sheet.pixelSizeYdirection))));

			_filesPastLevel = new Hashtable();
			_filesToImport = new ArrayList();

			// The level count is the floor of log2 of the larger grid dimension plus one: 20
			// columns and 12 rows give floor(4.32) + 1 = 5 levels.
			if((int)Convert.ToDouble(Math.Log(_numberOfColsLevelOne,2)) > (int)Convert.ToDouble(Math.Log(_numberOrRowsLevelOne,2)))
			{
				_numberOfLevels = (int)Convert.ToDouble(Math.Log(_numberOfColsLevelOne,2)) + 1;
			}
			else
			{
				_numberOfLevels = (int)Convert.ToDouble(Math.Log(_numberOrRowsLevelOne,2)) + 1;
			}

			// Clears earlier output and recreates the 001 folder that the level-one saves below
			// write into.
			cleanupDirectories();

			for (int k=0;k<_numberOrRowsLevelOne;k++)
			{
				for (int j=0;j<_numberOfColsLevelOne;j++)
				{
					// Tile k, j is measured rightward from the left edge _xMin and downward from
					// the top edge _yMax; each tile is pixelSize times the absolute pixel size on
					// each side.
					xMinTile = _xMin + pixelSize * j * Math.Abs(pixelSizeX);
					xMaxTile = _xMin + pixelSize * j * Math.Abs(pixelSizeX) + pixelSize * Math.Abs(pixelSizeX);
					yMinTile = _yMax - pixelSize * k * Math.Abs(pixelSizeY) - pixelSize * Math.Abs(pixelSizeY);
					yMaxTile = _yMax - pixelSize * k * Math.Abs(pixelSizeY);
					intersectFiles.Clear();
					//find out if the tile is within a worldfile
					for (int i=0;i<_worldFiles.Count;i++)
					{
						sheet = new worldFile();
						sheet = (worldFile)_worldFileParameters[i];

                        // Runs for every sheet during the first tile, which is why _lastWorldFile
                        // ends as the last sheet in the list.
                        if (k == 0 & j == 0)
                        {
                            _lastWorldFile = sheet;
                        }

						//adjusts the sign of the world coordinates to the magnitude of the corresponding pixel
						double sizeY = Math.Abs(sheet.imageHeight * sheet.pixelSizeYdirection);
						double sizeX = Math.Abs(sheet.imageWidth * sheet.pixelSizeXdirection);

						// Overlap test against the sheet's box, from upper-left x to x + sizeX and
						// from y - sizeY to y. The comparisons are inclusive, so a sheet that only
						// touches a tile edge is also drawn.
						if (
							xMinTile <= sheet.xCoordinateUpperLeftpixel + sizeX&
							xMaxTile >= sheet.xCoordinateUpperLeftpixel &
							yMinTile <= sheet.yCoordinateUpperLeftpixel &
							yMaxTile >= sheet.yCoordinateUpperLeftpixel-sizeY
							)
						{
							intersectFiles.Add(sheet);
						}
					}

					if (intersectFiles.Count > 0)
					{
						GC.Collect();
						Bitmap img = new Bitmap(pixelSize,pixelSize);
						Graphics g = Graphics.FromImage(img);

						for (int i=0;i<intersectFiles.Count;i++)
						{
							sheet = (worldFile)intersectFiles[i];
							string imagePath = Path.ChangeExtension(sheet.fileName, ".tif");
							// The decoded sheet is kept across tiles and reloaded only when the
							// path changes, so consecutive draws from one sheet reuse it.
							if (imagePath != oldFile)
							{
								bmpOld.Dispose();
								bmpOld = new Bitmap(imagePath);
							}

							// Pixel offset of the tile's top-left corner inside the sheet.
							// Example: tile x 1512, sheet x 1000 and size 1 give column 512. A
							// tile starting left of or above the sheet gets a negative offset.
							xPixel = (int)((xMinTile - sheet.xCoordinateUpperLeftpixel) / sheet.pixelSizeXdirection);
							yPixel = (int)((sheet.yCoordinateUpperLeftpixel - yMaxTile) / Math.Abs (sheet.pixelSizeYdirection));
							Rectangle cropRect = new Rectangle(xPixel,yPixel,pixelSize,pixelSize);
							Rectangle destRect = new Rectangle(0,0,pixelSize,pixelSize);
							// Sheets are drawn at 1:1 into the same tile one after another, so
							// later sheets in the list cover earlier ones where they overlap.
							g.DrawImage(bmpOld,destRect,cropRect,GraphicsUnit.Pixel);

							oldFile = imagePath;
						}
						// Records the tile so level two can find it; the same path is saved, given
						// a world file and queued in _filesToImport.
						_filesPastLevel.Add(_destinationPath + @"\001\" + "1_" + Convert.ToString(k) + "_" + Convert.ToString(j) + ".tif",_destinationPath + @"\001\" + "1_" + Convert.ToString(k) + "_" + Convert.ToString(j) + ".tif");
						img.Save(_destinationPath + @"\001\" + "1_" + Convert.ToString(k) + "_" + Convert.ToString(j) + ".tif",ImageFormat.Tiff);

						// The tile's world file takes the pixel sizes of the last sheet drawn and
						// the tile's top-left corner.
						writeWorldFile(_destinationPath + @"\001\" + "1_" + Convert.ToString(k) + "_" + Convert.ToString(j) + ".tfw"
							,sheet.pixelSizeXdirection
							,sheet.pixelSizeYdirection
							,pixelSize
							,pixelSize
							,xMinTile
							,yMaxTile
							);
						// Ends as the x pixel size of the last sheet drawn into the last tile
						// written; it sets the tile spacing of every higher level.
						pixelSizeLevelOne = sheet.pixelSizeXdirection;

						_filesToImport.Add(_destinationPath + @"\001\" + "1_" + Convert.ToString(k) + "_" + Convert.ToString(j) + ".tfw");

						img.Dispose();
						g.Dispose();
						newImageNr++;
					}
				}
			}

			bmpOld.Dispose();
		}
		/// <summary>
		/// Builds one coarser level: each 2x2 block of tiles from the level below is scaled into
		/// one tile of the same pixel size, so each pixel covers twice the ground distance it did
		/// one level down.
		/// </summary>
		private void createPyramidLevel(int level,int pixelSize)
		{
			Hashtable lastFilesInLevel = new Hashtable();
			string fileNameOld;
			Bitmap bmpOld = new Bitmap(1,1);
			// Folders are named by level number padded to three digits, such as 001 and 002.
			string levelPathOld = _destinationPath  + @"\" + System.Convert.ToString(level - 1).PadLeft(3,'0') + @"\";
			string levelPathNew = _destinationPath  + @"\" + System.Convert.ToString(level).PadLeft(3,'0') + @"\";
			bool newImage = false;
			bool firstGoThrough = true;
			int halfSize = pixelSize / 2;

			if (!System.IO.Directory.Exists(levelPathNew))
			{
				System.IO.Directory.CreateDirectory(levelPathNew);
			}

			// Block loop bounds. Convert.ToInt32 rounds to nearest, and + 1 then * 2 adds a margin
			// past the last block. Example: 20 level-one rows at level 2 give (10 + 1) * 2 = 22,
			// so k runs 0, 2, ... 20 and reads rows up to 21; blocks without tiles are skipped.
			int numberOrRowsCurrLevel = ((Convert.ToInt32(_numberOrRowsLevelOne/Math.Pow(2,(level-1)))) + 1) * 2;
			int numberOfColsCurrLevel = ((Convert.ToInt32(_numberOfColsLevelOne/Math.Pow(2,(level-1)))) + 1) * 2;
			//go through rows
			for (int k=0;k<numberOrRowsCurrLevel;k=k+2)
			{
				//go through cols
				for (int j=0;j<numberOfColsCurrLevel;j=j+2)
				{
					worldFile newWorldFile = new worldFile();
					Bitmap img = new Bitmap(pixelSize,pixelSize);
					Graphics g = Graphics.FromImage(img);
					newImage = false;
					firstGoThrough = true;
					// Old tile names use _currenLevel, which still holds level - 1 at this point.
					fileNameOld = levelPathOld + _currenLevel.ToString() + "_" + Convert.ToString(k).ToString() + "_" + Convert.ToString(j).ToString() + ".tif";

					// A present source tile is scaled whole into one 256-pixel quarter of the new
					// tile. DrawImage takes the destination first, so the rectangle named cropRect
					// is where it lands and destRect is the full source. This check fills the
					// top-left quarter; the next three fill top-right, bottom-left and
					// bottom-right.
					if (_filesPastLevel.ContainsKey(fileNameOld))
					{
						newImage = true;
						Rectangle destRect = new Rectangle(0,0,pixelSize,pixelSize);
						Rectangle cropRect = new Rectangle(0,0,halfSize,halfSize);
						bmpOld = new Bitmap(fileNameOld);
						g.DrawImage(bmpOld,cropRect,destRect,GraphicsUnit.Pixel);
						bmpOld.Dispose();

						if (firstGoThrough)
						{
							// Reads the old tile's eight-line world file; GetCoordinateFromFile
							// throws if that file is missing.
							newWorldFile = GetCoordinateFromFile(levelPathOld + _currenLevel.ToString() + "_" + Convert.ToString(k).ToString() + "_" + Convert.ToString(j).ToString() + ".tfw");

							firstGoThrough = false;
						}
					}
					fileNameOld = levelPathOld + _currenLevel.ToString() + "_" + Convert.ToString(k).ToString() + "_" + Convert.ToString(j+1).ToString() + ".tif";
					if (_filesPastLevel.ContainsKey(fileNameOld))
					{
						newImage = true;
						Rectangle destRect = new Rectangle(0,0,pixelSize,pixelSize);
						Rectangle cropRect = new Rectangle(halfSize,0,halfSize,halfSize);
						bmpOld = new Bitmap(fileNameOld);
						g.DrawImage(bmpOld,cropRect,destRect,GraphicsUnit.Pixel);
						bmpOld.Dispose();

						if (firstGoThrough)
						{
							newWorldFile = GetCoordinateFromFile(levelPathOld + _currenLevel.ToString() + "_" + Convert.ToString(k).ToString() + "_" + Convert.ToString(j+1).ToString() + ".tfw");
							newWorldFile.xCoordinateUpperLeftpixel = newWorldFile.xCoordinateUpperLeftpixel + newWorldFile.pixelSizeXdirection * newWorldFile.imageWidth * 2;
							firstGoThrough = false;
						}
					}
					fileNameOld = levelPathOld + _currenLevel.ToString() + "_" + Convert.ToString(k+1).ToString() + "_" + Convert.ToString(j).ToString() + ".tif";
					if (_filesPastLevel.ContainsKey(fileNameOld))
					{
						newImage = true;
						Rectangle destRect = new Rectangle(0,0,pixelSize,pixelSize);
						Rectangle cropRect = new Rectangle(0,halfSize,halfSize,halfSize);
						bmpOld = new Bitmap(fileNameOld);
						g.DrawImage(bmpOld,cropRect,destRect,GraphicsUnit.Pixel);
						bmpOld.Dispose();

						if (firstGoThrough)
						{
							newWorldFile = GetCoordinateFromFile(levelPathOld + _currenLevel.ToString() + "_" + Convert.ToString(k+1).ToString() + "_" + Convert.ToString(j).ToString() + ".tfw");
							newWorldFile.yCoordinateUpperLeftpixel = newWorldFile.yCoordinateUpperLeftpixel + newWorldFile.pixelSizeYdirection * newWorldFile.imageHeight * 2;

							firstGoThrough = false;
						}
					}
					fileNameOld = levelPathOld + _currenLevel.ToString() + "_" + Convert.ToString(k+1).ToString() + "_" + Convert.ToString(j+1).ToString() + ".tif";
					if (_filesPastLevel.ContainsKey(fileNameOld))
					{
						newImage = true;
						Rectangle destRect = new Rectangle(0,0,pixelSize,pixelSize);
						Rectangle cropRect = new Rectangle(halfSize,halfSize,halfSize,halfSize);
						bmpOld = new Bitmap(fileNameOld);
						g.DrawImage(bmpOld,cropRect,destRect,GraphicsUnit.Pixel);
						bmpOld.Dispose();

						if (firstGoThrough)
						{
							newWorldFile = GetCoordinateFromFile(levelPathOld + _currenLevel.ToString() + "_" + Convert.ToString(k+1).ToString() + "_" + Convert.ToString(j+1).ToString() + ".tfw");
							newWorldFile.xCoordinateUpperLeftpixel = newWorldFile.xCoordinateUpperLeftpixel + newWorldFile.pixelSizeXdirection * newWorldFile.imageWidth * 2;
							newWorldFile.yCoordinateUpperLeftpixel = newWorldFile.yCoordinateUpperLeftpixel + newWorldFile.pixelSizeYdirection * newWorldFile.imageHeight * 2;
							firstGoThrough = false;
						}
					}
					newWorldFile.roationXaxis = 0;
					newWorldFile.roationYaxis = 0;
					newWorldFile.imageHeight = 512;
					newWorldFile.imageWidth = 512;

					// The block corner comes from its grid position. Each j step is half an output
					// tile, that is 2^(level-1) * 256 level-one pixels. Example: level 2, j = 4
					// gives _xMin + 4 * 2 * px * 256 = _xMin + 2048 * px, the left edge of output
					// column 2.
					newWorldFile.xCoordinateUpperLeftpixel = _xMin + j * Math.Pow(2,level - 1) * pixelSizeLevelOne * 512 / 2;
					newWorldFile.yCoordinateUpperLeftpixel = _yMax - k * Math.Pow(2,level - 1) * pixelSizeLevelOne * 512 / 2;
					// Only blocks with at least one source tile are written. Indexes are halved,
					// so block k = 4, j = 6 at level 2 becomes tile 2_2_3.
					if (newImage)
					{
						img.Save(levelPathNew + System.Convert.ToString(level) + "_" + Convert.ToString(k/2) + "_" + Convert.ToString(j/2) + ".tif",ImageFormat.Tiff);
						// The pixel size is the last source sheet's size times 2^(level - 1), for
						// example four times at level 3.
						writeWorldFile(levelPathNew + System.Convert.ToString(level) + "_" + Convert.ToString(k/2) + "_" + Convert.ToString(j/2) + ".tfw"
							,_lastWorldFile.pixelSizeXdirection * System.Convert.ToDouble(Math.Pow(2,level - 1))
							,_lastWorldFile.pixelSizeYdirection * System.Convert.ToDouble(Math.Pow(2,level - 1))
							,pixelSize
							,pixelSize
							,newWorldFile.xCoordinateUpperLeftpixel
							,newWorldFile.yCoordinateUpperLeftpixel
							);
						lastFilesInLevel.Add(levelPathNew + System.Convert.ToString(level) + "_" + Convert.ToString(k/2) + "_" + Convert.ToString(j/2) + ".tif",levelPathNew + System.Convert.ToString(level) + "_" + Convert.ToString(k/2) + "_" + Convert.ToString(j/2) + ".tif");
						_filesToImport.Add(levelPathNew + System.Convert.ToString(level) + "_" + Convert.ToString(k/2) + "_" + Convert.ToString(j/2) + ".tfw");
					}
					g.Dispose();
					img.Dispose();
				}
			}

			// The new tile set becomes the lookup set for the next level and the counter advances;
			// the next call's file names depend on both.
			_filesPastLevel.Clear();
			_filesPastLevel = lastFilesInLevel;
			_currenLevel++;
		}

		/// <summary>
		/// Reads a world file as written by writeWorldFile: six standard lines, then height and
		/// width. It throws HeurekaIOErrorException when the file is absent. A plain six-line file
		/// gives height and width 0, since Convert.ToInt32 returns 0 for the null that ReadLine
		/// returns at end of file.
		/// </summary>
		private worldFile GetCoordinateFromFile(string worldFileName)
		{
			StreamReader sr;
			worldFile parameters = new worldFile();
			char decSeparator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

			if (File.Exists(worldFileName))
			{
				sr = File.OpenText(worldFileName);
				parameters.fileName = worldFileName;
				parameters.pixelSizeXdirection =
					Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","),decSeparator).Replace(Convert.ToChar("."),decSeparator));
				parameters.roationYaxis =
					Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","),decSeparator).Replace(Convert.ToChar("."),decSeparator));
				parameters.roationXaxis =
					Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","),decSeparator).Replace(Convert.ToChar("."),decSeparator));
				parameters.pixelSizeYdirection =
					Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","),decSeparator).Replace(Convert.ToChar("."),decSeparator));
				parameters.xCoordinateUpperLeftpixel =
					Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","),decSeparator).Replace(Convert.ToChar("."),decSeparator));
				parameters.yCoordinateUpperLeftpixel =
					Convert.ToDouble(sr.ReadLine().Replace(Convert.ToChar(","),decSeparator).Replace(Convert.ToChar("."),decSeparator));
				parameters.imageHeight = Convert.ToInt32(sr.ReadLine());
				parameters.imageWidth = Convert.ToInt32(sr.ReadLine());
				sr.Close();
			}
			else
			{
				throw new HeurekaIOErrorException("File does not exist: " + worldFileName);
			}

			return parameters;
		}

		/// <summary>
		/// Ensures the destination exists, deletes the files in each immediate subfolder and then
		/// the subfolder, and recreates 001 for level one. Directory.Delete here is not recursive,
		/// so it throws on a subfolder that holds another folder.
		/// </summary>
		private void cleanupDirectories()
		{
			if(!Directory.Exists(_destinationPath))
			{
				Directory.CreateDirectory(_destinationPath);
			}

			string [] dirs = Directory.GetDirectories(_destinationPath);

			for (int i=0; i < dirs.Length;i++)
			{
				string[] files = Directory.GetFiles(dirs[i]);
				foreach (string file in files)
				{
					File.Delete(file);
				}
				Directory.Delete(dirs[i]);
			}
			if (!Directory.Exists(_destinationPath + @"\001\"))
			{
				Directory.CreateDirectory(_destinationPath + @"\001\");
			}
		}

		/// <summary>
		/// Writes eight lines: x scale, two zero rotation terms, y scale, upper-left x and y, then
		/// height and width. Values pass through Convert.ToString with the current culture; the
		/// readers accept either separator, so files read back on the same machine.
		/// </summary>
		private void writeWorldFile(string fileName,double xScale,double yScale,double imageHeight,double imageWidth,double xCoordinate,double yCoordinate)
		{
			if (File.Exists(fileName))
			{
				File.Delete(fileName);
			}

			StreamWriter sw = new StreamWriter(fileName);
			sw.WriteLine(Convert.ToString(xScale));
			sw.WriteLine("0");
			sw.WriteLine("0");
			sw.WriteLine(Convert.ToString(yScale));
			sw.WriteLine(Convert.ToString(xCoordinate));
			sw.WriteLine(Convert.ToString(yCoordinate));
			sw.WriteLine(Convert.ToString(imageHeight));
			sw.WriteLine(Convert.ToString(imageWidth));
			sw.Close();
		}

		/// <summary>
		/// Opens a connection and a read-committed transaction. The WHERE 1=0 query returns no
		/// rows, so Fill loads no data.
		/// </summary>
		private void saveImageIntoDatabase()
		{
			IDbTransaction dbTrans = null;
            using (DBBase db = DBFactory.GetDB(_dbInfo))
			{
				try
				{
					db.Open();
					dbTrans = db.BeginTransaction(IsolationLevel.ReadCommitted);
					dsGis ds = new dsGis();
					System.Data.Common.DbDataAdapter da = db.BuildDbAdapter(dbTrans,"SELECT * FROM GIS_Map WHERE 1=0");

					da.Fill(ds);

					for (int i = 0;i < 10; i++)
					{
						dsGis.gis_map_roadRow newRow;
						newRow = ds.gis_map_road.Newgis_map_roadRow();
						newRow.xMin = 10;
						newRow.xMax = 11;
						newRow.yMin = 12;
						newRow.yMax = 13;
						ds.gis_map_road.Rows.Add(newRow);
					}

					da.Update(ds);

					dbTrans.Commit();
					db.Close();

				}
				catch
				{
					// On any failure the transaction, if it was started, is rolled back and the
					// exception rethrown unchanged; the using block disposes the DBBase either
					// way.
					if (dbTrans != null)
					{
						dbTrans.Rollback();
					}
					throw;
				}
			}
		}

		/// <summary>
		/// The six world file values in file order, plus image height and width. Tiles read back
		/// through GetCoordinateFromFile take their size from the file; source sheets take it from
		/// the first image.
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
    }
}
