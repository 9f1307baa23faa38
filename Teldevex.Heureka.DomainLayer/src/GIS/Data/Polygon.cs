/*
 * A polygon identified by a guid, with an area and a map from neighbouring polygons to shared
 * border length. At construction every instance takes the next value of a static counter as its
 * Index. CompareTo orders by Index, so Neighbours is sorted by neighbour Index.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.GIS.Data
{
    public class Polygon : IComparable
    {
        /// <summary>
        /// Shared by all instances; after ResetIndexCounter, new polygons get indices again from 0.
        /// </summary>
        static private int currentIndex;
        private int _index;
        private String _guid;
        private double _area;
        private SortedDictionary<Polygon,int> _neighbours;

        public Polygon(String guid,double area)
        {
            _index = currentIndex;
            currentIndex++;
            _guid = guid;
            _area = area;
            _neighbours = new SortedDictionary<Polygon, int>();
        }

        public int Index
        {
            get
            {
                return _index;
            }
        }

        public string Guid
        {
		    get 
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        public double Area 
        {
            get 
            {
                return _area;
            }
            set
            {
                _area = value;
            }
        }

        public void AddNeighbour(Polygon neighbour, int borderLength)
        {
            // Indexer assignment adds or replaces, so adding the same neighbour again overwrites
            // its border length.
            _neighbours[neighbour] = borderLength;
        }

        public static void ResetIndexCounter()
        {
            currentIndex = 0;
        }

        public SortedDictionary<Polygon,int> Neighbours
        {
            get
            {
                return _neighbours;
            }
        }

        public override string ToString()
        {
            return Guid;
        }


        #region IComparable Members

        /// <summary>
        /// Casts obj to Polygon, so an argument of another type throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            Polygon other = (Polygon)obj;
            if (Index > other.Index)
                return 1;
            else if(Index < other.Index)
                return -1;
            else if (Index == other.Index)
                return 0;
            return 0;
        }

        #endregion
    }
}
