/*
 * Supplies a model parameter that holds one circumference value per treatment unit, read from the
 * forest database of each simulation of the parent model into a two-column table of GUID and
 * float. The DataTable property serves a cached table and reloads it through populateData when the
 * loaded simulation has changed. populateData first runs a CircumferenceCommand for each
 * simulation and then queries the stored values in batches of GUIDs. The nested enumerator reloads
 * the data when it is built or reset and yields each row as a two-element array, whose second
 * element GetValue formats. CreateParameter builds an instance indexed over the default index of
 * the treatment-unit set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.GIS.SpatialRelations;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    [Serializable]
    public class CircumferenceParameter:DataSourceParameter,IExcludableItem
    {
        #region Instance variables

        #endregion

        #region Constructors
        /// <summary>
        /// Holds rows from every simulation of the parent model. initParameter replaces the whole
        /// object, so a reference obtained earlier keeps the old rows and columns.
        /// </summary>
        private DataTable _dataTable;

        public CircumferenceParameter(Model model):base(model)
        {
            initParameter();
        }
        /// <summary>
        /// The deserialization path reads no rows from info. It starts with an empty table that is
        /// filled on the next load.
        /// </summary>
        private CircumferenceParameter(SerializationInfo info,
            StreamingContext context):
            base(info,context)
        {
            initParameter();
        }

        private void initParameter()
        {
            _dataTable = new DataTable();
            _dataTable.Columns.Add(@"TreatmentUnitGUID", typeof (Guid));
            _dataTable.Columns.Add(@"Circumference", typeof(float));
            // Set again on each rebuild, together with the new table.
            _includeFirstColumnWhenParsing = true;
        }
        #endregion

        #region Properties
        [Browsable(false)]
        public override BindingList<string> Sets
        {
            get
            {
                return base.Sets;
            }
            set
            {
                base.Sets = value;
            }
        }

        /// <summary>
        /// The two columns exist from construction on, because initParameter adds them, so callers
        /// see the schema even before any load.
        /// </summary>
        public override DataColumnCollection Columns
        {
            get
            {
                return _dataTable.Columns;
            }
        }

        [DescriptionAttribute("True if a default value is defined for the parameter"), Category("4. More information")]
        [ReadOnly(true)]
        [DefaultValue(true)]
        public override bool IncludeDefaultValue
        {
            get
            {
                return base.IncludeDefaultValue;
            }
            set
            {
                base.IncludeDefaultValue = value;
            }
        }

        [DescriptionAttribute("The default value for the data"), Category("4. More information")]
        [ReadOnly(true)]
        [DefaultValue(0.0)]
        public override double? DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }
        #endregion

        #region Methods

        #region Public accessors
        /// <summary>
        /// Counts the table as it stands and triggers no load. It returns 0 before the first load.
        /// After a load that ended early, it counts the rows added for the simulations read before
        /// that point.
        /// </summary>
        public override int GetRowCount()
        {
            return _dataTable.Rows.Count;
        }
        [Browsable(false)]
        public DataTable DataTable
        {
            get
            {
                // Returns the cached table only while the loaded simulation is unchanged;
                // otherwise reloads and records the simulation as loaded, unless the load ended early.
                if (isSimulationAlreadyLoaded() && _dataTable != null) return _dataTable;
                if (populateData())
                    updateLoadedSimulation();
                return _dataTable;
            }
        }
        #endregion
        #region Utilities
       /// <summary>
       /// Rebuilds the cache from scratch: initParameter replaces the table, so rows from an
       /// earlier load never survive. For each simulation the perimeter command runs first, because
       /// it writes the values that the batched query then reads back. Returns false when an empty
       /// simulation or a cancelled calculation ended the load.
       /// </summary>
       private bool populateData()
       {
           initParameter();
            foreach (var simulation in ParentModel.Simulations)
            {
                DBInfo con = simulation.ForestDatabase;
                // The treatment units of the simulation, by GUID; the batch query below reads the
                // same GUIDs.
                var guids = simulation.GetTreatmentUnitData().Select(tu => tu.TreatmentUnitGuid).ToList();
                CircumferenceCommand c = new CircumferenceCommand(simulation.ForestDatabase, guids);
                c.Do();

                // This check comes after c.Do, so the command also runs for an empty GUID list.
                // For example, if the second simulation has no treatment units, the rows of the
                // first stay in the table, the loaded simulation is cleared, and false is
                // returned.
                if (guids.Count == 0 || c.Cancelled)
                {
                    ClearLoadedSimulation();
                    return false;
                }

                using (DBBase db = DBFactory.GetDB(con)) 
                {
                    db.Open();
                    // Bounds each IN list at 100 values. For example, 250 GUIDs give three queries
                    // of 100, 100 and 50.
                    foreach (var guidsThisRun in guids.Split(100))
                    {
                        StringBuilder rowString = new StringBuilder();
                        // Builds a list such as ('GUID1','GUID2'). The values are Guids in upper case,
                        // the text form the forest database keeps them in on SQLite.
                        rowString.Append(@"(").Append(string.Join(@",", guidsThisRun.Select(g => @"'" + g.ToString().ToUpperInvariant() + @"'"))).Append(@")");

                        StringBuilder queryString = new StringBuilder();
                        queryString.AppendLine(@"SELECT TreatmentUnitGUID, Circumference")
                            .AppendLine(@"FROM TreatmentUnitCircumference")
                            .AppendLine(@"WHERE TreatmentUnitGUID IN")
                            .AppendLine(rowString.ToString());

                        // Rows are appended in read order and are not deduplicated. A GUID with no
                        // row in TreatmentUnitCircumference adds nothing, and a GUID present in
                        // two simulations is added twice.
                        using (var reader = db.BuildCommandTextNoParameter(queryString.ToString()).ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                DataRow dataRow = _dataTable.NewRow();
                                dataRow[0] = reader.GetGuid(0);
                                dataRow[1] = reader.GetFloat(1);
                                _dataTable.Rows.Add(dataRow);
                            }
                        }
                    }
                } // using
            }
            return true;
        }
        /// <summary>
        /// Hides the base factory. The set with SpecialName "TreatmentUnits" must be a DatabaseSet,
        /// or the cast throws. With a default index of "t", the description becomes "Treatment unit
        /// t circumference (m)", and "t" is the parameter's only set. The name matches SpecialName.
        /// </summary>
        public new static CircumferenceParameter CreateParameter(Model model)
        {
                CircumferenceParameter P = new CircumferenceParameter(model);
                // set description and index
                string defaultIndex = ((DatabaseSet)model.Sets.Find(@"SpecialName", @"TreatmentUnits")).DefaultIndex;
                P.Name = "tUnitCircumference";
                P.Description = String.Format("Treatment unit {0} circumference (m)", defaultIndex);
                // add
                P.Sets.Add(defaultIndex);
                return P;
        }
        [Browsable(false)]
        public new static string SpecialName { get { return @"tUnitCircumference"; } }
        #endregion
        #endregion
        #region Custom properties
        /// <summary>
        /// Stored in the inherited _includeInModel field through ChangeProperty under the property
        /// name "Include", and shown as editable in the property grid.
        /// </summary>
        [DescriptionAttribute("True if this parameter is included when the model is compiled and solved"), Category("4. More information")]
        [Browsable(true)]
        [ReadOnly(false)]
        [DefaultValue(true)]
        public bool Include
        {
            get
            {
                return this._includeInModel;
            }
            set
            {
                base.ChangeProperty<bool>(ref this._includeInModel, value, "Include");
            }
        }
        #endregion
        #region IEnumerable<object[]> Members

        /// <summary>
        /// Walks the parameter's _dataTable by row index and reads the field directly, not the
        /// cached DataTable property.
        /// </summary>
        private class circumferenceEnumerator : IEnumerator<object[]>
        {
            private CircumferenceParameter
                _circumferenceParameter;
            private int _position;


            public circumferenceEnumerator(CircumferenceParameter parameter)
            {
                this._circumferenceParameter = parameter;
                // Reset reloads from the database, so every GetEnumerator call rereads all
                // simulations whatever the cache holds. It neither checks populateData's result
                // nor records the loaded simulation.
                Reset();
            }

            private void dispose() { }

            #region IEnumerator<object[]> Members

            /// <summary>
            /// Each read builds a new array from the row at _position. Past the last row it returns
            /// null.
            /// </summary>
            public object[] Current
            {
                get
                {
                    if (this._position < this._circumferenceParameter._dataTable.Rows.Count)
                    {
                        DataRow row
                            = this._circumferenceParameter._dataTable.Rows[this._position];
                        return new object[]
                               {
                                   row[0],
                                   row[1] 
                               };
                    }
                    else
                        return null;
                }
            }

            #endregion
            #region IDisposable Members

            public void Dispose()
            {
                dispose();
            }

            #endregion
            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            /// <summary>
            /// The first call moves from -1 to 0. With 3 rows it returns true at positions 0, 1 and
            /// 2 and false at 3.
            /// </summary>
            public bool MoveNext()
            {
                this._position++;
                return (this._position < this._circumferenceParameter._dataTable.Rows.Count);
            }

            /// <summary>
            /// Rebuilds the table through populateData before rewinding, so a reset enumeration
            /// reflects the current database contents.
            /// </summary>
            public void Reset()
            {
                this._circumferenceParameter.populateData();
                this._position = -1;
            }

            #endregion
        }

        /// <summary>
        /// Requires a parent model with a simulation list, because constructing the enumerator
        /// loads data from those simulations right away.
        /// </summary>
        public override IEnumerator<object[]> GetEnumerator()
        {
            if (ParentModel == null || this.ParentModel.Simulations == null)
                throw new InvalidOperationException(
                    @"Model or simulation not defined for this parameter"
                    );
            return new circumferenceEnumerator(this);
        }

        /// <summary>
        /// Reads element 1, the circumference, from the array shape that Current yields. Element 0
        /// is the GUID.
        /// </summary>
        public override string GetValue(object[] row)
        {
            return formatValue(row[1]);
        }
        #endregion
    }
}
