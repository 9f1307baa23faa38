/*
 * Holds the eight parameters of nature conservation understorey cleaning as an undoable,
 * change-notifying and serializable object. Every property setter goes through ChangeProperty, and
 * the two fraction properties are bounded to 0–1 by HMath.MinMax. AreaValueType decides which of
 * the two area limits is hidden in the property grid and which one ToString prints. Equals,
 * GetHashCode and Clone all cover the same eight values, so two instances with equal settings
 * compare equal and hash alike.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    /// <summary>
    /// Class containing Understorey Cleaning settings
    /// </summary>
    [Serializable]
    public class UnderstoreyCleaningSettings : UndoablePropertyChangedBase, ISerializable, ICloneable, IEquatable<UnderstoreyCleaningSettings>
    {
        /// <summary>
        /// Backing fields are read directly by Clone and the constructor, while Equals, GetHashCode
        /// and ToString read them through the properties.
        /// </summary>
        SpeciesGroupCode _species;
        int _stemsThreshold;
        double _maxDiameter;
        double _maxAreaHa;
        double _maxAreaPercent;
        AreaValueTypeEnum _areaValueType;
        double _fractionToClean;
        int _periodsToExclude;

        /// <summary>
        /// Assigns the fields directly, so, unlike the setters, it neither bounds fractionToClean
        /// or maxAreaPercent to 0–1 nor raises change notifications. The minStems argument becomes
        /// StemsThreshold.
        /// </summary>
        public UnderstoreyCleaningSettings(SpeciesGroupCode cleanSpecies, int minStems, double maxDiameter, double maxAreaHa, double maxAreaPercent,
            AreaValueTypeEnum areaValueType, double fractionToClean, int periodsToExclude)
        {
            _species = cleanSpecies;
            _maxDiameter = maxDiameter;
            _stemsThreshold = minStems;
            _maxAreaHa = maxAreaHa;
            _maxAreaPercent = maxAreaPercent;
            _areaValueType = areaValueType;
            _fractionToClean = fractionToClean;
            _periodsToExclude = periodsToExclude;
        }

        /// <summary>
        /// Builds a semicolon-separated summary in property order. Only the area limit that matches
        /// AreaValueType is included.
        /// </summary>
        public override string ToString()
        {
            List<object> objectList = new List<object>();
            SpeciesGroupAllConverter converter = new SpeciesGroupAllConverter();
            // The species is shown through the same converter the property uses, in the current UI
            // culture.
            objectList.Add((string)converter.ConvertTo(null, System.Globalization.CultureInfo.CurrentUICulture, _species, typeof(string)));
            objectList.Add(StemsThreshold);
            objectList.Add(MaxDiameter);
            objectList.Add(AreaValueType);
            if (AreaValueType == AreaValueTypeEnum.Absolute)
                objectList.Add(MaxAreaHa);
            else
                objectList.Add(Convert.ToInt32(MaxAreaPercent * 100).ToString() + "%");
            // Convert.ToInt32 rounds to the nearest integer with ties to even. For example, 0.375
            // becomes 37.5 and prints as "38%", and 0.125 becomes 12.5 and prints as "12%".
            objectList.Add(Convert.ToInt32(FractionToClean * 100).ToString() + "%");
            objectList.Add(PeriodsToExclude);
            return String.Join(";", objectList);
        }

        #region Serialisation
        /// <summary>
        /// Deserialization fills the object through PropertySerializer, so the constructor taking
        /// explicit settings is not run on this path.
        /// </summary>
        public UnderstoreyCleaningSettings(SerializationInfo info,
            StreamingContext context)
        {
            PropertySerializer.Deserialize(this, info);
        }

        /// <summary>
        /// Writing is delegated to PropertySerializer, which the deserialization constructor also
        /// uses for reading.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertySerializer.Serialize(this, info);
        }
        #endregion // Serialisation

        #region ICloneable Members

        /// <summary>
        /// The explicit interface version returns the strongly typed Clone as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion // ICloneable Members

        /// <summary>
        /// A fresh instance is built from the raw fields through the main constructor, so the
        /// values are copied as held without going through the setters, and the new object starts
        /// without the original's listeners.
        /// </summary>
        public UnderstoreyCleaningSettings Clone()
        {
            return new UnderstoreyCleaningSettings(_species, _stemsThreshold, _maxDiameter, _maxAreaHa, _maxAreaPercent, 
                _areaValueType, _fractionToClean, _periodsToExclude);
        }

        /// <summary>
        /// The default Unknown is the value that isCorrectSpecies in UnderstoreyCleaningSimulator
        /// treats as matching every species.
        /// </summary>
        [Description("Species to target for nature conservation understorey cleaning")]
        [DisplayName("Species To Clean")]
        [DefaultValue(SpeciesGroupCode.Unknown)]
        [TypeConverter(typeof(SpeciesGroupAllConverter))]
        [SpeciesGroupParams(SpeciesGroupCode.Unknown, SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce, SpeciesGroupCode.Birch, SpeciesGroupCode.Contorta)]
        [PropertyOrder(10)]
        public SpeciesGroupCode SpeciesToClean
        {
            get { return _species; }
            set { ChangeProperty(ref _species, value); }
        }

        [Description(@"Minimum understorey stem density required for nature conservation understory cleaning to be performed (stems/ha)." +
                     @"If number of understorey stems is less than this parameter, no understorey cleaning will be performed")]
        [DisplayName("Stems Threshold")]
        [DefaultValue(100)]
        [PropertyOrder(20)]
        public int StemsThreshold
        {
            get { return _stemsThreshold; }
            set { ChangeProperty(ref _stemsThreshold, value); }
        }

        [Description(@"Upper diameter limit (cm) for understorey trees in nature conservation understorey cleaning. Note: Setting this to 0 means that no trees will be considered understorey trees.")]
        [DisplayName("Max Diameter")]
        [DefaultValue(7.0)]
        [PropertyOrder(30)]
        public double MaxDiameter
        {
            get { return _maxDiameter; }
            set { ChangeProperty(ref _maxDiameter, value); }
        }

        /// <summary>
        /// Switching this changes which area property GetPropertyNamesToHide hides and which one
        /// ToString prints. The hidden value is still kept and still compared in Equals.
        /// </summary>
        [Description(@"Decides if the area should be specified as an absolute value (ha) or as a percentage of area that fits all other understorey cleaning criteria")]
        [DisplayName("Max Area Type")]
        [DefaultValue(AreaValueTypeEnum.Absolute)]
        [PropertyOrder(40)]
        public AreaValueTypeEnum AreaValueType
        {
            get { return _areaValueType; ;}
            set { ChangeProperty(ref _areaValueType, value); }
        }

        [Description("Maximum area to perform understorey cleaning on (ha)")]
        [DisplayName("Max Area Hectares")]
        [DefaultValue(0.0)]
        [PropertyOrder(50)]
        public double MaxAreaHa
        {
            get { return _maxAreaHa; }
            set { ChangeProperty(ref _maxAreaHa, value); }
        }

        [Description(@"Maximum area to perform understorey cleaning on, as a percentage of area that fits all other understorey cleaning critera")]
        [DisplayName("Maximum Area Percent")]
        [DefaultValue(0.0)]
        [TypeConverter(typeof(Teldevex.Heureka.BaseLayer.ComponentModel.PercentTypeConverter))]
        [PropertyOrder(60)]
        public double MaxAreaPercent
        {
            get { return _maxAreaPercent; }
            // Values outside 0–1 are bounded by HMath.MinMax before being stored. The constructor
            // does not apply this bound.
            set { ChangeProperty(ref _maxAreaPercent, HMath.MinMax(0, value, 1)); }
        }

        [Description(@"Proportion (%) of the stems fitting the criteria that should be cleaned")]
        [DisplayName("Prop. Stems to Clean")]
        [DefaultValue(0.0)]
        [TypeConverter(typeof(Teldevex.Heureka.BaseLayer.ComponentModel.PercentTypeConverter))]
        [PropertyOrder(70)]
        public double FractionToClean
        {
            get { return _fractionToClean; }
            // Bounded to 0–1 in the same way as MaxAreaPercent. UnderstoreyCleaningSimulator
            // returns false without cutting when it is given a fraction of 0 or less.
            set { ChangeProperty(ref _fractionToClean, HMath.MinMax(0, value, 1)); }
        }

        [Description("Number of periods after a nature conservation understorey cleaning has performed to exclude the treatment unit from ingrowth and additional nature conservation understorey cleanings")]
        [DisplayName("Periods to Exclude")]
        [DefaultValue(4)]
        [PropertyOrder(80)]
        public int PeriodsToExclude
        {
            get { return _periodsToExclude; }
            set { ChangeProperty(ref _periodsToExclude, value); }
        }

        /// <summary>
        /// Exactly one of the two area properties is hidden: the percent when the area type is
        /// Absolute, and hectares for any other area type.
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            List<string> nameList = new List<string>();
            if (AreaValueType == AreaValueTypeEnum.Absolute)
                nameList.Add("MaxAreaPercent");
            else
                nameList.Add("MaxAreaHa");
            return nameList;
        }

        #region Equality members

        public override bool Equals(object obj)
        {
            // The type test accepts derived instances as well and then defers to the typed
            // overload.
            return obj is UnderstoreyCleaningSettings && Equals((UnderstoreyCleaningSettings)obj);
        }

        public bool Equals(UnderstoreyCleaningSettings other)
        {
            // There is no reference-equality shortcut, so comparing an object with itself still
            // walks through all eight values.
            if (other == null) return false;

            // Doubles are compared with ==, so values that differ only by rounding, such as 0.3
            // and 0.1 + 0.2, count as different.
            return SpeciesToClean == other.SpeciesToClean &&
                StemsThreshold == other.StemsThreshold &&
                MaxDiameter == other.MaxDiameter &&
                AreaValueType == other.AreaValueType &&
                MaxAreaHa == other.MaxAreaHa &&
                MaxAreaPercent == other.MaxAreaPercent &&
                FractionToClean == other.FractionToClean &&
                PeriodsToExclude == other.PeriodsToExclude;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-add wrap around on overflow instead of throwing. Each of
            // the eight values is folded in as hash * 23 + value, starting from 17. The properties
            // are mutable, so the hash changes whenever a setting changes.
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + SpeciesToClean.GetHashCode();
                hash = hash * 23 + StemsThreshold.GetHashCode();
                hash = hash * 23 + MaxDiameter.GetHashCode();
                hash = hash * 23 + AreaValueType.GetHashCode();
                hash = hash * 23 + MaxAreaHa.GetHashCode();
                hash = hash * 23 + MaxAreaPercent.GetHashCode();
                hash = hash * 23 + FractionToClean.GetHashCode();
                hash = hash * 23 + PeriodsToExclude.GetHashCode();
                return hash;
            }
        }
        #endregion //Equality members  
    }
}
