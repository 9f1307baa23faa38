/*
 * The recently used file names, newest first. Adding a name again moves it to the front, and
 * only the MaxCount newest names are kept.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Collections
{
    [Serializable]
    public class RecentList : List<string>
    {
        public const int MaxCount = 10;

        public new void Add(string filename)
        {
            RemoveAll(f => string.Equals(f, filename, StringComparison.OrdinalIgnoreCase));
            Insert(0, filename);
            if (Count > MaxCount)
                RemoveRange(MaxCount, Count - MaxCount);
        }
    }
}
