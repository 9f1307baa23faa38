/*
 * Defines a model parameter whose values come from a tabular data source, and turns it into
 * modeling-language text. ToZimpl and ToAmpl write the parameter declaration into the model text.
 * ToParameterFile collects the sets named by IndexDomain and hands them to
 * parseParameterDatatable. That method walks the rows and writes each row's index values and
 * GetValue result as a delimited line, or writes one default line when no row has a value. The
 * default-value and decimal settings feed both the declarations and formatValue. A simulation hash
 * is kept so derived code can tell whether data for the current simulation is already loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.IO;
using System.Text;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Derived classes supply Columns, the row enumeration and GetValue. The last column of a row
    /// is the value column, and the earlier columns are index values matched to the IndexDomain
    /// sets in order.
    /// </summary>
    [Serializable]
    public abstract class DataSourceParameter : ParameterBase, IEnumerable<object[]>, IExcludableItem
    {
        /// <summary>
        /// Used when decimals are switched on but no count is stored. It is also the starting count
        /// in the model constructor and on formatter deserialization.
        /// </summary>
        public const int DEFAULT_NUMBER_OF_DECIMALS = 2;

        #region Private Fields:

        /// <summary>
        /// Hash of the simulation whose data was last loaded. It stays null until
        /// updateLoadedSimulation runs, and ClearLoadedSimulation sets it back to null, which makes
        /// isSimulationAlreadyLoaded report false.
        /// </summary>
        private CompositeHash _loadedSimulation;

        /// <summary>
        /// Kept apart from _includeDefaultValue: turning the flag off hides the value through
        /// DefaultValue but keeps it here, ready for when the flag is turned back on.
        /// </summary>
        private double? _defaultValue;
        private bool _includeDefaultValue;

        /// <summary>
        /// Marked optional so formatter data without this field still deserializes, in which case
        /// SetNumberOfDecimals supplies the count.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        private int? _numberOfDecimals;

        [OptionalField(VersionAdded = 2)]
        private bool _includeNumberOfDecimals;

        /// <summary>
        /// When false, column 0 of each row is skipped while parsing, so index columns start at
        /// column 1. When true, column 0 is treated as the first index column.
        /// </summary>
        protected bool _includeFirstColumnWhenParsing;
        private string _parameterFileName;

        #endregion

        #region Fields

        [Browsable(false)]
        public abstract DataColumnCollection Columns
        {
            get;
        }

        /// <summary>
        /// Returns a row's parameter value as text. A null or empty result makes
        /// parseParameterDatatable skip that row entirely.
        /// </summary>
        public abstract string GetValue(object[] row);

        #endregion

        #region Ctor

        protected DataSourceParameter(Model model)
            : base(model)
        {
            // The defaults write a default value of 0 into the model and leave decimal rounding
            // off, with a count of 2 ready if rounding is turned on.
            _includeDefaultValue = true;
            _includeFirstColumnWhenParsing = false;
            _includeNumberOfDecimals = false;
            _defaultValue = 0;
            _numberOfDecimals = DEFAULT_NUMBER_OF_DECIMALS;
        }

        protected DataSourceParameter(Model model, string name, string specialName, string description, bool includeDefaultValue, double defaultValue, bool includeNumberOfDecimals, int numberOfDecimals)
            : base(model, name, specialName, description)
        {
            _includeDefaultValue = includeDefaultValue;
            _defaultValue = defaultValue;
            _includeFirstColumnWhenParsing = false;
            _includeNumberOfDecimals = includeNumberOfDecimals;
            _numberOfDecimals = numberOfDecimals;
        }

        #endregion

        #region Properties

        /// <summary>
        /// All DataSourceParameters are int
        /// </summary>
        public virtual DataType DataType
        { 
            // Chooses the n (numeric) or s (string) tag for the value column in the Zimpl read
            // template.
            get { return DataType.Integer; } 
        }

        [Category("4. More information")]
        [Browsable(true)]
        [ReadOnly(false)]
        [Description("A value indicating if this parameter is included when the model is compiled and solved")]
        public bool Include
        {
            // Backed by the base class field, so this only exposes that field under a browsable
            // name with change notification.
            get { return _includeInModel; }
            set { ChangeProperty(ref _includeInModel, value, "Include"); }
        }

        [Category("4. More information")]
        [ReadOnly(true)]
        [Description("How the parameter is populated")]
        public override PopulationMode PopulationMode
        {
            get { return PopulationMode.DataSource; }
        }

        [Category("4. More information")]
        [Description("True if a default value is defined for the parameter")]
        [DefaultValue(true)]
        public virtual bool IncludeDefaultValue
        {
            get { return _includeDefaultValue; }
            set { ChangeProperty(ref _includeDefaultValue, value, "IncludeDefaultValue"); }
        }

        [Category("4. More information")]
        [Description("The default value for the data")]
        [DefaultValue(0.0)]
        public virtual double? DefaultValue
        {
            get
            {
                return IncludeDefaultValue ? _defaultValue : null;
            }
            set
            {
                // Compares against and assigns the raw field, so a value set while
                // IncludeDefaultValue is false is still stored and notified.
                if (_defaultValue != value)
                {
                    double? oldValue = _defaultValue;
                    _defaultValue = value;
                    NotifyPropertyChanged(oldValue, value, "DefaultValue");
                }
            }
        }

        [Category("4. More information")]
        [Description("True if number of decimals shall be used for the value")]
        [DefaultValue(false)]
        public virtual bool IncludeNumberOfDecimals
        {
            get { return _includeNumberOfDecimals; }
            set { ChangeProperty(ref _includeNumberOfDecimals, value, "IncludeNumberOfDecimals"); }
        }

        [Category("4. More information")]
        [Description("The number of decimals used for the parameter")]
        [DefaultValue(DEFAULT_NUMBER_OF_DECIMALS)]
        public virtual int? NumberOfDecimals
          {
            // Returns null while IncludeNumberOfDecimals is false. formatValue reads the fields
            // directly rather than this property.
            get { return IncludeNumberOfDecimals ? _numberOfDecimals : null; }
            set
            {
                if (_numberOfDecimals != value)
                {
                    int? oldValue = _numberOfDecimals;
                    _numberOfDecimals = value;
                    NotifyPropertyChanged(oldValue, value, "NumberOfDecimals");
                }
            }
        }

        /// <summary>
        /// Within this class, only ReadSerializationData assigns it, and only for version 6 or 7
        /// data.
        /// </summary>
        [Category("4. More information")]
        [Description("Treat any missing values in the dataset as this specified value")]
        [DefaultValue(false)]
        [Browsable(false)]
        [Obsolete]
        public double? MissingValuesSubstitute
        {
            get;
            set;
        }


        #endregion

        #region Methods

        /// <summary>
        /// Writes a line such as param cost[stands*periods] := read "f" as "&lt;1s,2n&gt; 3n"
        /// default 0; where each index set adds a numbered column, tagged n for integer sets and s
        /// otherwise. With no index sets the brackets and tuple are dropped and the template is
        /// just 1n.
        /// </summary>
        internal override void ToZimpl(TextWriter textWriter)
        {
            List<DatabaseSet> sets = new List<DatabaseSet>();

            if (ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }

            textWriter.Write("param ");
            textWriter.Write(Name.ToLower());

            bool first = true;
            foreach (string indexName in IndexDomain)
            {
                if (first)
                {
                    textWriter.Write("[");
                    first = false;
                }
                else
                {
                    textWriter.Write("*");
                }
                // The sets are kept in IndexDomain order so the template below numbers their
                // columns in the same order that parseParameterDatatable writes them.
                DatabaseSet set = ParentModel.GetSet(indexName) as DatabaseSet;
                textWriter.Write(set.Name.ToLower());
                sets.Add(set);
            }
            if (!first)
                textWriter.Write("]");

            textWriter.Write(" := read \"");
            textWriter.Write(ParameterFileName);
            textWriter.Write("\" as \"");

            first = true;
            for (int i = 0; i < sets.Count; i++)
            {
                if (first)
                {
                    textWriter.Write("<");
                    first = false;
                }
                else
                {
                    textWriter.Write(",");
                }
                textWriter.Write((i + 1));
                if (sets[i].DataType == DataType.Integer)
                {
                    textWriter.Write("n");
                }
                else
                {
                    textWriter.Write("s");
                }
            }
            if (!first)
            {
                textWriter.Write(">");
            }
            textWriter.Write(" ");
            // The value column is numbered one past the index count, so two index sets give value
            // column 3.
            textWriter.Write(sets.Count + 1);

            if (DataType == DataType.Integer)
            {
                textWriter.Write("n");
            }
            else
            {
                textWriter.Write("s");
            }

            textWriter.Write("\"");

            if (IncludeDefaultValue && DefaultValue.HasValue)
            {
                //Temp lösming så att float inte kommer formatteras med och istället för med. 
                NumberFormatInfo nfi = new NumberFormatInfo();
                // A freshly created NumberFormatInfo has invariant settings, so the default is
                // written with a dot decimal separator whatever the thread culture is.
                nfi.CurrencyDecimalSeparator = ".";
                var newDefaultValue = Convert.ToString(DefaultValue.Value, nfi);

                textWriter.Write(" default " + newDefaultValue);
            }

            textWriter.WriteLine(";");
        }

        /// <summary>
        /// Writes only the declaration, such as param cost{stands, periods} default 0;, with no
        /// read clause. The values go to the parameter file, which ends with a semicolon for AMPL.
        /// </summary>
        internal override void ToAmpl(TextWriter textWriter)
        {
            if (ParentModel.Comments)
            {
                textWriter.Write("# Description : ");
                textWriter.WriteLine(Description);
            }

            textWriter.Write("param ");
            textWriter.Write(Name.ToLower());

            if(IndexDomain.Count() > 0)
            {
                textWriter.Write("{");
                textWriter.Write(string.Join(", ", IndexDomain.Select(index => ParentModel.GetSet(index).Name.ToLower())));
                textWriter.Write("}");
            }

            if (IncludeDefaultValue && DefaultValue.HasValue)
            {
                //Temp lösming så att float inte kommer formatteras med och istället för med. 
                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi.CurrencyDecimalSeparator = ".";
                var newDefaultValue = Convert.ToString(DefaultValue.Value, nfi);

                textWriter.Write(" default " + newDefaultValue);
            }

            textWriter.WriteLine(";");
        }

        [Browsable(false)]
        public override bool ParameterFile
        {
            get { return true; }
        }

        [Browsable(false)]
        public override string ParameterFileName
        {
            get { return _parameterFileName; }
            set { _parameterFileName = value; }
        }

        /// <summary>
        /// Each parameter (DataSourceParameter) handles how its file should be parsed
        /// </summary>
        /// <param name="tw"></param>
        public override void ToParameterFile(TextWriter tw, ModelingLanguage lang)
        {
            // Sets are listed in IndexDomain order, which is the order parseParameterDatatable
            // matches them to index columns.
            List<DatabaseSet> sets = new List<DatabaseSet>();
            foreach (string indexName in IndexDomain)
            {
                DatabaseSet set = ParentModel.GetSet(indexName) as DatabaseSet;
                sets.Add(set);
            }

            parseParameterDatatable(sets, tw, lang);
        }

        /// <summary>
        /// Turns a cell value into model-file text: DBNull gives null, bools become 1 or 0, Guids
        /// are quoted, and doubles and floats use invariant formatting. Any comma left in the
        /// result is then replaced by a dot.
        /// </summary>
        protected string formatValue(object value)
        {
            if (DBNull.Value.Equals(value))
            {
                return null;
            }

            string s;
            if (value is bool)
            {
                s = ((bool)value) ? "1" : "0";
            }
            else if (value is double)
            {
                double dblVal = (double)value;
                if (_includeNumberOfDecimals)
                {
                    int decimals = _numberOfDecimals ?? DEFAULT_NUMBER_OF_DECIMALS;
                    // Fixed-point formatting rounds to the count, so 3.14159 with 2 decimals gives
                    // 3.14.
                    s = dblVal.ToString("F" + decimals, CultureInfo.InvariantCulture);
                }
                else
                {
                    // G17 keeps enough digits for the text to read back as the same double, so 0.1
                    // prints as 0.10000000000000001.
                    s = dblVal.ToString("G17", CultureInfo.InvariantCulture);
                }
            }
            else if (value is float)
            {
                float floatval = (float)value;
                if (_includeNumberOfDecimals)
                {
                    int decimals = _numberOfDecimals ?? DEFAULT_NUMBER_OF_DECIMALS;
                    s = floatval.ToString("F" + decimals, CultureInfo.InvariantCulture);
                }
                else
                {
                    // G9 is the matching round-trip precision for float.
                    s = floatval.ToString("G9", CultureInfo.InvariantCulture);
                }
            }
            else if (value is Guid)
            {
                s = "\"" + value.ToString() + "\"";
            }
            else
            {
                s = value.ToString();
            }

            // Applies to every branch, so plain text values that contain commas change as well.
            s = s.Replace(",", ".");

            return s;
        }

        #endregion

        #region Serialization

        protected DataSourceParameter(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Each nullable is written as a presence flag, followed by the value only when one is
        /// present. ReadSerializationData must read them back in exactly this order.
        /// </summary>
        protected override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            sw.Write(_includeDefaultValue);
            sw.Write(_defaultValue.HasValue);
            if (_defaultValue.HasValue)
            {
                sw.Write(_defaultValue.Value);
            }

            sw.Write(_includeNumberOfDecimals);
            sw.Write(_numberOfDecimals.HasValue);
            if (_numberOfDecimals.HasValue)
            {
                sw.Write(_numberOfDecimals.Value);
            }
        }

        protected override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            _includeDefaultValue = sr.ReadBoolean();
            if (sr.ReadBoolean())
            {
                _defaultValue = sr.ReadDouble();
            }

            // Data below version 4 holds no decimal settings, so these fields keep whatever values
            // they had before reading.
            if (Version >= 4)
            {
                _includeNumberOfDecimals = sr.ReadBoolean();
                if (sr.ReadBoolean())
                {
                    _numberOfDecimals = sr.ReadInt32();
                }
            }

            // Version 6 stores only a flag, read as a substitute of 0.0 or none. Version 7 stores
            // a flag followed by the double when the flag is set.
            if(Version == 6)
            {
                bool include = sr.ReadBoolean();
                MissingValuesSubstitute = !include ? null : new double?(0.0);
            }

            if (Version == 7)
            {
                if (sr.ReadBoolean())
                {
                    MissingValuesSubstitute = sr.ReadDouble();
                }
            }
        }

        #endregion

        #region Private Methods:

        protected void updateLoadedSimulation()
        {
            _loadedSimulation = ParentModel.SimulationHash;
        }

        /// <summary>
        /// Returns true only when a hash was recorded, the model has simulations, and the recorded
        /// hash code equals the model's current one. Sameness is judged by GetHashCode alone.
        /// </summary>
        protected bool isSimulationAlreadyLoaded()
        {
            //If Simulations is empty, then the underlying data does not come from a simulation.
            if (ParentModel.Simulations == null || _loadedSimulation == null)
            {
                return false;
            }
            return _loadedSimulation.GetHashCode() == ParentModel.SimulationHash.GetHashCode();
        }

        /// <summary>
        /// Forces the next isSimulationAlreadyLoaded check to return false.
        /// </summary>
        public void ClearLoadedSimulation()
        {
            _loadedSimulation = null;
        }

        /// <summary>
        /// Runs before formatter deserialization fills the fields, so data lacking the optional
        /// decimal field ends up with 2 rather than null.
        /// </summary>
        [OnDeserializing]
        private void SetNumberOfDecimals(StreamingContext sc)
        {
            _numberOfDecimals = DEFAULT_NUMBER_OF_DECIMALS;
        }

        /// <summary>
        /// Rows with an empty GetValue result are skipped, and every other row becomes one line.
        /// Example: with columns id, stand, period, value, column 0 skipped, Zimpl, and a string
        /// set for stand, a row (7, S1, 3, x) whose GetValue is 12.5 gives "s1";3;12.5.
        /// </summary>
        private void parseParameterDatatable(List<DatabaseSet> sets, TextWriter textWriter, ModelingLanguage lang)
        {
            bool anyOriginalValues = false;
            bool isWellFormed = true;

            // Zimpl lines are separated by semicolons and AMPL lines by spaces.
            string separator = ModelingLanguage.Zimpl == lang ? ";" : " ";

            StringBuilder valueSB = new StringBuilder();
            foreach (object[] row in this)
            {

                string value = GetValue(row);
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }
                anyOriginalValues = true;

                int start = _includeFirstColumnWhenParsing ? 0 : 1;
                for (int i = start; i < Columns.Count; i++)
                {
                    // A separator goes only before the second and later index columns. The value
                    // column adds its own separator below, so a line never starts or ends with
                    // one.
                    if (i > start && i < Columns.Count - 1)
                    {
                        valueSB.Append(separator);
                    }

                    // The last cell is checked here as well, so a row with a GetValue result but
                    // an empty value cell still counts as malformed.
                    string v = row[i].ToString();
                    if (string.IsNullOrEmpty(v))
                    {
                        // Breaking out leaves this row's partial text in the buffer. That text is
                        // never written, because isWellFormed stays false and the method throws
                        // instead.
                        isWellFormed = false;
                        break;
                    }
                    if (i < Columns.Count - 1)
                    {
                        // Maps a column to its set: with column 0 skipped, column 1 is set 0; with
                        // column 0 included, column 0 is set 0.
                        int setIndex = i - 1;
                        if (_includeFirstColumnWhenParsing)
                        {
                            ++setIndex;
                        }
                       
                        try
                        {
                            // Any exception here, including a column beyond the end of sets, marks
                            // the data as malformed.
                            v = sets[setIndex].GetTruncatedDataName(v);
                        }
                        catch (Exception)
                        {
                            isWellFormed = false;
                            break;
                        }

                        if (sets[setIndex].DataType == DataType.String)
                        {
                            valueSB.Append("\"" + v.ToLower() + "\"");
                        }
                        else
                        {
                            valueSB.Append(v);
                        }
                    }
                    else
                    {
                        valueSB.Append(separator);
                        // Writes the text from GetValue rather than the cell, then ends the line.
                        valueSB.AppendLine(value);
                    }

                }
            }

            if(lang == ModelingLanguage.Ampl && anyOriginalValues)
            {
                valueSB.Append(";"); // add the end symbol to each parameter file
            }

            // One malformed row keeps the whole buffer from being written, and the parameter
            // fails with an error instead of leaving its file empty.
            if (isWellFormed)
            {
                textWriter.Write(valueSB.ToString());
            }
            else
            {
                throw new ArgumentException(Name + " has a row whose index value is empty or not in its set.\n Preview the parameter, and check the datasource. ");
            }
            
            if (!anyOriginalValues)
            {
                // No row had a value. Without a usable default the parameter fails; with one, a
                // single line is written that pairs the first named element of each set with the
                // default.
                if (!IncludeDefaultValue || !_defaultValue.HasValue)
                {
                    throw new ArgumentNullException(Name + " has no values.\n Preview the parameter, and check the datasource. ");
                }

                // then we run the defaultValue for all sets
                foreach (var set in sets)
                {
                    // Falls back to 0 when the set has no element with a truncated name.
                    var firstElement = "0";
                    foreach (var data in set.Data)
                    {
                        if (data.TruncatedName != null)
                        {
                            firstElement = data.TruncatedName;
                            break;
                        }

                    }

                    if (set.DataType == DataType.String)
                    {
                        textWriter.Write("\"");
                        textWriter.Write(firstElement.ToLower());
                        textWriter.Write("\"");
                    }
                    else
                    {
                        textWriter.Write(firstElement);
                    }
                    textWriter.Write(separator);
                }
                // _defaultValue.ToString() follows the current culture, so formatValue's
                // comma-to-dot swap is what yields a dot separator; for example, 1,5 becomes 1.5.
                textWriter.Write(formatValue(_defaultValue.ToString()));
                textWriter.WriteLine();
                if (lang == ModelingLanguage.Ampl)
                {
                    textWriter.Write(";");
                }
            }
        }

        #endregion

        #region IEnumerable<object[]> Members

        public abstract IEnumerator<object[]> GetEnumerator();
        

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Delegates to the generic row enumerator that derived classes supply.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
