/*
 * Holds the per-species coefficient sets of several thinning guide variants as nested settings
 * classes, each keeping one configuration object for each of the six species. The Hugin variant
 * keeps one field per species, while the Polynomial, Ingvar and StemDensity variants keep their
 * configurations in a dictionary keyed by species that every constructor fills completely. Named
 * properties and GetConfiguration read these entries, and each property setter raises a change
 * notification through the undoable base class. Clone builds a deep copy whose event handlers are
 * cleared, Equals compares species by species, and GetObjectData writes the six configurations in
 * a fixed order that the deserializing constructor reads back in that same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using ZedGraph;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel {
    /// <summary>
    /// Class with methods for retrieving/storing control settings of treatment model
    /// </summary>
    public partial class TreatmentModelControlTable : ControlTable, ICloneable {

        #region databaseinteraction

        public partial class HuginThinningGuideSettings :
            UndoablePropertyChangedBase,
            ICloneable,
            ISerializable,
            IEquatable<HuginThinningGuideSettings> {

            /// <summary>
            /// The getter returns the backing field, and the setter stores the given reference
            /// without copying it. The setter raises its notification under the name
            /// "BasalAreaCalculatorSettings" rather than the property's own name, so only listeners
            /// keyed on that name react to a change here.
            /// </summary>
            [System.ComponentModel.Description("Coefficients for contorta in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual HuginThinningGuideSpeciesConfiguration Contorta {
                get { return _contorta; }
                set {
                    _contorta = value;
                    NotifyPropertyChanged("BasalAreaCalculatorSettings");
                }
            }

            /// <summary>
            /// Compares the six species configurations pairwise using each configuration's own
            /// Equals, in the order pine, spruce, deciduous, beech, oak, contorta. The &amp;&amp;
            /// chain stops at the first species that differs.
            /// </summary>
            public bool Equals(HuginThinningGuideSettings other) {
                return
                    this._pine.Equals(other.Pine) &&
                    this._spruce.Equals(other.Spruce) &&
                    this._deciduous.Equals(other.Deciduous) &&
                    this._beech.Equals(other.Beech) &&
                    this._oak.Equals(other.Oak) &&
                    this._contorta.Equals(other.Contorta);
            }

            /// <summary>
            /// The as cast yields null for null or for any other type, so both of those cases
            /// return false before the typed comparison is reached.
            /// </summary>
            public override bool Equals(object obj) {
                HuginThinningGuideSettings other = obj as HuginThinningGuideSettings;
                return other != null && this.Equals(other);
            } 

            public override int GetHashCode() {
                return base.GetHashCode();
            }

            /// <summary>
            /// Each configuration's own text goes on its own line, separated by CRLF, in the order
            /// pine, spruce, deciduous, beech, oak, contorta. String.Join writes a null element as
            /// an empty string, so that species would show as an empty line.
            /// </summary>
            public override string ToString() {
                return String.Join("\r\n", this.Pine, this.Spruce, this.Deciduous, this.Beech, this.Oak, this.Contorta);
            }

            /// <summary>
            /// MemberwiseClone copies only the field references, so the copy would otherwise share
            /// its species configurations with the original and edits to one would show in the
            /// other. Each of the six is therefore replaced with its own Clone. The new modifier
            /// hides the inherited Clone, so a caller holding the base type reaches that member
            /// instead of this one.
            /// </summary>
            public new HuginThinningGuideSettings Clone() {
                HuginThinningGuideSettings bas = (HuginThinningGuideSettings)this.MemberwiseClone();
                // Handlers are cleared on the copy before the six setters below run, and each of
                // those setters raises a change notification on the copy.
                bas.ClearEventHandlers();
                bas.Pine = this.Pine.Clone();
                bas.Spruce = this.Spruce.Clone();
                bas.Deciduous = this.Deciduous.Clone();
                bas.Beech = this.Beech.Clone();
                bas.Oak = this.Oak.Clone();
                bas.Contorta = this.Contorta.Clone();
                return bas;
            }
            /// <summary>
            /// The explicit ICloneable implementation routes callers that use the interface to the
            /// same deep copy.
            /// </summary>
            object ICloneable.Clone() {
                return Clone();
            }

            [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context) {
                // The six configurations are written one after another in the order pine, spruce,
                // deciduous, oak, beech, contorta. Here oak comes before beech, unlike in Equals
                // and ToString, so whatever reads this data back must use this exact order.
                // AddToInfo then adds the written data to info.
                using (SerializationWriter writer = SerializationWriter.GetWriter()) {
                    writer.WriteObject(this._pine);
                    writer.WriteObject(this._spruce);
                    writer.WriteObject(this._deciduous);
                    writer.WriteObject(this._oak);
                    writer.WriteObject(this._beech);
                    writer.WriteObject(this._contorta);
                    writer.AddToInfo(info, null);
                }
            }

            /// <summary>
            /// This binder resolves type names during deserialization and never looks at the
            /// assembly name it receives.
            /// </summary>
            private sealed class CustomSerializationBinder : SerializationBinder {

                public override Type BindToType(string assemblyName, string typeName) {
                    // Both substrings must appear in the name. For example,
                    // "Teldevex.Heureka.DomainLayer.TreatmentModel.ThinningGuideCalculatorSpeciesConfiguration"
                    // resolves to HuginThinningGuideSpeciesConfiguration, while a name that
                    // contains only one of the two falls through to the general lookup.
                    if (typeName.Contains("Teldevex.Heureka.DomainLayer.TreatmentModel") &&
                         typeName.Contains("ThinningGuideCalculatorSpeciesConfiguration")) {
                        return typeof(HuginThinningGuideSpeciesConfiguration);
                    }
                    // Passing false for throwOnError makes Type.GetType return null instead of
                    // throwing when the name cannot be resolved.
                    return Type.GetType(typeName, false);
                }
            }
        }

        /// <summary>
        /// The polynomial guide variant keeps its six species configurations in a dictionary rather
        /// than in separate fields, which lets GetConfiguration look one up by species value.
        /// </summary>
        [Serializable()]
        public class PolynomialThinningGuideSettings :
            UndoablePropertyChangedBase,
            ICloneable,
            ISerializable,
            IEquatable<PolynomialThinningGuideSettings> {

            /// <summary>
            /// Every constructor adds exactly six entries, one per species. Dictionary.Add throws
            /// ArgumentException on a repeated key, so each constructor must add each species only
            /// once. The properties and GetConfiguration read from this dictionary, and Clone swaps
            /// it for a new one.
            /// </summary>
            private Dictionary<BasalAreaCalculatorSpecies, PolynomialThinningGuideSpeciesConfiguration> _dict = new Dictionary<BasalAreaCalculatorSpecies, PolynomialThinningGuideSpeciesConfiguration>();


            /// <summary>
            /// Builds a new configuration for each species and passes that species to the
            /// configuration's constructor.
            /// </summary>
            public PolynomialThinningGuideSettings() {
                this._dict.Add(BasalAreaCalculatorSpecies.Pine, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine));
                this._dict.Add(BasalAreaCalculatorSpecies.Spruce, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce));
                this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous));
                this._dict.Add(BasalAreaCalculatorSpecies.Oak, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak));
                this._dict.Add(BasalAreaCalculatorSpecies.Beech, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech));
                this._dict.Add(BasalAreaCalculatorSpecies.Contorta, new PolynomialThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta)); 
            }

            /// <summary>
            /// The given configurations are stored as references, not copies, so changes later made
            /// through the caller's objects show up here. In the parameter list, oak comes before
            /// beech.
            /// </summary>
            public PolynomialThinningGuideSettings(
                    PolynomialThinningGuideSpeciesConfiguration pine,
                    PolynomialThinningGuideSpeciesConfiguration spruce,
                    PolynomialThinningGuideSpeciesConfiguration deciduous,
                    PolynomialThinningGuideSpeciesConfiguration oak,
                    PolynomialThinningGuideSpeciesConfiguration beech,
                    PolynomialThinningGuideSpeciesConfiguration contorta
                ) {
                this._dict.Add(BasalAreaCalculatorSpecies.Pine, pine);
                this._dict.Add(BasalAreaCalculatorSpecies.Spruce, spruce);
                this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, deciduous);
                this._dict.Add(BasalAreaCalculatorSpecies.Oak, oak);
                this._dict.Add(BasalAreaCalculatorSpecies.Beech, beech);
                this._dict.Add(BasalAreaCalculatorSpecies.Contorta, contorta);
            }
             
             /// <summary>
             /// The field initializer has already created the empty dictionary when this body runs.
             /// The six objects are read in the order pine, spruce, deciduous, oak, beech,
             /// contorta, which matches GetObjectData. If a stored object is of another type, the
             /// cast throws InvalidCastException.
             /// </summary>
             protected PolynomialThinningGuideSettings(
                        SerializationInfo info, StreamingContext context) {
             using (SerializationReader reader = SerializationReader.GetReader(info)) {
                    this._dict.Add(BasalAreaCalculatorSpecies.Pine, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Spruce, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Oak, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Beech, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Contorta, (PolynomialThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                }
            }

            /// <summary>
            /// The indexer assignment replaces the pine entry. All six properties of this class
            /// raise their notification under the single name "PolynomialThinningGuideSettings", so
            /// a listener cannot tell from the name which species changed.
            /// </summary>
            [System.ComponentModel.Description("Coefficients for Pine in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Pine {
                get { return _dict[BasalAreaCalculatorSpecies.Pine]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Pine] = value;
                    NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            [System.ComponentModel.Description("Coefficients for Spruce in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Spruce {
                get { return _dict[BasalAreaCalculatorSpecies.Spruce]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Spruce] = value;
                    NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            [System.ComponentModel.Description("Coefficients for Deciduous in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Deciduous {
                get { return _dict[BasalAreaCalculatorSpecies.Deciduous]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Deciduous] = value;
                    NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            [System.ComponentModel.Description("Coefficients for oak in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Oak {
                get { return _dict[BasalAreaCalculatorSpecies.Oak]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Oak] = value;
                    NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }


            [System.ComponentModel.Description("Coefficients for beech in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Beech {
                get { return _dict[BasalAreaCalculatorSpecies.Beech]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Beech] = value;
                    NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }


            [System.ComponentModel.Description("Coefficients for contorta in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual PolynomialThinningGuideSpeciesConfiguration Contorta {
                get { return _dict[BasalAreaCalculatorSpecies.Contorta]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Contorta] = value;
                    NotifyPropertyChanged("PolynomialThinningGuideSettings");
                }
            }

            /// <summary>
            /// For a species with no entry, this throws HeurekaConfigurationErrorException instead
            /// of the KeyNotFoundException the indexer would raise. Pine through contorta always
            /// have entries, because every constructor adds all six.
            /// </summary>
            public PolynomialThinningGuideSpeciesConfiguration GetConfiguration(BasalAreaCalculatorSpecies sp) {
                if (!_dict.ContainsKey(sp)) {
                    throw new HeurekaConfigurationErrorException("Invalid species for thinning guide");
                }
                return _dict[sp];
            }

            /// <summary>
            /// Only pine's CoefficientsBefore is read, and its count is returned as the figure for
            /// the whole settings. If the dictionary holds no entries, the result is 0.
            /// </summary>
            public int GetNumberOfCoefficients() {
                if (_dict.Count == 0) {
                    return 0;
                } else {
                    return _dict[BasalAreaCalculatorSpecies.Pine].CoefficientsBefore.NumberOfCoefficients;
                }
            }

            /// <summary>
            /// Compares species by species through the properties, in the order pine, spruce,
            /// deciduous, beech, oak, contorta, and stops at the first mismatch.
            /// </summary>
            public bool Equals(PolynomialThinningGuideSettings other) {
                return
                    this.Pine.Equals(other.Pine) &&
                    this.Spruce.Equals(other.Spruce) &&
                    this.Deciduous.Equals(other.Deciduous) &&
                    this.Beech.Equals(other.Beech) &&
                    this.Oak.Equals(other.Oak) &&
                    this.Contorta.Equals(other.Contorta);
            }

            /// <summary>
            /// A null argument or an object of another type gives false; anything else goes to the
            /// typed comparison.
            /// </summary>
            public override bool Equals(object obj) {
                PolynomialThinningGuideSettings other = obj as PolynomialThinningGuideSettings;
                return other != null && this.Equals(other);
            }

            public override int GetHashCode() {
                return base.GetHashCode();
            }

            /// <summary>
            /// MemberwiseClone would leave the copy pointing at the same dictionary, so assigning a
            /// species on the copy would change the original as well. A new dictionary is therefore
            /// built and filled with a clone of each entry. Entries are added directly rather than
            /// through the setters, so no change notification is raised while copying.
            /// </summary>
            public new PolynomialThinningGuideSettings Clone() {
                PolynomialThinningGuideSettings bas = (PolynomialThinningGuideSettings)this.MemberwiseClone();
                bas.ClearEventHandlers();
                bas._dict = new Dictionary<BasalAreaCalculatorSpecies, PolynomialThinningGuideSpeciesConfiguration>();
                foreach (BasalAreaCalculatorSpecies sp in this._dict.Keys) {
                    bas._dict.Add(sp, this._dict[sp].Clone());
                }
                return bas;
            }
            object ICloneable.Clone() {
                return Clone();
            }
            /// <summary>
            /// One configuration per line, separated by CRLF, in the order pine, spruce, deciduous,
            /// beech, oak, contorta.
            /// </summary>
            public override string ToString() {
                return String.Join("\r\n", this.Pine, this.Spruce, this.Deciduous, this.Beech, this.Oak, this.Contorta);
            }

            [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context) {
                // The write order pine, spruce, deciduous, oak, beech, contorta must stay in step
                // with the read order in the protected constructor. Swapping any two lines in only
                // one of the two places would load coefficients under the wrong species, or fail
                // on the cast.
                using (SerializationWriter writer = SerializationWriter.GetWriter()) {
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Pine]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Spruce]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Deciduous]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Oak]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Beech]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Contorta]);
                    writer.AddToInfo(info, null);
                }
            }  
        }

        /// <summary>
        /// The Ingvar guide variant has the same structure as the polynomial settings, with
        /// IngvarThinningGuideSpeciesConfiguration as the per-species type.
        /// </summary>
        [Serializable()]
        public class IngvarThinningGuideSettings :
            UndoablePropertyChangedBase,
            ICloneable,
            ISerializable,
            IEquatable<IngvarThinningGuideSettings> {

            /// <summary>
            /// All constructors fill this with exactly six entries, one per species. Clone replaces
            /// it so that copies never share it with the original.
            /// </summary>
            private Dictionary<BasalAreaCalculatorSpecies, IngvarThinningGuideSpeciesConfiguration> _dict = new Dictionary<BasalAreaCalculatorSpecies, IngvarThinningGuideSpeciesConfiguration>();


            public IngvarThinningGuideSettings() {
                this._dict.Add(BasalAreaCalculatorSpecies.Pine, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine));
                this._dict.Add(BasalAreaCalculatorSpecies.Spruce, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce));
                this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous));
                this._dict.Add(BasalAreaCalculatorSpecies.Oak, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak));
                this._dict.Add(BasalAreaCalculatorSpecies.Beech, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech));
                this._dict.Add(BasalAreaCalculatorSpecies.Contorta, new IngvarThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta));
            }

            /// <summary>
            /// The arguments are kept as references, not copied, and they are taken with oak before
            /// beech.
            /// </summary>
            public IngvarThinningGuideSettings(
                    IngvarThinningGuideSpeciesConfiguration pine,
                    IngvarThinningGuideSpeciesConfiguration spruce,
                    IngvarThinningGuideSpeciesConfiguration deciduous,
                    IngvarThinningGuideSpeciesConfiguration oak,
                    IngvarThinningGuideSpeciesConfiguration beech,
                    IngvarThinningGuideSpeciesConfiguration contorta
                ) {
                this._dict.Add(BasalAreaCalculatorSpecies.Pine, pine);
                this._dict.Add(BasalAreaCalculatorSpecies.Spruce, spruce);
                this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, deciduous);
                this._dict.Add(BasalAreaCalculatorSpecies.Oak, oak);
                this._dict.Add(BasalAreaCalculatorSpecies.Beech, beech);
                this._dict.Add(BasalAreaCalculatorSpecies.Contorta, contorta);
            }

            /// <summary>
            /// Reads the six objects back in the order written by GetObjectData: pine, spruce,
            /// deciduous, oak, beech, contorta. The dictionary already exists here because of the
            /// field initializer.
            /// </summary>
            protected IngvarThinningGuideSettings(
                        SerializationInfo info, StreamingContext context) {
                using (SerializationReader reader = SerializationReader.GetReader(info)) {
                    this._dict.Add(BasalAreaCalculatorSpecies.Pine, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Spruce, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Oak, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Beech, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                    this._dict.Add(BasalAreaCalculatorSpecies.Contorta, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject(null));
                }
            }

            /// <summary>
            /// Every setter in this class raises its notification under the single name
            /// "IngvarThinningGuideSettings".
            /// </summary>
            [System.ComponentModel.Description("Coefficients for Pine in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Pine {
                get { return _dict[BasalAreaCalculatorSpecies.Pine]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Pine] = value;
                    NotifyPropertyChanged("IngvarThinningGuideSettings");
                }
            }

            [System.ComponentModel.Description("Coefficients for Spruce in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Spruce {
                get { return _dict[BasalAreaCalculatorSpecies.Spruce]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Spruce] = value;
                    NotifyPropertyChanged("IngvarThinningGuideSettings");
                }
            }

            [System.ComponentModel.Description("Coefficients for Deciduous in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Deciduous {
                get { return _dict[BasalAreaCalculatorSpecies.Deciduous]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Deciduous] = value;
                    NotifyPropertyChanged("IngvarThinningGuideSettings");
                }
            }

            [System.ComponentModel.Description("Coefficients for oak in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Oak {
                get { return _dict[BasalAreaCalculatorSpecies.Oak]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Oak] = value;
                    NotifyPropertyChanged("IngvarThinningGuideSettings");
                }
            }


            [System.ComponentModel.Description("Coefficients for beech in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Beech {
                get { return _dict[BasalAreaCalculatorSpecies.Beech]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Beech] = value;
                    NotifyPropertyChanged("IngvarThinningGuideSettings");
                }
            }


            [System.ComponentModel.Description("Coefficients for contorta in calculation of basal area for thinning guide")]
            [Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Contorta {
                get { return _dict[BasalAreaCalculatorSpecies.Contorta]; }
                set {
                    _dict[BasalAreaCalculatorSpecies.Contorta] = value;
                    NotifyPropertyChanged("IngvarThinningGuideSettings");
                }
            }

            /// <summary>
            /// Any species value without an entry raises HeurekaConfigurationErrorException. The
            /// six species added by the constructors always succeed.
            /// </summary>
            public IngvarThinningGuideSpeciesConfiguration GetConfiguration(BasalAreaCalculatorSpecies sp) {
                if (!_dict.ContainsKey(sp)) {
                    throw new HeurekaConfigurationErrorException("Invalid species for thinning guide");
                }
                return _dict[sp];
            }

            /// <summary>
            /// Pine's CoefficientsBefore count is returned as the count for all species, and an
            /// empty dictionary gives 0.
            /// </summary>
            public int GetNumberOfCoefficients() {
                if (_dict.Count == 0) {
                    return 0;
                } else {
                    return _dict[BasalAreaCalculatorSpecies.Pine].CoefficientsBefore.NumberOfCoefficients;
                }
            }

            /// <summary>
            /// Pairwise species comparison with each configuration's own Equals, in the order pine,
            /// spruce, deciduous, beech, oak, contorta.
            /// </summary>
            public bool Equals(IngvarThinningGuideSettings other) {
                return
                    this.Pine.Equals(other.Pine) &&
                    this.Spruce.Equals(other.Spruce) &&
                    this.Deciduous.Equals(other.Deciduous) &&
                    this.Beech.Equals(other.Beech) &&
                    this.Oak.Equals(other.Oak) &&
                    this.Contorta.Equals(other.Contorta);
            }

            public override bool Equals(object obj) {
                IngvarThinningGuideSettings other = obj as IngvarThinningGuideSettings;
                return other != null && this.Equals(other);
            }

            public override int GetHashCode() {
                return base.GetHashCode();
            }

            /// <summary>
            /// A fresh dictionary filled with cloned entries keeps the copy independent of the
            /// original, since MemberwiseClone alone would share the same dictionary. Handlers are
            /// cleared on the copy, and no notification fires while it is being filled.
            /// </summary>
            public new IngvarThinningGuideSettings Clone() {
                IngvarThinningGuideSettings bas = (IngvarThinningGuideSettings)this.MemberwiseClone();
                bas.ClearEventHandlers();
                bas._dict = new Dictionary<BasalAreaCalculatorSpecies, IngvarThinningGuideSpeciesConfiguration>();
                foreach (BasalAreaCalculatorSpecies sp in this._dict.Keys) {
                    bas._dict.Add(sp, this._dict[sp].Clone());
                }
                return bas;
            }
            object ICloneable.Clone() {
                return Clone();
            }
            public override string ToString() {
                return String.Join("\r\n", this.Pine, this.Spruce, this.Deciduous, this.Beech, this.Oak, this.Contorta);
            }

            [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
            [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(SerializationInfo info, StreamingContext context) {
                // Writes in the order pine, spruce, deciduous, oak, beech, contorta, matching the
                // reads in the protected constructor. The two must change together.
                using (SerializationWriter writer = SerializationWriter.GetWriter()) {
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Pine]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Spruce]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Deciduous]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Oak]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Beech]);
                    writer.WriteObject(this._dict[BasalAreaCalculatorSpecies.Contorta]);
                    writer.AddToInfo(info, null);
                }
            }
        }


        [Serializable()]
        public partial class StemDensityThinningGuideSettings :
            UndoablePropertyChangedBase,
            ICloneable,
            ISerializable,
            IEquatable<StemDensityThinningGuideSettings> {

            /// <summary>
            /// The stem density variant keeps its per-species configurations in a dictionary keyed
            /// by species, with StemDensityThinningGuideSpeciesConfiguration as the value type.
            /// </summary>
            private Dictionary<BasalAreaCalculatorSpecies, StemDensityThinningGuideSpeciesConfiguration> _dict = new Dictionary<BasalAreaCalculatorSpecies, StemDensityThinningGuideSpeciesConfiguration>();


            /// <summary>
            /// Fills the dictionary with a default configuration for each of the six species,
            /// constructed with its species. Each key is added once, so Dictionary.Add raises no
            /// duplicate-key error.
            /// </summary>
            public StemDensityThinningGuideSettings() {
                this._dict.Add(BasalAreaCalculatorSpecies.Pine, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine));
                this._dict.Add(BasalAreaCalculatorSpecies.Spruce, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce));
                this._dict.Add(BasalAreaCalculatorSpecies.Deciduous, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous));
                this._dict.Add(BasalAreaCalculatorSpecies.Oak, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak));
                this._dict.Add(BasalAreaCalculatorSpecies.Beech, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech));
                this._dict.Add(BasalAreaCalculatorSpecies.Contorta, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta));
            }
        }
        #endregion
    }
}
