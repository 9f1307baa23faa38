/*
 * Declares the kinds of database file and a handler that lists file entries and shrinks one of
 * them to a given size.
 */
using System.Collections.Generic;
using System.IO;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public enum DbFileType
    {
        Rows = 0,
        Log = 1,
        FileStream = 2,
        FullText = 4,
    }

    public interface IDbFileHandler
    {
        IEnumerable<DbFileInfo> FileInfos { get; }

        void ShrinkFile(DbFileInfo info, int size);
    }
}
