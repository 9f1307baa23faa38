/*
 * Declares the spreadsheet's Workbook as the program uses it: the _Workbook members declared
 * alongside (Close and Worksheets), under the name that Workbooks.Add returns.
 */
namespace Microsoft.Office.Interop.Excel
{
	public interface Workbook : _Workbook
	{
	}
}
