/*
 * Wraps a padded 2-D array and exposes only its inner region through the indexer. The inner region
 * is shifted by the left and top padding, and the right and bottom padding are derived from the
 * array size. XOffset and YOffset record where the inner region started in the array it was cut
 * from.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2
{
    public class SubArray<T>
    {
        public T[,] Array { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int TopPadding { get; private set; }

        public int BottomPadding => Array.GetLength(0) - Height - TopPadding;

        public int LeftPadding { get; private set; }

        public int RightPadding => Array.GetLength(1) - Width - LeftPadding;

        public int XOffset { get; private set; }

        public int YOffset { get; private set; }

        public SubArray(T[,] arr, int innerWidth, int innerHeight, int leftPadding, int topPadding, int xOffset = 0, int yOffset = 0)
        {
            Array = arr;
            Width = innerWidth;
            Height = innerHeight;
            TopPadding = topPadding;
            LeftPadding = leftPadding;
            XOffset = xOffset;
            YOffset = yOffset;
        }

        /// <summary>
        /// Takes row first, then column, relative to the inner region. Padding cells can only be
        /// reached through Array.
        /// </summary>
        public T this[int y, int x]
        {
            get
            {
                if (x < 0 || x >= Width)
                {
                    throw new IndexOutOfRangeException("x");
                }

                if (y < 0 || y >= Height)
                {
                    throw new IndexOutOfRangeException("y");
                }

                return Array[y + TopPadding, x + LeftPadding];
            }
        }

        /// <summary>
        /// x and y are positions in the padded Array, not in the inner region. The result is a
        /// one-cell window with up to `padding` cells around it, clipped at Array's edges.
        /// </summary>
        public SubArray<T> GetNeighboursOfPosition(int x, int y, int padding)
        {
            return ArrayPartitioner.CreateSubArray(Array, x, y, 1, 1, padding);
        }
    }
}
