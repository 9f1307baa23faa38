/*
 * Reads georeferencing data for image tiles stored in a folder tree and writes each tile, with its
 * extent and grid position, into one of three GIS map tables. PreloadData scans each subfolder of
 * the root path, treats the subfolder's position as the pyramid level, and parses every .tfw file
 * there into a worldFile entry in _filesToImport. InsertIntoDatabase then picks a table by name
 * and loads the matching image file for each entry into a typed dataset row. The rows are saved in
 * committed batches. PreloadData must run before InsertIntoDatabase, because the list it fills is
 * the only input to the insert methods.
 */
namespace Teldevex.Heureka.DomainLayer.Import.GIS.Map
{
	#region Using Directives

	using System;
	using System.IO;
	using System.Data;
	using System.Globalization;
	using System.Collections;
	using System.Data.Common;

	using Teldevex.Heureka.BaseLayer;
	using Teldevex.Heureka.BaseLayer.DbHandling;
	using Teldevex.Heureka.DomainLayer;
	#endregion Using Directives

	public class GisMapImportPyramid
	{
		/// <summary>
		/// Root folder; each direct subfolder holds the tiles of one pyramid level.
		/// </summary>
		private string _pathToPyramidFiles;
		private DBInfo _dbInfo;
		/// <summary>
		/// Boxed worldFile values, created only by PreloadData; it stays null until PreloadData
		/// runs.
		/// </summary>
		private ArrayList _filesToImport;

		/// <summary>
		/// Parsed contents of one world file plus the image path and pyramid level; the six double
		/// fields are filled in the order the file's first six lines are read.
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
			public int pyramidlevel;
		};

		public GisMapImportPyramid(string pathToPyramidFiles, DBInfo dbInfo)
		{
			_dbInfo = dbInfo;
			_pathToPyramidFiles = pathToPyramidFiles;
		}

		/// <summary>
		/// Calling it again discards earlier results, because the list is rebuilt from scratch.
		/// </summary>
		public void PreloadData()
		{
			string[] CatalogFolders = Directory.GetDirectories(_pathToPyramidFiles);

			_filesToImport = new ArrayList();
			for (int i = 0; i < CatalogFolders.Length; i++)
			{
				// Only .tfw files are collected here, so the bpw branch in GetFileInfo is not
				// reached through this method.
				string[] FilesToImport = Directory.GetFiles(CatalogFolders[i], "*.tfw");
				for (int j = 0; j < FilesToImport.Length; j++)
				{
					// Levels start at 1 and follow the position in the array GetDirectories
					// returns: the first subfolder gives level 1 and the third gives level 3.
					_filesToImport.Add(GetFileInfo(FilesToImport[j], i + 1));
				}
			}
      
		}

		/// <summary>
		/// Reads eight lines in a fixed order: six numbers as doubles, then image height, then
		/// width, as integers. It derives the image path by swapping the three-letter extension.
		/// </summary>
		private worldFile GetFileInfo(string FileName, int pyramidLevel)
		{
			StreamReader s = null;
			// Both ',' and '.' are rewritten to this separator before parsing, so "0,5" and "0.5"
			// both parse as one half under the current culture. A value that uses a thousands
			// separator would not parse as intended.
			char DecSeparator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

			// The last three characters of the name, lower-cased, so "A.TFW" is treated like
			// "a.tfw".
			string worldEXT = Convert.ToString(FileName.Substring(FileName.Length - 3, 3)).ToLower();
			worldFile w;
			w = new worldFile();

			try
			{
				s = File.OpenText(FileName);
				switch(worldEXT)
				{ 
					case "tfw":
						// "c:\\maps\\1\\road_3_7.tfw" becomes "c:\\maps\\1\\road_3_7.tif".
						w.fileName = Convert.ToString(FileName.Substring(0, FileName.Length - 3)) + "tif"; break;
					case "bpw":
						w.fileName = Convert.ToString(FileName.Substring(0, FileName.Length - 3)) + "bmp"; break;
				}

				w.pixelSizeXdirection = Convert.ToDouble(s.ReadLine().Replace(Convert.ToChar(","), DecSeparator).Replace(Convert.ToChar("."), DecSeparator));
				w.roationYaxis = Convert.ToDouble(s.ReadLine().Replace(Convert.ToChar(","), DecSeparator).Replace(Convert.ToChar("."), DecSeparator));
				w.roationXaxis = Convert.ToDouble(s.ReadLine().Replace(Convert.ToChar(","), DecSeparator).Replace(Convert.ToChar("."), DecSeparator));
				w.pixelSizeYdirection = Convert.ToDouble(s.ReadLine().Replace(Convert.ToChar(","), DecSeparator).Replace(Convert.ToChar("."), DecSeparator));
				w.xCoordinateUpperLeftpixel = Convert.ToDouble(s.ReadLine().Replace(Convert.ToChar(","), DecSeparator).Replace(Convert.ToChar("."), DecSeparator));
				w.yCoordinateUpperLeftpixel = Convert.ToDouble(s.ReadLine().Replace(Convert.ToChar(","), DecSeparator).Replace(Convert.ToChar("."), DecSeparator));
				// Height and width are parsed with Convert.ToInt32 without separator handling, so
				// they must be whole numbers.
				w.imageHeight = Convert.ToInt32(s.ReadLine());
				w.imageWidth = Convert.ToInt32(s.ReadLine());
				w.pyramidlevel = pyramidLevel;
				s.Close();
				s.Dispose();
			}
			catch
			{
				// Any failure, including open, parse or missing lines, is reported as a single
				// HeurekaIOErrorException, and the reader is closed first if it was opened.
				if (s != null)
					s.Close();
				throw new HeurekaIOErrorException("Error when reading worldfile: " + FileName);
			}

			return w;
		}

		/// <summary>
		/// An unrecognised table name matches no case and returns without doing anything.
		/// </summary>
		public void InsertIntoDatabase(string tableName)
		{
			switch(tableName)
			{
				case "GIS_MAP_ROAD":
					Insert_GIS_MAP_ROAD(); break;
				case "GIS_MAP_TERRAIN":
					Insert_GIS_MAP_TERRAIN(); break;
				case "GIS_MAP_ORTO":
					Insert_GIS_MAP_ORTO(); break;
			}
		}

		private void Insert_GIS_MAP_ROAD()
		{
			IDbTransaction dbTransaction = null;
			int batchCounter = 0;
			using (DBBase db = DBFactory.GetDB(_dbInfo))
			{
				try
				{
					db.Open();
					dbTransaction = db.BeginTransaction(IsolationLevel.ReadCommitted);					
					dsGis ds = new dsGis();					
					// The WHERE 1=0 condition selects no rows, so the dataset starts empty and
					// only the new rows are written.
					DbDataAdapter da = db.BuildDbAdapter(dbTransaction, "SELECT * FROM " + "GIS_MAP_ROAD" + " WHERE 1=0");

					for (int i = 0; i < _filesToImport.Count; i++)
					{
						InsertOneRoadRow((worldFile)_filesToImport[i], ds);
						batchCounter++;
						// Every 100 rows are saved and committed. A new transaction, dataset and
						// adapter are then created, so each batch holds only its own rows. With
						// 250 files, the batches are 100, 100 and 50.
						if (batchCounter == 100)
						{
							da.Update(ds.gis_map_road);
							dbTransaction.Commit();
							// Start new batch
							batchCounter = 0;
							dbTransaction = db.BeginTransaction(IsolationLevel.ReadCommitted);
							ds = new dsGis();						
							da = db.BuildDbAdapter(dbTransaction, "SELECT * FROM " + "GIS_MAP_ROAD" + " WHERE 1=0");
						}
					}
					// Writes the last partial batch. With zero files, nothing is written and no
					// commit happens.
					if (batchCounter > 0)
					{
						da.Update(ds.gis_map_road);
						dbTransaction.Commit();
					}
					db.Close();
				}
				catch (Exception)
				{
					// Only the open batch is rolled back; batches committed earlier stay in the
					// table.
					if (dbTransaction != null)
						dbTransaction.Rollback();
					throw;
				}
			}
		}
		
		/// <summary>
		/// Any failure is rethrown as a HeurekaIOErrorException naming the image, including a
		/// missing file or a name that GetRow or GetCol cannot parse.
		/// </summary>
		private void InsertOneRoadRow(worldFile imageFile, dsGis dsTarget)
		{
			try
			{
			FileStream fs = new FileStream(imageFile.fileName.ToString(), FileMode.Open);
			// The buffer is exactly as long as the file, so the stored image matches it.
			byte[] image = new byte[fs.Length];
			fs.Read(image, 0, (int)fs.Length);
			fs.Close();

			dsGis.gis_map_roadRow newRow;
			newRow = dsTarget.gis_map_road.Newgis_map_roadRow();
			
			newRow.xMin = imageFile.xCoordinateUpperLeftpixel;
			// The extent is the upper-left corner plus the pixel count times the pixel size. With
			// x 1000, width 200 and size 2, xMax is 1400.
			newRow.xMax = imageFile.xCoordinateUpperLeftpixel + (imageFile.imageWidth * imageFile.pixelSizeXdirection);
			newRow.yMax = imageFile.yCoordinateUpperLeftpixel;
			// The pixel size in Y is added, so yMin is below yMax only when that size is negative.
			// With y 5000, height 100 and size -2, yMin is 4800.
			newRow.yMin = imageFile.yCoordinateUpperLeftpixel + (imageFile.imageHeight * imageFile.pixelSizeYdirection);			
			newRow.xScale = imageFile.pixelSizeXdirection;
			newRow.yScale = imageFile.pixelSizeYdirection;
			newRow.pyramidLevel = (short)imageFile.pyramidlevel;
			// Only the part after the last backslash is stored, and that is also the part used to
			// derive the row and column.
			string[] fileName = imageFile.fileName.Split(new char[] {'\\'});
			newRow.fileName = fileName[fileName.Length - 1];
			newRow.row = GetRow(fileName[fileName.Length - 1]);
			newRow.col = GetCol(fileName[fileName.Length - 1]);
			newRow.mapImage = image;
			
			dsTarget.gis_map_road.Rows.Add(newRow);
			}
			catch
			{
				throw new HeurekaIOErrorException("Error reading file: " + imageFile.fileName.ToString());
			}
		}

		private void Insert_GIS_MAP_TERRAIN()
		{
			IDbTransaction dbTransaction = null;
			int batchCounter = 0;
			using (DBBase db = DBFactory.GetDB(_dbInfo))
			{
				try
				{
					db.Open();
					dbTransaction = db.BeginTransaction(IsolationLevel.ReadCommitted);					
					dsGis ds = new dsGis();					
					DbDataAdapter da = db.BuildDbAdapter(dbTransaction, "SELECT * FROM " + "GIS_MAP_TERRAIN" + " WHERE 1=0");

					for (int i = 0; i < _filesToImport.Count; i++)
					{
						InsertOneTerrainRow((worldFile)_filesToImport[i], ds);
						batchCounter++;
						// Terrain rows are committed in batches of 50 rather than 100; the rest of
						// the flow matches the road import.
						if (batchCounter == 50)
						{
							da.Update(ds.gis_map_terrain);
							dbTransaction.Commit();
							// Start new batch
							batchCounter = 0;
							dbTransaction = db.BeginTransaction(IsolationLevel.ReadCommitted);
							ds = new dsGis();						
							da = db.BuildDbAdapter(dbTransaction, "SELECT * FROM " + "GIS_MAP_TERRAIN" + " WHERE 1=0");
						}
					}
					if (batchCounter > 0)
					{
						da.Update(ds.gis_map_terrain);
						dbTransaction.Commit();
					}
					db.Close();
				}
				catch (Exception)
				{
					if (dbTransaction != null)
						dbTransaction.Rollback();
					throw;
				}
			}
		}
	
		/// <summary>
		/// Builds a terrain row the same way as the road row, from the same world-file values.
		/// </summary>
		private void InsertOneTerrainRow(worldFile imageFile, dsGis dsTarget)
		{
			try
			{
				FileStream fs = new FileStream(imageFile.fileName.ToString(), FileMode.Open);
				byte[] image = new byte[fs.Length];
                fs.Read(image, 0, (int)fs.Length);
				fs.Close();

				dsGis.gis_map_terrainRow newRow;
                newRow = dsTarget.gis_map_terrain.Newgis_map_terrainRow();
			
				newRow.xMin = imageFile.xCoordinateUpperLeftpixel;
				newRow.xMax = imageFile.xCoordinateUpperLeftpixel + (imageFile.imageWidth * imageFile.pixelSizeXdirection);
				newRow.yMax = imageFile.yCoordinateUpperLeftpixel;
				newRow.yMin = imageFile.yCoordinateUpperLeftpixel + (imageFile.imageHeight * imageFile.pixelSizeYdirection);			
				newRow.xScale = imageFile.pixelSizeXdirection;
				newRow.yScale = imageFile.pixelSizeYdirection;
				newRow.pyramidLevel = (short)imageFile.pyramidlevel;
				string[] fileName = imageFile.fileName.Split(new char[] {'\\'});
				newRow.fileName = fileName[fileName.Length - 1];
				newRow.row = GetRow(fileName[fileName.Length - 1]);
				newRow.col = GetCol(fileName[fileName.Length - 1]);
				newRow.mapImage = image;
			
				dsTarget.gis_map_terrain.Rows.Add(newRow);
			}
			catch
			{
				throw new HeurekaIOErrorException("Error reading file: " + imageFile.fileName.ToString());
			}
		}

		/// <summary>
		/// Writes to GIS_MAP_ORTO in batches of 100, with the same commit and rollback rules as the
		/// road import.
		/// </summary>
		private void Insert_GIS_MAP_ORTO()
		{
			IDbTransaction dbTransaction = null;
			int batchCounter = 0;
			using (DBBase db = DBFactory.GetDB(_dbInfo))
			{
				try
				{
					db.Open();
					dbTransaction = db.BeginTransaction(IsolationLevel.ReadCommitted);					
					dsGis ds = new dsGis();					
					DbDataAdapter da = db.BuildDbAdapter(dbTransaction, "SELECT * FROM " + "GIS_MAP_ORTO" + " WHERE 1=0");

					for (int i = 0; i < _filesToImport.Count; i++)
					{
						InsertOneOrtoRow((worldFile)_filesToImport[i], ds);
						batchCounter++;
						if (batchCounter == 100)
						{
							da.Update(ds.gis_map_orto);
							dbTransaction.Commit();
							// Start new batch
							batchCounter = 0;
							dbTransaction = db.BeginTransaction(IsolationLevel.ReadCommitted);
							ds = new dsGis();						
							da = db.BuildDbAdapter(dbTransaction, "SELECT * FROM " + "GIS_MAP_ORTO" + " WHERE 1=0");
						}
					}
					if (batchCounter > 0)
					{
						da.Update(ds.gis_map_orto);
						dbTransaction.Commit();
					}
					db.Close();
				}
				catch (Exception)
				{
					if (dbTransaction != null)
						dbTransaction.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Builds an orto row the same way as the road row, from the same world-file values.
		/// </summary>
		private void InsertOneOrtoRow(worldFile imageFile, dsGis dsTarget)
		{
			try
			{
				FileStream fs = new FileStream(imageFile.fileName.ToString(), FileMode.Open);
				byte[] image = new byte[fs.Length];
				fs.Read(image, 0, (int)fs.Length);
				fs.Close();

				dsGis.gis_map_ortoRow newRow;
				newRow = dsTarget.gis_map_orto.Newgis_map_ortoRow();

				newRow.xMin = imageFile.xCoordinateUpperLeftpixel;
				newRow.xMax = imageFile.xCoordinateUpperLeftpixel + (imageFile.imageWidth * imageFile.pixelSizeXdirection);
				newRow.yMax = imageFile.yCoordinateUpperLeftpixel;
				newRow.yMin = imageFile.yCoordinateUpperLeftpixel + (imageFile.imageHeight * imageFile.pixelSizeYdirection);			
				newRow.xScale = imageFile.pixelSizeXdirection;
				newRow.yScale = imageFile.pixelSizeYdirection;
				newRow.pyramidLevel = (short)imageFile.pyramidlevel;
				string[] fileName = imageFile.fileName.Split(new char[] {'\\'});
				newRow.fileName = fileName[fileName.Length - 1];
				newRow.row = GetRow(fileName[fileName.Length - 1]);
				newRow.col = GetCol(fileName[fileName.Length - 1]);
				newRow.mapImage = image;
			
				dsTarget.gis_map_orto.Rows.Add(newRow);
			}
			catch
			{
				throw new HeurekaIOErrorException("Error reading file: " + imageFile.fileName.ToString());
			}
		}

		/// <summary>
		/// Takes the second underscore-separated part, so "road_3_7.tif" gives 3. A name with no
		/// underscore makes the index fail.
		/// </summary>
		private int GetRow(string fileName)
		{
			char c = '_';
			string[] file = fileName.Split(c);
			return Convert.ToInt32(file[1]);
		}
		/// <summary>
		/// Takes the third underscore-separated part up to its first dot, so "road_3_7.tif" gives
		/// 7. The part must contain a dot, or Substring fails.
		/// </summary>
		private int GetCol(string fileName)
		{
			char c = '_';
			string[] file = fileName.Split(c);
			return Convert.ToInt32(file[2].Substring(0,file[2].IndexOf(".")));
		}
	}
}
