/*
 * Splits a 2-D array (indexed [row, column]) into square tiles and copies rectangular blocks
 * between 2-D arrays. SplitArray walks the array tile by tile and hands each tile's position to
 * CreateSubArray. CreateSubArray builds a new array for each tile that holds the tile plus a
 * border of up to `padding` neighbouring cells, clipped at the array edges. It fills that array
 * through the full Copy2DArray overload, which every other overload also calls. Each tile is
 * returned as a SubArray that records its inner size, its padding and its position in the source.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2
{
    public static class ArrayPartitioner
    {
        /// <summary>
        /// Tiles run row by row, left to right. As an iterator, the method runs no code, not even
        /// the argument checks, until the result is enumerated. Example: a 5x7 array with gridSize
        /// 3 gives tiles starting at rows 0 and 3 and columns 0, 3 and 6, so six tiles. The tiles
        /// in column 6 are one cell wide and those in row 3 are two cells high.
        /// </summary>
        public static IEnumerable<SubArray<T>> SplitArray<T>(T[,] arr, int gridSize, int padding)
        {
            if (gridSize <= 0)
            {
                throw new ArgumentOutOfRangeException("gridSize");
            }

            if (padding < 0)
            {
                throw new ArgumentOutOfRangeException("padding");
            }

            for (int y = 0; y < arr.GetLength(0); y += gridSize)
            {
                for (int x = 0; x < arr.GetLength(1); x += gridSize)
                {
                    yield return CreateSubArray(arr, x, y, gridSize, gridSize, padding);
                }
            }
        }

        /// <summary>
        /// Copies all of source into the top-left corner of dest, so dest must be at least as large
        /// as source in both dimensions.
        /// </summary>
        public static void Copy2DArray<T>(T[,] source, T[,] dest)
        {
            int height = source.GetLength(0);
            int width = source.GetLength(1);
            Copy2DArray(source, 0, 0, width, height, dest, 0, 0);
        }

        public static void Copy2DArray<T>(T[,] source, T[,] dest, int xOffsetDest, int yOffsetDest)
        {
            int height = source.GetLength(0);
            int width = source.GetLength(1);
            Copy2DArray(source, 0, 0, width, height, dest, xOffsetDest, yOffsetDest);
        }

        /// <summary>
        /// The block size is taken from dest, so this fills all of dest from source starting at the
        /// given source offsets; source must reach that far.
        /// </summary>
        public static void Copy2DArray<T>(T[,] source, int xOffsetSource, int yOffsetSource, T[,] dest)
        {
            int height = dest.GetLength(0);
            int width = dest.GetLength(1);
            Copy2DArray(source, xOffsetSource, yOffsetSource, width, height, dest, 0, 0);

        }
        /// <summary>
        /// Offsets and sizes are in (x = column, y = row) order, although the arrays are indexed
        /// [row, column].
        /// </summary>
        public static void Copy2DArray<T>(T[,] source,
            int xOffsetSource, int yOffsetSource, int width, int height, T[,] dest, int xOffsetDest, int yOffsetDest)
        {
            int sourceHeight = source.GetLength(0);
            int sourceWidth = source.GetLength(1);
            int destHeight = dest.GetLength(0);
            int destWidth = dest.GetLength(1);

            if (xOffsetSource < 0 || xOffsetSource >= sourceWidth)
            {
                throw new ArgumentOutOfRangeException("xOffsetSource");
            }

            if (yOffsetSource < 0 || yOffsetSource >= sourceHeight)
            {
                throw new ArgumentOutOfRangeException("yOffsetSource");
            }

            // The width and height checks cover both arrays, so the block must fit in source from
            // its offset and in dest from its offset.
            if (width <= 0 || xOffsetSource + width > sourceWidth || xOffsetDest + width > destWidth)
            {
                throw new ArgumentOutOfRangeException("width");
            }

            if (height <= 0 || yOffsetSource + height > sourceHeight || yOffsetDest + height > destHeight)
            {
                throw new ArgumentOutOfRangeException("height");
            }

            for (int i = 0; i < height; i++)
            {
                int ySource = yOffsetSource + i;
                int yDest = yOffsetDest + i;
                // Array.Copy treats a multidimensional array as one long row-major run, so cell
                // [y, x] sits at flat index y * rowWidth + x. Each block row is contiguous and is
                // copied in one call.
                Array.Copy(source, ySource * sourceWidth + xOffsetSource, dest, yDest * destWidth + xOffsetDest,
                    width);
            }
        }

        /// <summary>
        /// startX/startY must lie inside arr. xSize/ySize are clipped to what is left of arr.
        /// Padding on each side is reduced to the cells that actually exist there, so the padded
        /// window never leaves arr.
        /// </summary>
        internal static SubArray<T> CreateSubArray<T>(T[,] arr, int startX, int startY, int xSize, int ySize,
            int padding)
        {
            int totalWidth = arr.GetLength(1);
            int totalHeight = arr.GetLength(0);
            if (startX < 0 || startX >= totalWidth)
            {
                throw new IndexOutOfRangeException();
            }

            if (startY < 0 || startY >= totalHeight)
            {
                throw new IndexOutOfRangeException();
            }

            if (xSize <= 0)
            {
                throw new ArgumentOutOfRangeException("xSize");
            }

            if (ySize <= 0)
            {
                throw new ArgumentOutOfRangeException("ySize");
            }

            // Example: in a 5-row, 7-column array, startX 6 with xSize 3 gives width min(3, 1) =
            // 1.
            int width = Math.Min(xSize, totalWidth - startX);
            int height = Math.Min(ySize, totalHeight - startY);

            // Example, 5x7 array, start (x 3, y 0), size 3, padding 1: left = 1, top = 0 (no row
            // above), right = min(1, 7-3-3) = 1, bottom = min(1, 5-0-3) = 1. The new array is 4
            // rows by 5 columns.
            int leftPadding = Math.Min(padding, startX);
            int topPadding = Math.Min(padding, startY);
            int rightPadding = Math.Min(padding, totalWidth - startX - width);
            int bottomPadding = Math.Min(padding, totalHeight - startY - height);

            int totalXSize = width + leftPadding + rightPadding;
            int totalYSize = height + topPadding + bottomPadding;
            var newArr = new T[totalYSize, totalXSize];
            // This uses the overload that sizes the block from newArr, copying the whole padded
            // window from its top-left corner (startX - leftPadding, startY - topPadding).
            Copy2DArray(arr, startX - leftPadding, startY - topPadding, newArr);
            // Right and bottom padding are not passed; SubArray derives them from the array size.
            return new SubArray<T>(newArr, width, height, leftPadding, topPadding, startX, startY);
        }
    }
}
