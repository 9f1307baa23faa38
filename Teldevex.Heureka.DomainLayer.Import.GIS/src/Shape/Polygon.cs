/*
 * Represents one polygon with an identifier string, an area and a map of neighbouring polygons to
 * shared border length. Polygons are ordered and compared only by an Index taken from a static
 * counter at construction. Indexes therefore follow construction order across all instances. After
 * ResetIndexCounter, new polygons reuse indexes from zero, so they can compare equal to older ones
 * and collide as SortedDictionary keys or PolygonSet members.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class Polygon : IComparable
    {
        #region Fields

        private static int currentIndex;

        private int _index;
        private string _guid;
        private double _area;
        /// <summary>
        /// Keys are sorted by CompareTo, that is by Index; the clique search treats a stored length
        /// of 0 as adjacency only when common points count.
        /// </summary>
        private SortedDictionary<Polygon, int> _neighbours;

        #endregion

        #region Constructor

        public Polygon(string guid, double area)
        {
            _index = currentIndex;
            currentIndex++;
            _guid = guid;
            _area = area;
            _neighbours = new SortedDictionary<Polygon, int>();
        }

        #endregion

        #region Properties

        public int Index
        {
            get { return _index; }
        }

        public string Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public double Area
        {
            get { return _area; }
            set { _area = value; }
        }

        /// <summary>
        /// Replaces any earlier length for the same neighbour and records the link on this side
        /// only; the other polygon needs its own call.
        /// </summary>
        public void AddNeighbour(Polygon neighbour, int borderLength)
        {
            _neighbours[neighbour] = borderLength;
        }

        public static void ResetIndexCounter()
        {
            currentIndex = 0;
        }

        #endregion Methods

        public SortedDictionary<Polygon, int> Neighbours
        {
            get { return _neighbours; }
        }


        public override string ToString()
        {
            return Guid;
        }

        /// <summary>
        /// The cast throws for a non-Polygon argument, and a null argument fails when its Index is
        /// read.
        /// </summary>
        public int CompareTo(object obj)
        {
            Polygon p = (Polygon)obj;
            if (Index > p.Index)
            {
                return 1;
            }
            else if (Index < p.Index)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

    }
}
