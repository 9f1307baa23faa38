using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    /// <summary>
    /// A tile of a larger array: Array holds the inner cells plus their padding, and XOffset and
    /// YOffset give the inner origin in the full array.
    /// </summary>
    public class SubArray<T>
    {
        public T[,] Array { get; private set; }
        /// <summary>
        /// Inner width without the paddings
        /// </summary>
        public int InnerWidth { get; private set; }
        /// <summary>
        /// Inner height without the pasdings
        /// </summary>
        public int InnerHeight { get; private set; }
        public int TopPadding { get; private set; }
        /// <summary>
        /// The derived paddings compare a dimension 0 length with InnerWidth and a dimension 1
        /// length with InnerHeight, so they rely on the width and height naming shown here.
        /// </summary>
        public int BottomPadding { get { return Array.GetLength(1) - InnerHeight - TopPadding; } }
        public int LeftPadding { get; private set; }
        public int RightPadding { get { return Array.GetLength(0) - InnerWidth - LeftPadding; } }
        public int XOffset { get; private set; }
        public int YOffset { get; private set; }
        public int TotalWidth { get { return Array.GetLength(0); } }
        public int TotalHeight { get { return Array.GetLength(1); } }
        /// <summary>
        /// Argument order is left padding before top padding, while ArrayPartitioner.CreateSubArray
        /// passes padTop, then padLeft.
        /// </summary>
        public SubArray(T[,] arr, int innerWidth, int innerHeight, int leftPadding, int topPadding, int xOffset = 0, int yOffset = 0)
        {
            Array = arr;
            InnerWidth = innerWidth;
            InnerHeight = innerHeight;
            TopPadding = topPadding;
            LeftPadding = leftPadding;
            XOffset = xOffset;
            YOffset = yOffset;            
        }
        
        public T this[int x, int y]
        {
            get
            {
                if (x < 0 || x >= InnerWidth)
                    throw new IndexOutOfRangeException("x");
                if (y < 0 || y >= InnerHeight)
                    throw new IndexOutOfRangeException("y");
                // Indices are inner coordinates, so padding cells cannot be read through the
                // indexer.
                return Array[x + LeftPadding, y + TopPadding];
            }
        }

        /// <summary>
        /// Coordinates are taken in the padded Array, not inner coordinates. The result is a 1x1
        /// tile with up to padding cells around it.
        /// </summary>
        public SubArray<T> GetNeighboursOfPosition(int x, int y, int padding)
        {
            return ArrayPartitioner.CreateSubArray(Array, x, y, 1, 1, padding);
        }

    }
}
