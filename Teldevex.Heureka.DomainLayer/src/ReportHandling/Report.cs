/*
 * Report and diagram contracts. Both managers are services that check whether a name exists, a
 * report definition holds its texts and a path, and three enums pick the view, the chart type and
 * the export document.
 */
using System.Windows.Forms.DataVisualization.Charting;
using System.IO;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ReportHandling
{
  public interface IReportManager : IService
  {
    bool Exists(string name);
  }

  public interface IReportDefinition
  {
    string Name { get; set; }
    string Description { get; set; }
    string Header { get; set; }

    string Path { get; set; }
  }

  public interface IDiagramManager : IService
  {
    bool Exists(string name);
  }

  public enum ViewType { Graph, Table, GraphAndTable }

  public enum ChartType { Bar, StackedBar, StackedPercentBar, Scatter, Line, ConfidenceInterval }

  public enum ReportDocumentType { None, PDF, Excel }
}
