/*
 * A set of Polygon objects kept in ascending Index order with no two sharing an Index, plus a
 * running total of their areas. Add inserts at the sorted position, and the CollectionBase hooks
 * OnInsert, OnRemove and OnClearComplete keep TotalArea in step with the contents. The sorted
 * order lets Remove stop early and lets the instance isSubset walk both sets once. Equality and
 * the hash compare sets by member Index.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Teldevex.Heureka.DomainLayer.GIS.Data
{
    public class PolygonSet : CollectionBase
    {
        private double _totalArea;

        #region Constructors
        public PolygonSet() : base()
        {
            _totalArea = 0;
        }

        public PolygonSet(params Polygon[] polys)
            : base()
        {
            _totalArea = 0;
            foreach (Polygon p in polys)
            {
               Add(p);
            }
        }


        public PolygonSet(PolygonSet set)
            : base()
        {
            foreach (Polygon p in set)
            {
                Add(p);
            }
        }
        #endregion //Constructors


        /// <summary>
        /// Scans for the first polygon with a higher Index and inserts before it; an equal Index
        /// returns false and leaves the set unchanged. Adding indices 5, 2 and 8 gives the order 2,
        /// 5, 8.
        /// </summary>
        public bool Add(Polygon newPoly)
        {
            for (int i = 0;i < List.Count;i++) 
            {
                Polygon poly = (Polygon)List[i];
                if (poly.Index == newPoly.Index)
                    return false;
                if (poly.Index > newPoly.Index)
                {
                    List.Insert(i, newPoly);
                    return true;
                }
            }
            List.Add(newPoly);
            
            return true;
        }

        /// <summary>
        /// Runs for every insertion into List, including List.Add, so each stored polygon's area is
        /// counted once.
        /// </summary>
        protected override void OnInsert(int index, Object value)
        {
            base.OnInsert(index, value);

            // Add acrea of floutant
            Polygon p = value as Polygon;
            if (p != null)
            {
                _totalArea += p.Area;
            }
        }

        protected override void OnRemove(int index, Object value)
        {
            base.OnRemove(index, value);

            // Sub acrea of flutant
            Polygon p = value as Polygon;
            if (p != null)
            {
                _totalArea -= p.Area;
            }
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            _totalArea = 0;
        }


        public double TotalArea
        {
            get
            {
                return _totalArea;
            }
        }


        public Polygon this[int index]
        {
            get
            {
                return (Polygon)List[index];
            }
        }


        public int Hash
        {
            get
            {
                return GetHashCode();
            }
        }


        public bool Remove(Polygon poly)
        {
            if (poly == null)
                return false;
            foreach (Polygon p in List)
            {
                if (p.Index == poly.Index)
                {
                    List.Remove(p);
                    return true;
                }
                else
                {
                    // The set is sorted, so once a larger Index is reached the polygon cannot
                    // appear further on.
                    if (p.Index > poly.Index)
                        break;
                }
            }
            return false;
        }


        /// <summary>
        /// Merge walk in which j only moves forward, relying on subset being sorted by Index as Add
        /// keeps it. With this = {1, 3, 4} and subset = {3, 4}, j stops on 3 and then on 4, giving
        /// true. With subset = {2}, j stops on 3, which is larger, giving false.
        /// </summary>
        public bool isSubset(PolygonSet subset)
        {
            if (subset.Count > this.Count)
                return false;

            int j = 0;

            foreach (Polygon i in subset)
            {
                while (j < this.Count && this[j].Index < i.Index)
                    j++;
                if (j >= this.Count || this[j].Index > i.Index)
                    return false;
                else
                    continue;
            }
            return true;
        }


        /// <summary>
        /// Used to test if a set is a subset of any of the sets in the list
        /// </summary>
        /// <param name="subset"></param>
        /// <param name="setList"></param>
        /// <returns></returns>
        public static bool isSubset (PolygonSet subset, List<PolygonSet> setList)
        {
            foreach (PolygonSet set in setList)
            {
                if (set.isSubset(subset))
                    return true;
            }
            return false;
        }


        #region object overrides

        public override bool Equals(object obj)
        {
            PolygonSet set = obj as PolygonSet;
            if (set == null)
                return false;
            return this.isSameSet(set);
        }

        /**
         * Test if a PolygonSet contains the exact same polygons
         * as this one
         */
        public bool isSameSet(PolygonSet ps)
        {
            // Needs the same count and every index of ps found here; order is not used.
            if (ps.Count != Count)
                return false;
            foreach (Polygon p in ps)
            {
                bool found = false;
                foreach (Polygon thisPoly in this.List)
                {
                    if (p.Index == thisPoly.Index)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Folds the indices in stored order: start at 13, then total = total * 13 + Index for each
        /// polygon. Indices 2 and 5 give 13 * 13 + 2 = 171, then 171 * 13 + 5 = 2228. The sorted
        /// order makes sets with the same indices hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int factor = 13;
            int total = factor;
            foreach (Polygon poly in List)
            {
                total *= factor;
                total += poly.Index;
            }
            return total;
        }

        /// <summary>
        /// Lists guids in Index order, as in "{a, b}"; an empty set gives "{}".
        /// </summary>
        public override string ToString()
        {
            String retString = "{";
            foreach (Polygon p in List)
            {
                retString += p.Guid + ", ";
            }
            retString = retString.Trim(' ', ',');
            retString += "}";
            return retString;
        }

        #endregion
    }
}
