/*
 * Holds the nested settings types of the treatment model control table: cleaning coefficients,
 * relative diameters for the first and later thinnings, and per-species thinning guide settings.
 * Each type inherits undoable property-change support, compares by value, clones itself into a
 * copy with its handlers cleared, and writes its own serialization data. The two simple types
 * store plain numbers under named SerializationInfo entries. The Hugin and Polynomial guide
 * settings store one configuration object per species and pass them through SerializationWriter
 * and SerializationReader in a fixed species order. Deserialization reads in exactly the order
 * GetObjectData writes, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
 
namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Control table for treatment model
    /// </summary>
    public partial class TreatmentModelControlTable : ControlTable, ICloneable
    {
        public partial class CleaningSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            /// <summary>
            /// Compares this CleaningSettings with the provided object.
            /// </summary>
            /// <param name="obj">Object to compare this with</param>
            /// <returns>true if the specified object is equal; false otherwise</returns>
            public override bool Equals(object obj)
            {
                // Any obj that is not a CleaningSettings, including null, returns false before the
                // casts below run, so those casts cannot throw.
                if (!(obj is CleaningSettings))
                    return false;

                // Compares this instance's fields against the other object's public properties, so
                // the result depends on those getters returning the stored values; all four of
                // Alfa, Beta, Min and Max must match.
                return _alfa.Equals(((CleaningSettings)obj).Alfa) &&
                    _beta.Equals(((CleaningSettings)obj).Beta) &&
                    _min.Equals(((CleaningSettings)obj).Min) &&
                    _max.Equals(((CleaningSettings)obj).Max);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public CleaningSettings Clone()
            {
                // MemberwiseClone copies every field as it stands: the values that GetObjectData
                // writes as double and int, and any delegate fields held by the base, which are
                // copied by reference.
                CleaningSettings copy = (CleaningSettings)this.MemberwiseClone();
                // ClearEventHandlers is applied to the copy only, after the field copy, so the
                // original keeps its handlers.
                copy.ClearEventHandlers();
                return copy;
            }

            object ICloneable.Clone()
            {
                // The explicit ICloneable implementation forwards to the typed Clone, so both
                // routes return the same kind of copy.
                return this.Clone();
            }

            #region ISerializable Members

            /// <summary>
            /// These attributes require callers to hold the SerializationFormatter security
            /// permission: Demand checks every caller on the stack, and LinkDemand checks the
            /// immediate caller at link time.
            /// </summary>
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // With no info object, nothing is written and no exception is raised.
                if (info == null)
                    return;

                // The entry names "_alfa", "_beta", "_min" and "_max" and their types form the
                // stored format: the coefficients are doubles and the limits ints, and any reading
                // side must use the same names and types.
                info.AddValue("_alfa", this._alfa, typeof(double));
                info.AddValue("_beta", this._beta, typeof(double));
                info.AddValue("_min", this._min, typeof(int));
                info.AddValue("_max", this._max, typeof(int));
            }
            #endregion
        }

        /// <summary>
        /// Relative diameter settings for the first and the following thinnings
        /// </summary>
        [Serializable]
        [TypeConverter(typeof(DefaultValueObjectConverter))]
        public class RelativeDiameterSettings : UndoablePropertyChangedBase, ICloneable, ISerializable
        {
            /// <summary>
            /// Both values are fractions in which 1.0 stands for 100%, matching the percent
            /// converter and the 70% to 130% message; the property setters accept only the closed
            /// range 0.7 to 1.3.
            /// </summary>
            private double _first;
            private double _second;

            /// <summary>
            /// Initializes a new instance of the RelativeDiameterSettings class
            /// </summary>
            /// <param name="first">Proportion for the first thinning</param>
            /// <param name="second">Proportion for the second and following thinnings</param>
            public RelativeDiameterSettings(double first, double second)
            {
                // The constructor stores both values without the 0.7 to 1.3 check that the setters
                // apply, so an out-of-range value passed here is kept as given.
                this._first = first;
                this._second = second;
            }

            /// <summary>
            /// Deserialization constructor
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            protected RelativeDiameterSettings(SerializationInfo info, StreamingContext context)
            {
                // With a null info, both fields remain at their default of 0.0, which lies outside
                // the range the setters allow.
                if (info == null)
                    return;

                // The keys and the double type must match those written in GetObjectData;
                // SerializationInfo.GetValue throws a SerializationException when a key is absent.
                this._first = (double)info.GetValue("_first", typeof(double));
                this._second = (double)info.GetValue("_second", typeof(double));
            }

            /// <summary>
            /// Gets or sets first
            /// </summary>
            [Description("Relative diameter for the first thinning, %")]
            [TypeConverter(typeof(PercentTypeConverter))]
            public virtual double First
            {
                get { return this._first; }
                set
                {
                    // The bounds are inclusive: 0.7 and 1.3 are accepted, while 0.69 or 1.31 throw
                    // before ChangeProperty is reached, leaving the stored value unchanged.
                    if (value < 0.7 || value > 1.3)
                        throw new ArgumentOutOfRangeException("value", "Relative diameter must be between 70% and 130%");

                    // ChangeProperty receives the field by reference together with the name
                    // "First", so the base class can update the field and report the change under
                    // that name.
                    this.ChangeProperty(ref this._first, value, "First");
                }
            }

            /// <summary>
            /// Gets or sets second
            /// </summary>
            [Description("Relative diameter for the second and subsequent thinning, %")]
            [TypeConverter(typeof(PercentTypeConverter))]
            public virtual double Second
            {
                get { return this._second; }
                set
                {
                    // Applies the same inclusive 0.7 to 1.3 check as First, here to the value used
                    // for the second and all later thinnings.
                    if (value < 0.7 || value > 1.3)
                        throw new ArgumentOutOfRangeException("value", "Relative diameter must be between 70% and 130%");

                    this.ChangeProperty(ref this._second, value, "Second");
                }
            }

            public override string ToString()
            {
                // Produces "first;second", with each fraction converted to a percent string by
                // PercentTypeConverter before the two are joined by a semicolon.
                return String.Format("{0};{1}",
                    PercentTypeConverter.ConvertFractionToPercentString(this._first),
                    PercentTypeConverter.ConvertFractionToPercentString(this._second));
            }

            /// <summary>
            /// Compares this RelativeDiameterSettings with the provided object.
            /// </summary>
            /// <param name="obj">Object to compare this with</param>
            /// <returns>true if the specified object is equal; false otherwise</returns>
            public override bool Equals(object obj)
            {
                // Null and objects of any other type return false before the casts.
                if (!(obj is RelativeDiameterSettings))
                    return false;

                // Uses exact double equality, so values that differ only by rounding, such as 0.9
                // and 0.9000000001, compare unequal.
                return this._first.Equals(((RelativeDiameterSettings)obj).First) &&
                    this._second.Equals(((RelativeDiameterSettings)obj).Second);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public RelativeDiameterSettings Clone()
            {
                // Both fields are doubles, so the shallow copy already holds its own pair of
                // values; only the handlers need clearing on the copy.
                RelativeDiameterSettings copy = (RelativeDiameterSettings)this.MemberwiseClone();
                copy.ClearEventHandlers();
                return copy;
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }

            #region ISerializable Members

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                if (info == null)
                    return;

                // These names and types are the ones the protected constructor reads back.
                info.AddValue("_first", this._first, typeof(double));
                info.AddValue("_second", this._second, typeof(double));
            }
            #endregion
        }

        /// <summary>
        /// Hugins thinning guide settings
        /// </summary>
        [Serializable]
        public class HuginThinningGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<HuginThinningGuideSettings>
        {
            /// <summary>
            /// Holds one configuration per species: the default constructor fills all six, while
            /// the parameterised and deserialization constructors store whatever they receive,
            /// including null.
            /// </summary>
            private HuginThinningGuideSpeciesConfiguration _pine;
            private HuginThinningGuideSpeciesConfiguration _spruce;
            private HuginThinningGuideSpeciesConfiguration _deciduous;
            private HuginThinningGuideSpeciesConfiguration _contorta;
            private HuginThinningGuideSpeciesConfiguration _oak;
            private HuginThinningGuideSpeciesConfiguration _beech;

            /// <summary>
            /// Maps older species configuration types to the current one during deserialization
            /// </summary>
            private sealed class CustomSerializationBinder : SerializationBinder
            {
                /// <summary>
                /// Returns HuginThinningGuideSpeciesConfiguration for any stored type name that
                /// contains both the namespace and "ThinningGuideCalculatorSpeciesConfiguration",
                /// so data written under that name binds to the current type.
                /// </summary>
                public override Type BindToType(string assemblyName, string typeName)
                {
                    // Both substrings must occur in typeName, and assemblyName is not consulted in
                    // either branch; other names go to Type.GetType with throwOnError set to
                    // false, which returns null when the type cannot be found.
                    if (typeName.Contains("Teldevex.Heureka.DomainLayer.TreatmentModel") &&
                        typeName.Contains("ThinningGuideCalculatorSpeciesConfiguration"))
                    {
                        return typeof(HuginThinningGuideSpeciesConfiguration);
                    }
                    else
                        return Type.GetType(typeName, false);
                }
            }
            /// <summary>
            /// Standard constructor
            /// </summary>
            public HuginThinningGuideSettings()
            {
                // Each species gets a configuration built from its own BasalAreaCalculatorSpecies
                // value; the assignment order here does not matter, unlike the fixed serialization
                // order.
                this._pine = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine);
                this._spruce = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce);
                this._deciduous = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous);
                this._oak = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak);
                this._beech = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech);
                this._contorta = new HuginThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta);
            }

            /// <summary>
            /// Constructor
            /// </summary>
            public HuginThinningGuideSettings(HuginThinningGuideSpeciesConfiguration pine,
                HuginThinningGuideSpeciesConfiguration spruce,
                HuginThinningGuideSpeciesConfiguration deciduous,
                HuginThinningGuideSpeciesConfiguration oak,
                HuginThinningGuideSpeciesConfiguration beech,
                HuginThinningGuideSpeciesConfiguration contorta) :
                base()
            {
                // The parameter order is pine, spruce, deciduous, oak, beech, contorta; because
                // all six share one type, positional arguments in the wrong order still compile
                // and land under the wrong species.
                this._pine = pine;
                this._spruce = spruce;
                this._deciduous = deciduous;
                this._oak = oak;
                this._beech = beech ;
                this._contorta = contorta;
            }

            /// <summary>
            /// Deserialization constructor
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            protected HuginThinningGuideSettings(
                SerializationInfo info,
                StreamingContext context)
                : base()
            {
                // The reader is built over info and disposed at the end of the block; the six
                // reads must follow the write order in GetObjectData, pine through contorta, with
                // oak before beech.
                using (SerializationReader reader = SerializationReader.GetReader(info, null))
                {
                    // The binder is passed to every ReadObject call so that each stored species
                    // configuration under the matched type name binds to
                    // HuginThinningGuideSpeciesConfiguration.
                    CustomSerializationBinder binder = new CustomSerializationBinder();
                    // Each result is cast to HuginThinningGuideSpeciesConfiguration, so a stored
                    // non-null object of another type throws InvalidCastException here.
                    this._pine = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(binder);
                    this._spruce = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(binder);
                    this._deciduous = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(binder);
                    this._oak = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(binder);
                    this._beech = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(binder);
                    this._contorta = (HuginThinningGuideSpeciesConfiguration)reader.ReadObject(binder);
                }
            }
            /// <summary>
            /// Gets or sets pine
            /// </summary>
            [Description("Coefficients for Pine in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Pine
            {
                get
                {
                    return this._pine;
                }
                set
                {
                    // Assigns with no null check or equality test and calls NotifyPropertyChanged
                    // on every set, even when the same object is assigned again.
                    this._pine = value;
                    // All six species setters report under the single name
                    // "BasalAreaCalculatorSettings" rather than their own property name, so a
                    // listener learns only that some species configuration changed.
                    this.NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Gets or sets spruce
            /// </summary>
            [Description("Coefficients for Spruce in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Spruce
            {
                get
                {
                    return this._spruce;
                }
                set
                {
                    // Like Pine, this setter has no null check and uses the shared notification
                    // name; the same holds for the remaining species setters.
                    this._spruce = value;
                    this.NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Gets or sets Deciduous
            /// </summary>
            [Description("Coefficients for Deciduous in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Deciduous
            {
                get
                {
                    return this._deciduous;
                }
                set
                {
                    this._deciduous = value;
                    this.NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Gets or sets oak
            /// </summary>
            [Description("Coefficients for oak in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Oak
            {
                get
                {
                    return this._oak;
                }
                set
                {
                    this._oak = value;
                    this.NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Gets or sets beech
            /// </summary>
            [Description("Coefficients for beech in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Beech
            {
                get
                {
                    return this._beech;
                }
                set
                {
                    this._beech = value;
                    this.NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Gets or sets contorta
            /// </summary>
            [Description("Coefficients for contorta in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Contorta
            {
                get
                {
                    return this._contorta;
                }
                set
                {
                    this._contorta = value;
                    this.NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            public bool Equals(HuginThinningGuideSettings other)
            {
                // Reads other's properties directly, so this overload needs a non-null other (the
                // object overload filters null first); each species configuration's own Equals
                // decides the result, and beech is compared before oak.
                return _pine.Equals(other.Pine) &&
                    _spruce.Equals(other.Spruce) &&
                    _deciduous.Equals(other.Deciduous) &&
                    _beech.Equals(other.Beech) &&
                    _oak.Equals(other.Oak) &&
                    _contorta.Equals(other.Contorta);
            }

            ///<inheritdoc/>
            public override bool Equals(object obj)
            {
                // The as cast turns null or a foreign object into null, which short-circuits to
                // false before the typed Equals runs.
                HuginThinningGuideSettings hgs = obj as HuginThinningGuideSettings;
                return hgs != null && Equals(hgs);
            }

            ///<inheritdoc/>
            public override int GetHashCode()
            {
                return base.GetHashCode();

            }

            public override string ToString()
            {
                // Puts each species configuration's string form on its own line in the order pine,
                // spruce, deciduous, beech, oak, contorta, which puts beech before oak, unlike the
                // serialization order.
                return String.Join("\r\n", new object[] { Pine, Spruce, Deciduous, Beech, Oak, Contorta });
            }
            public HuginThinningGuideSettings Clone()
            {
                // MemberwiseClone alone would leave the copy sharing the six configuration objects
                // with the original; the lines below replace them with clones so that edits to the
                // copy's species do not reach the original.
                HuginThinningGuideSettings copy = (HuginThinningGuideSettings)this.MemberwiseClone();
                // Handlers are cleared before the six setters below run, so the notifications
                // those setters raise happen on the copy after that call.
                copy.ClearEventHandlers();
                copy.Pine = this.Pine.Clone();
                copy.Spruce = this.Spruce.Clone();
                copy.Deciduous = this.Deciduous.Clone();
                copy.Beech = this.Beech.Clone();
                copy.Oak = this.Oak.Clone();
                copy.Contorta = this.Contorta.Clone();
                return copy;
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }

            #region ISerializable Members

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // The writer collects the six species objects and AddToInfo stores the result in
                // info; the order written here is the order the deserialization constructor reads.
                using (SerializationWriter writer = SerializationWriter.GetWriter())
                {
                    writer.WriteObject(this._pine);
                    writer.WriteObject(this._spruce);
                    writer.WriteObject(this._deciduous);
                    writer.WriteObject(this._oak);
                    writer.WriteObject(this._beech);
                    writer.WriteObject(this._contorta);
                    writer.AddToInfo(info, null);
                }
            }
            #endregion
        }

        /// <summary>
        /// Polynomial coefficients per species used to compute a thinning guide
        /// </summary>
        [Serializable]
        public class PolynomialThinningGuideSettings :
            UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<PolynomialThinningGuideSettings>
        {
            /// <summary>
            /// Keyed by species so that GetConfiguration can look up by enum value; the initializer
            /// runs before each constructor body, so the dictionary exists in all three
            /// constructors, and each of them adds the six species once, since Dictionary.Add
            /// throws ArgumentException on a repeated key.
            /// </summary>
            private Dictionary<BasalAreaCalculatorSpecies, PolynomialThinningGuideSpeciesConfiguration> _dict = new Dictionary<BasalAreaCalculatorSpecies, PolynomialThinningGuideSpeciesConfiguration>();

            /// <summary>
            /// Standard constructor
            /// </summary>
            public PolynomialThinningGuideSettings()
            {
                // Each species' configuration is built by the configuration's species constructor.
                this._dict.Add(BasalAreaCalculatorSpecies.Pine, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine));
                this._dict.Add(BasalAreaCalculatorSpecies.Spruce, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce));
                this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous)) ;
                this._dict.Add(BasalAreaCalculatorSpecies.Oak, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak));
                this._dict.Add(BasalAreaCalculatorSpecies.Beech, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech));
                this._dict.Add(BasalAreaCalculatorSpecies.Contorta, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta));
            }

            /// <summary>
            /// Constructor
            /// </summary>
            public PolynomialThinningGuideSettings(PolynomialThinningGuideSpeciesConfiguration pine,
                PolynomialThinningGuideSpeciesConfiguration spruce,
                PolynomialThinningGuideSpeciesConfiguration deciduous,
                PolynomialThinningGuideSpeciesConfiguration oak,
                PolynomialThinningGuideSpeciesConfiguration beech,
                PolynomialThinningGuideSpeciesConfiguration contorta) :
                base()
            {
                // Values are stored as given, so a null argument becomes a null entry under that
                // species key, which the matching property getter then returns.
                this._dict.Add(BasalAreaCalculatorSpecies.Pine, pine);
                this._dict.Add(BasalAreaCalculatorSpecies.Spruce, spruce);
                this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, deciduous);
                this._dict.Add(BasalAreaCalculatorSpecies.Oak, oak);
                this._dict.Add(BasalAreaCalculatorSpecies.Beech, beech);
                this._dict.Add(BasalAreaCalculatorSpecies.Contorta, contorta);
            }

            /// <summary>
            /// Deserialization constructor
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            protected PolynomialThinningGuideSettings(
                SerializationInfo info,
                StreamingContext context)
                : base()
            {
                // Reads back in write order (pine, spruce, deciduous, oak, beech, contorta) and
                // files each value under its species key; unlike the Hugin settings, no binder is
                // passed here.
                using (SerializationReader reader = SerializationReader.GetReader(info, null))
                {
                    this._dict.Add(BasalAreaCalculatorSpecies.Pine, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject());
                    this._dict.Add(BasalAreaCalculatorSpecies.Spruce, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject());
                    this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject());
                    this._dict.Add(BasalAreaCalculatorSpecies.Oak, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject());
                    this._dict.Add(BasalAreaCalculatorSpecies.Beech, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject());
                    this._dict.Add(BasalAreaCalculatorSpecies.Contorta, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject());
                }
            }

            /// <summary>
            /// Gets or sets pine
            /// </summary>
            [Description("Coefficients for Pine in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Pine
            {
                get
                {
                    // The key is present after any of the three constructors, so for those
                    // instances this lookup does not raise KeyNotFoundException.
                    return this._dict[BasalAreaCalculatorSpecies.Pine];
                }
                set
                {
                    // The indexer replaces the entry for that key and leaves the other five
                    // species untouched.
                    this._dict[BasalAreaCalculatorSpecies.Pine] = value;
                    // All six setters notify under "PolynomialThinningGuideSettings" rather than
                    // the individual property name.
                    this.NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            /// <summary>
            /// Gets or sets spruce
            /// </summary>
            [Description("Coefficients for Spruce in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Spruce
            {
                get
                {
                    return this._dict[BasalAreaCalculatorSpecies.Spruce];
                }
                set
                {
                    this._dict[BasalAreaCalculatorSpecies.Spruce] = value;
                    this.NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            /// <summary>
            /// Gets or sets Deciduous
            /// </summary>
            [Description("Coefficients for Deciduous in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Deciduous
            {
                get
                {
                    return this._dict[BasalAreaCalculatorSpecies.Deciduous];
                }
                set
                {
                    this._dict[BasalAreaCalculatorSpecies.Deciduous] = value;
                    this.NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            /// <summary>
            /// Gets or sets oak
            /// </summary>
            [Description("Coefficients for oak in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Oak
            {
                get
                {
                    return this._dict[BasalAreaCalculatorSpecies.Oak];
                }
                set
                {
                    this._dict[BasalAreaCalculatorSpecies.Oak] = value;
                    this.NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            /// <summary>
            /// Gets or sets beech
            /// </summary>
            [Description("Coefficients for beech in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Beech
            {
                get
                {
                    return this._dict[BasalAreaCalculatorSpecies.Beech];
                }
                set
                {
                    this._dict[BasalAreaCalculatorSpecies.Beech] = value;
                    this.NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            /// <summary>
            /// Gets or sets contorta
            /// </summary>
            [Description("Coefficients for contorta in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Contorta
            {
                get
                {
                    return this._dict[BasalAreaCalculatorSpecies.Contorta];
                }
                set
                {
                    this._dict[BasalAreaCalculatorSpecies.Contorta] = value;
                    this.NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            public PolynomialThinningGuideSpeciesConfiguration GetConfiguration(BasalAreaCalculatorSpecies sp)
            {
                // A species that is not among the dictionary keys raises a
                // HeurekaConfigurationErrorException instead of the dictionary's
                // KeyNotFoundException.
                if (!this._dict.ContainsKey(sp))
                    throw new HeurekaConfigurationErrorException("Invalid species for thinning guide");
                return this._dict[sp];
            }

            public int GetNumberOfCoefficients()
            {
                // An empty dictionary yields zero coefficients without touching the Pine entry.
                if (this._dict.Count == 0)
                    return 0;
                // Reads only Pine's CoefficientsBefore count, so the result describes every
                // species only when they share Pine's count; for example, if Pine has four
                // coefficients, four is returned whatever Oak holds.
                return this._dict[BasalAreaCalculatorSpecies.Pine].CoefficientsBefore.NumberOfCoefficients;
            }

            public bool Equals(PolynomialThinningGuideSettings other)
            {
                // Goes through the properties, so each side is a dictionary lookup; other must be
                // non-null, and each species configuration's own Equals decides the result.
                return Pine.Equals(other.Pine) &&
                    Spruce.Equals(other.Spruce) &&
                    Deciduous.Equals(other.Deciduous) &&
                    Beech.Equals(other.Beech) &&
                    Oak.Equals(other.Oak) &&
                    Contorta.Equals(other.Contorta);
            }

            ///<inheritdoc/>
            public override bool Equals(object obj)
            {
                // As in the Hugin settings, null or a foreign object returns false before the
                // typed Equals.
                PolynomialThinningGuideSettings hgs = obj as PolynomialThinningGuideSettings;
                return hgs != null && Equals(hgs);
            }

            ///<inheritdoc/>
            public override int GetHashCode()
            {
                return base.GetHashCode();

            }

            public PolynomialThinningGuideSettings Clone()
            {
                // The shallow copy shares the original's dictionary reference, so the next lines
                // give the copy a fresh dictionary holding a clone of each entry.
                PolynomialThinningGuideSettings copy = (PolynomialThinningGuideSettings)this.MemberwiseClone();
                copy.ClearEventHandlers();
                copy._dict = new Dictionary<BasalAreaCalculatorSpecies, PolynomialThinningGuideSpeciesConfiguration>();
                // Iterates the original's keys, so the copy ends up with the same species set, and
                // each configuration is as independent as its own Clone makes it.
                foreach (BasalAreaCalculatorSpecies sp in this._dict.Keys) {
                    copy._dict.Add(sp, this._dict[sp].Clone());
                }
                return copy;
            }

            object ICloneable.Clone()
            {
                return this.Clone();
            }

            public override string ToString()
            {
                // Uses the same one-line-per-species output and order as the Hugin settings, with
                // beech before oak.
                return String.Join("\r\n", new object[] { Pine, Spruce, Deciduous, Beech, Oak, Contorta });
            }

            #region ISerializable Members

            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // Writes through the dictionary in the fixed order the deserialization constructor
                // reads back; an absent key throws here instead of leaving a gap in the stream.
                using (SerializationWriter writer = SerializationWriter.GetWriter())
                {
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Pine]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Spruce]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Deciduous]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Oak]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Beech]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Contorta]);
                    writer.AddToInfo(info, null);
                }
            }

            #endregion
        }


        /// <summary>
        /// Ingvar thinning guide settings per species
        /// </summary>
        [Serializable]
        public partial class IngvarThinningGuideSettings :
            UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<IngvarThinningGuideSettings>
        {
            /// <summary>
            /// A per-species dictionary like the one in the polynomial settings, here holding
            /// Ingvar configurations.
            /// </summary>
            private Dictionary<BasalAreaCalculatorSpecies, IngvarThinningGuideSpeciesConfiguration> _dict = new Dictionary<BasalAreaCalculatorSpecies, IngvarThinningGuideSpeciesConfiguration>();

            /// <summary>
            /// Standard constructor
            /// </summary>
            public IngvarThinningGuideSettings()
            {
                // Fills all six species with configurations built from their own species value;
                // adding a second entry for the same species would throw ArgumentException.
                this._dict.Add(BasalAreaCalculatorSpecies.Pine, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine));
                this._dict.Add(BasalAreaCalculatorSpecies.Spruce, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce));
                this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous));
                this._dict.Add(BasalAreaCalculatorSpecies.Oak, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak));
                this._dict.Add(BasalAreaCalculatorSpecies.Beech, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech));
                this._dict.Add(BasalAreaCalculatorSpecies.Contorta, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta));
            }            
        }
    }
}
