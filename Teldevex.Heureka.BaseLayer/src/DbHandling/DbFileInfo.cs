/*
 * An immutable description of one database file: its id, name, path, size and DbFileType, all set
 * once by the constructor.
 */
namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public class DbFileInfo
    {
        public int Id { get;  private set; }
        public string Name { get; private set; }
        public string Path { get; private set; }
        public int Size { get; private set; }

        public DbFileType FileType { get; private set; }

        public DbFileInfo(int id, string name, string path, int size, DbFileType type)
        {
            Id = id;
            Name = name;
            Path = path;
            Size = size;
            FileType = type;
        }


    }
}
