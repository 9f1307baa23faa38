/*
 * Declares the embedded chart members the chart exports use: adding a chart object at a place and
 * size on the sheet, and a chart's source data, type, rotation and title.
 */
namespace Microsoft.Office.Interop.Excel
{
	public interface ChartObjects
	{
		ChartObject Add(double Left, double Top, double Width, double Height);
	}

	public interface ChartObject
	{
		Chart Chart { get; }
	}

	public interface _Chart
	{
		void SetSourceData(Range Source, object PlotBy);

		XlChartType ChartType { get; set; }

		object Rotation { get; set; }

		bool HasTitle { get; set; }

		ChartTitle ChartTitle { get; }
	}

	public interface Chart : _Chart
	{
	}

	public interface ChartTitle
	{
		string Text { get; set; }
	}
}
