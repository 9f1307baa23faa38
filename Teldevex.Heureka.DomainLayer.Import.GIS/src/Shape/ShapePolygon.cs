/*
 * Holds one ring of a shape as its dots, together with the hole rings that belong to it.
 * Region.GetRegion uses IsHole to skip hole rings and PolygonHole to exclude points that fall
 * inside holes.
 */
using System;
using System.Collections.Generic;

using Teldevex.Heureka.DomainLayer.GIS.Data;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape
{
    public class ShapePolygon
    {
        private List<ShapeDot> _listDots;
        private List<ShapePolygonHole> _listPolygonHole;

        /// <summary>
        /// The getter creates an empty list on first use, so callers can add dots without checking
        /// for null. The setter keeps the given reference, and the list made just before is
        /// discarded.
        /// </summary>
        public List<ShapeDot> Dots
        {
            get
            {
                if (_listDots == null)
                {
                    _listDots = new List<ShapeDot>();
                }

                return _listDots;
            }

            set
            {
                _listDots = new List<ShapeDot>();
                _listDots = value;
            }
        }

        public Boolean IsHole { get; set; }
        public Boolean HasHole { get; set; }


        /// <summary>
        /// Same lazy-list rule as Dots; an empty list means no hole can exclude a point in
        /// GetRegion.
        /// </summary>
        public List<ShapePolygonHole> PolygonHole
        {
            get
            {
                if (_listPolygonHole == null)
                {
                    _listPolygonHole = new List<ShapePolygonHole>();
                }

                return _listPolygonHole;
            }

            set
            {
                _listPolygonHole = new List<ShapePolygonHole>();
                _listPolygonHole = value;
            }
        }
    }


}
