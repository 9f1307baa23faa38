/*
 * Implemented by objects that can render themselves as SQL text through GenerateSql.
 */
namespace Teldevex.Heureka.BaseLayer.DbHandling
{
    public interface ISqlExpression
    {
        string GenerateSql();
    }
}
