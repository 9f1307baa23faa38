/*
 * The thinning (or selection felling) settings of one tab of the thinning configuration: the
 * thinning model, whether the grade comes from the thinning guide or is the fixed intensity, the
 * species rows for the first and the later thinnings, and the selection control parameters of the
 * old Hugin model for the first and the later thinnings.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.BaseLayer.CommandHandling;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    /// <summary>
    /// Only the three scalar settings change through the base class's ChangeProperty. The four
    /// nested objects are plain auto-properties, so replacing one of them goes through no
    /// ChangeProperty call. Serialization uses named SerializationInfo entries with a version
    /// number of 1.
    /// </summary>
    [Serializable]
    public class ThinningConfiguration : UndoablePropertyChangedBase, ISerializable, ICloneable, IEquatable<ThinningConfiguration>
    {
        /// <summary>
        /// Defaults for a new configuration: the Hugin model, with the grade taken from the
        /// thinning guide.
        /// </summary>
        private ThinningModelType _thinningModel = ThinningModelType.Hugin;
        private bool _useThinningGuide = true;
        /// <summary>
        /// Used only when the guide is not, as a share of the basal area. For example, 0.35 of a 20
        /// m²/ha stand removes 7 m²/ha.
        /// </summary>
        private double _thinningIntensity = 0.35;

        /// <summary>
        /// All four nested objects are created here, so the Clone, Equals and ToString methods,
        /// which dereference them, find none of them null after construction.
        /// </summary>
        public ThinningConfiguration()
        {
            ThinningFirst = new ThinningPerSpeciesList();
            ThinningLater = new ThinningPerSpeciesList();
            OldHuginThinningParametersFirst = new SelectionControlParameters();
            OldHuginThinningParametersLater = new SelectionControlParameters();
        }

        /// <summary>
        /// Values are read by name, so the order of the entries does not matter, but a missing name
        /// makes SerializationInfo throw.
        /// </summary>
        protected ThinningConfiguration(SerializationInfo info, StreamingContext context)
        {
            // The version is read but not checked; every stored stream is read as version 1.
            info.GetInt32("Version");
            _thinningModel = (ThinningModelType)info.GetInt32("ThinningModel");
            _useThinningGuide = info.GetBoolean("UseThinningGuide");
            _thinningIntensity = info.GetDouble("ThinningIntensity");
            ThinningFirst = (ThinningPerSpeciesList)info.GetValue("ThinningFirst", typeof(ThinningPerSpeciesList));
            ThinningLater = (ThinningPerSpeciesList)info.GetValue("ThinningLater", typeof(ThinningPerSpeciesList));
            OldHuginThinningParametersFirst = (SelectionControlParameters)info.GetValue("OldHuginThinningParametersFirst", typeof(SelectionControlParameters));
            OldHuginThinningParametersLater = (SelectionControlParameters)info.GetValue("OldHuginThinningParametersLater", typeof(SelectionControlParameters));
        }

        /// <summary>
        /// The entry names must match those read by the deserialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", 1);
            info.AddValue("ThinningModel", (int)_thinningModel);
            info.AddValue("UseThinningGuide", _useThinningGuide);
            info.AddValue("ThinningIntensity", _thinningIntensity);
            info.AddValue("ThinningFirst", ThinningFirst, typeof(ThinningPerSpeciesList));
            info.AddValue("ThinningLater", ThinningLater, typeof(ThinningPerSpeciesList));
            info.AddValue("OldHuginThinningParametersFirst", OldHuginThinningParametersFirst, typeof(SelectionControlParameters));
            info.AddValue("OldHuginThinningParametersLater", OldHuginThinningParametersLater, typeof(SelectionControlParameters));
        }

        public ThinningModelType ThinningModel
        {
            get { return _thinningModel; }
            // Passes the property name as a string, which must stay equal to the property's actual
            // name.
            set { ChangeProperty(ref _thinningModel, value, "ThinningModel"); }
        }

        public bool UseThinningGuide
        {
            get { return _useThinningGuide; }
            set { ChangeProperty(ref _useThinningGuide, value, "UseThinningGuide"); }
        }

        /// <summary>
        /// The thinning grade (share of the basal area) used when the guide is not.
        /// </summary>
        public double ThinningIntensity
        {
            get { return _thinningIntensity; }
            set { ChangeProperty(ref _thinningIntensity, value, "ThinningIntensity"); }
        }

        public ThinningPerSpeciesList ThinningFirst { get; set; }

        public ThinningPerSpeciesList ThinningLater { get; set; }

        public SelectionControlParameters OldHuginThinningParametersFirst { get; set; }

        public SelectionControlParameters OldHuginThinningParametersLater { get; set; }

        public ThinningConfiguration Clone()
        {
            // MemberwiseClone copies every field, the base class's included, so ClearEventHandlers
            // is called on the clone. Each nested object is then replaced by its own clone, so
            // later edits to the clone do not reach the original.
            var clone = (ThinningConfiguration)MemberwiseClone();
            clone.ClearEventHandlers();
            clone.ThinningFirst = ThinningFirst.Clone();
            clone.ThinningLater = ThinningLater.Clone();
            clone.OldHuginThinningParametersFirst = OldHuginThinningParametersFirst.Clone();
            clone.OldHuginThinningParametersLater = OldHuginThinningParametersLater.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(ThinningConfiguration other)
        {
            // Nested objects are compared through their own Equals, so a null ThinningFirst or
            // similar property on this instance throws here.
            return other != null && _thinningModel == other._thinningModel && _useThinningGuide == other._useThinningGuide &&
                   _thinningIntensity.Equals(other._thinningIntensity) && ThinningFirst.Equals(other.ThinningFirst) &&
                   ThinningLater.Equals(other.ThinningLater) &&
                   OldHuginThinningParametersFirst.Equals(other.OldHuginThinningParametersFirst) &&
                   OldHuginThinningParametersLater.Equals(other.OldHuginThinningParametersLater);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ThinningConfiguration);
        }

        public override int GetHashCode()
        {
            // Uses only the model and the flag, which Equals also compares, so equal
            // configurations still hash alike.
            return (int)_thinningModel ^ _useThinningGuide.GetHashCode();
        }

        public override string ToString()
        {
            // Builds one line per scalar setting, then the two species lists and the two parameter
            // sets. The final line has no trailing newline.
            return new StringBuilder()
                .Append("Model: ").AppendLine(_thinningModel.ToString())
                .Append("Use thinning guide: ").AppendLine(_useThinningGuide.ToString())
                .Append("Thinning intensity: ").AppendLine(_thinningIntensity.ToString())
                .AppendLine("First thinning:").AppendLine(ThinningFirst.ToString())
                .AppendLine("Later thinnings:").AppendLine(ThinningLater.ToString())
                .Append("Old Hugin parameters, first: ").AppendLine(OldHuginThinningParametersFirst.ToString())
                .Append("Old Hugin parameters, later: ").Append(OldHuginThinningParametersLater).ToString();
        }
    }
}
