/*
 * Provides a data-source parameter chosen by an area type, whose rows come from a DataTable cached
 * in _table. DataTable, Columns and GetEnumerator all call loadTable first. loadTable returns
 * without data when the model has no simulations. Otherwise, unless a table for the loaded
 * simulation is already cached, it raises HeurekaOptimizationModelError. Changing AreaType clears
 * the cache and revalidates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    [Serializable]
    public class HeurekaTreatmentUnitParameter : DataSourceParameter
    {
        private AreaType _areaType;

        public HeurekaTreatmentUnitParameter(Model model)
            : base(model)
        {
            // New parameters start with the treated area type, which matches the DefaultValue
            // shown in the property grid.
            _areaType = AreaType.Treated;

        }

        #region Heureka Controlled Properties

        [Description("Area type for the parameter")]
        [Category("2. Data binding")]
        [DefaultValue(AreaType.Treated)]
        public AreaType AreaType
        {
            get
            {
                return _areaType;
            }
            set
            {
                if (_areaType != value)
                {
                    AreaType at = _areaType;
                    _areaType = value;
                    // The cached table belongs to the previous area type, so clearing it forces
                    // loadTable to run again.
                    _table = null;
                    NotifyPropertyChanged(at, value, "AreaType");
                    validate();
                }
            }
        }
        #endregion

        /// <summary>
        /// Hides the Sets property from the property grid for this parameter type.
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            return new string[] { "Sets" };
        }


        #region Serialization Code
        private HeurekaTreatmentUnitParameter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
            { }

        /// <summary>
        /// The area type is stored as an int after the base data and read back in the same order.
        /// </summary>
        protected override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            sw.Write((int)_areaType);
        }
        protected override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            _areaType = (AreaType)sr.ReadInt32();
        }
        #endregion

        /// <summary>
        /// A cache filled by loadTable; when it is null, Columns returns null and GetEnumerator
        /// yields no rows.
        /// </summary>
        DataTable _table;

        [Browsable(false)]
        public DataTable DataTable
        {
            get { loadTable(); return _table; }
        }

        public override DataColumnCollection Columns
        {
            get { loadTable(); if (_table == null) { return null; } return _table.Columns; }
        }

        /// <summary>
        /// Each row is returned as its ItemArray, in column order.
        /// </summary>
        public override IEnumerator<object[]> GetEnumerator()
        {
            loadTable();
            if (_table == null)
            { yield break; }
            foreach (DataRow dr in _table.Rows)
            { yield return dr.ItemArray; }
        }


        /// <summary>
        /// The value is the third column of a row, so rows need at least three items.
        /// </summary>
        public override string GetValue(object[] row)
        {
            return formatValue(row[2]);
        }

        /// <summary>
        /// These fields track which project and simulation the cached table was loaded for.
        /// </summary>
        Guid? _projectGuid = null;
        Guid? _simulationGuid = null;
        int _simulationNo = 0;

        private void loadTable()
        {
            // A cached table is reused only while isSimulationAlreadyLoaded reports that the same
            // simulation is still loaded.
            if (isSimulationAlreadyLoaded() && _table != null)
                return;
            if(ParentModel.Simulations == null)
            {
                return;
            }
            _table = new DataTable();
            // The other version's result database kept a treatment unit table by area type (standing,
            // treated, growing area); this version's (TreatmentUnitResultEntity) keeps only the unit's
            // area and area factors, so the parameter has no data to read.
            throw new HeurekaOptimizationModelError("The result database keeps no treatment unit areas by area type (" + _areaType + ")");
            updateLoadedSimulation();
        }



        internal override void validate()
        {
            // Compares the enum numerically, so any value outside the range from Standing to
            // Growing, such as one cast from a stored int, is reported as invalid.
            if (_areaType < AreaType.Standing || _areaType > AreaType.Growing)
                OnValidChanged(false, "Invalid Area Type");
          
        }
    }
}
