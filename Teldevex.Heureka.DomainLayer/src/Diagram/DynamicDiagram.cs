using System;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.Diagram
{
    /// <summary>
    /// A diagram that is user defined with customized Y axis columns
    /// </summary>
    [Serializable]
    public class DynamicDiagram : DiagramBase, ISerializable, IDeserializationCallback
    {
        private Guid _id;
        private string _name;
        private string _description;
        private string _title;
        private string _yAxisLabel;
        private string _xAxisLabel;
        private int _classCount;
        private int _classWidth;
        /// <summary>
        /// Kept until OnDeserialization, because the column objects may not be complete inside the
        /// constructor.
        /// </summary>
        private SerializationInfo _info;

        /// <summary>
        /// To construct a diagram
        /// </summary>
        public DynamicDiagram()
        {
        }

        /// <summary>
        /// The deserialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public DynamicDiagram(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                this._id = (Guid)info.GetValue("Id", typeof(Guid));
                this._name = info.GetString("Name");
                this._description = info.GetString("Description");
                this._title = info.GetString("Title");
                this._xAxisLabel = info.GetString("XAxisLabel");
                // Enums are read from text. Class count and width are stored as text and read with
                // GetInt32.
                base.XAxisType = (XAxisColumnType)Enum.Parse(typeof(XAxisColumnType), info.GetString("XAxisType"), true);
                base.ChartType = (ChartType)Enum.Parse(typeof(ChartType), info.GetString("ChartType"), true);
                this._classCount = info.GetInt32("ClassCount");
                this._classWidth = info.GetInt32("ClassWidth");
                this._yAxisLabel = info.GetString("YAxisLabel");
                this._info = info;
            }
        }

        /// <summary>
        /// Gets the diagram type
        /// </summary>
        public override DiagramType DiagramType => DiagramType.Dynamic;

        /// <summary>
        /// True - it is possible to configure this diagram
        /// </summary>
        /// <returns>True</returns>
        public override bool IsUserConfigurable()
        {
            return true;
        }

        /// <summary>
        /// Gets/sets the id of the diagram
        /// </summary>
        public override Guid Id { get => this._id; set => this._id = value; }

        /// <summary>
        /// Gets/sets the name of the diagram
        /// </summary>
        public override string Name { get => this._name; set => this._name = value; }

        /// <summary>
        /// Gets/sets the description of the diagram
        /// </summary>
        public override string Description { get => this._description; set => this._description = value; }

        /// <summary>
        /// Gets/sets the header of the diagram
        /// </summary>
        public override string Header { get => this._title; set => this._title = value; }

        /// <summary>
        /// Gets/sets the Y axis label
        /// </summary>
        public override string YAxisLabel { get => this._yAxisLabel; set => this._yAxisLabel = value; }

        /// <summary>
        /// Gets/sets the X axis label
        /// </summary>
        public override string XAxisLabel { get => this._xAxisLabel; set => this._xAxisLabel = value; }

        /// <summary>
        /// True if classes are supported
        /// </summary>
        /// <returns>False if year on X axis</returns>
        public override bool SupportsClasses()
        {
            // Classes are not offered when years are on the x axis.
            return base.XAxisType != XAxisColumnType.Period;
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
        /// Serializes the object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) { return; }
            info.AddValue("Id", this._id);
            info.AddValue("Name", this._name);
            info.AddValue("Description", this._description);
            info.AddValue("Title", this._title);
            info.AddValue("ChartType", base.ChartType.ToString());
            info.AddValue("XAxisType", base.XAxisType.ToString());
            // The x axis label may be null and is stored as it is.
            info.AddValue("XAxisLabel", this._xAxisLabel);
            info.AddValue("ClassCount", this._classCount.ToString());
            info.AddValue("ClassWidth", this._classWidth.ToString());
            info.AddValue("YAxisLabel", this._yAxisLabel);
            info.AddValue("YAxisColumns", base.YAxisColumns.ToArray());
        }

        /// <summary>
        /// On deserialization
        /// </summary>
        /// <param name="sender"></param>
        public void OnDeserialization(object sender)
        {
            // Runs only once after deserialization. The stored info is cleared so later calls do
            // nothing.
            if (this._info == null) { return; }

            Column[] lColumnArray = (Column[])this._info.GetValue("YAxisColumns", typeof(Column[]));
            foreach (Column c in lColumnArray) { base.YAxisColumns.Add(c); }
            this._info = null;
        }
    }
}
