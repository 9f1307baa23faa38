/*
 * Declares the worksheet and cell range members the chart exports use: the cells and a range
 * between two cells (both indexed by two arguments), a range's values, and the sheet's collection
 * of embedded charts.
 */
namespace Microsoft.Office.Interop.Excel
{
	public interface Worksheet
	{
		/// <summary>
		/// All cells of the sheet; index it by row and column number (1-based) for one cell.
		/// </summary>
		Range Cells { get; }

		/// <summary>
		/// Index it by two cells for the range between them.
		/// </summary>
		Range Range { get; }

		/// <summary>
		/// The sheet's embedded charts; pass Type.Missing for the whole collection.
		/// </summary>
		object ChartObjects(object Index);
	}

	public interface Range
	{
		Range this[object RowIndex, object ColumnIndex] { get; }

		/// <summary>
		/// The values of the range, a two-dimensional array for several cells.
		/// </summary>
		object Value { get; set; }

		object Value2 { get; set; }
	}
}
