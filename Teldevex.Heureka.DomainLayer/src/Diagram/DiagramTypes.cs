/*
 * Contract for diagrams that also act as report definitions. Each diagram has a fixed diagram
 * kind, a chart style, axis labels and column lists, an x-axis kind and class settings. It can be
 * saved to a project, renamed within one, and cloned.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ReportHandling;


namespace Teldevex.Heureka.DomainLayer.Diagram
{
    public enum DiagramType
    {
        Dynamic,
        VolumeSpeciesBefore,
        AreaPerAgeClass
    }

    public interface IDiagram : IReportDefinition
    {
        /// <summary>
        /// Get-only here, unlike the other properties, which callers may set.
        /// </summary>
        DiagramType DiagramType { get; }

        ChartType ChartType { get; set; }
        Guid Id { get; set; }
        string YAxisLabel { get; set; }
        string XAxisLabel { get; set; }

        List<Column> YAxisColumns { get; set; }
        List<Column> XAxisColumns { get; set; }
        XAxisColumnType XAxisType { get; set; }

        bool IsUserConfigurable();
        bool SupportsClasses();

        int Classes { get; set; }
        int ClassWidth { get; set; }

        void Save(Project project);
        void Rename(Project project, string oldName, string newName);

        IDiagram Clone();
    }

    /// <summary>
    /// Period is 0 and the default x-axis kind.
    /// </summary>
    public enum XAxisColumnType
    {
        Period,
        AgeClass,
        DiameterClass,
        HeightClass
    }

    /// <summary>
    /// Bar is 0 and the default chart type.
    /// </summary>
    public enum ChartType
    {
        Bar,
        StackedBar,
        Scatter,
        Line
    }
}
