/*
 * Represents one square raster cell, addressed by row and column, with its edges fixed at
 * construction and a list of the visual trees that belong to it. X, Y and Inside start as
 * placeholders that callers set later.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    using System.Collections.Generic;

    public class Cell
    {

        private float _inside;
        private float _x, _y;

        /// <summary>
        /// Trees returns this same list, so adding to it through the property changes the cell.
        /// </summary>
        private List<VisualTree> _trees;
        private int _row;
        private int _column;
        private float _top;
        private float _bottom;
        private float _left;
        private float _right;

        public float X
        {
            get { return _x; }
            set { _x = value; }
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
            get
            {
                return _inside;
            }

            set
            {
                _inside = value;
            }
        }

        public int Row
        {
            get { return _row; }
        }

        public int Column
        {
            get { return _column; }
        }


        public List<VisualTree> Trees
        {
            get { return _trees; }
        }

        public Cell(int row, int column, int cellSize)
        {
            _row = row;
            _column = column;
            // Edges are derived from the indices, so row 2 and column 3 with cellSize 10 give left
            // 30, right 40, top 20 and bottom 30.
            _left = _column * cellSize;
            _right = _left + cellSize;
            _top = _row * cellSize;
            _bottom = _top + cellSize;
            // X and Y start at -1 and Inside at 0 until a caller sets them.
            X = -1;
            Y = -1;
            Inside = 0;
            _trees = new List<VisualTree>();
        }

    }
}
