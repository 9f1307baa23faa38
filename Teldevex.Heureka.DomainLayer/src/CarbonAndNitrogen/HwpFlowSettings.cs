/*
 * Holds three proportions that split harvested wood among sawn wood, wood-based panels and wood
 * pulp. Each setter keeps its value within 0 to 1, and the panels and pulp values may not sum to
 * more than 1. Valid values are then passed to ChangeProperty, while Clone, Equals and ToString
 * read the three backing fields directly. The type is serialized through ISerializable:
 * GetObjectData writes the three fields under their field names, and the matching constructor
 * reads them back under the same keys.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(BaseLayer.ComponentModel.DefaultValueObjectConverter))]
    public class HwpFlowSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        #region Fields

        /// <summary>
        /// Each field holds a fraction; the descriptions give panels and pulp as shares of what
        /// sawn wood does not take, so sawn wood is validated on its own.
        /// </summary>
        private double _flowSawnWood;        
        private double _flowWoodBasedPanels;        
        private double _flowWoodPulp;        

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Values are stored as given, because the range and sum checks live only in the setters,
        /// so callers must pass fractions that already satisfy them.
        /// </summary>
        public HwpFlowSettings(double flowSawnWood, double flowWoodBasedPanels, double flowWoodPulp)
        {
            this._flowSawnWood = flowSawnWood;
            this._flowWoodBasedPanels = flowWoodBasedPanels;
            this._flowWoodPulp = flowWoodPulp;
        }

        #endregion Constructors

        #region Properties

        [DefaultValue(0.49)]
        [Description("Proportion of timber that goes into Sawn-wood Products")]
        [DisplayName("Sawn Wood")]
        public double FlowSawnWood
        {
            get { return _flowSawnWood; }
            set
            {
                // Both ends are inclusive: 0 and 1 pass, while -0.01 or 1.0001 throw before the
                // field is touched.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException(
                        Teldevex.Heureka.DomainLayer.Properties.Resources.Msg_val_must_be_between_zero_and_one);
                }

                ChangeProperty(ref _flowSawnWood, value, "FlowSawnWood");
            }
        }

        [DefaultValue(0.017)]
        [Description("Proportion of pulpwood and timber (that was not used in Sawn-wood products) that goes into Wood-based Panel Products")]
        [DisplayName("Wood Based Panels")]
        public double FlowWoodBasedPanels
        {
            get { return _flowWoodBasedPanels; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException(
                        Teldevex.Heureka.DomainLayer.Properties.Resources.Msg_val_must_be_between_zero_and_one);
                }

                // Panels and pulp share one remainder, so their sum may not exceed 1. With pulp at
                // 0.44, panels of 0.56 pass (sum 1.0) and 0.57 throws; sawn wood is not part of
                // this sum.
                if (value + this._flowWoodPulp> 1)
                {
                    throw new ArgumentOutOfRangeException(
                        Teldevex.Heureka.DomainLayer.Properties.Resources.Msg_sum_of_inflow_must_not_be_greater_than_one);
                }
                ChangeProperty(ref _flowWoodBasedPanels, value, "FlowWoodBasedPanels");
            }
        }

        [DefaultValue(0.44)]
        [Description("Proportion of pulpwood and timber (that was not used in Sawn-wood products) that goes into Wood-pulp Products")]
        [DisplayName("Wood Pulp")]
        public double FlowWoodPulp
        {
            get { return _flowWoodPulp; }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException(
                        Teldevex.Heureka.DomainLayer.Properties.Resources.Msg_val_must_be_between_zero_and_one);
                }

                // This mirrors the panels check: with panels at 0.017, pulp up to 0.983 is
                // accepted and 0.99 (sum 1.007) throws.
                if (value + this._flowWoodBasedPanels > 1)
                {
                    throw new ArgumentOutOfRangeException(
                        Teldevex.Heureka.DomainLayer.Properties.Resources.Msg_sum_of_inflow_must_not_be_greater_than_one);
                }
                ChangeProperty(ref _flowWoodPulp, value, "FlowWoodPulp");
            }
        }

        #endregion Properties

        #region Methods

        public HwpFlowSettings Clone()
        {
            // MemberwiseClone copies the three doubles by value, so changing the clone's flows
            // leaves this instance as it was; ClearEventHandlers then runs on the copy only.
            HwpFlowSettings h = (HwpFlowSettings)MemberwiseClone();
            h.ClearEventHandlers();
            return h;
        }

        /// <summary>
        /// Compares fields with double.Equals, which is exact: 0.1+0.2 and 0.3 count as different,
        /// while two NaN values count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            HwpFlowSettings settingsObj = obj as HwpFlowSettings;

            if (settingsObj == null)
            {
                return false;
            }

            return
                 this._flowSawnWood.Equals(settingsObj._flowSawnWood) &&
                this._flowWoodBasedPanels.Equals(settingsObj._flowWoodBasedPanels) &&
                this._flowWoodPulp.Equals(settingsObj._flowWoodPulp);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }        

        public override string ToString()
        {
            // Fields appear in the order sawn wood, panels, pulp and are formatted with the
            // current culture, e.g. "0.49;0.017;0.44", or "0,49;0,017;0,44" where the decimal
            // separator is a comma.
            return string.Format("{0};{1};{2}",
                this._flowSawnWood,
                this._flowWoodBasedPanels,
                this._flowWoodPulp);
        }

        #endregion Methods

       

        /// <summary>
        /// The explicit ICloneable implementation returns the typed Clone result as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Called when the object is deserialized. The keys must match those written by
        /// GetObjectData, and a missing key makes GetValue throw. With a null info the fields keep
        /// their default of 0.
        /// </summary>
        public HwpFlowSettings(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                return;
            }
            this._flowSawnWood = (double)info.GetValue("_flowSawnWood", typeof(double));
            this._flowWoodBasedPanels = (double)info.GetValue("_flowWoodBasedPanels", typeof(double));
            this._flowWoodPulp = (double)info.GetValue("_flowWoodPulp", typeof(double));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                return;
            }

            // The keys are fixed strings, so renaming a field does not change them; changing a key
            // here must be matched in the deserialization constructor, or previously stored data
            // no longer loads.
            info.AddValue("_flowSawnWood", this._flowSawnWood, typeof(double));
            info.AddValue("_flowWoodBasedPanels", this._flowWoodBasedPanels, typeof(double));
            info.AddValue("_flowWoodPulp", this._flowWoodPulp, typeof(double));

        }
    }
}
