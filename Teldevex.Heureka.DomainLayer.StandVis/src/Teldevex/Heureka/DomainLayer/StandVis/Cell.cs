/*
 * A square raster cell that records its grid position, its pixel edges and the visual trees placed
 * in it, plus a centre point and an Inside value that callers set after construction.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class Cell
    {
        private int _row, _column;
        private float _x, _y;
        private float _inside;
        private List<VisualTree> _trees;
        private float _top, _bottom, _left, _right;

        public float X
        {
            get { return _x; }
            set {_x=value;}
        }
        public float Y
        {
            get { return _y; }
            set { _y = value; }
        }
        public float Left
        {
            get { return _left; }
        }
        public float Right
        {
            get { return _right; }
        }
        public float Top
        {
            get { return _top; }
        }
        
        public float Bottom
        {
            get { return _bottom; }
        }
        public float Inside
        {
            get{ 
                return _inside; 
            }
            set{
                _inside=value;
            }
        }
        public int Row
        {
            get
            {
                return _row;
            }
        }
        public int Column
        {
            get
            {
                return _column;
            }
        }
        /// <summary>
        /// The live list is returned, so callers add and remove trees on it directly.
        /// </summary>
        public List<VisualTree> Trees
        {
            get
            {
                return _trees;
            }
        }

        public Cell(int row, int column, int cellSize)
        {
            _row =      row;
            _column =   column;
            // Edges are set from the row and column indices multiplied by cellSize.
            _left   =   _column * cellSize;
            // Example with cellSize 10: row 2, column 3 gives left 30, right 40, top 20 and bottom
            // 30, so each edge is shared with the neighbouring cell.
            _right  =   _left + cellSize;
            _top    =   _row * cellSize;
            _bottom =   _top + cellSize;
            // -1 marks the centre as not yet set; StandRaster overwrites it with the real cell
            // centre.
            this.X = -1;
            this.Y = -1;
            // Inside starts at 0 and the trees list starts empty; callers fill in both.
            this.Inside = 0;

            _trees = new List<VisualTree>();
        }
    }
}
