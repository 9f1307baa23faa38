/*
 * Represents one solution entry of an optimization: the share of a treatment unit assigned to one
 * of its alternatives, optionally linked back to the Optimization that produced it. Custom
 * serialization writes the three values under fixed keys and writes the parent only when one is
 * set. The serialization constructor reads the parent back only if its key is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    [Serializable]
    public class OptimizationRow : ISerializable, ICloneable, IOptimizationResult{
        private Optimization _parent;
        private Guid _treatmentUnitGUID;
        private int _alternativeNo;
        private double _proportion;
        
        /// <summary>
        /// Leaves the GUID empty, the alternative number and proportion at zero, and no parent.
        /// </summary>
        public OptimizationRow(){
         
        }

        /// <param name="parent">the Optimization obj</param>
        /// <param name="proportion">Varde 0-1</param>
        public OptimizationRow(Optimization parent, Guid treatmentUnitGUID, int alternativeNo, double proportion){
            _parent = parent;
            _treatmentUnitGUID = treatmentUnitGUID;
            _alternativeNo = alternativeNo;
            _proportion = proportion;
        }

        public double Proportion{
            get { return _proportion; }
        }

        public Guid TreatmentUnitGUID{
            get { return _treatmentUnitGUID; }
        }

        public int AlternativeNo{
            get { return _alternativeNo; }
        }

        #region ISerializable Members

        /// <summary>
        /// Must be implemented for serialization
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AltNo", _alternativeNo);
            info.AddValue("Percentage", _proportion);
            info.AddValue("TreatmentUnitGUID", _treatmentUnitGUID);
            if (_parent != null)
            {
                info.AddValue("ParentOpt", _parent);
            }   

        }

        /// <summary>
        /// Creates an optimization row from a previously serialized one
        /// </summary>
        private OptimizationRow(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumer = info.GetEnumerator();
            // The keys are collected first because GetValue throws for a missing key, so this list
            // is what makes ParentOpt optional.
            List<string> items = new List<string>();
            while (enumer.MoveNext())
            {
                items.Add(enumer.Name);
            }
            if (items.Contains("ParentOpt"))
            {
                _parent = (Optimization)info.GetValue("ParentOpt", typeof(Optimization));
            }            
            _alternativeNo = info.GetInt32("AltNo");
            // The proportion is stored under the Percentage key, so serialized data must use that
            // name even though the value is a share from 0 to 1.
            _proportion = info.GetDouble("Percentage");
            _treatmentUnitGUID = (Guid)info.GetValue("TreatmentUnitGUID",typeof(Guid));
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clone by copying the field values
        /// </summary>
        public object Clone()
        {
            // A shallow copy: the clone points to the same parent Optimization.
            return new OptimizationRow(_parent, _treatmentUnitGUID, _alternativeNo, _proportion);
        }

        #endregion
    }
    
}
