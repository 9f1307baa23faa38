/*
 * Holds an unordered pair of treatment-unit GUIDs plus a shared border length. Ordering, equality
 * and hashing all use FirstGuid and SecondGuid, which sort the two GUIDs, so (A,B) and (B,A) count
 * as one pair. CommonBorder is ignored throughout, so entries for one pair with different borders
 * collide in sets.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape {
    public class ShapeNeighbourCommonBorder : IComparable<ShapeNeighbourCommonBorder>, IEquatable<ShapeNeighbourCommonBorder>, IEqualityComparer<ShapeNeighbourCommonBorder> {
        public Guid TreatmentUnit;
        public Guid TreatmentUnitNeighbour;

        public int CommonBorder;

        public ShapeNeighbourCommonBorder(Guid tUnit, Guid other, int border) {
            TreatmentUnit = tUnit;
            TreatmentUnitNeighbour = other;
            CommonBorder = border;
        }

        /// <summary>
        /// Orders by the smaller GUID, then by the larger, so swapped pairs compare as 0.
        /// </summary>
        public int CompareTo(ShapeNeighbourCommonBorder other) {
            int compare = this.FirstGuid.CompareTo(other.FirstGuid);
            if (compare != 0) {
                return compare;
            }
            compare = this.SecondGuid.CompareTo(other.SecondGuid);
            if (compare != 0) {
                return compare;
            }
            return 0;
        }

        public bool Equals(ShapeNeighbourCommonBorder other) {
            int result = this.CompareTo(other);
            return (result == 0) ? true : false;
        }

        public override int GetHashCode() {
            // Uses the sorted GUIDs, so swapped pairs hash alike, matching Equals.
            string merge = this.FirstGuid.ToString() + this.SecondGuid.ToString();
            return merge.GetHashCode();
        }

        private Guid FirstGuid {
            get {
                // With equal GUIDs both branches yield the same value.
                if (this.TreatmentUnit.CompareTo(TreatmentUnitNeighbour) >= 0)
                    return TreatmentUnitNeighbour;

                return TreatmentUnit;
            }
        }

        private Guid SecondGuid {
            get {
                if (this.TreatmentUnit.CompareTo(TreatmentUnitNeighbour) < 0)
                    return TreatmentUnitNeighbour;

                return TreatmentUnit;
            }
        }

        #region IEqualityComparer
        /// <summary>
        /// Lets an instance serve as a collection comparer by delegating to the instance methods.
        /// </summary>
        public bool Equals(ShapeNeighbourCommonBorder x, ShapeNeighbourCommonBorder y) {
            return x.Equals(y);
        }

        public int GetHashCode(ShapeNeighbourCommonBorder obj) {
            return obj.GetHashCode();
        }
        #endregion
    }
}
