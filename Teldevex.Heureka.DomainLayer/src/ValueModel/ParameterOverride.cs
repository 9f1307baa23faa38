/*
 * Holds one set of override values, an on/off flag plus four doubles, that can be edited with undo
 * support, copied, binary-serialized and compared by value. Every write, whether from a
 * constructor, the deserialization constructor or a caller, goes through the property setters and
 * so through the base class's ChangeProperty with the property's name. Serialization writes the
 * same keys that the protected constructor reads back, so the two lists must change together.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    [Serializable, TypeConverter(typeof(DefaultValueObjectConverter))]
    public class ParameterOverride : UndoablePropertyChangedBase, ICloneable, ISerializable
    {
        private bool _enableOverride;
        /// <summary>
        /// DefaultValue only tells designers and serializers which value counts as unchanged and
        /// assigns nothing, so each attribute value here must match what the parameterless
        /// constructor passes, for example 15.6 for Striproad.
        /// </summary>
        [Description("Enable to override the parameter array with these values")]
        [DefaultValue(false)]
        public bool EnableOverride
        {
            get { return _enableOverride; }
            set { ChangeProperty(ref _enableOverride, value, "EnableOverride"); }
        }

        private double _stripRoad;
        [Description("Striproad")]
        [DefaultValue(15.6)]
        public double Striproad
        {
            get { return _stripRoad; }
            set { ChangeProperty(ref _stripRoad, value, "Striproad"); }
        }

        private double _striproadMidFieldMachine;
        [Description("StriproadMidFieldMachine")]
        [DefaultValue(15.4)]
        public double StriproadMidFieldMachine
        {
            get { return _striproadMidFieldMachine; }
            set { ChangeProperty(ref _striproadMidFieldMachine, value, "StriproadMidFieldMachine"); }
        }

        private double _striproadMidFieldChainsaw;
        [Description("StriproadMidFieldChainsaw")]
        [DefaultValue(20.2)]
        public double StriproadMidFieldChainsaw
        {
            get { return _striproadMidFieldChainsaw; }
            set { ChangeProperty(ref _striproadMidFieldChainsaw, value, "StriproadMidFieldChainsaw"); }
        }

        private double _finalFelling;
        [Description("FinalFelling")]
        [DefaultValue(25.9)]
        public double FinalFelling
        {
            get { return _finalFelling; }
            set { ChangeProperty(ref _finalFelling, value, "FinalFelling"); }
        }

        /// <summary>
        /// Supplies the actual starting values: override off, then 15.6, 15.4, 20.2 and 25.9 in
        /// property order, matching the DefaultValue attributes.
        /// </summary>
        public ParameterOverride() : this(false, 15.6, 15.4, 20.2, 25.9)
        {
        }

        public ParameterOverride(bool enable, double striproad, double midfieldMachine, double midfieldChainsaw, double finalFelling)
        {
            this.EnableOverride = enable;
            this.Striproad = striproad;
            this.StriproadMidFieldMachine = midfieldMachine;
            this.StriproadMidFieldChainsaw = midfieldChainsaw;
            this.FinalFelling = finalFelling;
        }

        /// <summary>
        /// Called by the runtime serializer; a missing key makes GetBoolean or GetDouble throw, so
        /// data lacking any of the five names cannot be loaded.
        /// </summary>
        protected ParameterOverride(SerializationInfo info, StreamingContext context)
        {
            EnableOverride = info.GetBoolean("EnableOverride");
            Striproad = info.GetDouble("Striproad");
            StriproadMidFieldMachine = info.GetDouble("StriproadMidFieldMachine");
            StriproadMidFieldChainsaw = info.GetDouble("StriproadMidFieldChainsaw");
            FinalFelling = info.GetDouble("FinalFelling");
        }

        public ParameterOverride Clone()
        {
            // MemberwiseClone copies the five value-type fields directly and bypasses
            // ChangeProperty, so the copy starts with the same values without going through the
            // setters.
            return (ParameterOverride)this.MemberwiseClone();
        }

        object ICloneable.Clone() { return Clone(); }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", 1);

            info.AddValue("EnableOverride", EnableOverride);
            info.AddValue("Striproad", Striproad);
            info.AddValue("StriproadMidFieldMachine", StriproadMidFieldMachine);
            info.AddValue("StriproadMidFieldChainsaw", StriproadMidFieldChainsaw);
            info.AddValue("FinalFelling", FinalFelling);
        }

        public override string ToString()
        {
            // The doubles format with the current culture, so a default instance reads "False;
            // 15.6; 15.4; 20.2; 25.9" where the decimal separator is a point, but shows decimal
            // commas in other cultures.
            return String.Join("; ", EnableOverride.ToString(), Striproad.ToString(), StriproadMidFieldMachine.ToString(), StriproadMidFieldChainsaw.ToString(), FinalFelling.ToString());
        }

        public override bool Equals(object obj)
        {
            // The is test also rejects null, so Equals(null) returns false; using double.Equals
            // rather than == makes two NaN values compare equal.
            if (!(obj is ParameterOverride)) return false;
            ParameterOverride other = (ParameterOverride)obj;

            return EnableOverride == other.EnableOverride &&
                Striproad.Equals(other.Striproad) &&
                StriproadMidFieldMachine.Equals(other.StriproadMidFieldMachine) &&
                StriproadMidFieldChainsaw.Equals(other.StriproadMidFieldChainsaw) &&
                FinalFelling.Equals(other.FinalFelling);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
