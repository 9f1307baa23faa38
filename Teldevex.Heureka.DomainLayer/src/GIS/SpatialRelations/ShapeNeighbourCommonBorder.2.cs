/*
 * Holds a pair of treatment unit Guids and a CommonBorder value. Ordering, equality and hashing
 * compare only the Guids after sorting them, so (A, B) and (B, A) are the same pair, and
 * CommonBorder plays no part. The class also acts as its own IEqualityComparer.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
	public class ShapeNeighbourCommonBorder
		: 
		  IComparable<ShapeNeighbourCommonBorder>, IEquatable<ShapeNeighbourCommonBorder>,
		  IEqualityComparer<ShapeNeighbourCommonBorder>
	{
        public System.Guid TreatmentUnit;
        public System.Guid TreatmentUnitNeighbour;
        public double CommonBorder;

		/// <summary>
		/// The smaller Guid by Guid.CompareTo comes first; when both Guids are equal, FirstGuid and
		/// SecondGuid are the same.
		/// </summary>
		private Guid FirstGuid => TreatmentUnit.CompareTo(TreatmentUnitNeighbour) < 0 ?
		    TreatmentUnit : TreatmentUnitNeighbour;
		private Guid SecondGuid => TreatmentUnit.CompareTo(TreatmentUnitNeighbour) < 0
		    ? TreatmentUnitNeighbour : TreatmentUnit;
		public ShapeNeighbourCommonBorder(Guid tUnit, Guid other, double border)
        {
            TreatmentUnit = tUnit;
            TreatmentUnitNeighbour = other;
            CommonBorder = border;
        }

		/// <summary>
		/// Compares the sorted pairs, first Guid then second. A null other throws
		/// NullReferenceException.
		/// </summary>
		public int CompareTo(ShapeNeighbourCommonBorder other)
		{

			int retval = FirstGuid.CompareTo(other.FirstGuid);
			if (retval != 0)
				return retval;
			retval = SecondGuid.CompareTo(other.SecondGuid);
			if (retval != 0)
				return retval;
			return 0;



		}

		public bool Equals(ShapeNeighbourCommonBorder other)
		{
			var val = CompareTo(other);
			return val == 0;
		}
		public override int GetHashCode()
		{
			// Built from the sorted Guids, so the hash agrees with Equals; A,B and B,A produce the
			// same string.
			var g = FirstGuid.ToString() + SecondGuid.ToString();
			return g.GetHashCode();
		}

		/// <summary>
		/// Delegates to the instance Equals, so a null x throws.
		/// </summary>
		public bool Equals(ShapeNeighbourCommonBorder x, ShapeNeighbourCommonBorder y)
		{
			return x.Equals(y);
		}

		public int GetHashCode(ShapeNeighbourCommonBorder obj)
		{
			return obj.GetHashCode();
		}
	}
}
