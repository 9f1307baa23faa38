/*
 * Fills the bounding-box columns of GIS_Polygon from each row's binary Shape column.
 * ReadPolygonsFromDatabase streams every row and copies the blob into a byte array. It hands that
 * array, with the row's TreatmentUnitGUID, to DecodeShapeData. DecodeShapeData reads four doubles
 * from the header and runs an UPDATE for that GUID on a second, separately opened connection while
 * the reader is still open. Exceptions raised inside the try block are rethrown as
 * HeurekaDBErrorException; otherwise the method returns true.
 */
using System;
using System.Data;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.GIS
{
	public class ShapePolygonImport
	{
		private DBInfo _dbInfo;
		
		
		
		public ShapePolygonImport(DBInfo dbInfo)
		{
			_dbInfo = dbInfo;
		}

		/// <summary>
		/// Reads out the polygons form GIS_Polygon table in the database.
		/// </summary>
		/// <returns>true if ok</returns>
		/// <exception cref="HeurekaDBErrorException">Of some reason reading the db fail</exception>
		/// 
		public bool ReadPolygonsFromDatabase()
		{
			using (DBBase dbBase = DBFactory.GetDB(_dbInfo))
			{
				try
				{
					dbBase.Open();
					string selectCommandStr = string.Format("SELECT * FROM GIS_Polygon");
					IDataReader reader = dbBase.GetReader(selectCommandStr);
					int shapeOrd = reader.GetOrdinal("Shape");
					int treatmentUnitGUIDOrd = reader.GetOrdinal("TreatmentUnitGUID");
					while (reader.Read())
					{
						// Calling GetBytes with a null buffer returns the blob's total length,
						// which sizes the buffer so the next call reads the whole shape at once.
						int dataSize = (int)reader.GetBytes(shapeOrd, 0, null, 0, 0);
						Guid treatmentUnitGUID = reader.GetGuid(treatmentUnitGUIDOrd);
						byte[] buffer = new byte [dataSize];
						reader.GetBytes(shapeOrd, 0, buffer, 0, dataSize);
						DecodeShapeData(buffer, treatmentUnitGUID);
					}
					reader.Close();
				}
				catch (Exception e)
				{
					throw new HeurekaDBErrorException("Could not retrieve polygons from database.", e);
				}
				finally
				{
					dbBase.Close();
				}
			}
			return true;
		}
		private void DecodeShapeData(byte[] buffer, Guid treatmentUnitGUID)
		{
			double xMin, xMax, yMin, yMax;
			int shapeType = BitConverter.ToInt32(buffer, 0);
			// Only buffers whose first 32-bit integer is 5 are decoded; any other value leaves the
			// row unchanged. A buffer shorter than 36 bytes makes BitConverter throw.
			if (shapeType == 5)
			{
				// Offsets 4, 12, 20 and 28 are read as xMin, yMin, xMax and yMax, in the byte
				// order of the running machine.
				xMin = BitConverter.ToDouble(buffer, 4);
				yMin = BitConverter.ToDouble(buffer, 12);
				xMax = BitConverter.ToDouble(buffer, 20);
				yMax = BitConverter.ToDouble(buffer, 28);
				
				using (DBBase dbBase = DBFactory.GetDB(_dbInfo))
				{
					dbBase.Open();
					
					// Each value is formatted with the current culture and any comma is replaced
					// by a dot, so 1234,5 becomes 1234.5 in the SQL text.
					string updateCommandStr = string.Format(
						"UPDATE GIS_Polygon set  " +
						"xMin ={0}, xMax={1}, yMin={2}, yMax={3} " +
						"WHERE TreatmentUnitGUID = '{4}'",
						string.Format("{0}", xMin).Replace(",",
						"."),
						string.Format("{0}", xMax).Replace(",",
						"."),
						string.Format("{0}", yMin).Replace(",",
						"."),
						string.Format("{0}", yMax).Replace(",",
						"."),
						treatmentUnitGUID);
					IDbCommand updateCommand = dbBase.BuildCommand(updateCommandStr);
					updateCommand.ExecuteNonQuery();
					dbBase.Close();
				}
			}
		}
		private void UpdateDabase(double xMin, double xMax, double yMin, double yMax)
		{
			
		}


     }
}
