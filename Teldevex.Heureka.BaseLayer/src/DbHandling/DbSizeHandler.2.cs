using System.Linq;

namespace Teldevex.Heureka.BaseLayer.DbHandling {
    /// <summary>
    /// Hanterar tillgång till databasens och loggens storlek.
    /// </summary>
    public class DbSizeHandler {
        private IDbFileHandler _db;

        public DbSizeHandler(IDbFileHandler db) {
            _db = db;
        }

        /// <returns>Databasens storlek i MB.</returns>
        public int DatabaseSize {
            // Size is counted in 8 KB pages, so 128 pages make one MB; integer division drops
            // partial megabytes, e.g. 300 pages give 2.
            get { return getDatabaseSize()/128; }
        }

        /// <returns>Loggens storlek i MB.</returns>
        public int LogSize {
            get { return getLogSize()/128; }
        }

        /// <summary>
        /// Komprimera loggfilen (tvärt emot namnet).
        /// </summary>
        /// <param name="size">Önskad totalstorlek på filen i MB.</param>
        public void ShrinkDb(int size) {
            // Despite the name, only the log file is shrunk. Nothing happens if there is no log
            // file entry.
            DbFileInfo fileInfo = GetFileInfo(DbFileType.Log);
            if (fileInfo != null) {
                _db.ShrinkFile(fileInfo, size);
            }
        }

        private int getDatabaseSize() {
            DbFileInfo fileInfo = GetFileInfo(DbFileType.Rows);
            return fileInfo == null ? 0 : fileInfo.Size;
        }

        private int getLogSize() {
            DbFileInfo fileInfo = GetFileInfo(DbFileType.Log);
            return fileInfo == null ? 0 : fileInfo.Size;
        }

        /// <summary>
        /// Takes the first file of the given type; a missing or null list gives null, which callers
        /// turn into size 0.
        /// </summary>
        private DbFileInfo GetFileInfo(DbFileType type) {
            var fileInfos = _db.FileInfos;
            return fileInfos == null ? null : fileInfos.FirstOrDefault(f => f.FileType == type);
        }
    }

}
