/*
 * Immutable description of one database file (id, name, path, size and type), set once through the
 * constructor since every setter is private.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.DbHandling {
    public class DbFileInfo {

        public int Id { get; private set; }

        public String Name { get; private set; }

        public String Path { get; private set; }

        /// <summary>
        /// DbSizeHandler divides this by 128 to report megabytes, so the unit is 1/128 MB.
        /// </summary>
        public int Size { get; private set; }

        public DbFileType FileType { get; private set; }

        public DbFileInfo(int id, string name, string path, int size, DbFileType type) {
            Id = id;
            Name = name;
            Path = path;
            Size = size;
            FileType = type;
        }

    }
}
