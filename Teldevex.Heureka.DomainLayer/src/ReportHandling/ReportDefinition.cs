/*
 * Holds a report's settings and persists them through custom serialization that carries a version
 * number. These settings are its name, texts, chart and view defaults, period aggregates and
 * grouped global conditions. GetObjectData does the writing, and reading happens in two phases.
 * The serialization constructor reads the scalar values and keeps the SerializationInfo, and
 * OnDeserialization later rebuilds the condition groups and period aggregates from it and then
 * drops it. Keys missing from older data fall back to defaults, and Clone makes a deep copy by a
 * full SOAP round trip through this same path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Linq;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System.IO;

namespace Teldevex.Heureka.DomainLayer.ReportHandling
{
    [Serializable()]
    public class ReportDefinition : IReportDefinition, ICloneable, ISerializable, IDeserializationCallback
    {
        /// <summary>
        /// Written under the key "Version". Data without that key is read as version 0. Below
        /// version 3, DefaultChartType is stored as a name string and there is no DefaultViewType.
        /// </summary>
        private const int Version = 4;
                
        private string _name;
        private string _description;
        private string _header;
        private string _path;

        private ChartType _defaultChartType;
        private ViewType _defaultViewType;
        private const ViewType InitialViewType = ViewType.GraphAndTable;
        
        /// <summary>
        /// Each aggregate is pointed back at this definition through its ReportDefinition property
        /// whenever the list is assigned or rebuilt.
        /// </summary>
        private IList<PeriodAggregate> _periodAggregates;
        
        /// <summary>
        /// The outer list holds condition groups and each inner list is one group; GetObjectData
        /// writes the group count before the groups.
        /// </summary>
        private IList<IList<ConditionProperty>> _globalConditions;

        private string _yAxisLabel;
        private bool _groupByForestDomain;
        private bool _inSameReport;
        /// <summary>
        /// Starts as true, and the serialization constructor keeps that value when the
        /// IncludeOnlyProductiveArea key is absent.
        /// </summary>
        private bool _includeOnlyProductiveArea = true;




        
        #region Initializer

        /// <summary>
        /// Set by the serialization constructor and cleared at the end of OnDeserialization. While
        /// it is non-null, the condition groups and aggregates have not been built yet.
        /// </summary>
        private SerializationInfo _info;

        /// <summary>
        /// Set when a rebuilt aggregate or condition group renders as an empty string.
        /// </summary>
        private bool _deserializationGoneWrong = false;


        
        /// <summary>
        /// Returns an empty definition with a blank name, no aggregates, a bar chart and the
        /// GraphAndTable view.
        /// </summary>
        public static ReportDefinition NewReportDefinition()
        {
            return new ReportDefinition("", new List<PeriodAggregate>(), ChartType.Bar, InitialViewType);
        }
     
        private ReportDefinition(string name, List<PeriodAggregate> periodAggregates, ChartType defaultChartType, ViewType defaultViewType)
        {
            this._name = name;
            this._periodAggregates = periodAggregates;
            
            this._defaultChartType = defaultChartType;
            this._defaultViewType = defaultViewType;


            this._globalConditions = new List<IList<ConditionProperty>>();
            this._groupByForestDomain = false;
        }

        /// <summary>
        /// Only scalar values are read here; the nested arrays are read in OnDeserialization once
        /// the whole object graph is complete. A null info returns with the fields at their
        /// defaults and _info still null, so OnDeserialization then does nothing.
        /// </summary>
        public ReportDefinition(SerializationInfo info, StreamingContext context)
        {
            if (info == null) return;

            this._name = info.GetString("Name");
            this._description = info.GetString("Description");
            this._header = info.GetString("Header");

            int version = 0;
            if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
            {
                version = info.GetInt32("Version");
            }
                                  
            // Example: with Version 2 the chart type is text and is parsed by name, ignoring case;
            // with Version 3 or 4 it is the enum's integer value.
            this._defaultChartType = version < 3 ?
                (ChartType)Enum.Parse(typeof(ChartType), info.GetString("DefaultChartType"), true) :
                (ChartType)(info.GetInt32("DefaultChartType"));

            // Data older than version 3 stores no view type and gets GraphAndTable.
            this._defaultViewType = version < 3 ? ViewType.GraphAndTable : (ViewType)info.GetInt32("DefaultViewType");
            this._yAxisLabel = info.GetString("YAxisLabel");


            // These three keys may be absent in older data. In that case the fields keep false,
            // false and true respectively.
            if (SerializationHelper.GetSerializedNames(info).Contains("GroupByDomain"))
            {
                this._groupByForestDomain = info.GetBoolean("GroupByDomain");
            }

            if (SerializationHelper.GetSerializedNames(info).Contains("ShowInSameReport"))
            {
                this._inSameReport = info.GetBoolean("ShowInSameReport");
            }
            if (SerializationHelper.GetSerializedNames(info).Contains("IncludeOnlyProductiveArea"))
            {
                this._includeOnlyProductiveArea = info.GetBoolean("IncludeOnlyProductiveArea");
            }
            this._info = info;
        }
        #endregion
        #region Properties

        #region Simple Properties

        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        public IList<PeriodAggregate> PeriodAggregates
        {
            get
            {
                return this._periodAggregates;
            }
            set
            {
                _periodAggregates = value;
                // Assigning a list points every aggregate in it back at this definition.
                _periodAggregates.ForEach(p => p.ReportDefinition = this);
            }
        }
        
        public string Header
        {
            get { return this._header; }
            set { this._header = value; }
        }
        public string Path
        {
            get { return _path;  }
            set { _path = value; }
        }

        public string YAxisLabel
        {
            get { return this._yAxisLabel; }
            set { this._yAxisLabel = value; }
        }
        public ChartType DefaultChartType
        {
            get { return this._defaultChartType; }
            set { this._defaultChartType = value; }
        }

        public ViewType DefaultViewType
        {
            get { return this._defaultViewType; }
            set { this._defaultViewType = value; }
        }

        public IList<IList<ConditionProperty>> GlobalConditions
        {
            get { return this._globalConditions; }
            set
            {
                // Null is replaced by an empty list, so GetObjectData and callers can always read
                // Count.
                if (value == null)
                {
                    this._globalConditions = new List<IList<ConditionProperty>>();
                }
                else
                {
                    this._globalConditions = value;
                }
            }
        }

        public bool GroupByForestDomain
        {
            get { return this._groupByForestDomain; }
            set { this._groupByForestDomain = value; }
        }

        public bool ShowInSameReport
        {
            // Reads true only when the flag is set, grouping by forest domain is on and there is
            // at most one period aggregate. For example, with two aggregates it returns false even
            // after the setter stored true.
            get { return (_inSameReport && _groupByForestDomain && _periodAggregates.Count <= 1); }
            set { this._inSameReport = value; }
        }

        public bool IncludeOnlyProductiveArea
        {
            get { return _includeOnlyProductiveArea; }
            set { _includeOnlyProductiveArea = value; }
        }

        public bool DeserializationGoneWrong
        {
            get { return _deserializationGoneWrong; }
            set { _deserializationGoneWrong = value; }
        }

        #endregion
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Writes this definition to a memory stream with SoapFormatter and reads it back. The copy
        /// therefore passes through GetObjectData, the serialization constructor and
        /// OnDeserialization. An aggregate in the copy that prints as an empty string sets
        /// DeserializationGoneWrong on this instance.
        /// </summary>
        public ReportDefinition Clone()
        {
            MemoryStream ms = new MemoryStream();
            new SoapFormatter().Serialize(ms, this);
            ms.Position = 0;

            ReportDefinition returnReport = (ReportDefinition)new SoapFormatter().Deserialize(ms);
            foreach (PeriodAggregate pa in returnReport.PeriodAggregates)
            {
                if (pa.ToString() == "")
                {
                    DeserializationGoneWrong = true;
                }
            }

            return returnReport;
        }

        /// <summary>
        /// The interface form returns the typed Clone result as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
        #region ISerializable members
        /// <summary>
        /// Writes Version 4 and stores enums as integers, which is the layout the constructor's
        /// version 3 and later branch reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {          
            info.AddValue("Version", Version);
            info.AddValue("Name", this._name);
            info.AddValue("Description", this._description);
            info.AddValue("Header", this._header);
            info.AddValue("DefaultChartType", (int)this._defaultChartType);
            info.AddValue("DefaultViewType", (int)this._defaultViewType);
            info.AddValue("YAxisLabel", this._yAxisLabel);

            // The GlobalConditionsOR marker tells OnDeserialization to read the conditions from
            // the SerializationWriter block, starting with the group count.
            info.AddValue("GlobalConditionsOR", true);
            using (SerializationWriter sWriter = SerializationWriter.GetWriter())
            {
                sWriter.Write(_globalConditions.Count);
                foreach (IList<ConditionProperty> conditions in _globalConditions)
                {
                    sWriter.Write(conditions);
                }                
                sWriter.Write(_globalConditions);
                sWriter.AddToInfo(info);
            }

            // Aggregates are stored as an array under YAxisColumns, the key that OnDeserialization
            // reads back.
            info.AddValue("YAxisColumns", _periodAggregates.ToArray());
            info.AddValue("GroupByDomain", this._groupByForestDomain);
            info.AddValue("ShowInSameReport", this._inSameReport);
            info.AddValue("IncludeOnlyProductiveArea", this._includeOnlyProductiveArea);
        }

        /// <summary>
        /// Runs after the whole graph has been deserialized. After a normal construction _info is
        /// null, so it returns at once.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            if (_info == null) return;

            _globalConditions = new List<IList<ConditionProperty>>();
            // Older data kept one condition array under GlobalConditions, which becomes a single
            // group here. Data with GlobalConditionsOR adds the groups read from the writer block,
            // reading the count first and then that many lists.
            if (SerializationHelper.GetSerializedNames(_info).Contains("GlobalConditions"))
            {
                ConditionProperty[] gConditions = (ConditionProperty[])_info.GetValue("GlobalConditions", typeof(ConditionProperty[]));
                _globalConditions.Add(new List<ConditionProperty>(gConditions));
            }
            if (SerializationHelper.GetSerializedNames(_info).Contains("GlobalConditionsOR"))
            {
                using (SerializationReader sReader = SerializationReader.GetReader(_info))
                {                    
                    int conditionListCnt = sReader.ReadInt32();
                    for (int i = 0; i < conditionListCnt; ++i)
                    {                        
                        _globalConditions.Add(sReader.ReadList<ConditionProperty>());
                    }
                }
            }

            _periodAggregates = new List<PeriodAggregate>();
            // Each stored aggregate passes through PeriodAggregate.ConvertToMultiConditional
            // before it is added.
            PeriodAggregate[] yAxisValues = (PeriodAggregate[])_info.GetValue("YAxisColumns", typeof(PeriodAggregate[]));
            foreach (PeriodAggregate property in yAxisValues)
            {                
                PeriodAggregates.Add(PeriodAggregate.ConvertToMultiConditional(property));
            }
            _periodAggregates.ForEach(p => p.ReportDefinition = this);

            // An aggregate or a condition group whose ToString is empty flags the whole
            // definition. Each scan stops at its first hit.
            foreach (PeriodAggregate pa in _periodAggregates)
            {
                if (pa.ToString() == "")
                {
                    _deserializationGoneWrong = true;
                    break;
                }
            }

            foreach (IList<ConditionProperty> conditions in _globalConditions)
            {
                if (conditions.ToString() == "")
                {
                    _deserializationGoneWrong = true;
                    break;
                }
            }

            // Clearing the info means a later call returns at once instead of rebuilding the lists
            // again.
            _info = null;
        }
        #endregion
    }
}
