/*
 * SQL join kinds inner, outer, left, right and full, with values 0 to 4.
 */
namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public enum SqlJoinType
    {
        Inner, Outer, Left, Right, Full
    }
}
