/*
 * Name-and-order pair used by PropertySorter; it sorts by order ascending, then by name using
 * culture-sensitive String.Compare.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ConfigurationHandling
{
    public class PropertyOrderPair : IComparable
    {
        private Int32 _order;
        private String _name;

        public String Name
        {
            get { return _name; }
        }

        public PropertyOrderPair(String name, Int32 order)
        {
            _order = order;
            _name = name;
        }

        /// <summary>
        /// The cast is unchecked, so comparing with null or another type throws. For example,
        /// ("Z",0) against ("A",1) gives -1, and ("A",1) against ("B",1) gives a negative value.
        /// </summary>
        public Int32 CompareTo(Object obj)
        {
            Int32 otherOrder = ((PropertyOrderPair)obj)._order;
            if (otherOrder == _order)
            {
                String otherName = ((PropertyOrderPair)obj)._name;
                return String.Compare(_name, otherName);
            }
            else
            {
                if (otherOrder > _order)
                {
                    return -1;
                }
                return 1;
            }
        }
    }
}
