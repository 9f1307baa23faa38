using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;

namespace Teldevex.Heureka.DomainLayer.Diagram
{
    /// <summary>
    /// Common base for diagrams. Properties the base does not support return defaults and ignore
    /// writes.
    /// </summary>
    [Serializable]
    public abstract class DiagramBase : IDiagram, IReportDefinition, ICloneable
    {
        private ChartType _chartType;
        private XAxisColumnType _xAxisType;
        private string _path;

        /// <summary>
        /// Gets the diagram type
        /// </summary>
        public abstract DiagramType DiagramType { get; }

        /// <summary>
        /// Gets/sets the name of the diagram
        /// </summary>
        public abstract string Name { get; set; }

        /// <summary>
        /// Gets/sets the id of the diagram
        /// </summary>
        public virtual Guid Id { get => Guid.Empty; set { } }

        /// <summary>
        /// Gets/sets the relative path of the report
        /// </summary>
        public string Path { get => this._path; set => this._path = value; }

        /// <summary>
        /// Gets/sets the description of the diagram
        /// </summary>
        public virtual string Description { get => ""; set { } }

        /// <summary>
        /// Gets/sets the header of the diagram
        /// </summary>
        public virtual string Header { get => ""; set { } }

        /// <summary>
        /// Gets/sets the Y axis label
        /// </summary>
        public virtual string YAxisLabel { get => ""; set { } }

        /// <summary>
        /// Gets/sets the X axis label
        /// </summary>
        public virtual string XAxisLabel { get => ""; set { } }

        /// <summary>
        /// Gets/sets the chart type (stacked)
        /// </summary>
        public virtual ChartType ChartType { get => this._chartType; set => this._chartType = value; }

        /// <summary>
        /// Gets/sets the list of Y axis columns (only available for customized diagrams)
        /// </summary>
        public virtual List<Column> YAxisColumns { get => this._yAxisColumns; set => this._yAxisColumns = value; }

        /// <summary>
        /// Gets/sets the X axis
        /// </summary>
        public virtual XAxisColumnType XAxisType { get => this._xAxisType; set => this._xAxisType = value; }

        /// <summary>
        /// Gets the X axis column
        /// </summary>
        public virtual List<Column> XAxisColumns { get => null; set { } }

        /// <summary>
        /// True if it is possible to configure this diagram
        /// </summary>
        /// <returns></returns>
        public virtual bool IsUserConfigurable()
        {
            return false;
        }

        /// <summary>
        /// True if it is possible to set the classes of the diagram
        /// </summary>
        /// <returns></returns>
        public virtual bool SupportsClasses()
        {
            return false;
        }

        /// <summary>
        /// Gets/sets the number of classes
        /// </summary>
        public virtual int Classes { get => 0; set { } }

        /// <summary>
        /// Gets/sets the width of the classes
        /// </summary>
        public virtual int ClassWidth { get => 0; set { } }

        /// <summary>
        /// Starts empty, so deserialized and derived diagrams can add to it without creating it
        /// first.
        /// </summary>
        private List<Column> _yAxisColumns = new List<Column>();

        /// <summary>
        /// Saves the diagram on file. Overwrites old diagrams.
        /// </summary>
        public void Save(Project project)
        {
            ((DiagramManager)Service<IDiagramManager>.Get()).Save(this);
        }

        /// <summary>
        /// Renames the diagram on file.
        /// </summary>
        public void Rename(Project project, string oldName, string newName)
        {
            ((DiagramManager)Service<IDiagramManager>.Get()).Rename(this, oldName, newName);
        }

        /// <summary>
        /// Returns a clone of the diagram
        /// </summary>
        /// <returns></returns>
        public IDiagram Clone()
        {
            // Deep copy through a SOAP round trip. Only the serialized state is copied, so
            // anything not serialized is lost.
            MemoryStream lMemoryStream = new MemoryStream();
            SoapFormatter lSoapFormatter = new SoapFormatter();
            lSoapFormatter.Serialize(lMemoryStream, this);
            lMemoryStream.Position = 0;
            return (IDiagram)new SoapFormatter().Deserialize(lMemoryStream);
        }
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
