/*
 * Copies a chart's data into a new Excel workbook through COM interop, draws a matching Excel
 * chart next to it, shows Excel, and waits for the user to close the workbook before quitting
 * Excel. Both public entry points build the same table: row 0 holds headers, column 0 holds X
 * labels, and each series fills one further column. They then pass the table to createRange, hand
 * the resulting range to createChart, and call showExcel, checkForClose and close in that order.
 * close must come after checkForClose, or Excel would be shut down while the user is still viewing
 * it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms.DataVisualization.Charting;
using Microsoft.Office.Interop.Excel;
using ZedGraph;
using Point = System.Drawing.Point;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class ExcelChartHandler
    {
        /// <summary>
        /// Open a chart in Excel.
        /// </summary>
        /// <param name="chart"></param>
        public static async void OpenGraphInExcel(System.Windows.Forms.DataVisualization.Charting.Chart chart)
        {
            // Each COM object in the chain is kept in its own variable so that close can release
            // every one of them explicitly.
            var app = new ApplicationClass();
            var books = app.Workbooks;
            var wb = books.Add(XlWBATemplate.xlWBATWorksheet);
            var sheets = wb.Worksheets;
            var wsh = (Worksheet)sheets.get_Item(1);

            if (wsh == null)
            {
                System.Windows.Forms.MessageBox.Show("An error occurred when opening Excel");
                return;
            }

            // Only the first series decides this. For pie charts each row label comes from the
            // point's LegendText; for other chart types it comes from the axis custom labels.
            bool hasText = chart.Series[0].ChartType == SeriesChartType.Pie;

            // The excel array to put into the table. WILL BE 1-BASED and not 0!!!
            var excelArray = new object[chart.Series.Max(s => s.Points.Count) + 1, chart.Series.Count + 1];

            // Create headers
            excelArray[0, 0] = chart.ChartAreas[0].AxisX.Title;
            // The array has one row more than the longest series and one column more than the
            // series count. For example, two series with 5 and 7 points give an 8 by 3 array.
            for (int i = 0; i < chart.Series.Count; i++)
            {
                var series = chart.Series[i];

                excelArray[0, i + 1] = series.LegendText;
                var points = series.Points.ToList();

                // Sort by X
                points.Sort((point1, point2) =>
                {
                    // Points are sorted separately within each series, so row j holds the j-th
                    // smallest X of every series; rows pair up by position, not by matching X.
                    if (!point1.XValue.Equals(point2.XValue))
                    {
                        return point1.XValue < point2.XValue ? -1 : 1;
                    }
                    return 0;
                });

                for (var j = 0; j < points.Count; j++)
                {
                    // Look up the status for the point by using the X axis
                    string text = null;
                    var xVal = points[j].XValue;

                    if (hasText)
                    {
                        text = points[j].LegendText;
                    }
                    else
                    {
                        // The first custom label whose range includes xVal wins. A value on a
                        // shared boundary, such as 10 for labels 0–10 and 10–20, takes the label
                        // listed first.
                        foreach (var customLabel in chart.ChartAreas[0].AxisX.CustomLabels)
                        {
                            if (customLabel.FromPosition <= xVal && customLabel.ToPosition >= xVal)
                            {
                                text = customLabel.Text;
                                break;
                            }
                        }
                    }
                    // The fallback uses the invariant culture, so 2.5 is written as "2.5" whatever
                    // the user's locale.
                    excelArray[j + 1, 0] = text ?? xVal.ToString(CultureInfo.InvariantCulture);
                    excelArray[j + 1, i + 1] = points[j].YValues[0];
                }
            }

            try
            {
                var valueRange = createRange(wsh, excelArray);

                // Several series become stacked columns and a single series becomes clustered
                // columns.
                var chartType = hasText ? XlChartType.xlPie : chart.Series.Count > 1 ? XlChartType.xlColumnStacked : XlChartType.xlColumnClustered;
                createChart(wsh, valueRange, chartType, chart.Titles[0].Text);

                // createRange hands the range to its caller, so the caller releases it once the
                // chart has used it.
                Marshal.FinalReleaseComObject(valueRange);

                showExcel(app);
                // Control returns to the caller of this async void method at this await; the
                // cleanup runs only after polling ends.
                await checkForClose(app);
            }
            finally
            {
                // The finally block quits Excel and releases the COM objects even if building the
                // range or chart throws.
                close(ref app, ref books, ref wb, ref sheets, ref wsh);
            }
        }

        public static async void OpenChartInExcel(GraphPane chart)
        {
            var app = new ApplicationClass();
            var books = app.Workbooks;
            var wb = books.Add(Type.Missing);
            var sheets = wb.Worksheets;
            var wsh = (Worksheet)sheets.get_Item(1);

            if (wsh == null)
            {
                System.Windows.Forms.MessageBox.Show("An error occurred when opening Excel");
                return;
            }

            // The excel array to put into the table. WILL BE 1-BASED and not 0!!!
            int nrRows = 0;
            foreach (CurveItem curveItem in chart.CurveList)
            {
                if (curveItem.Points.Count > nrRows)
                {
                    nrRows = curveItem.Points.Count;
                }
            }

            var excelArray = new object[nrRows + 1, chart.CurveList.Count + 1];

            // Create headers
            //We only expect one XaxisTitle. If not, multiple titles will be listed below eachother in the first column
            for (int i = 0; i < chart.XAxisList.Count; i++)
            {
                excelArray[i, 0] = chart.XAxisList[0].Title.Text;
            }
            for (int i = 0; i < chart.CurveList.Count; i++)
            {
                var series = chart.CurveList[i];

                excelArray[0, i + 1] = series.Label.Text;
                var points = series.Points as PointPairList;
                //Just output the points as they come from ZedGraph

                for (var j = 0; j < points.Count; j++)
                {
                    double? xVal = points[j].X;
                    // A break leaves the remaining rows of this column empty.
                    if (xVal == null || string.IsNullOrEmpty(xVal.ToString()))
                    {
                        break;
                    }

                    // Here X is written as a number, not as label text.
                    excelArray[j + 1, 0] = xVal;
                    excelArray[j + 1, i + 1] = points[j].Y;
                }
            }

            var valueRange = createRange(wsh, excelArray);

            var chartType = XlChartType.xlColumnClustered ;
            createChart(wsh, valueRange, chartType, chart.Title.Text);

            Marshal.FinalReleaseComObject(valueRange);

            showExcel(app);
            await checkForClose(app);
            close(ref app, ref books, ref wb, ref sheets, ref wsh);
        }

        private static void createChart(Worksheet sheet, Range range, XlChartType chartType, string title)
        {
            var charts = sheet.ChartObjects(Type.Missing);
            // Places the chart object at left 200 and top 0, 500 wide and 350 tall, in Excel's
            // point units, to the right of the data.
            var xlsDiagram = charts.Add(200, 0, 500, 350);

            Microsoft.Office.Interop.Excel.Chart xlChart = xlsDiagram.Chart;

            // Plotting by columns turns each array column into a series and uses the first column
            // as categories, which matches the header-row layout.
            xlChart.SetSourceData(Source: range, PlotBy: XlRowCol.xlColumns);
            xlChart.ChartType = chartType;
            xlChart.Rotation = 90;

            Marshal.FinalReleaseComObject(xlChart);
            Marshal.FinalReleaseComObject(xlsDiagram);
            Marshal.FinalReleaseComObject(charts);
        }


        private static Range createRange(Worksheet wsh, object[,] arr)
        {
            // Excel cells are 1-based, so array element [0,0] lands in A1; an 8 by 3 array ends at
            // C8, and Value2 writes it in one call.
            var topLeft = (Microsoft.Office.Interop.Excel.Range)wsh.Cells[1, 1];
            var bottomRight = (Microsoft.Office.Interop.Excel.Range)wsh.Cells[arr.GetLength(0), arr.GetLength(1)];
            var range = wsh.Range[topLeft, bottomRight];
            range.Value2 = arr;

            Marshal.FinalReleaseComObject(topLeft);
            Marshal.FinalReleaseComObject(bottomRight);

            return range;
        }

        private static void showExcel(Application app)
        {
            app.Visible = true;
            // Activating the window brings the new workbook to the front after Excel is made
            // visible.
            app.ActiveWindow.Activate();
        }

        private static async Task checkForClose(Application app)
        {
            // Wait until user closes the excel document to close it from our side
            while (app.ActiveWorkbook != null)
            {
                // Polls every 100 ms without blocking the UI thread; the loop ends once Excel
                // reports no active workbook.
                await Task.Delay(100);
            }
        }

        private static void close(ref Application app, ref Workbooks books, ref Workbook wb, ref Sheets sheets, ref Worksheet wsh)
        {
            // Add extra try-catch for those who already have closed the workbook. If it's already closed no need to do it agains.
            try
            {
                // If the user has already closed the workbook, this call throws and the exception
                // is ignored.
                wb.Close(Type.Missing, Type.Missing, Type.Missing);
            }
            catch (COMException)
            {
                // It's already closed
            }
            catch (InvalidCastException)
            {
                //No workbook
            }
            try
            {
                // The ref parameters are set to null after release so that the caller's variables
                // no longer point at released wrappers.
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
            }
            catch
            {
                // Shutting down the program doesn't need exception catching.
            }
            finally
            {
                // Runs whether or not the release steps threw, collecting any COM wrappers that
                // are no longer referenced.
                GC.Collect();
            }
        }
    }
}
