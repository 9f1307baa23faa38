/*
 * A fixed stacked-bar diagram of volume before treatment, grouped by age class, with one data
 * series per species group. The constructor pairs the Volume property of SpeciesData on the y axis
 * with MeanAge on the x axis, both using the Before result type, at the same index for each
 * species group. The name, description, header and axis labels return constant text, and their
 * setters discard the value, as do those of ChartType and XAxisColumns. Classes and ClassWidth are
 * plain stored numbers that start at zero until set.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Diagram
{
    public class VolumeSpeciesBeforeDiagram : DiagramBase
    {
        private int _classCount;
        private int _classWidth;
        /// <summary>
        /// Entry i here has the same species group as entry i of YAxisColumns, which lets each age
        /// value line up with its volume.
        /// </summary>
        private readonly List<Column> _xAxisColumns=new List<Column>();

        public VolumeSpeciesBeforeDiagram() 
        {
            // The loop casts 0 to n-1 to SpeciesGroupCode, so it covers the enum's members only
            // when their values run consecutively from zero.
            int numberOfSpecies = System.Enum.GetValues(typeof(Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode)).Length;
            for (int i = 0; i < numberOfSpecies; i++)
            {
                // GetProperty looks the property up by its name string and returns null if
                // SpeciesData has no public property with that name.
                YAxisColumns.Add(new Column(typeof(Teldevex.Heureka.DomainLayer.Forest.SpeciesData).GetProperty("Volume"), (CommonForestModels.SpeciesGroupCode)i, CommonForestModels.TreatmentUnitResultType.Before,false));
                _xAxisColumns.Add(new Column(typeof(Teldevex.Heureka.DomainLayer.Forest.SpeciesData).GetProperty("MeanAge"), (CommonForestModels.SpeciesGroupCode)i, CommonForestModels.TreatmentUnitResultType.Before,false));
            }
            XAxisType = XAxisColumnType.AgeClass;
        }

        public override DiagramType DiagramType
        {
            get { return DiagramType.VolumeSpeciesBefore; }
        }

        public override bool IsUserConfigurable()
        {
            // Returning false marks the diagram as not user-configurable, consistent with the
            // setters here that ignore changes.
            return false;
        }

        public override string Name
        {
            get
            {
                return "Volume before treatment per age class";
            }
            set
            {
            }
        }

        public override string Description
        {
            get
            {
                return "Volume before treatment per age class";
            }
            set
            {
            }
        }

        public override string Header
        {
            get
            {
                return "Volume before treatment per age class";
            }
            set
            {
            }
        }

        public override string YAxisLabel
        {
            get
            {
                return "m3/ha";
            }
            set
            {
            }
        }

        public override string XAxisLabel
        {
            get
            {
                return "Age classes";
            }
            set
            {
            }
        }

        public override bool SupportsClasses()
        {
            return true;
        }

        public override ChartType ChartType
        {
            get
            {
                return ChartType.StackedBar;
            }
            set
            {
                //Not supported
            }
        }

        public override int Classes
        {
            get
            {
                return _classCount;
            }
            set
            {
                _classCount = value;
            }
        }

        public override int ClassWidth
        {
            get
            {
                return _classWidth;
            }
            set
            {
                _classWidth = value;
            }
        }

        public override List<Column> XAxisColumns
        {
            get
            {
                // The setter ignores changes, but this getter returns the live list, so callers
                // can still add or remove its entries.
                return _xAxisColumns;
            }
            set
            {
                //not supported
            }
        }
    }
}
