/*
 * Lists database file information and shrinks a given file to a requested size.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public interface IDbFileHandler
    {
        void ShrinkFile(DbFileInfo info, int size);
        IEnumerable<DbFileInfo> FileInfos { get; }
    }
}
