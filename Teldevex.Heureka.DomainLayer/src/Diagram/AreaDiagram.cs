/*
 * Defines a fixed bar chart of area per age class. The y value is each treatment unit's AreaFactor
 * taken from the treatment result, and the x value is MeanAgeTotal from the state before
 * treatment, grouped into age classes. Name, header, description, axis labels and chart type are
 * fixed, and their setters ignore assignments. The class count and class width are stored so the
 * user can configure them.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Diagram
{
    public class AreaDiagram : DiagramBase
    {
        private readonly List<Column> _xAxisColumns = new List<Column>();

        public AreaDiagram()
            : base()
        {
            this.YAxisColumns.Add(new Column(typeof(TreatmentUnit).GetProperty("AreaFactor"), null, TreatmentUnitResultType.Treatment,false));
            this._xAxisColumns.Add(new Column(typeof(ForestData).GetProperty("MeanAgeTotal"), null, TreatmentUnitResultType.Before,false));

            this.XAxisType = XAxisColumnType.AgeClass;
        }

        public override  DiagramType DiagramType
        {
            get { return DiagramType.AreaPerAgeClass; }
        }

        public override  bool IsUserConfigurable()
        {
            return true;
        }

        public override string Name
        {
            get { return "Areal per age class"; }
            set { }
        }

        public override  string Description
        {
            get { return "Areal per age class"; }
            set { }
        }

        public override string Header
        {
            get { return "Areal per age class"; }
            set { }
        }

        public override string YAxisLabel
        {
            get { return "ha"; }
            set { }
        }

        public override string XAxisLabel
        {
            get { return "Age classes"; }
            set { }
        }

        public override ChartType ChartType
        {
            get { return ChartType.Bar; }
            set { }
        }

        public override bool SupportsClasses()
        {
            return true;
        }

        /// <summary>
        /// Plain stored values that start at zero until set.
        /// </summary>
        private int _classCount;
        public override int Classes
        {
            get { return this._classCount; }
            set{this._classCount = value;}
        }

        private int _classWidth;
        public override int ClassWidth
        {
            get { return this._classWidth; }
            set { this._classWidth = value; }
        }

        public override List<Column> XAxisColumns
        {
            get { return this._xAxisColumns; }
            // Assignments are discarded, so the x-axis always keeps the single age column added in
            // the constructor.
            set { }
        }
    }
}
