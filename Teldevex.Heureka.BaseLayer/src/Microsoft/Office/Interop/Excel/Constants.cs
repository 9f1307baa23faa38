/*
 * The spreadsheet constants the chart exports use, with the values of the spreadsheet's type
 * library.
 */
namespace Microsoft.Office.Interop.Excel
{
	public enum XlWBATemplate
	{
		xlWBATWorksheet = -4167
	}

	public enum XlRowCol
	{
		xlRows = 1,
		xlColumns = 2
	}

	public enum XlChartType
	{
		xlPie = 5,
		xlColumnClustered = 51,
		xlColumnStacked = 52,
		xlBarClustered = 57,
		xlBarStacked = 58
	}
}
