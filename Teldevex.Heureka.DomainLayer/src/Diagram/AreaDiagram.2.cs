using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Diagram
{
    /// <summary>
    /// A diagram with the area per age class
    /// </summary>
    public class AreaDiagram : DiagramBase
    {
        /// <summary>
        /// Class count and width are held here because the base class ignores writes to them.
        /// </summary>
        private int _classCount;
        private int _classWidth;
        private readonly List<Column> _xAxisColumns = new System.Collections.Generic.List<Column>();

        /// <summary>
        /// Constructs the diagram AreaPerAgeClass
        /// </summary>
        public AreaDiagram()
        {
            // The y axis is the area factor of the treatment unit, and the x axis is the mean age
            // before treatment, grouped into age classes.
            base.YAxisColumns.Add(new Column(typeof(TreatmentUnit).GetProperty("AreaFactor"), null, TreatmentUnitResultType.Treatment, false));
            this._xAxisColumns.Add(new Column(typeof(ForestData).GetProperty("MeanAgeTotal"), null, TreatmentUnitResultType.Before, false));
            base.XAxisType = XAxisColumnType.AgeClass;
        }

        /// <summary>
        /// Returns the diagram type
        /// </summary>
        public override DiagramType DiagramType => DiagramType.AreaPerAgeClass;

        /// <summary>
        /// True if the diagram is user configurable
        /// </summary>
        /// <returns>True</returns>
        public override bool IsUserConfigurable()
        {
            // Reports the diagram as configurable, although all its texts are fixed.
            return true;
        }

        /// <summary>
        /// Gets/sets the name of the diagram
        /// </summary>
        public override string Name { get => "Areal per age class"; set { } }

        /// <summary>
        /// Gets/sets the description of the diagram
        /// </summary>
        public override string Description { get => "Areal per age class"; set { } }

        /// <summary>
        /// Gets/sets the header of the diagram
        /// </summary>
        public override string Header { get => "Areal per age class"; set { } }

        /// <summary>
        /// Gets/sets the Y axis label
        /// </summary>
        public override string YAxisLabel { get => "ha"; set { } }

        /// <summary>
        /// Gets/sets the X axis label
        /// </summary>
        public override string XAxisLabel { get => "Age classes"; set { } }

        /// <summary>
        /// Gets the chart type (stacked)
        /// </summary>
        public override ChartType ChartType { get => ChartType.Bar; set { } }

        /// <summary>
        /// True if classes are supported
        /// </summary>
        /// <returns>True</returns>
        public override bool SupportsClasses()
        {
            // Age classes need a count and a width, so classes are supported.
            return true;
        }

        /// <summary>
        /// Gets/sets the number of classes
        /// </summary>
        public override int Classes { get => this._classCount; set => this._classCount = value; }

        /// <summary>
        /// Gets/sets the width of the classes
        /// </summary>
        public override int ClassWidth { get => this._classWidth; set => this._classWidth = value; }

        /// <summary>
        /// Gets the X axis column
        /// </summary>
        public override List<Column> XAxisColumns { get => this._xAxisColumns; set { } }
    }
}
