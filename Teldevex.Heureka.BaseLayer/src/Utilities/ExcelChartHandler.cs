using System;
using System.Windows.Forms.DataVisualization.Charting;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

using Excel = Microsoft.Office.Interop.Excel;

namespace Teldevex.Heureka.BaseLayer.Utilities {
    public class ExcelChartHandler {


        /// <summary>
        /// Opens a Microsoft Excel graph from a given chart object.
        /// </summary>
        /// <param name="chart">The chart whose data is exported.</param>
        public static void OpenGraphInExcel(Chart chart) {
            //Start a new workbook in Excel
            Excel.Application oXL = new Excel.Application();
            Excel.Workbooks oWBs = oXL.Workbooks;
            Excel.Workbook oWB = oWBs.Add(Excel.XlWBATemplate.xlWBATWorksheet);

            //Add data to cells 
            Excel.Sheets oSheets = oWB.Worksheets;
            Excel.Worksheet oSheet = (Excel.Worksheet) oSheets[1];
            if (oSheet == null) {
                System.Windows.Forms.MessageBox.Show("An error occurred when opening Excel");
                Marshal.ReleaseComObject(oSheets);
                Marshal.ReleaseComObject(oWB);
                Marshal.ReleaseComObject(oWBs);
                Marshal.ReleaseComObject(oXL);
                return;
            }

            //Check if pie chart or not
            bool isPie = chart.Series[0].ChartType == SeriesChartType.Pie;

            //Prepare data
            int numberOfRows = chart.Series[0].Points.Count; //Num of x values
            // Row 0 holds headers and column 0 holds category labels. With 3 points and 2 series
            // this gives a 4 x 3 array.
            object[,] data = new object[numberOfRows + 1, chart.Series.Count + 1];
            data[0, 0] = chart.ChartAreas[0].AxisX.Title;
            for (int i = 0; i < chart.Series.Count; i++) {
                Series s = chart.Series[i];

                data[0, i + 1] = s.LegendText;

                List<DataPoint> points = s.Points.ToList();
                // Each series is sorted by X so that row j pairs the j-th smallest X of every
                // series. Each series must have no more points than series 0, which sets the row
                // count.
                points.Sort((point1, point2) => {
                    //Sort by x-values
                    if (!point1.XValue.Equals(point2.XValue)) {
                        if (point1.XValue < point2.XValue)
                            return -1;
                        return 1;
                    }
                    return 0;
                });
                for (int j = 0; j < points.Count; j++) {
                    string legend = null;
                    double xVal = points[j].XValue;
                    if (isPie == true) { //For pie charts, we use pie piece labels as 'categories'
                        legend = points[j].LegendText;
                    } else { //For other charts, we need to find the custom label for the current x value
                        foreach (CustomLabel label in chart.ChartAreas[0].AxisX.CustomLabels) {
                            // Label ranges are inclusive at both ends. If ranges overlap, the
                            // first matching label in the collection wins.
                            if (label.FromPosition <= xVal && label.ToPosition >= xVal) {
                                legend = label.Text;
                                break;
                            }
                        }
                    }
                    // When no label is found, the X value is written with the invariant culture so
                    // the decimal separator does not depend on the user's locale.
                    data[j + 1, 0] = legend ?? xVal.ToString(CultureInfo.InvariantCulture);
                    data[j + 1, i + 1] = points[j].YValues[0];
                }
            }

            //Write data to cells
            Excel.Range firstCell = (Excel.Range)oSheet.Cells[1, 1];
            // Excel cells are 1-based, so the last cell matches the array size. With 3 points and
            // 2 series the range is A1:C4.
            Excel.Range lastCell = (Excel.Range)oSheet.Cells[numberOfRows + 1, chart.Series.Count + 1];
            Excel.Range selectionRange = oSheet.Range[firstCell, lastCell];
            selectionRange.Value = data;

            //Create chart, select data from cells
            Excel.ChartObjects xlCharts = (Excel.ChartObjects)oSheet.ChartObjects(Type.Missing);
            Excel.ChartObject xlChartObject = xlCharts.Add(200, 0, 500, 350);  //Where/how large to place chart on Excel sheet
            Excel.Chart myChart = xlChartObject.Chart;
            // Read by columns, so each series becomes one Excel series and column A gives the
            // categories.
            myChart.SetSourceData(selectionRange, Excel.XlRowCol.xlColumns);


            //Set Chart type
            myChart.ChartType = isPie ? Excel.XlChartType.xlPie : (
                                        (chart.Series.Count > 1) ? Excel.XlChartType.xlBarStacked : Excel.XlChartType.xlBarClustered);

            //Rotate chart 90 degrees
            myChart.Rotation = 90;
            if (chart.Titles.Count > 0) {
                myChart.HasTitle = true;
                myChart.ChartTitle.Text = chart.Titles[0].Text;
            }

            //Show Excel
            oXL.Visible = true;
            oXL.ActiveWindow.Activate();

            // Releasing the COM references lets the Excel process end once the user closes it.
            Marshal.ReleaseComObject(firstCell);
            Marshal.ReleaseComObject(lastCell);
            Marshal.ReleaseComObject(selectionRange);
            Marshal.ReleaseComObject(myChart);
            Marshal.ReleaseComObject(xlChartObject);
            Marshal.ReleaseComObject(xlCharts);
            Marshal.ReleaseComObject(oWBs);
            Marshal.ReleaseComObject(oWB);
            Marshal.ReleaseComObject(oSheets);
            Marshal.ReleaseComObject(oSheet);
            Marshal.ReleaseComObject(oXL);
            oXL = null;

        }
    }
}
