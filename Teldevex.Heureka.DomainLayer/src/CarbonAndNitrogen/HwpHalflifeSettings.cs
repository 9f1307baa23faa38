/*
 * Holds half-lives, in years, for sawn wood, wood-based panels and wood pulp products, and each
 * setter rejects negative values before passing the value to ChangeProperty. Unlike the flow
 * proportions, there is no upper bound and no rule linking the three values. Clone, Equals and
 * ToString read the backing fields, and the ISerializable pair writes and reads them under their
 * field names.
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
    public class HwpHalflifeSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        #region Fields

        private double _halflifeSawnWood;        
        private double _halflifeWoodBasedPanels;        
        private double _halflifeWoodPulp;        

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Stores the values without the non-negative check that the setters apply, so a negative
        /// half-life can enter only through this constructor or deserialization.
        /// </summary>
        public HwpHalflifeSettings(double halflifeSawnWood, double halflifeWoodBasedPanels, double halflifeWoodPulp)
        {
            this._halflifeSawnWood = halflifeSawnWood;
            this._halflifeWoodBasedPanels = halflifeWoodBasedPanels;
            this._halflifeWoodPulp = halflifeWoodPulp;
        }

        #endregion Constructors

        #region Properties

        [DefaultValue(35.0)]
        [Description("Half-life for Sawn Wood Products, years")]
        [DisplayName("Sawn Wood")]
        public double HalflifeSawnWood
        {
            get { return _halflifeSawnWood; }
            set
            {
                // Only negative values throw: 0 is accepted, as is any large value such as 500.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(
                        Teldevex.Heureka.DomainLayer.Properties.Resources.Msg_val_must_be_larger_than_zero);
                }

                ChangeProperty(ref _halflifeSawnWood, value, "HalflifeSawnWood");
            }
        }

        [DefaultValue(25.0)]
        [Description("Half-life for Wood-based Panels Products, years")]
        [DisplayName("Wood Based Panels")]
        public double HalflifeWoodBasedPanels
        {
            get { return _halflifeWoodBasedPanels; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(
                        Teldevex.Heureka.DomainLayer.Properties.Resources.Msg_val_must_be_larger_than_zero);
                }
                ChangeProperty(ref _halflifeWoodBasedPanels, value, "HalflifeWoodBasedPanels");
            }
        }

        [DefaultValue(2.0)]
        [Description("Half-life for Wood-pulp Products , years")]
        [DisplayName("Wood Pulp")]
        public double HalflifeWoodPulp
        {
            get { return _halflifeWoodPulp; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(
                        Teldevex.Heureka.DomainLayer.Properties.Resources.Msg_val_must_be_larger_than_zero);
                }
                ChangeProperty(ref _halflifeWoodPulp, value, "HalflifeWoodPulp");
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Produces the three half-lives separated by semicolons, formatted with the current
        /// culture, e.g. "35;25;2" for the default values.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0};{1};{2}",
                this._halflifeSawnWood,
                this._halflifeWoodBasedPanels,
                this._halflifeWoodPulp);
        }

        public HwpHalflifeSettings Clone()
        {
            // The copy carries the same three doubles and is independent of this instance;
            // ClearEventHandlers runs on the copy only.
            HwpHalflifeSettings h = (HwpHalflifeSettings)MemberwiseClone();
            h.ClearEventHandlers();
            return h;
        }

        public override bool Equals(object obj)
        {
            HwpHalflifeSettings settingsObj = obj as HwpHalflifeSettings;

            if (settingsObj == null)
            {
                return false;
            }

            // Uses exact double comparison. The middle term reads the other object's property,
            // which returns the same backing field that the other two terms read directly.
            return
                this._halflifeSawnWood.Equals(settingsObj._halflifeSawnWood) &&
                this._halflifeWoodBasedPanels.Equals(settingsObj.HalflifeWoodBasedPanels) &&
                this._halflifeWoodPulp.Equals(settingsObj._halflifeWoodPulp);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Methods

        #region ICloneable Members

        /// <summary>
        /// Returns the typed Clone result as object, so callers going through ICloneable get the
        /// same copy behavior.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Reads back the keys written by GetObjectData, and GetValue throws if a key is missing. A
        /// null info leaves all three half-lives at 0.
        /// </summary>
        public HwpHalflifeSettings(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                return;
            }
            this._halflifeSawnWood = (double)info.GetValue("_halflifeSawnWood", typeof(double));
            this._halflifeWoodBasedPanels = (double)info.GetValue("_halflifeWoodBasedPanels", typeof(double));
            this._halflifeWoodPulp = (double)info.GetValue("_halflifeWoodPulp", typeof(double));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                return;
            }

            // These key strings must stay in step with the deserialization constructor; the values
            // are stored as doubles to match the casts there.
            info.AddValue("_halflifeSawnWood", this._halflifeSawnWood, typeof(double));
            info.AddValue("_halflifeWoodBasedPanels", this._halflifeWoodBasedPanels, typeof(double));
            info.AddValue("_halflifeWoodPulp", this._halflifeWoodPulp, typeof(double));

        }
        #endregion
    }
}
