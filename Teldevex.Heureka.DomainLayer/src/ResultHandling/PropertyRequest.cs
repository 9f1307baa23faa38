/*
 * Defines a request for one table column, with an output alias that falls back to the column name.
 */
namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public record PropertyRequest(string TableName, string ColumnName, string AsColumnName = null)
    {
        public string AsColumnName { get; } = AsColumnName ?? ColumnName;
    }
}
