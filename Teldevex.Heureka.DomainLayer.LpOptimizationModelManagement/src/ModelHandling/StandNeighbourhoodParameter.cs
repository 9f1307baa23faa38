/*
 * Supplies an optimization model with, for each treatment unit, the area of other units lying
 * within its neighbourhood. The values are read from the standNeighbourhood table into a DataTable
 * of unit GUID, in-radius unit GUID and area. populateData gathers the units of all simulations
 * but looks them up only in the first simulation's forest database. The DataTable getter reuses
 * the table while the base class reports the simulation as loaded, and each enumerator reloads it
 * from Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// The two indices are the treatment-unit set's default index and its second alternative index,
    /// giving ordered pairs of units.
    /// </summary>
    [Serializable]
    public class StandNeighbourhoodParameter : DataSourceParameter, IExcludableItem
    {
        /// <summary>
        /// initParameter replaces this with a new instance, so earlier references keep their old
        /// rows.
        /// </summary>
        private DataTable _dataTable;
        public StandNeighbourhoodParameter(Model model): base(model)
        {
            initParameter();
        }
        private StandNeighbourhoodParameter(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            initParameter();
        }

        private void initParameter()
        {
            _dataTable = new DataTable();
            _dataTable.Columns.Add("TreatmentUnitGUID", typeof(Guid));
            _dataTable.Columns.Add("TreatmentUnitInRadiusGUID", typeof(Guid));
            _dataTable.Columns.Add("Area", typeof(float));
            _includeFirstColumnWhenParsing = true;
        }

        /// <summary>
        /// Hidden from the property grid; the index list itself is stored in the base class.
        /// </summary>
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

        public override DataColumnCollection Columns
        {
            get { return _dataTable.Columns; }
        }

        [Category("4. More information"),
        Description("True if a default value is defined for the parameter"),
        ReadOnly(true), DefaultValue(true)]
        public override bool IncludeDefaultValue
        {
            get { return base.IncludeDefaultValue; }
            set { base.IncludeDefaultValue = value; }
        }
        [Category("4. More information"),
        Description("The default value for the data"),
        ReadOnly(true), DefaultValue(0D)]
        public override double? DefaultValue
        {
            get { return base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        /// <summary>
        /// Counts rows of the last built table without loading, so it gives 0 before the first
        /// load.
        /// </summary>
        public override int GetRowCount()
        {
            return _dataTable.Rows.Count;
        }

        [Browsable(false)]
        public DataTable DataTable
        {
            // Returns the cached table while the simulation counts as loaded; otherwise it reloads
            // and records the load through updateLoadedSimulation.
            get
            {
                if (isSimulationAlreadyLoaded() && _dataTable != null)
                    return _dataTable;
                populateData();

                updateLoadedSimulation();

                return _dataTable;
            }
        }

        private void populateData()
        {
            // One connection to the first simulation's database serves every batch; the units of
            // the other simulations are also looked up there.
            using (DBBase db = DBFactory.GetDB(ParentModel.Simulations[0].ForestDatabase))
            {
                db.Open();
                // A list keeps repeats, so a unit present in several simulations is gathered once
                // per simulation.
                List<Guid> treatmentUnitData = new List<Guid>();
                foreach (Simulation simulation in ParentModel.Simulations)
                {
                    treatmentUnitData.AddRange(simulation.GetTreatmentUnitData().Select(tu => tu.TreatmentUnitGuid));
                }

                // With no units it returns before initParameter, so the existing table and its
                // rows are kept.
                if (treatmentUnitData.Count == 0)
                    return;

                initParameter();
                // Units are queried in groups of up to 100 per IN list; each GUID is quoted with
                // embedded quotes doubled, in upper case as the forest database keeps them on SQLite.
                foreach (var guidList in treatmentUnitData.Split(100))
                {
                    StringBuilder sqlIn = new StringBuilder();
                    sqlIn.Append("(")
                        .Append(
                            string.Join(",", guidList.Select(g => "'" + Convert.ToString(g).ToUpperInvariant().Replace("'", "''") + "'")))
                        .Append(")");
                    StringBuilder sqlTxt = new StringBuilder();
                    sqlTxt.AppendLine("SELECT TreatmentUnitGUID, TreatmentUnitInRadiusGUID, Area")
                        .AppendLine("FROM standNeighbourhood")
                        .AppendLine("WHERE TreatmentUnitGUID IN")
                        .AppendLine(sqlIn.ToString());
                    using (IDataReader r = db.BuildCommandTextNoParameter(sqlTxt.ToString()).ExecuteReader())
                    {
                        while (r.Read())
                        {
                            DataRow row = _dataTable.NewRow();
                            row[0] = r.GetGuid(0);
                            row[1] = r.GetGuid(1);
                            // The provider's type name for Area picks the getter: a name
                            // containing float is read as double, one containing int as Int32, and
                            // anything else as Single.
                            if (r.GetDataTypeName(2).Contains("float"))
                                row[2] = r.GetDouble(2);
                            else if (r.GetDataTypeName(2).Contains("int"))
                                row[2] = r.GetInt32(2);
                            else
                                row[2] = r.GetFloat(2);
                            _dataTable.Rows.Add(row);
                        }
                    }

                }
            }
        }
    

        /// <summary>
        /// Index order follows the description text: the unit first, then the in-radius unit.
        /// AlternativeIndices[1] requires the treatment-unit set to have at least two alternative
        /// indices.
        /// </summary>
        public static StandNeighbourhoodParameter CreateParameter(Model model)
        {
            StandNeighbourhoodParameter parameter = new StandNeighbourhoodParameter(model);

            string treatmentUnitSet = (model.Sets.Find("SpecialName", "TreatmentUnits") as DatabaseSet).DefaultIndex;
            string treatmentUnitSetNeighbour =
                (model.Sets.Find("SpecialName", "TreatmentUnits") as DatabaseSet).AlternativeIndices[1];
            parameter.Name = "standNeighbourhood";
            parameter.Description = string.Format(
                "Area of treatment unit {0} that are within the neighborhood of treatment unit {1}",
                treatmentUnitSetNeighbour, treatmentUnitSet);
            parameter.Sets.Add(treatmentUnitSet);
            parameter.Sets.Add(treatmentUnitSetNeighbour);

            return parameter;

        }
 

        [Browsable(false)]
        public static string SpecialName
        {
            get
            {
                // Same text as the Name that CreateParameter assigns.
                return "standNeighbourhood";
            }
        }

        [Category("4. More information"),
        Browsable(true),
        ReadOnly(false),
        DefaultValue(true),
        Description("True if this parameter is included when the model is compiled and solved")]
        public bool Include
        {
            get
            {
                return _includeInModel;
            }
            set
            {
                ChangeProperty(ref _includeInModel, value, "Include");
            }
        }

        /// <summary>
        /// Checks the model first. Constructing the enumerator reloads the data from the database.
        /// </summary>
        public override IEnumerator<object[]> GetEnumerator()
        {
            if (ParentModel == null || ParentModel.Simulations == null)
                throw new InvalidOperationException("Model or simulation not defined for this parameter");
            return new standNeighbourhoodEnumerator(this);
        }


        /// <summary>
        /// Takes the Area value at index 2 of an enumerated row.
        /// </summary>
        public override string GetValue(object[] row)
        {
            return formatValue(row[2]);
        }

        /// <summary>
        /// Reads the parent's field on each access, so it walks whichever table populateData built
        /// last.
        /// </summary>
        private class standNeighbourhoodEnumerator : IEnumerator<object[]>
        {
            private StandNeighbourhoodParameter _standNeighbourhoodParameter;

            private int _position = -1;
            public standNeighbourhoodEnumerator(
                StandNeighbourhoodParameter parameter)
            {
                _standNeighbourhoodParameter = parameter;
                Reset();
            }

            private void dispose()
            {
             
            }

            public object[] Current
            {
                get
                {
                    // Past the last row it returns null instead of throwing.
                    if (_position < _standNeighbourhoodParameter._dataTable.Rows.Count)
                    {
                        DataRow row = _standNeighbourhoodParameter._dataTable.Rows[_position];
                        return
                            new object[]
                        {
                          row[0],row[1],row[2]
                        };
                    }
                    else
                        return null;
                }
            }

            public void Dispose()
            {
                dispose();
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// For an empty table the first call already returns false.
            /// </summary>
            public bool MoveNext()
            {
                _position++;
                return _position < _standNeighbourhoodParameter._dataTable.Rows.Count;
            }

            /// <summary>
            /// Reloads before rewinding, so Reset also refreshes the parent's table.
            /// </summary>
            public void Reset()
            {
                _standNeighbourhoodParameter.populateData();
                _position = -1;
            }

        }
    }
}
