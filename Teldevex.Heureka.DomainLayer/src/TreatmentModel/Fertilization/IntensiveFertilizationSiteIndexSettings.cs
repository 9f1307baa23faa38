/*
 * Holds three integer maximum site-index limits for intensive fertilization, one each for
 * northern, middle and southern Sweden. Property setters go through the base class's
 * ChangeProperty with the property name. Serialization writes and reads the same three keys in
 * GetObjectData and the deserialization constructor. ToString, Equals and both Clone paths all
 * work on the same three values.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using System.Runtime.Serialization.Formatters.Soap;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization
{
    [TypeConverter(typeof(DefaultValueObjectConverter))]
    [Serializable]
    public class IntensiveFertilizationSiteIndexSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
    {

        #region Properties
        private int _siNorth;
        private int _siMiddle;
        private int _siSouth;
        #endregion
        #region Constructor

        public IntensiveFertilizationSiteIndexSettings (int siNorth, int siMiddle, int siSouth)
        {
            _siNorth = siNorth;
            _siMiddle = siMiddle;
            _siSouth = siSouth;
        }


        /// <summary>
        /// Deserialization constructor; its keys must match those written in GetObjectData, and a
        /// null info leaves all three limits at 0.
        /// </summary>
        public IntensiveFertilizationSiteIndexSettings(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                return;
            _siNorth = (int)info.GetValue("_siNorth", typeof(int));
            _siMiddle = (int)info.GetValue("_siMiddle", typeof(int));
            _siSouth = (int)info.GetValue("_siSouth", typeof(int));
        }
        #endregion  

        [Description("Max site index for allowing intensive fertilization in northern Sweden")]
        public int North
        {
            get { return _siNorth; }
            // Each setter passes its field by reference and its own property name to
            // ChangeProperty, so the name string must match the property.
            set { ChangeProperty(ref _siNorth, value, "North"); }
        }

        [Description("Max site index for allowing intensive fertilization in middle Sweden")]
        public int Middle
        {
            get { return _siMiddle; }
            set { ChangeProperty(ref _siMiddle, value, "Middle"); }
        }
        [Description("Max site index for allowing intensive fertilization in southern Sweden")]
        public int South
        {
            get { return _siSouth; }
            set { ChangeProperty(ref _siSouth, value, "South"); }
        }

        public override string ToString()
        {
            // Limits of 24, 26 and 28 give "24; 26; 28".
            return string.Format("{0}; {1}; {2}", _siNorth, _siMiddle, _siSouth);
        }

        public override bool Equals(object obj)
        {
            // Anything that is not this type, null included, is unequal.
            if (!(obj is IntensiveFertilizationSiteIndexSettings))
                return false;
            // Equal only when all three limits match.
            return (_siNorth.Equals(((IntensiveFertilizationSiteIndexSettings)obj).North)
                && _siMiddle.Equals(((IntensiveFertilizationSiteIndexSettings)obj).Middle)
                && _siSouth.Equals(((IntensiveFertilizationSiteIndexSettings)obj).South));

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public IntensiveFertilizationSiteIndexSettings Clone()
        {
            // MemberwiseClone copies every field, including the base class's; ClearEventHandlers
            // is then called on the copy only.
            IntensiveFertilizationSiteIndexSettings clone = (IntensiveFertilizationSiteIndexSettings)this.MemberwiseClone();
            clone.ClearEventHandlers();
            return clone;
        }

        #region ICloneable_Members

        object ICloneable.Clone()
        {
            // The interface method delegates to the typed Clone so both paths return the same kind
            // of copy.
            return this.Clone();
        }
        #endregion

        #region ISerializable_Members

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A null info writes nothing; the key names are the ones the deserialization
            // constructor reads.
            if (info != null)
            {
                info.AddValue("_siNorth", _siNorth, typeof(int));
                info.AddValue("_siMiddle", _siMiddle, typeof(int));
                info.AddValue("_siSouth", _siSouth, typeof(int));
            }
        }
        #endregion
    }
}
