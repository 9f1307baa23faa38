/*
 * How MapControlMultiple lays out its maps (new, written from its constructor, which hands it to
 * MapControlBase): a grid of Rows by Columns, filled row by row.
 */
namespace Teldevex.Heureka.DomainLayer.GIS.UI
{
    public class MapLayout
    {
        public MapLayout(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
        }

        public int Rows { get; }

        public int Columns { get; }
    }
}
