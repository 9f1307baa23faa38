/*
 * Presents a rectangular window of a two-dimensional array, where the indexer reaches only the
 * inner cells and the padding cells around them stay in the backing array. Dimension 0 is width
 * (x) and dimension 1 is height (y); top and left padding are stored, and bottom and right padding
 * are whatever remains of the full size.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel;

public class SubArray<T>
{
    public T[,] Array { get; private set; }
    public int InnerWidth { get; private set; }
    public int InnerHeight { get; private set; }
    public int TopPadding { get; private set; }
    /// <summary>
    /// Example: a total height of 5, an inner height of 1 and a top padding of 2 give a bottom
    /// padding of 2.
    /// </summary>
    public int BottomPadding => Array.GetLength(1) - InnerHeight - TopPadding;
    public int LeftPadding { get; private set; }
    public int RightPadding => Array.GetLength(0) - InnerWidth - LeftPadding;

    public int XOffset { get; private set; }
    public int YOffset { get; private set; }


    public int TotalWidth => Array.GetLength(0);
    public int TotalHeight => Array.GetLength(1);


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
                throw new IndexOutOfRangeException(nameof(x));
            if (y < 0 || y >= InnerHeight)
                throw new IndexOutOfRangeException(nameof(y));

            // Inner coordinates are shifted by the padding, so [0,0] is the first cell after the
            // left and top padding.
            return Array[x + LeftPadding, y + TopPadding];
        }
    }

    /// <param name="padding">The number of outer subarrays</param>
    /// <returns>A nested array. The original querried element should be in the index [1,1] </returns>
    public SubArray<T> GetNeighboursOfPosition(int x, int y, int padding)
    {
        // x and y go to the backing array unchanged, not shifted by this view's padding as they
        // are in the indexer.
        return ArrayPartitioner.CreateSubArray(Array, x, y, 1, 1, padding);
    }
}
