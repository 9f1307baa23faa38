/*
 * Bundles three sets of adjustment factors, for basal area growth, height and mortality, and
 * treats them as one value. Each starts as a fresh default settings object. Cloning, equality and
 * serialization each work by passing the call through to the same operation on all three settings
 * objects in turn. The Editor attribute links the class to AdjustmentFactorsSettingsManagerEditor
 * as its UITypeEditor. The protected constructor restores the three objects from the keys that
 * GetObjectData wrote.
 */
using System;
using System.Runtime.Serialization;
using Teldevex.Heureka.DomainLayer.ProductionModel.Design;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Manages the growth, height and mortality adjustment factors
    /// </summary>
    [Serializable]
    [System.ComponentModel.Editor(typeof(AdjustmentFactorsSettingsManagerEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class AdjustmentFactorsSettingsManager : ICloneable, ISerializable, IEquatable<AdjustmentFactorsSettingsManager>
    {
        /// <summary>
        /// Basal area growth factor
        /// </summary>
        public AdjustmentFactorsSettings BasalAreaGrowthFactorsSettings { get; set; }

        /// <summary>
        /// Height adjustment factor
        /// </summary>
        public AdjustmentFactorsSettings HeightAdjustmentFactorsSettings { get; set; }

        /// <summary>
        /// Mortality factor
        /// </summary>
        public AdjustmentFactorsSettings MortalityFactorSettings { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AdjustmentFactorsSettingsManager()
        {
            // Each default object holds factor 1 for Pine, Spruce and Birch in each of 20 periods,
            // and is already flagged as default, so IsDefault needs no comparison.
            BasalAreaGrowthFactorsSettings = new AdjustmentFactorsSettings();
            HeightAdjustmentFactorsSettings = new AdjustmentFactorsSettings();
            MortalityFactorSettings = new AdjustmentFactorsSettings();
        }


        /// <summary>
        /// Clone this object
        /// </summary>
        /// <returns></returns>
        public AdjustmentFactorsSettingsManager Clone()
        {
            // The default constructor runs first and builds three default objects, which the
            // initializer then replaces with clones. AdjustmentFactorsSettings.Clone copies the
            // species list and each period's dictionary, so the copy shares no settings object or
            // collection with this one.
            return new AdjustmentFactorsSettingsManager()
            {
                BasalAreaGrowthFactorsSettings = this.BasalAreaGrowthFactorsSettings.Clone(),
                HeightAdjustmentFactorsSettings = this.HeightAdjustmentFactorsSettings.Clone(),
                MortalityFactorSettings = this.MortalityFactorSettings.Clone()
            };
        }

        /// <summary>
        /// Explicit interface member; it returns the typed deep clone as object.
        /// </summary>
        object ICloneable.Clone() { return this.Clone(); }

        /// <summary>
        /// Check if the object is equal to another object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The as cast gives null for a null argument or any other type, and the typed overload
            // turns that null into false.
            return Equals(obj as AdjustmentFactorsSettingsManager);
        }

        /// <summary>
        /// Check if this object is equal to another object
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(AdjustmentFactorsSettingsManager other)
        {
            // Only the argument is checked for null. All three properties on both objects must be
            // non-null, or the calls below throw.
            if (other == null)
            {
                return false; 
            }
            // Each AdjustmentFactorsSettings.Equals compares period count, species count, each
            // period's pairs sorted by key, and the user default value within double.Epsilon. The
            // && chain stops at the first mismatch.
            return BasalAreaGrowthFactorsSettings.Equals(other.BasalAreaGrowthFactorsSettings)
                && HeightAdjustmentFactorsSettings.Equals(other.HeightAdjustmentFactorsSettings)
                && MortalityFactorSettings.Equals(other.MortalityFactorSettings);
        }



        #region ISerializable Members

        /// <summary>
        /// Object data for serializasion
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The constructor reads Version but ignores its value.
            info.AddValue("Version", 1);
            // Each settings object goes in as a nested object, so the formatter calls its own
            // GetObjectData.
            info.AddValue("BasalAreaGrowthFactorsSettings", BasalAreaGrowthFactorsSettings);
            info.AddValue("HeightAdjustmentFactorsSettings", HeightAdjustmentFactorsSettings);
            info.AddValue("MortalityFactorSettings", MortalityFactorSettings);
        }

        /// <summary>
        /// Object data for serializasion
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected AdjustmentFactorsSettingsManager(SerializationInfo info, StreamingContext context)
        {
            // The key strings here must match the ones in GetObjectData exactly, or GetValue
            // throws on load.
            info.GetInt32("Version");
            // GetValue returns object, so each value is cast back to AdjustmentFactorsSettings.
            BasalAreaGrowthFactorsSettings = (AdjustmentFactorsSettings)info.GetValue("BasalAreaGrowthFactorsSettings", typeof(AdjustmentFactorsSettings));
            HeightAdjustmentFactorsSettings = (AdjustmentFactorsSettings)info.GetValue("HeightAdjustmentFactorsSettings", typeof(AdjustmentFactorsSettings));
            MortalityFactorSettings = (AdjustmentFactorsSettings)info.GetValue("MortalityFactorSettings", typeof(AdjustmentFactorsSettings));
        }

        #endregion
    }
}
