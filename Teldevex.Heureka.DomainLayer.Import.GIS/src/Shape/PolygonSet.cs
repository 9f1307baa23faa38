/*
 * Keeps a collection of polygons sorted by ascending Index, with no repeated index, and tracks the
 * sum of their areas. Add finds the ordered position and rejects duplicates. The OnInsert and
 * OnRemove hooks adjust TotalArea on each insertion into or removal from the underlying list.
 * Equals and GetHashCode depend only on membership, so sets work as dictionary keys. isSubset
 * walks both sorted sets in a single pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class PolygonSet : CollectionBase
    {
        #region Fields

        /// <summary>
        /// Sum of member areas, maintained by the insert and remove hooks rather than recomputed.
        /// </summary>
        double _totalArea;

        #endregion

        #region Constructor

        public PolygonSet()
        {
            _totalArea = 0;
        }

        /// <summary>
        /// Polygons are passed through Add, so they end up sorted and repeated indexes are dropped.
        /// </summary>
        public PolygonSet(params Polygon[] polys)
        {
            _totalArea = 0;
            foreach (Polygon poly in polys)
            {
                this.Add(poly);
            }
        }

        /// <summary>
        /// The total starts at the field default of zero and is rebuilt by Add from each copied
        /// polygon's area.
        /// </summary>
        public PolygonSet(PolygonSet set)
        {
            foreach (Polygon poly in set)
            {
                this.Add(poly);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Scans for the first member with a larger index: with indexes [2,5,9], adding 7 inserts
        /// before 9, adding 5 returns false, and adding 12 appends.
        /// </summary>
        public bool Add(Polygon newPoly)
        {
            for (int i = 0; i < List.Count; i++)
            {
                Polygon cp = (Polygon)List[i];
                if (cp.Index == newPoly.Index)
                    return false;
                if (cp.Index > newPoly.Index)
                {
                    List.Insert(i, newPoly);
                    return true;
                }
            }
            List.Add(newPoly);
            return true;
        }

        /// <summary>
        /// Every insertion through the underlying list passes through here, so TotalArea also
        /// follows inserts made by Add.
        /// </summary>
        protected override void OnInsert(int index, object value)
        {
            base.OnInsert(index, value);
            Polygon poly = value as Polygon;
            if (poly != null)
                _totalArea += poly.Area;
        }

        protected override void OnRemove(int index, object value)
        {
            base.OnRemove(index, value);
            Polygon poly = value as Polygon;
            if (poly != null)
                _totalArea -= poly.Area;
        }

        #endregion

        #region Properties

        public double TotalArea
        {
            get { return _totalArea; }
        }

        public Polygon this[int index]
        {
            get { return (Polygon)List[index]; }
        }

        public int Hash
        {
            get { return GetHashCode();  }
        }

        /// <summary>
        /// Because members are sorted, the scan stops at the first larger index instead of
        /// searching to the end.
        /// </summary>
        public bool Remove(Polygon poly)
        {
            if (poly == null)
                return false;

            foreach (Polygon cp in List)
            {
                if (cp.Index == poly.Index)
                {
                    List.Remove(cp);
                    return true;
                }
                if (cp.Index > poly.Index)
                    break;
            }
            return false;
        }

        /// <summary>
        /// Advances one cursor through this set for each subset member: for {1,3,5,8}, the subset
        /// {3,8} matches at positions 1 and 3 and returns true, while {3,4} stops at 5 for index 4
        /// and returns false. An empty subset always returns true.
        /// </summary>
        public bool isSubset(PolygonSet subset)
        {
            if (subset.Count > Count)
                return false;
            int i = 0;

            foreach (Polygon poly in subset)
            {
                while (this[i].Index < poly.Index)
                {
                    i++;
                    if (i >= Count)
                        break;
                }
                if (i >= Count || this[i].Index > poly.Index)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when any set in the list contains subset; an empty list gives false.
        /// </summary>
        public static bool isSubset(PolygonSet subset, List<PolygonSet> setList)
        {
            foreach (PolygonSet ps in setList)
            {
                if (ps.isSubset(subset))
                    return true;
            }
            return false;
        }
        
        public override bool Equals(object obj)
        {
            PolygonSet p = obj as PolygonSet;
            if (p==null)
            {
                return false;
            }
            return this.isSameSet(p);

        }
        
        /// <summary>
        /// Matches indexes pairwise without relying on order; comparing counts first is enough only
        /// because neither set holds repeated indexes.
        /// </summary>
        public bool isSameSet(PolygonSet ps)
        {
            if(ps.Count!=this.Count)
            {
                return false;
            }

            foreach( Polygon p in ps)
            {
                bool isfound=false;
                foreach(Polygon tmp in this.List)
                {
                    if(p.Index==tmp.Index)
                    {
                        isfound=true;
                        break;
                    }
                }
                if (!isfound)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Folds indexes in sorted order, so equal sets hash alike: {2,5} gives 13*13+2 = 171, then
        /// 171*13+5 = 2228. Large sets wrap around in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int mul = 13;
            int res = mul;
            foreach (Polygon p in List)
            {
                res *= mul;
                res += p.Index;
            }
            return res;
        }
        
        #endregion

        /// <summary>
        /// The trim removes the trailing separator, giving "{a, b}" for two members and "{}" for an
        /// empty set.
        /// </summary>
        public override string ToString()
        {
            string s="{";
            foreach (Polygon p in List)
            {
                s += p.Guid + ", ";
            }
            s = s.Trim(new char[] { ' ', ',' });
            s += "}";
            return s;
        }
    }
}
