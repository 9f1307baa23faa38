/*
 * Reports database and log sizes and shrinks the log through an IDbFileHandler, taking each file
 * as the first FileInfos entry with the matching type.
 */
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public class DbSizeHandler
    {
        private IDbFileHandler _db;

        public DbSizeHandler(IDbFileHandler db)
        {
            _db = db;
        }

        /// <summary>
        /// Integer division by 128, so a raw Size of 1000 gives 7; a missing file gives 0.
        /// </summary>
        public int DatabaseSize => getDatabaseSize() / 128;

        public int LogSize => getLogSize() / 128;

        public void ShrinkDb(int size)
        {
            var logInfo = GetFileInfo(DbFileType.Log);

            // No log entry means ShrinkFile is never called.
            if (logInfo == null) return;

            _db.ShrinkFile(logInfo, size);
        }

        private int getDatabaseSize()
        {
            var fileInfo = GetFileInfo(DbFileType.Rows);
            return fileInfo?.Size ?? 0;
        }

        private int getLogSize()
        {
            var fileInfo = GetFileInfo(DbFileType.Log);
            return fileInfo?.Size ?? 0;
        }

        private DbFileInfo GetFileInfo(DbFileType type)
        {
            var dbFileInfos = _db.FileInfos;

            // Returns null both when FileInfos is null and when no entry has the requested type.
            return dbFileInfos?.FirstOrDefault(f => f.FileType == type);
        }
    }
}
