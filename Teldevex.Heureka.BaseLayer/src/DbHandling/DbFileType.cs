/*
 * Kinds of database files; FullText is set explicitly to 4, so no member has value 3.
 */
namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public enum DbFileType
    {
        Rows,
        Log,
        FileStream,
        FullText = 4
    }
}
