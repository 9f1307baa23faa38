/*
 * Declares an object that renders itself as SQL text, and lists the kinds of join.
 */
namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public interface ISqlExpression
    {
        string GenerateSql();
    }

    public enum SqlJoinType
    {
        Inner,
        Outer,
        Left,
        Right,
        Full
    }
}
