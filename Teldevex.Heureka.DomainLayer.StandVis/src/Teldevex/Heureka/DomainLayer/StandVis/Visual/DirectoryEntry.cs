/*
 * Groups an entry's tag, type, count and untyped values into one mutable value.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    public struct DirectoryEntry
    {
        public int Tag;
        public int Type;
        public int Count;
        /// <summary>
        /// Nothing here keeps Count equal to the length of this array.
        /// </summary>
        public object[] Values;
    }
}
