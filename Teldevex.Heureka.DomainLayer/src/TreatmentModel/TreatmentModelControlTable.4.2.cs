/*
 * Holds three nested settings types for thinning guides. Each keeps a private dictionary from
 * BasalAreaCalculatorSpecies to a per-species configuration, and its constructors fill it with
 * Pine, Spruce, Deciduous, Oak, Beech and Contorta. Typed properties and GetConfiguration read
 * from that dictionary, and every property setter replaces one entry and raises a change
 * notification carrying the settings class name. Clone rebuilds the dictionary from per-species
 * clones, the Equals overloads compare entry by entry, and ToString joins the entries' text.
 * GetObjectData writes the six entries and the protected serialization constructor reads them
 * back, so the two must keep one fixed order.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.StandExpansion;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using System.Security.Permissions;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Configuration for the <see cref="TreatmentModel.Treatment_SE"/> class.
    /// </summary>
    public partial class TreatmentModelControlTable : ControlTable, ICloneable
    {
        /// <summary>
        /// Configuration for the thinning guide
        /// </summary>
        public partial class IngvarThinningGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<IngvarThinningGuideSettings>
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="pine"></param>
            /// <param name="spruce"></param>
            /// <param name="deciduous"></param>
            /// <param name="oak"></param>
            /// <param name="beech"></param>
            /// <param name="contorta"></param>
            public IngvarThinningGuideSettings(IngvarThinningGuideSpeciesConfiguration pine, IngvarThinningGuideSpeciesConfiguration spruce,
                IngvarThinningGuideSpeciesConfiguration deciduous, IngvarThinningGuideSpeciesConfiguration oak, 
                IngvarThinningGuideSpeciesConfiguration beech, IngvarThinningGuideSpeciesConfiguration contorta)
            {
                // Each species key is added exactly once; Dictionary.Add throws ArgumentException
                // on a duplicate key, so this constructor needs _dict to hold none of these keys
                // yet. Arguments are stored as given, with no null check.
                _dict.Add(BasalAreaCalculatorSpecies.Pine, pine);
                _dict.Add(BasalAreaCalculatorSpecies.Spruce, spruce);
                _dict.Add(BasalAreaCalculatorSpecies.Deciduous, deciduous);
                // Oak is added before Beech, matching the serialization order; typed properties
                // look entries up by key, so insertion order does not affect them.
                _dict.Add(BasalAreaCalculatorSpecies.Oak, oak);
                _dict.Add(BasalAreaCalculatorSpecies.Beech, beech);
                _dict.Add(BasalAreaCalculatorSpecies.Contorta, contorta);
            }

            /// <summary>
            /// Serialization constructor
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            protected IngvarThinningGuideSettings(SerializationInfo info, StreamingContext context)
            {
                // GetReader unpacks what GetObjectData stored in info through AddToInfo, and the
                // using block disposes the reader after the six reads.
                using (SerializationReader reader = SerializationReader.GetReader(info, null))
                {
                    // ReadObject returns entries in the order they were written, so Pine, Spruce,
                    // Deciduous, Oak, Beech, Contorta must mirror GetObjectData exactly; swapping
                    // two lines would file one species' coefficients under another key, and the
                    // cast throws InvalidCastException if a stored object has another type.
                    _dict.Add(BasalAreaCalculatorSpecies.Pine, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Spruce, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Deciduous, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Oak, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Beech, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Contorta, (IngvarThinningGuideSpeciesConfiguration)reader.ReadObject());
                }
            }



            /// <summary>
            /// Configuration for Pine
            /// </summary>
            [Description("Coefficients for Pine in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Pine
            {
                // The indexer throws KeyNotFoundException if Pine is absent; every constructor
                // shown adds it, so the getter returns whatever was stored there, including a null
                // passed to a constructor or setter.
                get { return _dict[BasalAreaCalculatorSpecies.Pine]; }
                // Indexer assignment replaces the existing entry instead of adding one, so it
                // never throws on an existing key; the notification name is the class name, not
                // the property name, so a listener cannot tell which species changed.
                set { _dict[BasalAreaCalculatorSpecies.Pine] = value; NotifyPropertyChanged("IngvarThinningGuideSettings"); }
            }

            /// <summary>
            /// Configuration for Spruce
            /// </summary>
            [Description("Coefficients for Spruce in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Spruce
            {
                get { return _dict[BasalAreaCalculatorSpecies.Spruce]; }
                // As with Pine, the setter overwrites only the Spruce entry and raises the same
                // class-name notification.
                set { _dict[BasalAreaCalculatorSpecies.Spruce] = value; NotifyPropertyChanged("IngvarThinningGuideSettings"); }
            }
            /// <summary>
            /// Configuration for Deciduous
            /// </summary>
            [Description("Coefficients for Deciduous in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Deciduous
            {
                get { return _dict[BasalAreaCalculatorSpecies.Deciduous]; }
                // Same replace-then-notify pattern; no value check is made before the entry is
                // overwritten.
                set { _dict[BasalAreaCalculatorSpecies.Deciduous] = value; NotifyPropertyChanged("IngvarThinningGuideSettings"); }
            }
            /// <summary>
            /// Configuration for Oak
            /// </summary>
            [Description("Coefficients for oak in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Oak
            {
                get { return _dict[BasalAreaCalculatorSpecies.Oak]; }
                // Replacing Oak leaves the other five entries untouched; listeners receive the
                // same notification name as for any other species.
                set { _dict[BasalAreaCalculatorSpecies.Oak] = value; NotifyPropertyChanged("IngvarThinningGuideSettings"); }
            }
            /// <summary>
            /// Configuration for Beech
            /// </summary>
            [Description("Coefficients for beech in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Beech
            {
                get { return _dict[BasalAreaCalculatorSpecies.Beech]; }
                // Same pattern for Beech; because Clone gives each copy its own dictionary, this
                // assignment affects only the current object.
                set { _dict[BasalAreaCalculatorSpecies.Beech] = value; NotifyPropertyChanged("IngvarThinningGuideSettings"); }
            }

            /// <summary>
            /// Configuration for Contorta
            /// </summary>
            [Description("Coefficients for contorta in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual IngvarThinningGuideSpeciesConfiguration Contorta
            {
                get { return _dict[BasalAreaCalculatorSpecies.Contorta]; }
                // Contorta follows the same replace-then-notify pattern as the other five species
                // properties.
                set { _dict[BasalAreaCalculatorSpecies.Contorta] = value; NotifyPropertyChanged("IngvarThinningGuideSettings"); }
            }

            /// <summary>
            /// Gets configuration for a specific species
            /// </summary>
            /// <param name="sp"></param>
            /// <returns></returns>
            public IngvarThinningGuideSpeciesConfiguration GetConfiguration(BasalAreaCalculatorSpecies sp)
            {
                // The explicit key check turns an unknown species into
                // HeurekaConfigurationErrorException instead of the KeyNotFoundException the
                // indexer would throw, so callers see it as a configuration error.
                if (!_dict.ContainsKey(sp))
                    throw new HeurekaConfigurationErrorException("Invalid species for thinning guide");
                return _dict[sp];
            }



            /// <summary>
            /// Number of coefficients in terms of model
            /// </summary>
            /// <returns>Number of coefficients not including -1</returns>
            public int GetNumberOfCoefficients()
            {
                // An empty map yields 0 before any lookup. With entries present, the count is
                // taken from Pine alone: if every species' CoefficientsBefore has 4 coefficients
                // the result is 4, and other species are never consulted.
                if (_dict.Count == 0)
                    return 0;
                return _dict[BasalAreaCalculatorSpecies.Pine].CoefficientsBefore.NumberOfCoefficients;
            }

            /// <summary>
            /// Used for cloning and undo
            /// </summary>
            /// <param name="other"></param>
            /// <returns></returns>
            public bool Equals(IngvarThinningGuideSettings other)
            {
                // Compares the six entries pairwise with each configuration's own Equals and stops
                // at the first mismatch. other must be non-null, since its properties are read
                // directly; the object overload filters null before calling here.
                return (this.Pine.Equals(other.Pine) && 
                    this.Spruce.Equals(other.Spruce) &&
                    this.Deciduous.Equals(other.Deciduous) &&
                    this.Beech.Equals(other.Beech) && 
                    this.Oak.Equals(other.Oak) &&
                    this.Contorta.Equals(other.Contorta));
            }

            /// <summary>
            /// Used for cloning and undo
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public override bool Equals(object obj)
            {
                // The as cast yields null both for null and for an object of another type, and the
                // null check then returns false without reaching the typed overload.
                IngvarThinningGuideSettings cnst = obj as IngvarThinningGuideSettings;
                return cnst != null && this.Equals(cnst);
            }
            /// <summary>
            /// Used for cloning and undo without making a difference
            /// </summary>
            /// <returns></returns>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Linkable reference for cloning
            /// </summary>
            /// <returns></returns>
            public IngvarThinningGuideSettings Clone()
            {
                // MemberwiseClone copies every field by reference, so until the next steps the
                // copy shares the dictionary and any delegate fields with the original.
                IngvarThinningGuideSettings clone = (IngvarThinningGuideSettings)this.MemberwiseClone();
                // Handlers are cleared on the copy before it is returned, so its later
                // notifications are not delivered to subscribers copied from the original.
                clone.ClearEventHandlers();
                // A fresh dictionary gives the clone its own species map, so a setter on either
                // object replaces an entry only in that object.
                clone._dict = new Dictionary<BasalAreaCalculatorSpecies, IngvarThinningGuideSpeciesConfiguration>();
                foreach (var sp in _dict.Keys)
                    clone._dict.Add(sp, _dict[sp].Clone());
                return clone;
            }
            /// <summary>
            /// Implementation of <see cref="ICloneable"/>
            /// </summary>
            /// <returns></returns>
            object ICloneable.Clone()
            {
                // The explicit ICloneable member forwards to the typed Clone, so both routes
                // produce the same kind of copy.
                return this.Clone();
            }

            /// <summary>
            /// Long human readable version
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // string.Join calls ToString on each entry and separates them with CRLF, one
                // species per line. This order puts Beech before Oak, unlike the serialization
                // order.
                return string.Join("\r\n",
                    new object[] { Pine, Spruce, Deciduous, Beech, Oak, Contorta });
            }
            /// <summary>
            /// Serialization
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // WriteObject calls collect the entries, and AddToInfo stores them into info;
                // AddToInfo must run after the last write and inside the using block, before the
                // writer is disposed.
                using (SerializationWriter writer = SerializationWriter.GetWriter())
                {
                    // The write order Pine, Spruce, Deciduous, Oak, Beech, Contorta is the
                    // contract with the serialization constructor; any species written here must
                    // be read there at the same position.
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Pine]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Spruce]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Deciduous]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Oak]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Beech]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Contorta]);
                    writer.AddToInfo(info, null);
                }
            }

        }

        /// <summary>
        /// Configuration for stem density (HTO) thinning guide
        /// </summary>
        [Serializable()]
        public class StemDensityThinningGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<StemDensityThinningGuideSettings>
        {
            /// <summary>
            /// Species map behind every property and method of this type. It is initialised at its
            /// declaration, so each constructor starts from an empty map and its six Add calls
            /// cannot collide.
            /// </summary>
            Dictionary<BasalAreaCalculatorSpecies, StemDensityThinningGuideSpeciesConfiguration> _dict = new Dictionary<BasalAreaCalculatorSpecies, StemDensityThinningGuideSpeciesConfiguration>();

            /// <summary>
            /// Constructor with default values
            /// </summary>
            public StemDensityThinningGuideSettings()
            {
                // Each default configuration is built from its own species key, so the entry filed
                // under Pine is constructed with Pine, and so on for all six.
                _dict.Add(BasalAreaCalculatorSpecies.Pine, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine));
                _dict.Add(BasalAreaCalculatorSpecies.Spruce, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce));
                _dict.Add(BasalAreaCalculatorSpecies.Deciduous, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous));
                _dict.Add(BasalAreaCalculatorSpecies.Oak, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak));
                _dict.Add(BasalAreaCalculatorSpecies.Beech, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech));
                _dict.Add(BasalAreaCalculatorSpecies.Contorta, new StemDensityThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta));
            }

            /// <summary>
            /// Species based constructor
            /// </summary>
            /// <param name="pine"></param>
            /// <param name="spruce"></param>
            /// <param name="deciduous"></param>
            /// <param name="oak"></param>
            /// <param name="beech"></param>
            /// <param name="contorta"></param>
            public StemDensityThinningGuideSettings(StemDensityThinningGuideSpeciesConfiguration pine, StemDensityThinningGuideSpeciesConfiguration spruce,
                StemDensityThinningGuideSpeciesConfiguration deciduous, StemDensityThinningGuideSpeciesConfiguration oak,
                StemDensityThinningGuideSpeciesConfiguration beech, StemDensityThinningGuideSpeciesConfiguration contorta)
            {
                // Arguments are filed by position: the fourth parameter becomes Oak and the fifth
                // Beech, so a caller who swaps them stores the configurations under the wrong
                // keys. Values are kept as given, with no null check.
                _dict.Add(BasalAreaCalculatorSpecies.Pine, pine);
                _dict.Add(BasalAreaCalculatorSpecies.Spruce, spruce);
                _dict.Add(BasalAreaCalculatorSpecies.Deciduous, deciduous);
                _dict.Add(BasalAreaCalculatorSpecies.Oak, oak);
                _dict.Add(BasalAreaCalculatorSpecies.Beech, beech);
                _dict.Add(BasalAreaCalculatorSpecies.Contorta, contorta);
            }

            /// <summary>
            /// Serialization constructor
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            protected StemDensityThinningGuideSettings(SerializationInfo info, StreamingContext context)
            {
                // The reader unpacks the data GetObjectData placed in info, and the using block
                // disposes it after the six reads.
                using (SerializationReader reader = SerializationReader.GetReader(info, null))
                {
                    // The six reads follow the same order as the writes in GetObjectData; the
                    // count and order must stay in step with that method, or entries land under
                    // the wrong species or the cast fails.
                    _dict.Add(BasalAreaCalculatorSpecies.Pine, (StemDensityThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Spruce, (StemDensityThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Deciduous, (StemDensityThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Oak, (StemDensityThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Beech, (StemDensityThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Contorta, (StemDensityThinningGuideSpeciesConfiguration)reader.ReadObject());
                }
            }

            /// <summary>
            /// Configuration for Pine
            /// </summary>
            [Description("Coefficients for Pine in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual StemDensityThinningGuideSpeciesConfiguration Pine
            {
                // Returns the stored Pine entry; a missing key would throw KeyNotFoundException,
                // but both public constructors add it.
                get { return _dict[BasalAreaCalculatorSpecies.Pine]; }
                // The notification name for every species setter is
                // StemDensityThinningGuideSettings, so a listener reacts to any species change the
                // same way.
                set { _dict[BasalAreaCalculatorSpecies.Pine] = value; NotifyPropertyChanged("StemDensityThinningGuideSettings"); }
            }

            /// <summary>
            /// Configuration for Spruce
            /// </summary>
            [Description("Coefficients for Spruce in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual StemDensityThinningGuideSpeciesConfiguration Spruce
            {
                get { return _dict[BasalAreaCalculatorSpecies.Spruce]; }
                // The same replace-then-notify pattern as Pine, limited to the Spruce entry.
                set { _dict[BasalAreaCalculatorSpecies.Spruce] = value; NotifyPropertyChanged("StemDensityThinningGuideSettings"); }
            }
            /// <summary>
            /// Configuration for Deciduous
            /// </summary>
            [Description("Coefficients for Deciduous in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual StemDensityThinningGuideSpeciesConfiguration Deciduous
            {
                get { return _dict[BasalAreaCalculatorSpecies.Deciduous]; }
                set { _dict[BasalAreaCalculatorSpecies.Deciduous] = value; NotifyPropertyChanged("StemDensityThinningGuideSettings"); }
            }
            /// <summary>
            /// Configuration for Oak
            /// </summary>
            [Description("Coefficients for oak in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual StemDensityThinningGuideSpeciesConfiguration Oak
            {
                get { return _dict[BasalAreaCalculatorSpecies.Oak]; }
                // Overwrites only the Oak entry; the value is not checked before it replaces the
                // old configuration.
                set { _dict[BasalAreaCalculatorSpecies.Oak] = value; NotifyPropertyChanged("StemDensityThinningGuideSettings"); }
            }
            /// <summary>
            /// Configuration for Beech
            /// </summary>
            [Description("Coefficients for beech in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual StemDensityThinningGuideSpeciesConfiguration Beech
            {
                get { return _dict[BasalAreaCalculatorSpecies.Beech]; }
                set { _dict[BasalAreaCalculatorSpecies.Beech] = value; NotifyPropertyChanged("StemDensityThinningGuideSettings"); }
            }

            /// <summary>
            /// Configuration for Contorta
            /// </summary>
            [Description("Coefficients for contorta in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual StemDensityThinningGuideSpeciesConfiguration Contorta
            {
                get { return _dict[BasalAreaCalculatorSpecies.Contorta]; }
                // Contorta uses the same replace-then-notify pattern as the other species
                // properties.
                set { _dict[BasalAreaCalculatorSpecies.Contorta] = value; NotifyPropertyChanged("StemDensityThinningGuideSettings"); }
            }



            /// <summary>
            /// Gets configuration for a species
            /// </summary>
            /// <param name="sp"></param>
            /// <returns></returns>
            public StemDensityThinningGuideSpeciesConfiguration GetConfiguration(BasalAreaCalculatorSpecies sp)
            {
                // An absent key raises HeurekaConfigurationErrorException instead of
                // KeyNotFoundException, matching the Ingvar settings.
                if (!_dict.ContainsKey(sp))
                    throw new HeurekaConfigurationErrorException("Invalid species for thinning guide");
                return _dict[sp];
            }



            /// <summary>
            /// Number of coefficients in terms of model
            /// </summary>
            /// <returns>Number of coefficients including -1</returns>
            public int GetNumberOfCoefficients()
            {
                // An empty map yields 0. Otherwise Pine's Coefficients, not CoefficientsBefore as
                // in the Ingvar settings, gives the count for all species; for example, six
                // species each holding 3 coefficients return 3.
                if (_dict.Count == 0)
                    return 0;
                return _dict[BasalAreaCalculatorSpecies.Pine].Coefficients.NumberOfCoefficients;
            }

            /// <summary>
            /// Cloning and Undo
            /// </summary>
            /// <param name="other"></param>
            /// <returns></returns>
            public bool Equals(StemDensityThinningGuideSettings other)
            {
                // Pairwise comparison of the six entries that stops at the first mismatch; other
                // must be non-null, because its properties are dereferenced directly.
                return (this.Pine.Equals(other.Pine) &&
                    this.Spruce.Equals(other.Spruce) &&
                    this.Deciduous.Equals(other.Deciduous) &&
                    this.Beech.Equals(other.Beech) &&
                    this.Oak.Equals(other.Oak) &&
                    this.Contorta.Equals(other.Contorta));
            }

            /// <summary>
            /// Cloning and Undo
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public override bool Equals(object obj)
            {
                // A null or differently typed obj becomes null here, and the check returns false
                // without calling the typed overload.
                StemDensityThinningGuideSettings cnst = obj as StemDensityThinningGuideSettings;
                return cnst != null && this.Equals(cnst);
            }
            /// <summary>
            /// Cloning and Undo
            /// </summary>
            /// <returns></returns>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Linkable clone
            /// </summary>
            /// <returns></returns>
            public StemDensityThinningGuideSettings Clone()
            {
                // MemberwiseClone shares the dictionary and any delegate fields with the original;
                // the next lines detach the copy from both.
                StemDensityThinningGuideSettings clone = (StemDensityThinningGuideSettings)this.MemberwiseClone();
                clone.ClearEventHandlers();
                // Replacing the dictionary keeps setters on the clone from altering the original's
                // entries, which a shared map would allow.
                clone._dict = new Dictionary<BasalAreaCalculatorSpecies, StemDensityThinningGuideSpeciesConfiguration>();
                foreach (var sp in _dict.Keys)
                    clone._dict.Add(sp, _dict[sp].Clone());
                return clone;
            }
            /// <summary>
            /// Cloning
            /// </summary>
            /// <returns></returns>
            object ICloneable.Clone()
            {
                // Forwards to the typed Clone so that callers using ICloneable get the same
                // detached copy.
                return this.Clone();
            }

            /// <summary>
            /// Long human readable version
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // One line per species, joined with CRLF, with Beech listed before Oak.
                return string.Join("\r\n",
                    new object[] { Pine, Spruce, Deciduous, Beech, Oak, Contorta });
            }

            /// <summary>
            /// Serialization
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
            [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                // All six WriteObject calls must come before AddToInfo, which stores the collected
                // data into info while the writer is still undisposed.
                using (SerializationWriter writer = SerializationWriter.GetWriter())
                {
                    // This order must match the reads in the serialization constructor position by
                    // position.
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Pine]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Spruce]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Deciduous]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Oak]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Beech]);
                    writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Contorta]);
                    // Storing into info is the last step; writes made after it would not reach the
                    // stream.
                    writer.AddToInfo(info, null);
                }
            }
        }
        /// <summary>
        /// Configuration for SKS' thinning guidelines.
        /// </summary>
        [Serializable()]
        public partial class SKSThinningGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<SKSThinningGuideSettings>
        {
            /// <summary>
            /// Species map initialised at its declaration, so each constructor begins with no
            /// entries and its six Add calls cannot collide.
            /// </summary>
            Dictionary<BasalAreaCalculatorSpecies, SKSThinningGuideSpeciesConfiguration> _dict = new Dictionary<BasalAreaCalculatorSpecies, SKSThinningGuideSpeciesConfiguration>();

            /// <summary>
            /// Default constructor
            /// </summary>
            public SKSThinningGuideSettings()
            {
                // Each default configuration is built from its own species key, giving six
                // independent entries.
                _dict.Add(BasalAreaCalculatorSpecies.Pine, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine));
                _dict.Add(BasalAreaCalculatorSpecies.Spruce, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce));
                _dict.Add(BasalAreaCalculatorSpecies.Deciduous, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous));
                _dict.Add(BasalAreaCalculatorSpecies.Oak, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak));
                _dict.Add(BasalAreaCalculatorSpecies.Beech, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech));
                _dict.Add(BasalAreaCalculatorSpecies.Contorta, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta));
            }

            /// <summary>
            /// Species based constructor
            /// </summary>
            /// <param name="pine"></param>
            /// <param name="spruce"></param>
            /// <param name="deciduous"></param>
            /// <param name="oak"></param>
            /// <param name="beech"></param>
            /// <param name="contorta"></param>
            public SKSThinningGuideSettings(SKSThinningGuideSpeciesConfiguration pine, SKSThinningGuideSpeciesConfiguration spruce,
                SKSThinningGuideSpeciesConfiguration deciduous, SKSThinningGuideSpeciesConfiguration oak,
                SKSThinningGuideSpeciesConfiguration beech, SKSThinningGuideSpeciesConfiguration contorta)
            {
                // Positional arguments are filed under fixed keys, with oak fourth and beech
                // fifth; a swapped call misfiles them, and no null check is made.
                _dict.Add(BasalAreaCalculatorSpecies.Pine, pine);
                _dict.Add(BasalAreaCalculatorSpecies.Spruce, spruce);
                _dict.Add(BasalAreaCalculatorSpecies.Deciduous, deciduous);
                _dict.Add(BasalAreaCalculatorSpecies.Oak, oak);
                _dict.Add(BasalAreaCalculatorSpecies.Beech, beech);
                _dict.Add(BasalAreaCalculatorSpecies.Contorta, contorta);
            }

            /// <summary>
            /// Serialization constructor
            /// </summary>
            /// <param name="info"></param>
            /// <param name="context"></param>
            protected SKSThinningGuideSettings(SerializationInfo info, StreamingContext context)
            {
                // The reader unpacks the serialized entries from info and is disposed when the
                // block ends.
                using (SerializationReader reader = SerializationReader.GetReader(info, null))
                {
                    // Six reads fill the map in the fixed order Pine, Spruce, Deciduous, Oak,
                    // Beech, Contorta, which must match the order the entries were written in.
                    _dict.Add(BasalAreaCalculatorSpecies.Pine, (SKSThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Spruce, (SKSThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Deciduous, (SKSThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Oak, (SKSThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Beech, (SKSThinningGuideSpeciesConfiguration)reader.ReadObject());
                    _dict.Add(BasalAreaCalculatorSpecies.Contorta, (SKSThinningGuideSpeciesConfiguration)reader.ReadObject());
                }
            }

            /// <summary>
            /// Configuration for Pine
            /// </summary>
            [Description("Coefficients for Pine in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual SKSThinningGuideSpeciesConfiguration Pine
            {
                // The getter reads the Pine entry that every shown constructor adds; a null stored
                // by a setter is returned as is.
                get { return _dict[BasalAreaCalculatorSpecies.Pine]; }
                // The setter replaces the entry and raises SKSThinningGuideSettings as the change
                // name, the same for every species property.
                set { _dict[BasalAreaCalculatorSpecies.Pine] = value; NotifyPropertyChanged("SKSThinningGuideSettings"); }
            }

            /// <summary>
            /// Configuration for Spruce
            /// </summary>
            [Description("Coefficients for Spruce in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual SKSThinningGuideSpeciesConfiguration Spruce
            {
                get { return _dict[BasalAreaCalculatorSpecies.Spruce]; }
                // Overwrites only the Spruce entry and then raises the shared class-name
                // notification.
                set { _dict[BasalAreaCalculatorSpecies.Spruce] = value; NotifyPropertyChanged("SKSThinningGuideSettings"); }
            }
            /// <summary>
            /// Configuration for Deciduous
            /// </summary>
            [Description("Coefficients for Deciduous in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual SKSThinningGuideSpeciesConfiguration Deciduous
            {
                get { return _dict[BasalAreaCalculatorSpecies.Deciduous]; }
                set { _dict[BasalAreaCalculatorSpecies.Deciduous] = value; NotifyPropertyChanged("SKSThinningGuideSettings"); }
            }
            /// <summary>
            /// Configuration for Oak
            /// </summary>
            [Description("Coefficients for oak in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual SKSThinningGuideSpeciesConfiguration Oak
            {
                get { return _dict[BasalAreaCalculatorSpecies.Oak]; }
                // The same pattern for Oak; Dictionary indexer assignment never throws for an
                // existing key.
                set { _dict[BasalAreaCalculatorSpecies.Oak] = value; NotifyPropertyChanged("SKSThinningGuideSettings"); }
            }
            /// <summary>
            /// Configuration for Beech
            /// </summary>
            [Description("Coefficients for beech in calculation of basal area for thinning guide"), Browsable(false)]
            public virtual SKSThinningGuideSpeciesConfiguration Beech
            {
                get { return _dict[BasalAreaCalculatorSpecies.Beech]; }
                // Replacing Beech leaves the remaining entries, including Contorta, unchanged, and
                // listeners receive the shared class-name notification.
                set { _dict[BasalAreaCalculatorSpecies.Beech] = value; NotifyPropertyChanged("SKSThinningGuideSettings"); }
            }

        }

    }
}
