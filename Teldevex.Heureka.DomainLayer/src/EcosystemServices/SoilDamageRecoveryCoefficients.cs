/*
 * Holds four recovery coefficients that shrink soil damage over time after stump extraction, soil
 * preparation, final felling and other cuttings. The setters reject values of zero or more and
 * pass each accepted change through the base class's ChangeProperty. Instances can be cloned,
 * compared value by value, printed as a semicolon-separated list and serialised under fixed key
 * names.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices
{
    /// <summary>
    /// All structs concerning property Recreation
    /// </summary>

    #region slodring

    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Teldevex.Heureka.BaseLayer.ComponentModel.DefaultValueObjectConverter))]
    public class SoilDamageRecoveryCoefficients : Teldevex.Heureka.BaseLayer.CommandHandling.UndoablePropertyChangedBase, ICloneable, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// _finalFinalNoSoilPrep backs the FinalFelling property and is serialised under the key
        /// _ffNoSoilPrep.
        /// </summary>
        private double _stumpExtraction;
        private double _finalFellingWithSoilPreperation;
        private double _finalFinalNoSoilPrep;
        private double _thinning;

        /// <summary>
        /// Stores the values exactly as given; the below-zero check is made only by the property
        /// setters.
        /// </summary>
        public SoilDamageRecoveryCoefficients(double stumpExtraction, double finalFellingWithSoilPreperation, double finalFinalNoSoilPrep, double thinning)
        {
            _stumpExtraction = stumpExtraction;
            _finalFellingWithSoilPreperation = finalFellingWithSoilPreperation;
            _finalFinalNoSoilPrep = finalFinalNoSoilPrep;
            _thinning = thinning;
        }

        /// <summary>
        /// DefaultValue only tells designers and serializers what the default is; the stored value
        /// comes from the constructor or a setter. Example: -0.10 over 5 years gives a factor of
        /// exp(-0.5) ≈ 0.61.
        /// </summary>
        [System.ComponentModel.DefaultValue(-0.10)]
        [System.ComponentModel.DisplayName("Stump Extraction")]
        [System.ComponentModel.Description("Recovery coefficent (< 0) for stump extraction")]
        public double StumpExtraction
        {
            get
            {
                return _stumpExtraction;
            }
            set
            {
                // A value of zero or more throws before ChangeProperty is called, so a rejected
                // value leaves the old one in place.
                if (value >= 0)
                    throw new ArgumentOutOfRangeException(Properties.Resources.Msg_val_must_be_less_than_zero);
                base.ChangeProperty(ref _stumpExtraction, value, "StumpExtraction");
            }
        }

        [System.ComponentModel.DefaultValue(-0.20)]
        [System.ComponentModel.DisplayName("Soil Preparation")]
        [System.ComponentModel.Description("Recovery coefficent (<0) for soil preparation")]
        public double FinalFellingWithSoilPreperation
        {
            get
            {
                return _finalFellingWithSoilPreperation;
            }
            set
            {
                if (value >= 0)
                    throw new ArgumentOutOfRangeException(Properties.Resources.Msg_val_must_be_less_than_zero);
                base.ChangeProperty(ref _finalFellingWithSoilPreperation, value, "FinalFellingWithSoilPreperation");
            }
        }

        [System.ComponentModel.DefaultValue(-0.23)]
        [System.ComponentModel.DisplayName("Final Felling")]
        [System.ComponentModel.Description("Recovery coefficent (< 0)for final felling")]
        public double FinalFelling
        {
            get
            {
                return _finalFinalNoSoilPrep;
            }
            set
            {
                if (value >= 0)
                    throw new ArgumentOutOfRangeException(Properties.Resources.Msg_val_must_be_less_than_zero);
                base.ChangeProperty(ref _finalFinalNoSoilPrep, value, "FinalFelling");
            }
        }
        
        [System.ComponentModel.DefaultValue(-0.30)]
        [System.ComponentModel.DisplayName("Thinning")]
        [System.ComponentModel.Description("Recovery coefficent (< 0) for final felling")]
        public virtual double Thinning
        {
            get
            {
                return _thinning;
            }
            set
            {
                if (value >= 0)
                    throw new ArgumentOutOfRangeException(Properties.Resources.Msg_val_must_be_less_than_zero);
                base.ChangeProperty(ref _thinning, value, "Thinning");
            }
        }

        /// <summary>
        /// The order is stump extraction, soil preparation, final felling, thinning; String.Format
        /// uses the current culture, so the decimal separator can differ between machines.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0};{1};{2};{3}",
                _stumpExtraction,
                _finalFellingWithSoilPreperation,
                _finalFinalNoSoilPrep,
                _thinning);
        }

        /// <summary>
        /// Each field is compared with the other object's property, so a subclass that overrides
        /// the virtual Thinning is compared through its override; Double.Equals counts two NaN
        /// values as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SoilDamageRecoveryCoefficients)) return false;
            return
                (_stumpExtraction.Equals(((SoilDamageRecoveryCoefficients)obj).StumpExtraction)) &&
                (_finalFellingWithSoilPreperation.Equals(((SoilDamageRecoveryCoefficients)obj).FinalFellingWithSoilPreperation)) &&
                (_finalFinalNoSoilPrep.Equals(((SoilDamageRecoveryCoefficients)obj).FinalFelling)) &&
                (_thinning.Equals(((SoilDamageRecoveryCoefficients)obj).Thinning));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// MemberwiseClone copies every field, including any delegate fields held by the base
        /// class; ClearEventHandlers is then called on the copy before it is returned.
        /// </summary>
        public SoilDamageRecoveryCoefficients Clone()
        {
            SoilDamageRecoveryCoefficients c = (SoilDamageRecoveryCoefficients)base.MemberwiseClone();
            c.ClearEventHandlers();
            return (c);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #region ISerializable Members
        /// <summary>
        /// The keys must match the ones GetObjectData writes, and two of them differ from the field
        /// names; a null info leaves all four values at 0.
        /// </summary>
        public SoilDamageRecoveryCoefficients(System.Runtime.Serialization.SerializationInfo info,
                       System.Runtime.Serialization.StreamingContext context)
        {
            if (info != null)
            {
                _stumpExtraction = (Double)info.GetValue("_stumpExtraction", typeof(Double));
                _finalFellingWithSoilPreperation = (Double)info.GetValue("_ffWithSoilPrep", typeof(Double));
                _finalFinalNoSoilPrep = (Double)info.GetValue("_ffNoSoilPrep", typeof(Double));
                _thinning = (Double)info.GetValue("_thinning", typeof(Double));
            }
        }

        /// <summary>
        /// The key strings are part of the stored format: renaming a field leaves the format
        /// unchanged, but changing a key stops earlier serialised data from being read back.
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(
                   System.Runtime.Serialization.SerializationInfo info,
                   System.Runtime.Serialization.StreamingContext context)
        {
            if (info != null)
            {
                info.AddValue("_stumpExtraction", _stumpExtraction, typeof(Double));
                info.AddValue("_ffWithSoilPrep", _finalFellingWithSoilPreperation, typeof(Double));
                info.AddValue("_ffNoSoilPrep", _finalFinalNoSoilPrep, typeof(Double));
                info.AddValue("_thinning", _thinning, typeof(Double));
            }
        }
        #endregion
    }
    #endregion

}
