/*
 * Cuts a two-dimensional array into square tiles and copies each one out with a margin of
 * neighbouring cells. SplitArray walks the tile origins and calls CreateSubArray for each one.
 * CreateSubArray clips the tile and its margin to the array bounds, allocates a fresh array and
 * fills it through the eight-argument Copy2DArray, which the three shorter overloads also reach by
 * filling in offsets and sizes. Copying relies on Array.Copy treating a T[,] as one flat run in
 * which index 1 varies fastest.
 */
using System;
using System.Collections.Generic;
 using System.Linq;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public static class ArrayPartitioner
    {
        /// <summary>
        /// Being an iterator, it runs the argument checks only when enumeration starts, not at the
        /// call. Origins come with startY in the outer loop, so a 5 by 3 array with gridSize 2
        /// gives (0,0), (2,0), (4,0), (0,2), (2,2), (4,2), and the edge tiles are narrower. An
        /// array with a zero length yields nothing.
        /// </summary>
        public static IEnumerable<SubArray<T>> SplitArray<T>(T[,] arr, int gridSize, int padding)
        {
            if (gridSize <= 0)
                throw new ArgumentOutOfRangeException("gridSize");
            if (padding < 0)
                throw new ArgumentOutOfRangeException("padding");

            for (int startY = 0; startY < arr.GetLength(1); startY += gridSize)
            {
                for (int startX = 0; startX < arr.GetLength(0); startX += gridSize)
                {
                    yield return CreateSubArray(arr, startX, startY, gridSize, gridSize, padding);
                }
            }
            yield break;
        }

        /// <summary>
        /// Copies all of source into the corner of dest at index (0, 0), so dest must be at least
        /// as large in both dimensions.
        /// </summary>
        public static void Copy2DArray<T>(T[,] source, T[,] dest)
        {
            int xSize = source.GetLength(0);
            int ySize = source.GetLength(1);
            Copy2DArray(source, 0, 0, xSize, ySize, dest, 0, 0);
        }

        public static void Copy2DArray<T>(T[,] source, T[,] dest, int xOffsetDest, int yOffsetDest)
        {
            int xSize = source.GetLength(0);
            int ySize = source.GetLength(1);
            Copy2DArray(source, 0, 0, xSize, ySize, dest, xOffsetDest, yOffsetDest);
        }

        /// <summary>
        /// Here the block size comes from dest, so dest is filled completely from the source window
        /// that starts at the given offsets.
        /// </summary>
        public static void Copy2DArray<T>(T[,] source, int xOffsetSource, int yOffsetSource, T[,] dest)
        {
            int xSize = dest.GetLength(0);
            int ySize = dest.GetLength(1);
            Copy2DArray(source, xOffsetSource, yOffsetSource, xSize, ySize,  dest, 0, 0);
        }

        public static void Copy2DArray<T>(T[,] source, int xOffsetSource, int yOffsetSource, int width, int height, T[,] dest, int xOffsetDest, int yOffsetDest)
        {
            int xSizeSource = source.GetLength(0);
            int ySizeSource = source.GetLength(1);
            int xSizeDest = dest.GetLength(0);
            int ySizeDest = dest.GetLength(1);
            if (xOffsetSource < 0 || xOffsetSource >= xSizeSource)
                throw new ArgumentOutOfRangeException("xOffsetSource");
            if (yOffsetSource < 0 || yOffsetSource >= ySizeSource)
                throw new ArgumentOutOfRangeException("yOffsetSource");
            if (width <= 0 || xOffsetSource + width > xSizeSource || xOffsetDest + width > xSizeDest)
                throw new ArgumentOutOfRangeException("width");
            if (height <= 0 || yOffsetSource + height > ySizeSource || yOffsetDest + height > ySizeDest)
                throw new ArgumentOutOfRangeException("height");

            for (int x = 0; x < width; x++)
            {
                // row index in source
                int rowSrcIndex = xOffsetSource + x;
                // row index in destination
                int rowDstIndex = xOffsetDest + x;
                // In a T[,] whose second length is Y, element [x, y] sits at flat index x * Y + y,
                // so each x contributes height contiguous elements. For example, with ySizeSource
                // 8, source [3, 2] is flat index 26.
                Array.Copy(source, rowSrcIndex * ySizeSource + yOffsetSource, dest, rowDstIndex * ySizeDest + yOffsetDest, height);
            }
        }

        /// <summary>
        /// Example: a 10 by 8 array with startX 8, startY 0, size 4 and padding 1 gives innerX 2,
        /// innerY 4, padTop 1, padLeft 0, padBottom 0 and padRight 1. A 3 by 5 array is then filled
        /// from source origin (7, 0). The start must lie inside the array, which keeps innerX and
        /// innerY at 1 or more.
        /// </summary>
        internal static SubArray<T> CreateSubArray<T>(T[,] arr, int startX, int startY, int xSize, int ySize, int padding)
        {
            int xSizeOrig = arr.GetLength(0);
            int ySizeOrig = arr.GetLength(1);
            if (startX < 0 || startX >= xSizeOrig)
                throw new IndexOutOfRangeException();
            if (startY < 0 || startY >= ySizeOrig)
                throw new IndexOutOfRangeException();
            if (xSize <= 0)
                throw new ArgumentOutOfRangeException("xSize");
            if (ySize <= 0)
                throw new ArgumentOutOfRangeException("ySize");
            // so we don't exceed the original array bounds
            int innerX = Math.Min(xSize, xSizeOrig - startX);
            int innerY = Math.Min(ySize, ySizeOrig - startY);


            // truncates the paddig on array bounds
            int padTop = Math.Min(padding, startX);
            int padLeft = Math.Min(padding, startY);
            int padBottom = Math.Min(padding, xSizeOrig - startX - innerX);
            int padRight = Math.Min(padding, ySizeOrig - startY - innerY);

            int newXSize = innerX + padTop + padBottom;
            int newYSize = innerY + padLeft + padRight;
            T[,] newArr = new T[newXSize, newYSize];
            Copy2DArray(arr, startX - padTop, startY - padLeft, newArr);
            return new SubArray<T>(newArr, innerX, innerY, padTop, padLeft, startX, startY);
        }
    }
}
