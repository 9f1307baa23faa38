/*
 * Splits a 2D array into square tiles and copies each tile into its own array, together with up to
 * padding cells of surrounding data on every side. SplitArray steps through tile origins by
 * gridSize and lazily yields one tile per origin through CreateSubArray. CreateSubArray clips the
 * tile and its padding at the array's edges, allocates an array of exactly that size and fills it
 * through the general Copy2DArray overload. The other Copy2DArray overloads only fill in offsets
 * and sizes before delegating to that one. Writing into a tile's array leaves the source array's
 * slots unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

// Based upon https://www.microsoft.com/en-us/research/video/tutorial-on-data-partitioning-preview-of-tpl-dataflow-part-3/
namespace Teldevex.Heureka.DomainLayer.HabitatModel {

    public static class ArrayPartitioner {
        /// <summary>
        /// Returns an IEnumerable that partitions the specified matrix
        /// into square chunks of the specified size, with optional overlap.
        /// </summary>
        /// <typeparam name="T">The element type of the matrix.</typeparam>
        /// <param name="arr">The 2D matrix to split into squares.</param>
        /// <param name="gridSize">
        /// The width or height of a square grid cell.
        /// </param>
        /// <param name="padding">
        /// The amount of padding by which to extend the referenced area on
        /// all sides. 0 indicates no padding.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// gridSize is less than or equal to 0, or,
        /// padding is less than 0.
        /// </exception>
        /// <returns>
        /// An IEnumerable that enumerates SubArray's. Each array holds
        /// a segment of the original data.
        /// </returns>
        public static IEnumerable<SubArray<T>> SplitArray<T>(
                  T[,] arr,
                  int gridSize,
                  int padding) {

            // Validate parameters.
            if (gridSize <= 0) {
                // SplitArray is an iterator, so these checks run only when enumeration starts, not
                // when SplitArray is called. A bad gridSize or padding throws on the first
                // MoveNext.
                throw new ArgumentOutOfRangeException("gridSize");
            }

            if (padding < 0) {
                throw new ArgumentOutOfRangeException("padding");
            }

            // The outer loop walks the second dimension and the inner loop the first, so x changes
            // fastest. For a 10 by 7 array and gridSize 4, the origins are x = 0, 4, 8 and y = 0,
            // 4, giving six tiles. The tiles at x = 8 are 2 wide and those at y = 4 are 3 tall,
            // because CreateSubArray clips at the edges. An array with either dimension 0 yields
            // no tiles.
            for (int y = 0; y < arr.GetLength(1); y += gridSize) {
                for (int x = 0; x < arr.GetLength(0); x += gridSize) {

                    yield return CreateSubArray(arr, x, y, gridSize, gridSize,
                                                    padding);
                }
            }
        }

        /// <summary>
        /// Copies the contents of the source 2D array into the destination
        /// 2D array. Both arrays are assumed to start at (0, 0).
        /// </summary>
        /// <typeparam name="T">
        /// The type of the 2D arrays' contents.
        /// </typeparam>
        /// <param name="source">The array from which to copy.</param>
        /// <param name="dest">The array to which to copy.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// There is not sufficient space in the destination.
        /// </exception>
        public static void Copy2DArray<T>(
                  T[,] source,
                  T[,] dest) {

            // Copies the whole source to the top-left of dest. The general overload throws if dest
            // is smaller in either dimension. An empty source also throws
            // ArgumentOutOfRangeException, because offset 0 then lies outside it.
            int width = source.GetLength(0);
            int height = source.GetLength(1);

            Copy2DArray(source, 0, 0, width, height, dest, 0, 0);
        }

        /// <summary>
        /// Copies the contents of the source 2D array into the destination
        /// 2D array. The source array is assumed to start at (0, 0).
        /// </summary>
        /// <typeparam name="T">
        /// The type of the 2D arrays' contents.
        /// </typeparam>
        /// <param name="source">The array from which to copy.</param>
        /// <param name="dest">The array to which to copy.</param>
        /// <param name="xOffsetDest">
        /// The x-offset in the destination at which to begin writing.
        /// </param>
        /// <param name="yOffsetDest">
        /// The y-offset in the destination at which to begin writing.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// There is not sufficient space in the destination.
        /// </exception>
        public static void Copy2DArray<T>(
                  T[,] source,
                  T[,] dest,
                  int xOffsetDest,
                  int yOffsetDest) {

            // The source's full size is used as the region, so dest must be at least xOffsetDest +
            // width by yOffsetDest + height.
            int width = source.GetLength(0);
            int height = source.GetLength(1);

            Copy2DArray(source, 0, 0, width, height, dest, xOffsetDest, yOffsetDest);
        }

        /// <summary>
        /// Copies the contents of the source 2D array into the destination
        /// 2D array. The destination array is assumed to start at (0, 0).
        /// </summary>
        /// <typeparam name="T">
        /// The type of the 2D arrays' contents.
        /// </typeparam>
        /// <param name="source">The array from which to copy.</param>
        /// <param name="xOffsetSource">
        /// The x-offset in the source from where copying begins.
        /// </param>
        /// <param name="yOffsetSource">
        /// The y-offset in the source from where copying begins.
        /// </param>
        /// <param name="dest">The array to which to copy.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// There is not sufficient data in the source.
        /// </exception>
        public static void Copy2DArray<T>(
                  T[,] source,
                  int xOffsetSource,
                  int yOffsetSource,
                  T[,] dest) {

            // Here the size comes from dest, not source. Dest is filled completely from the source
            // region starting at the given offsets, which is how CreateSubArray fills a padded
            // tile.
            int width = dest.GetLength(0);
            int height = dest.GetLength(1);

            Copy2DArray(source, xOffsetSource, yOffsetSource, width, height,
                        dest, 0, 0);
        }

        /// <summary>
        /// Copies a region of the source 2D array into the destination
        /// 2D array.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the 2D arrays' contents.
        /// </typeparam>
        /// <param name="source">The array from which to copy.</param>
        /// <param name="xOffsetSource">
        /// The x-offset in the source from where copying begins.
        /// </param>
        /// <param name="yOffsetSource">
        /// The y-offset in the source from where copying begins.
        /// </param>
        /// <param name="width">The width of the source region.</param>
        /// <param name="height">The height of the source region.</param>
        /// <param name="dest">The array to which to copy.</param>
        /// <param name="xOffsetDest">
        /// The x-offset in the destination at which to begin writing.
        /// </param>
        /// <param name="yOffsetDest">
        /// The y-offset in the destination at which to begin writing.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The source offsets lie outside the source, or the values of
        /// width or height lead to either the source or the destination
        /// being unable to contain the source region at the referenced
        /// offsets.
        /// </exception>
        public static void Copy2DArray<T>(
                  T[,] source,
                  int xOffsetSource,
                  int yOffsetSource,
                  int width,
                  int height,
                  T[,] dest,
                  int xOffsetDest,
                  int yOffsetDest) {

            // Validate parameters.
            int sourceWidth = source.GetLength(0);
            int sourceHeight = source.GetLength(1);

            int destWidth = dest.GetLength(0);
            int destHeight = dest.GetLength(1);

            // A source offset must address an existing element, so even 0 is rejected when that
            // dimension is empty.
            if (xOffsetSource < 0 || xOffsetSource >= sourceWidth) {
                throw new ArgumentOutOfRangeException("xOffsetSource");
            }

            if (yOffsetSource < 0 || yOffsetSource >= sourceHeight) {
                throw new ArgumentOutOfRangeException("yOffsetSource");
            }

            // The region must fit in both arrays. With a source 10 wide, xOffsetSource 8 and width
            // 3 reach 11 and throw. Any width that runs past dest at xOffsetDest throws as well.
            if (width <= 0 || xOffsetSource + width > sourceWidth ||
                xOffsetDest + width > destWidth) {

                throw new ArgumentOutOfRangeException("width");
            }

            if (height <= 0 || yOffsetSource + height > sourceHeight ||
                yOffsetDest + height > destHeight) {

                throw new ArgumentOutOfRangeException("height");
            }

            // We now know that there is space to copy the 2D region.
            for (int i = 0; i < width; i++) {
                // A T[,] is laid out with the second index varying fastest. For a fixed first
                // index, the height elements along the second dimension therefore form one
                // contiguous run, and each pass copies one such run.
                int indexSrcX = xOffsetSource + i;
                int indexDstX = xOffsetDest + i;

                // Array.Copy treats both arrays as flat, so the flat index is the first index
                // times the length of dimension 1, plus the second index. For a 10 by 7 source,
                // copying from (3, 2) starts at 3 * 7 + 2 = 23. The height elements from there
                // stay within first index 3 only because the check above kept yOffsetSource +
                // height within sourceHeight.
                Array.Copy(
                    source, (indexSrcX * sourceHeight) + yOffsetSource,
                    dest, (indexDstX * destHeight) + yOffsetDest,
                    height);
            }
        }

        /// <summary>
        /// Creates and returns a SubArray&lt;T&gt; that references the portion
        /// of the referenced array from the specified start (x, y) and of the
        /// specified size.
        /// </summary>
        /// <typeparam name="T">The element type of the matrix.</typeparam>
        /// <param name="arr">The 2D matrix to partition.</param>
        /// <param name="startX">The x-coordindate of the top-left corner.</param>
        /// <param name="startY">The y-coordindate of the top-left corner.</param>
        /// <param name="xSize">The width of the sub-array.</param>
        /// <param name="ySize">The height of the sub-array.</param>
        /// <param name="padding">
        /// The number of cells in all directions to use as padding in the
        /// result. 0 indicates the sub-array has no extra padding.
        /// </param>
        /// <exception cref="IndexOutOfRangeException">
        /// startX or startY are outside the domain of the referenced array.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// xSize or ySize is 0 or negative.
        /// </exception>
        /// <returns>
        /// A SubArray of the referenced array based upon the specified
        /// parameters.
        /// </returns>
        internal static SubArray<T> CreateSubArray<T>(
                                        T[,] arr,
                                        int startX,
                                        int startY,
                                        int xSize,
                                        int ySize,
                                        int padding) {

            // Validate parameters.
            int widthArr = arr.GetLength(0);
            int heightArr = arr.GetLength(1);

            if (startX < 0 || startX >= widthArr) {
                // SplitArray only passes origins below each length, so calls from it never reach
                // these throws.
                throw new IndexOutOfRangeException();
            }

            if (startY < 0 || startY >= heightArr) {
                throw new IndexOutOfRangeException();
            }

            if (xSize <= 0) {
                throw new ArgumentOutOfRangeException("xSize");
            }

            if (ySize <= 0) {
                throw new ArgumentOutOfRangeException("ySize");
            }

            // We now know that index (startX, startY) is within the base
            // array. The data within the sub-region gets capped at the
            // boundary of the base, as well.
            //
            // If there is padding, it is capped at the boundary of the
            // base in each direction.
            int widthSub = Math.Min(xSize, widthArr - startX);
            // Clip the tile at the far edges. In a 10 by 7 array, a 4 by 4 tile at (8, 4) keeps
            // widthSub 2 and heightSub 3, while one at (4, 0) keeps the full 4 by 4.
            int heightSub = Math.Min(ySize, heightArr - startY);

            // How much padding can be applied in each direction?
            int padLeft = Math.Min(padding, startX);
            // Left and top padding are limited by the number of cells before the start. With
            // padding 1, a tile at (0, 4) gets padLeft 0 and padTop 1.
            int padTop = Math.Min(padding, startY);

            // Right and bottom padding are limited by the cells left after the clipped tile. For
            // the (8, 4) tile, 10 - 8 - 2 = 0 and 7 - 4 - 3 = 0, so neither side is padded.
            int padRight = Math.Min(padding, widthArr - startX - widthSub);

            int padBottom = Math.Min(padding, heightArr - startY - heightSub);

            // We can now copy the region to the destination array. The
            // destination array has exactly the size of the copied region,
            // so we start it at index 0.
            int widthDest = widthSub + padLeft + padRight;
            int heightDest = heightSub + padTop + padBottom;

            // Dest has the clipped tile's size plus the padding that fits. For the (4, 0) tile
            // with padding 1, padLeft is 1, padTop 0, padRight 1 and padBottom 1, so dest is 6 by
            // 5. The copy below uses the overload that takes its size from dest and reads from
            // (startX - padLeft, startY - padTop), here (3, 0). The padding limits keep that
            // region inside arr.
            T[,] dest = new T[widthDest, heightDest];

            // Copy the underlying data from the base array to the destination
            // array. Include the padding.
            //
            // Note: Copying 2D regions from a larger source to a smaller
            //       destination will result in a crash
            Copy2DArray(arr,
                startX - padLeft, startY - padTop,  // Source to copy from
                dest);                              // Destination to write to

            // The unpadded tile starts inside dest at (padLeft, padTop). The right and bottom
            // padding are whatever remains of dest's size beyond widthSub and heightSub. startX
            // and startY give the tile's origin in arr.
            return new SubArray<T>(dest, widthSub, heightSub,
                                   padLeft, padTop, startX, startY);
        }
    }
}
