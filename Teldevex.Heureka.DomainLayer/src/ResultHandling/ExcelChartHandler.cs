/*
 * Exports chart data to a new Excel worksheet, draws a matching Excel chart on it, then waits for
 * the user to close the workbook before releasing the COM objects. OpenGraphInExcel fills a value
 * table from the chart's series, writes it through createRange, adds the chart with createChart,
 * shows the application, polls checkForClose and finally calls close. Every Excel object opened
 * here is passed to close by reference, so all of them are released and nulled together.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZedGraph;
using System.Globalization;
using System.Linq;
using System;
using System.Windows.Forms.DataVisualization.Charting;
using Excel = Microsoft.Office.Interop.Excel;

// See http://support.microsoft.com/kb/302084/sv

namespace Teldevex.Heureka.DomainLayer.ResultHandling;

public class ExcelChartHandler
{
	public static async void OpenGraphInExcel( System.Windows.Forms.DataVisualization.Charting.Chart chart )
	{
		var app = (Excel.Application)Activator.CreateInstance( Type.GetTypeFromCLSID( new Guid( "00024500-0000-0000-C000-000000000046" ) ) );
		Excel.Workbooks books = app.Workbooks;

		Excel.Workbook wb = books.Add( Excel.XlWBATemplate.xlWBATWorksheet );
		Excel.Sheets sheets = wb.Worksheets;
		Excel.Worksheet wsh = (Excel.Worksheet)sheets[1];
		
		if( wsh == null )
		{
			MessageBox.Show( "An error occurred when opening Excel" );
			return;
		}

		// This flag is true only when the first series is a pie chart. It then switches the x
		// labels to point legend texts and the Excel chart to a pie.
		var xAxisIsDate = chart.Series[0].ChartType == SeriesChartType.Pie;

		// The outer dimension is columns, the inner dimension is rows, i.e. the first "dimension" in the array will span the columns.
		object[,] valArray = new object[chart.Series.Max( ser => ser.Points.Count ) + 1, chart.Series.Count + 1];
		// createRange maps the first index to sheet rows. A1 holds the x-axis title, row 1 holds
		// the legend texts and each point takes a row, so two series with three points fill A1:C4.
		valArray[0,0] = chart.ChartAreas[0].AxisX.Title;
		for( int s = 0; s < chart.Series.Count; s++ )
		{
			var series = chart.Series[s];
			valArray[0, s + 1] = series.LegendText;

			// Defensive copy becasue DataPoints don't seem to be sorted
			var points = series.Points.ToList();
			// Points are put in ascending X order so that rows line up by position across series.
			points.Sort( (point1, point2) => point1.XValue.Equals( point2.XValue ) ? 0 : ( point1.XValue < point2.XValue ? -1 : 1 ) );

			for( int p = 0; p < points.Count; p++ )
			{
				string xValue = null;
				var value = points[p].XValue;
				if( xAxisIsDate )
				{
					xValue = points[p].LegendText;
				}
				else
				{
					// Look at the *first* matching custom label
					foreach( var customLabel in chart.ChartAreas[0].AxisX.CustomLabels )
					{
						if( customLabel.FromPosition > value || customLabel.ToPosition < value )
							continue;
						
						xValue = customLabel.Text;
						break;
					}
				}

                // A custom label matches when FromPosition <= X <= ToPosition. Without a match, X
                // is written in invariant culture, so 2.5 becomes "2.5" on any locale.
                valArray[p + 1, 0] = xValue ?? value.ToString(CultureInfo.InvariantCulture);
				valArray[p + 1, s + 1] = points[p].YValues[0];
			}
		}

		try
		{
			Excel.Range range = createRange( wsh, valArray );
			
			// More than one series gives stacked columns, and a single series gives clustered columns.
			var chartType = ( xAxisIsDate ? Excel.XlChartType.xlPie : ( chart.Series.Count > 1 ? Excel.XlChartType.xlColumnStacked : Excel.XlChartType.xlColumnClustered ) );
			createChart( wsh, range, chartType, chart.Titles[0].Text );

			// Only the range is released here; the other objects are released in close.
			Marshal.FinalReleaseComObject(range);

			showExcel(app);
			// Cleanup runs after the polling sees that no workbook is active, or after a failure.
			await checkForClose(app);
		}
		finally
		{
			close( ref app, ref books, ref wb, ref sheets, ref wsh );
		}
	}

	private static void createChart(Excel.Worksheet sheet, Excel.Range range, Excel.XlChartType chartType, string title)
	{
		// The chart object is placed at left 200 and top 0, with a width of 500 and a height of
		// 350.
		Excel.ChartObjects chartObjects = (Excel.ChartObjects)sheet.ChartObjects(Type.Missing);
		Excel.ChartObject chartObject = chartObjects.Add( 200, 0, 500, 350 );
		Excel._Chart chart = chartObject.Chart;
		// xlColumns makes each sheet column a series, which matches the table's layout of one
		// column per chart series.
		chart.SetSourceData(range, Excel.XlRowCol.xlColumns);	
		chart.ChartType = chartType;
		chart.Rotation = 90;

		Marshal.FinalReleaseComObject(chart);
		Marshal.FinalReleaseComObject(chartObject);
		Marshal.FinalReleaseComObject(chartObjects);
	}

	private static Excel.Range createRange(Excel.Worksheet wsh, object[,] arr)
	{
		Excel.Range c1 = (Excel.Range)wsh.Cells[1, 1];
		Excel.Range c2 = (Excel.Range)wsh.Cells[arr.GetLength(0), arr.GetLength(1)];
		Excel.Range range = (Excel.Range)wsh.Range[c1, c2];
		
		range.Value = arr;

		Marshal.FinalReleaseComObject(c1);
		Marshal.FinalReleaseComObject(c2);

		return range;
	}

	private static void showExcel(Excel.Application app)
	{
		app.Visible = true;
		app.ActiveWindow.Activate();
	}
	
	private static async Task checkForClose(Excel.Application app)
	{
		// Polls every 100 ms until Excel reports no active workbook.
		while(app.ActiveWorkbook != null )
			await Task.Delay( 100 );
	}

	private static void close(ref Excel.Application app, ref Excel.Workbooks books, ref Excel.Workbook wb, ref Excel.Sheets sheets, ref Excel.Worksheet wsh)
	{
		try
		{
			// Errors from closing are ignored so that the quit and release steps below still run.
			wb.Close( Type.Missing, Type.Missing, Type.Missing );

		} catch( System.Runtime.InteropServices.COMException )
		{
		} catch( System.InvalidCastException )
		{ }

		try
		{
			app.Quit();

			Marshal.FinalReleaseComObject(books);
			Marshal.FinalReleaseComObject(wb);
			Marshal.FinalReleaseComObject(sheets);
			Marshal.FinalReleaseComObject(wsh);
			Marshal.FinalReleaseComObject(app);
			books = null;
			wb = null;
			sheets = null;
			wsh = null;
			app = null;
		} catch
		{ }

		finally
		{
			GC.Collect();
		}
	}

	public static async void OpenChartInExcel(GraphPane chart)
	{
		var app = (Excel.Application)Activator.CreateInstance( Type.GetTypeFromCLSID( new Guid( "00024500-0000-0000-C000-000000000046" ) ) );
		Excel.Workbooks books = app.Workbooks;

		Excel.Workbook wb = books.Add( Excel.XlWBATemplate.xlWBATWorksheet );
		Excel.Sheets sheets = wb.Worksheets;
		Excel.Worksheet wsh = (Excel.Worksheet)sheets[1];
		
		await checkForClose(app);

		close( ref app, ref books, ref wb, ref sheets, ref wsh );
	}
}
