using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Design;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// A set which data comes from a database query
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GridConverter))]
    public class DatabaseSet : Set
    {
        private static int _indexSuffix = 0;
        /// <summary>
        /// When in DataMode SpannedInteger, SpanFrom is the start number of the span
        /// </summary>
        protected int _spanFrom;
        /// <summary>
        /// When in DataMode SpannedInteger, SpanTo is the end number of the span
        /// </summary>
        protected int _spanTo;
        private string _columnName;
        private string _columnDataType;
        private Dictionary<string, Data> _data = new Dictionary<string, Data>();
        private DataMode _dataMode = DataMode.DataSource;
        private DataType _dataType;

        /// <summary>
        /// Does not allow data to be previewed on set create
        /// </summary>
        public virtual bool AllowPreview
        {
            get { return false; }
        }

        /// <summary>
        /// The column name from the database that populates this set
        /// </summary>
        [ReadOnly(true)]
        [Category("4. More information")]
        [Description("The column name from the database that populates this set")]
        public string ColumnName
        {
            get { return _columnName; }
            set { ChangeProperty(ref _columnName, value, "ColumnName"); }
        }

        /// <summary>
        /// The column name, without table prefix, from the database that populates this set
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("4. More information")]
        [Description("The column name, without table prefix, from the database that populates this set")]
        public string ColumnNameShort
        {
            get
            {
                // Drops everything up to the first dot, so "table.col" becomes "col" and "a.b.c"
                // becomes "b.c"; a name without a dot is returned whole because IndexOf gives -1.
                return _columnName != null ? _columnName.Substring(_columnName.IndexOf(".") + 1) : null;
            }
        }

        /// <summary>
        /// The column data type from the database that populates this set
        /// </summary>
        [ReadOnly(true)]
        [Category("4. More information")]
        [Description("The column data type from the database that populates this set")]
        public string ColumnDataType
        {
            get { return _columnDataType; }
            set { ChangeProperty(ref _columnDataType, value, "ColumnDataType"); }
        }

        /// <summary>
        /// The data in this set
        /// </summary>
        [Browsable(false)]
        public IEnumerable<Data> Data
        {
            get { return _data.Values; }
        }

        /// <summary>
        /// The start number for the span for this set. E.g. 1..'45'
        /// </summary>
        [ReadOnly(true)]
        [Category("4. More information")]
        [Description("The start number for the span for this set. E.g. 1..'45'")]
        public virtual int SpanFrom { get { return _spanFrom; } set { _spanFrom = value; } }

        /// <summary>
        /// The user enters the data in the set by setting a span.
        /// This is the end number for the span.
        /// </summary>
        [ReadOnly(true)]
        [Category("4. More information")]
        [Description("The user enters the data in the set by setting a span. \nThis is the start number for the span. E.g. '1'..45")]
        public virtual int SpanTo { get { return _spanTo; } set { _spanTo = value; } }

        /// <summary>
        /// How data is entered for the set.
        /// </summary>
        [ReadOnly(true)]
        [Category("4. More information")]
        [Description("How data is entered for the set.")]
        public DataMode DataMode
        {
            get { return _dataMode; }
            set { if (_dataMode != value) {
                    DataMode old = _dataMode;
                    // Switching into SpannedInteger forces the integer type before the mode
                    // changes, so listeners of the DataMode notification already see a consistent
                    // type. Leaving that mode does not reset the type.
                    if (value == DataMode.SpannedInteger) {
                        DataType = DataType.Integer;
                    }
                    _dataMode = value;
                    NotifyPropertyChanged(old, value, "DataMode");
                } } }

        /// <summary>
        /// DataType decides how the lpsolver handles the data - as Integer or as text string
        /// </summary>
        [ReadOnly(true)]
        [Category("4. More information")]
        [Description("DataType decides how the lpsolver handles the data - as Integer or as text string")]
        public DataType DataType
        {
            get { return _dataType; }
            set {
                if (_dataType != value) { 
                    DataType old = _dataType;
                    _dataType = value;
                    NotifyPropertyChanged(old, value, "DataType"); } } }

        /// <summary>
        /// Initializes a new DatabaseSet-object
        /// </summary>
        /// <param name="name">A name</param>
        /// <param name="index">An index</param>
        public DatabaseSet(string name, string index) : this(name, index, null) { }

        /// <summary>
        /// Initializes a new DatabaseSet-object
        /// </summary>
        /// <param name="name">A name</param>
        /// <param name="index">An index</param>
        /// <param name="model">A model that this set belongs to</param>
        public DatabaseSet(string name, string index, Model model)
        {
            ParentModel = model;
            Name = name;
            // The requested index may be altered to avoid a clash, so the stored default and
            // alternative indices use the returned value, not the argument.
            string uniqueIndex = GetUniqueIndex(index);
            AlternativeIndices.Add(uniqueIndex);
            DefaultIndex = uniqueIndex;
        }

        /// <summary>
        /// Calls overridden Set.ToZimpl, first throws away populated data (if any) before  populating new ones.
        /// </summary>        
        internal override void ToZimpl(TextWriter textWriter)
        {
            // Population must come before validation, because for spanned sets the members are
            // regenerated from SpanFrom and SpanTo and the check inspects the current state.
            PopulateData();// first throw away data, then populate
            checkThatDataExist(); // second, can we use this set (validation)
            if (ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }
            textWriter.Write("set ");
            textWriter.Write(Name.ToLower());
            textWriter.Write(" :={");
            switch (DataMode)
            {
                case DataMode.SpannedInteger:
                    writeSetDataOfTypeSpannedInteger(textWriter, ModelingLanguage.Zimpl);
                    break;
                case DataMode.DataSource:
                    writeSetDataOfTypeDataSource(textWriter, DataMode);
                    break;
            }
            textWriter.WriteLine();
        }

        internal override void ToAmpl(TextWriter textWriter) { 
            PopulateData();// first throw away data, then populate
            checkThatDataExist(); // second, can we use this set (validation)
            if (ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }
            textWriter.Write("set ");
            textWriter.Write(Name.ToLower());
            textWriter.Write(" := ");
            switch (DataMode) {
                case DataMode.SpannedInteger: writeSetDataOfTypeSpannedInteger(textWriter, ModelingLanguage.Ampl); break;            
                // Only spanned integer sets can be written for Ampl; a data source set fails here
                // after its header text has already been written to the writer.
                case DataMode.DataSource: 
                    throw new InvalidOperationException("DataSource for sets are not implemented for Ampl yet"); 
            }            
            textWriter.WriteLine();
        }

        #region private methods
        private void checkThatDataExist()
        {
            switch (DataMode)
            {
                case DataMode.SpannedInteger:
                    // A span with equal ends is accepted and gives one member; only a reversed
                    // span is rejected.
                    if (SpanFrom > SpanTo)
                    {
                        throw new Exception("The data span (" + SpanFrom + " ... " + SpanTo + " ) is too short in this set : " + Name);
                    }
                    break;
                case DataMode.DataSource:
                    if (DataCount <= 0)
                        throw new Exception("No data in this set: " + Name);
                    break;

            }
        }

        private void writeSetDataOfTypeSpannedInteger(TextWriter textWriter, ModelingLanguage lang)
        {
            textWriter.Write(SpanFrom);
            textWriter.Write("..");
            textWriter.Write(SpanTo);
            switch (lang)
            {
                case ModelingLanguage.Ampl:
                    textWriter.Write(";");
                    break;
                case ModelingLanguage.Zimpl:
                    textWriter.Write("};");
                    break;
                // The default branch guards against language values beyond the two supported ones.
                default: throw new ApplicationException("Undefined modeling language.");
            }
        }
        private void writeSetDataOfTypeDataSource(TextWriter textWriter, DataMode dataMode)
        {
            // write data:
            int i = 1;
            foreach (Data dat in Data)
            {
                // The dataMode passed in is always DataSource from ToZimpl, so the truncated name
                // is what gets written and later mapped back through GetNormalDataName.
                string s = dataMode == DataMode.DataSource ? dat.TruncatedName.ToLower() : dat.Name.ToLower();

                if (DataType == DataType.String)
                {
                    textWriter.Write("\"");
                    textWriter.Write(s);
                    textWriter.Write("\"");
                }
                else
                {
                    textWriter.Write(s);
                }
                // Relies on the loop counter reaching DataCount on the last member to close the
                // brace; with three members the output ends "a,b,c};". If the set is empty nothing
                // is written, but checkThatDataExist rejects that case first.
                textWriter.Write(i == DataCount ? "};" : ",");
                i++;
            }
        }
        #endregion

        /// <summary>
        /// Gets how many rows of data this set consists of
        /// </summary>
        /// <returns>A number</returns>
        public virtual int GetRowCount()
        {
            switch (_dataMode)
            {
                // Inclusive span, so 1..45 gives 45 rows. A reversed span yields zero or a
                // negative count rather than an error.
                case DataMode.SpannedInteger: return SpanTo - SpanFrom + 1;
                case DataMode.DataSource: return _data.Count;
                default:
                    // Reached only for a DataMode value outside the two handled cases; callers
                    // receive -1 as a marker.
                    return -1;
            }
        }

        /// <summary>
        /// for ui views: how large a page will this data give
        /// </summary>
        public virtual int GetPageSize()
        {
            return GetRowCount();
        }

        /// <summary>
        /// Parses the data of the set to a data table
        /// </summary>
        /// <returns>A data table</returns>
        public DataTable ParseDataToDataTable()
        {
            var ret = new DataTable("Data");
            // The first column is headed by the short column name, and its cells hold the full
            // member names used as dictionary keys.
            ret.Columns.Add(ColumnNameShort, typeof(string));
            ret.Columns.Add("Truncated name", typeof(string));
            ret.Columns.Add("Description", typeof(string));
            foreach (string key in _data.Keys)
            {
                ret.Rows.Add(new object[] { key, _data[key].TruncatedName, _data[key].FriendlyName });
            }
            return ret;
        }

        /// <summary>
        /// Populate data from data source. Try to use this method as little as possible since it's expensive.
        /// </summary>
        public virtual void PopulateData()
        {
            switch (DataMode)
            {
                case DataMode.SpannedInteger: populateSpannedData(); break;
                // A data source set keeps whatever members were added earlier; this base class
                // does not query the database itself.
                case DataMode.DataSource: break; // this is overridden in a class derived from DatabaseSet
            }
            // collect the parameters that use this set as one of their indices
            isParameterReferenced();
        }

        /// <summary>
        /// Returns null when the set has no parent model and otherwise a possibly empty list. A
        /// parameter is added once per matching position, so one that uses this index twice appears
        /// twice.
        /// </summary>
        internal List<ModelItem> isParameterReferenced()
        {
            Model parent = ParentModel;

            if (parent == null)
            {
                return null;
            }
            else {
                List<ModelItem> ret = new List<ModelItem>();
                foreach (ModelItem currMp in parent.Parameters)
                {
                    for (int i = 0; i < currMp.IndexDomain.Count; i++)
                    {
                        if (currMp.IndexDomain[i] == DefaultIndex)
                        {
                            // found, add it to the list that will then be used to populate with zeros
                            ret.Add(currMp);
                        }
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// Matches on the full member name; a missing member or one without a truncated name raises
        /// an exception instead of returning null.
        /// </summary>
        internal string GetTruncatedDataName(string normalName)
        {
            if (_data.ContainsKey(normalName))
            {
                Data cd = _data[normalName];
                if (cd.TruncatedName != null)
                {
                    return _data[normalName].TruncatedName;
                }
            }
            // else we are wrong
            throw new ArgumentException("Did not find the truncated name for " + normalName);
        }

        /// <summary>
        /// Reverse lookup is a linear scan over all members and returns null when no member carries
        /// that truncated name.
        /// </summary>
        internal string GetNormalDataName(string truncName)
        {
            foreach (Data dat in _data.Values)
            {
                if (dat.TruncatedName == truncName)
                {
                    return dat.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a friendly data name from a truncated data name
        /// </summary>
        /// <param name="truncName">A thruncated data name</param>
        /// <returns>A friendly data name</returns>
        public override string GetFriendlyDataName(string truncName)
        {
            foreach (Data dat in _data.Values)
            {
                if (dat.TruncatedName == truncName)
                {
                    return dat.FriendlyName;
                }
            }
            return null;
        }

        /// <summary>
        /// Clears data
        /// </summary>
        internal void ClearData()
        {
            _data.Clear();
        }

        internal int DataCount
        {
            get { return _data.Count; }
        }

        internal void AddData(Data data)
        {
            if (!_data.ContainsKey(data.Name))
            {
                // The truncated name is the insertion position as text, so the first member gets
                // "0", the second "1", and so on. Duplicate names are ignored and consume no
                // number, keeping the numbering gapless.
                data.TruncatedName = _data.Count.ToString();
                _data.Add(data.Name, data);
            }
        }

        protected void setSpan(int spanFrom, int spanTo)
        {
            _spanFrom = spanFrom;
            _spanTo = spanTo;
        }
        protected virtual void populateSpannedData()
        {
            if (Data == null) return;
            // Spanned members are always numeric, so the type is forced even if it was changed
            // after the mode was set.
            DataType = DataType.Integer;
            _data.Clear();
            // Member names equal their numbers, so truncated and normal names coincide; for 3..5
            // the members are "3", "4", "5".
            for (int i = SpanFrom; i <= SpanTo; i++)
            {
                Data d = new Data(i.ToString());
                d.TruncatedName = d.Name;
                _data.Add(d.Name, d);
            }
        }

        #region Serialization

        protected DatabaseSet(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // Set members are not saved in the stream; they start empty and are rebuilt by
            // PopulateData before the set is written out.
            this._data = new Dictionary<string, Data>();
        }

        /// <summary>
        /// Field order here must match ReadSerializationData exactly, since the reader consumes
        /// values positionally with no tags.
        /// </summary>
        protected override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            sw.Write(_columnDataType);
            sw.Write(_columnName);
            sw.Write(DefaultIndex);
            sw.Write(_indexSuffix);
            sw.Write(_spanFrom);
            sw.Write(_spanTo);
            sw.Write((int)_dataMode);
            sw.Write(AlternativeIndices.Count);
            foreach (string s in AlternativeIndices)
            {
                sw.Write(s);
            }
        }

        protected override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            _columnDataType = sr.ReadString();
            _columnName = sr.ReadString();
            
            DefaultIndex = sr.ReadString();
            // The suffix counter is static, so restoring one set overwrites the counter shared by
            // every set in the process; the last set read decides where new unique indices
            // continue from.
            _indexSuffix = sr.ReadInt32();
            _spanFrom = sr.ReadInt32();
            _spanTo = sr.ReadInt32();
            _dataMode = (DataMode)sr.ReadInt32();
            int altIndicesCount = 0;
            // Files written with Version 2 or lower carry no alternative index list, so the reader
            // must skip it there; the writer always emits it, so the stream is laid out for the
            // newer format.
            if (Version > 2)
            {
                altIndicesCount = sr.ReadInt32();
                for (int i = 0; i < altIndicesCount; i++)
                {
                    AlternativeIndices.Add(sr.ReadString());
                }
            }
            // Ensures the set always has at least its default index among the alternatives, both
            // for old files and for files saved with an empty list.
            if (altIndicesCount == 0)
            {
                AlternativeIndices.Add(DefaultIndex);
            }
        }
        #endregion
    }
}
