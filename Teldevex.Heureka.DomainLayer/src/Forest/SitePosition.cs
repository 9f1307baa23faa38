/*
 * Holds one site position of a cell: a position type, a direction, a maturity class and an
 * optional distance. It can be built from explicit values, from an IDataRecord row or from a
 * SitePositionEntity, and SitePositionCollection adds lookups over a list of them. Whether the
 * distance is null is kept in a separate flag, and when it is set Distance returns 0, so callers
 * check IsDistanceNull before using the number. The record constructor reads columns by ordinal
 * through DBCol, so any query feeding it must return its columns in the order SqlSelectPosition
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	public class SitePosition
	{
		/// <summary>
		/// Selects the five columns in DBCol order from SitePosition, joined through Cell to
		/// TreatmentUnit; the trailing space keeps any directly appended clause apart from the last
		/// join condition.
		/// </summary>
		internal static readonly string SqlSelectPosition =
			  "SELECT SitePosition.CellGuid, PositionTypeCode, DirectionCode, MaturityClassCode, Distance FROM (TreatmentUnit INNER JOIN Cell ON TreatmentUnit.TreatmentUnitGUID = Cell.TreatmentUnitGUID) INNER JOIN SitePosition ON Cell.CellGUID = SitePosition.CellGUID ";

		/// <summary>
		/// Aliases inventory columns into the same five ordinals as DBCol, with Distance always
		/// NULL, so every row read through the record constructor reports IsDistanceNull as true.
		/// </summary>
		[Obsolete]
		internal static readonly string SqlSelectInvPosition =
			  " SELECT InvReferenceUnit.[StandObjectGUID] AS CellGuid, "
			+ " InvReferenceUnitSiteData.[PositionTypeCode1] AS PositionTypeCode, "
			+ " InvReferenceUnitSiteData.[Direction] AS Direction, "
			+ " InvTreatmentUnit.[MaturityClassCode] AS MaturityClassCode, "
			+ " NULL AS Distance  "
			+ "  FROM InvTreatmentUnit "
			+ " INNER JOIN InvReferenceUnit ON "
			+ " InvReferenceUnit.[StandObjectGUID] = InvTreatmentUnit.[StandObjectGUID] "
			+ " INNER JOIN InvReferenceUnitSiteData ON "
			+ " InvReferenceUnitSiteData.[ReferenceUnitGUID] = InvReferenceUnit.[ReferenceUnitGUID] ";

		private PositionType _positionType;
		private MaturityClassRISType _maturityClass;
		private DirectionType _direction;
		private int _distance;
		/// <summary>
		/// True when no distance was supplied; _distance then keeps its default of 0.
		/// </summary>
		private bool _isDistanceNull;

		public SitePosition (PositionType positionType, MaturityClassRISType maturityClass, int? distance, DirectionType direction)
		{
			_positionType = positionType;
			_maturityClass = maturityClass;
			_isDistanceNull = (distance.HasValue == false);
			if (distance.HasValue)
				_distance = distance.Value;
			_direction = direction;
		}

		public DirectionType Direction
		{
			get { return _direction; }
		}

		public PositionType PositionType
		{
			get { return _positionType; }
		}

		public MaturityClassRISType MaturityClass
		{
			get { return _maturityClass; }
		}

		public int Distance
		{
			get { return _distance; }
		}

		public bool IsDistanceNull ()
		{
			return _isDistanceNull;
		}

		/// <summary>
		/// Column ordinals used by the IDataRecord constructor; CellGuid at 0 is selected but not
		/// stored.
		/// </summary>
		public enum DBCol
		{
			CellGuid = 0,
			PositionTypeCode = 1,
			DirectionCode = 2,
			MaturityClassCode = 3,
			Distance = 4
		}

		/// <summary>
		/// Only the Distance column is checked for DBNull; the integer codes are cast straight to
		/// the enums.
		/// </summary>
		public SitePosition (IDataRecord record)
		{
			_positionType = (PositionType) record.GetInt32 ((int) DBCol.PositionTypeCode);
			_direction = (DirectionType) record.GetInt32 ((int) DBCol.DirectionCode);
			_maturityClass = (MaturityClassRISType) record.GetInt32 ((int) DBCol.MaturityClassCode);
			_isDistanceNull = record.IsDBNull ((int) DBCol.Distance);
			if (_isDistanceNull == false)
				_distance = record.GetInt32 ((int) DBCol.Distance);
		}

		public SitePosition (Teldevex.Heureka.BaseLayer.Database.ForestDb.Models.SitePositionEntity entity)
		{
			_positionType = (PositionType) entity.PositionTypeCode;
			_direction = (DirectionType) entity.DirectionCode;
			_maturityClass = (MaturityClassRISType) entity.MaturityClassCode;
			_isDistanceNull = entity.Distance == null;
			if (_isDistanceNull == false)
				_distance = entity.Distance.Value;
		}

		private SitePosition ()
		{
			
		}
	}

	public class SitePositionCollection : System.Collections.CollectionBase
	{
		public SitePositionCollection ()
		{
		}

		public void Add (SitePosition s)
		{
			this.List.Add (s);
		}

		/// <summary>
		/// Returns true as soon as any element has the given position type, whatever its distance;
		/// an empty collection gives false.
		/// </summary>
		public bool Contains (PositionType searchPos)
		{
			foreach (object o in this)
			{
				SitePosition s = (SitePosition) o;
				if (s.PositionType.Equals (searchPos))
					return true;
			}
			return false;
		}

		public SitePosition this[int index]
		{
			get
			{
				return (SitePosition) (List[index]);
			}
		}

		/// <summary>
		/// True if some element whose type appears in positions has a known distance no greater
		/// than maxDistance; elements with a null distance never match. Example: a matching type at
		/// distance 50 with maxDistance 50 gives true, and at 51 it gives false.
		/// </summary>
		public bool Exists (IList<PositionType> positions, double maxDistance)
		{
			foreach (SitePosition position in this)
			{
				foreach (PositionType type in positions)
				{
					if (position.PositionType.Equals (type) && position.IsDistanceNull () == false)
					{
						if (position.Distance <= maxDistance)
							return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns the index of the first element of the given type that has a known distance,
		/// which must also be strictly greater than minDistance when one is given. A matching
		/// element with a null distance is skipped and the search goes on, and -1 means none
		/// qualified. Example: distances 100 and 200 with minDistance 100 return the index of the
		/// 200 entry.
		/// </summary>
		public int Find (PositionType position, int? minDistance)
		{
			for (int i = 0; i < Count; ++i)
			{
				SitePosition sitePosition = this[i];

				if (sitePosition.PositionType.Equals (position))
				{
					if (minDistance.HasValue)
					{
						if (sitePosition.IsDistanceNull () == false && sitePosition.Distance > minDistance)
						{
							return i;
						}
					}
					else
					{
						if (sitePosition.IsDistanceNull () == false)
						{
							return i;
						}
					}
				}
			}

			return -1;
		}
	}
}
