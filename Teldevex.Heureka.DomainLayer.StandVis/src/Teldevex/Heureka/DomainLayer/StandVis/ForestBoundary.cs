/*
 * Reads a treatment unit's boundary from a binary Shape column and decodes it into a PolygonShape,
 * and separately estimates visual crown diameter from stem diameter. ReadForestBoundary queries
 * rows by treatment unit GUID and hands each blob to DecodeShapeData, which replaces _polygon, so
 * with several rows the last decodable one is kept. The transform methods work on that polygon and
 * so need a read that returned true first.
 */
using System;
using System.Data;

using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.StandVis 
{
	public class StandPolygon
	{
		private Teldevex.Heureka.BaseLayer.Geometry2d.PolygonShape _polygon;

		public StandPolygon()
		{
			_polygon = null;
		}

		public PolygonShape PolygonShape
		{
			get { return _polygon; }
		}

		public bool ReadForestBoundary(Guid tuGuid, DBInfo dbInfo)
		{
			// Cleared first so that an empty or failed read reports false and no earlier shape is
			// left behind.
			_polygon = null;
			// set up specialized forest object based on db type
			using (DBBase f = DBFactory.GetDB(dbInfo, null))
			{
				try
				{
					f.Open();
					string sqlCommand;
					sqlCommand = String.Format("SELECT Shape FROM GIS_Polygon WHERE TreatmentUnitGuid = '{0}'", tuGuid);

					IDataReader reader = f.GetReader(sqlCommand);
					int index = reader.GetOrdinal("Shape");
					
					// should only be one
					while (reader.Read())
					{
						// get the forest data from the database
						int size = (int)reader.GetBytes(index, 0, null, 0, 0);	// get size 
						byte[] shapeData = new byte[size];
						reader.GetBytes(index, 0, shapeData, 0, size);	// Read data
						DecodeShapeData(shapeData);
					}
					reader.Close();
				}
				catch (Exception e)
				{
					// Any failure, including a BitConverter exception on a blob too short for its
					// counts, is rethrown wrapped; the finally block still closes the connection.
					throw new HeurekaDBErrorException("Could not retrieve GIS polygon from the database.", e);
				}
				finally
				{
					f.Close();
				}
			}
			return _polygon != null;
		}
	
		struct CoordPoint
		{
			public double X;
			public double Y;
		}

		private void DecodeShapeData(byte[] buffer)
		{
			// Layout read here: a 4-byte type, four doubles for the box at offsets 4 to 35, part
			// and point counts at 36 and 40, then one 4-byte start index per part, then 16-byte
			// X/Y pairs. Any other type value leaves _polygon null.
			int shapeType = BitConverter.ToInt32(buffer, 0);

			if (shapeType == 5)
			{
				double minX = BitConverter.ToDouble(buffer, 4);
				double minY = BitConverter.ToDouble(buffer, 12);
				double maxX = BitConverter.ToDouble(buffer, 20);
				double maxY = BitConverter.ToDouble(buffer, 28);
				Int32 numberOfParts = BitConverter.ToInt32(buffer, 36);
				Int32 numberOfPoints = BitConverter.ToInt32(buffer, 40);

				double w = maxX - minX + 1;
				double h = maxY - minY + 1;

				// array of start index
				Int32[] partIndex = new Int32[numberOfParts];
				for (int i=0; i<numberOfParts; i++)
					partIndex[i] = BitConverter.ToInt32(buffer, 44 + 4*i);

				// array of coordpoints
				CoordPoint[] points = new CoordPoint[numberOfPoints];
				// Points begin after the part index array; with 2 parts they start at 44 + 8 = 52.
				int pos = 44 + (numberOfParts * 4);
				for (int i=0; i<numberOfPoints; i++)
				{
					points[i].X = BitConverter.ToDouble(buffer, pos + 16 * i + 0);
					points[i].Y = BitConverter.ToDouble(buffer, pos + 16 * i + 8);
				}

				_polygon = new PolygonShape(numberOfParts, minX, minY, h);
				_polygon.BoundingBox = new System.Drawing.RectangleF((float) minX, (float) minY, (float) w, (float) h);
				for (int i=0; i<numberOfParts; i++)
				{
					int sIdx = partIndex[i];

					// A part ends where the next one starts, and the last part ends at
					// numberOfPoints. Example: starts 0 and 5 with 12 points give ranges 0-4 and
					// 5-11, of which points 0-3 and 5-10 are kept.
					int eIdx = numberOfPoints;
					if (i+1 < numberOfParts)
						eIdx = partIndex[i+1];

					// eliminate last point on forest boundary because it is included in our polygon
					_polygon[i] = new PointListD(eIdx-1-sIdx);
					for (int j=sIdx; j<(eIdx-1); j++)
					{
						_polygon[i].Add( new PointD(points[j].X, points[j].Y) );
					}
				}
				_polygon.EvaluateHoles();
			}
		}

		public void TransformWorldToLocal()
		{
			// Throws NullReferenceException when no polygon has been decoded, as does
			// TransformLocalToWorld.
			_polygon.TransformWorldToLocal();
		}
		public void TransformLocalToWorld()
		{
			_polygon.TransformLocalToWorld();
		}

	}
	public class VisualCrownDiameter 
	{
		public VisualCrownDiameter() 
		{

		}

		/// <summary>
		/// Linear in diameter, cd = a + b * diameter, with coefficients chosen by species group and
		/// region; unlisted groups use the Birch coefficients. Example: Spruce at diameter 20
		/// outside North gives 15.5 + 1.06 * 20 = 36.7.
		/// </summary>
		public static double CrownDiameter( SpeciesGroupCode sgc, double diameter, PartOfSweden p ) 
		{
			double cd = 0;
			// The region number only selects between the two coefficient sets below; North takes
			// the second set.
			int region = p == PartOfSweden.North ? 63 : 61;
			if( region < 62 ) 
			{
				switch( sgc )
				{
					case SpeciesGroupCode.Pine:
					case SpeciesGroupCode.OtherBroadleaf:
					case SpeciesGroupCode.SouthernBroadleaf:
						cd = 10.7 + 1.14 * diameter;
						break;
					case SpeciesGroupCode.Spruce:
						cd = 15.5 + 1.06 * diameter;
						break;
					case SpeciesGroupCode.Birch:
						cd = 12.8 + 1.51 * diameter;
						break;
					default:
						cd = 12.8 + 1.51 * diameter;
						break;
				}
			}
			else 
			{
				switch( sgc ) 
				{
					case SpeciesGroupCode.Pine:
					case SpeciesGroupCode.OtherBroadleaf:
					case SpeciesGroupCode.SouthernBroadleaf:
						cd = 8.0 + 1.19 * diameter;
						break;
					case SpeciesGroupCode.Spruce:
						cd = 13.3 + 0.96 * diameter;
						break;
					case SpeciesGroupCode.Birch:
						cd = 12.2 + 1.4 * diameter;
						break;
					default:
						cd = 12.2 + 1.4 * diameter;
						break;
				}
			}
			return cd;
		}
	}
}
