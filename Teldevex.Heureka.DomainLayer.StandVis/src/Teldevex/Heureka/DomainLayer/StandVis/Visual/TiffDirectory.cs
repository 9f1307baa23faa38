namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    using System.Collections.Generic;

    /// <summary>
    /// Handler of .tiff formatted image
    /// Used this method for training purposes only
    /// </summary>
    public class TiffDirectory
    {
        private readonly Dictionary<int, DirectoryEntry> _entries;

        /// <summary>
        /// Constructor
        /// initilaizing _entries with an empty dictionary object
        /// </summary>
        public TiffDirectory()
        {
            this._entries = new Dictionary<int, DirectoryEntry>();
        }

        
        public ICollection<DirectoryEntry> Entries
        {
            get
            {
                return new List<DirectoryEntry>(this._entries.Values);
            }
        }

        public void AddDirectoryEntry(DirectoryEntry entry)
        {
            this._entries.Add(entry.Tag, entry);
        }

        public DirectoryEntry? GetDirectory(int tag)
        {
            DirectoryEntry outValue;
            if (!this._entries.TryGetValue(tag, out outValue))
            {
                return null;
            }

            return outValue;
        }
    }
}
