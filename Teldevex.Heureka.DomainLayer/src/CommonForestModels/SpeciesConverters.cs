/*
 * Wraps species codes, species-group codes and cleaning-configuration markers in one equatable,
 * serializable container, so they can be listed together, shown by name and used as dictionary
 * keys. Each code constructor fills both codes, deriving the missing one through
 * SpeciesCodeConverter, and records which kind it holds. The static factory methods build ordered
 * option lists from these containers. Equality and hashing depend only on the wrapped enum value,
 * so its enum type and value decide identity. The file also holds an extension that folds
 * per-species values into per-group totals, and a resource-backed converter for the marker enum.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels {
    public static class ConvertExtension {
        /// <summary>
        /// Walks only the entries present in the species dictionary and maps each species to its
        /// group through SpeciesCodeConverter. It adds each value into that group's entry, so
        /// species that share a group are summed.
        /// </summary>
        public static SpeciesCollection ToSpeciesCollection(this SpeciesDict speciesDict) {
            var newSpc = new SpeciesCollection();
            foreach (var spc in speciesDict) {
                var spg = SpeciesCodeConverter.GetSpeciesGroupCode(spc.Key);
                newSpc[spg] += spc.Value;
            }
            return newSpc;
        }
    }

    /// <summary>
    /// Class to wrap <see cref="SpeciesCode"/>, which is an enumerated value and implements types converters.
    /// Note that the GetHashCode method is also implemented so it is suitable as a key in a hashed data structure (e.g. Dictionary).
    /// </summary>
    [Serializable]
    public class SpeciesEnumContainer : ISerializable, IEquatable<SpeciesEnumContainer> {
        #region Private Fields

        /// <summary>
        /// Boxed value of whichever enum the constructor received. Its runtime type tells the three
        /// kinds of container apart, and Equals and GetHashCode use only this field.
        /// </summary>
        private readonly Enum _enum;

        /// <summary>
        /// If the container represents a speciesGroup then this property tells which group it represents.
        /// </summary>
        private readonly SpeciesGroupCode _speciesGroupCode;

        /// <summary>
        /// If the container represents a species then this property tells which species it represents.
        /// </summary>
        private readonly SpeciesCode _speciesCode;

        /// <summary>
        /// Records which kind the container holds: the SpeciesGroupCode or SpeciesCode member for
        /// code containers, or the marker value itself for the third constructor.
        /// </summary>
        private readonly HeurekaCleaningConfigurationSpecies _configurationSpecies;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for speciesGroupContainer.
        /// </summary>
        /// <param name="speciesGroupCode"></param>
        public SpeciesEnumContainer(SpeciesGroupCode speciesGroupCode) {
            _configurationSpecies = HeurekaCleaningConfigurationSpecies.SpeciesGroupCode;
            _speciesGroupCode = speciesGroupCode;
            // The species code is derived from the group, so both code properties are filled
            // whichever constructor is used.
            _speciesCode = SpeciesCodeConverter.GetSpeciesCode(speciesGroupCode);
            // Boxed as SpeciesGroupCode, so EnumType reports the group enum and a group never
            // equals a species with the same numeric value.
            _enum = (SpeciesGroupCode)speciesGroupCode;
        }

        /// <summary>
        /// Constructor for specieCode container
        /// </summary>
        /// <param name="speciesCode"></param>
        public SpeciesEnumContainer(SpeciesCode speciesCode) {
            _configurationSpecies = HeurekaCleaningConfigurationSpecies.SpeciesCode;
            _speciesCode = speciesCode;
            // The group is derived from the species, mirroring the group constructor.
            _speciesGroupCode = SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode);
            _enum = (SpeciesCode)speciesCode;
        }

        /// <summary>
        /// Constructor for speciesCleaningCondition container.
        /// </summary>
        /// <param name="cleaningConfigurationSpecies"></param>
        public SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies cleaningConfigurationSpecies) {
            // Marker containers carry no real species: both codes are Unknown and the marker
            // itself is the wrapped enum.
            _configurationSpecies = cleaningConfigurationSpecies;
            _speciesGroupCode = SpeciesGroupCode.Unknown;
            _speciesCode = SpeciesCode.Unknown;
            _enum = cleaningConfigurationSpecies;
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public SpeciesEnumContainer(SerializationInfo info, StreamingContext context) {
            // Data without a Version entry is read as version 0.
            int version = 0;
            if (SerializationHelper.GetSerializedNames(info).Contains("Version")) {
                version = info.GetInt32("Version");
            }
            // Only version 1 restores state. Any other version leaves every field at its default,
            // so _enum stays null.
            switch (version) {
                case 1:
                    using (var reader = SerializationReader.GetReader(info)) {
                        // Reads fields in the exact order GetObjectData writes them: enum,
                        // configuration kind, group code, species code. Changing either side alone
                        // misaligns the fields.
                        _enum = (Enum)reader.ReadObject();
                        _configurationSpecies = (HeurekaCleaningConfigurationSpecies)reader.ReadObject();
                        _speciesGroupCode = (SpeciesGroupCode)reader.ReadObject();
                        _speciesCode = (SpeciesCode)reader.ReadObject();
                    }
                    break;
            }
        }
        #endregion

        #region Properties

        public SpeciesEnumContainer This => this;

        public Enum SpeciesEnum => _enum;

        public Type EnumType => _enum.GetType();

        public string Name {
            get {
                // The None marker shows a prompt text from resources instead of its enum name.
                // Every other value is converted through ResourceEnumConverter.
                if (_configurationSpecies == HeurekaCleaningConfigurationSpecies.None) return Resources.SpeciesEnumContainer_Select_species;
                return ResourceEnumConverter.ConvertToString(_enum);
            }
        }

        /// <summary>
        /// Round-trips through the value's name and Enum.Parse to get the underlying integer of the
        /// wrapped enum, whatever its enum type.
        /// </summary>
        public int Value => Convert.ToInt32(Enum.Parse(EnumType, _enum.ToString()));

        public HeurekaCleaningConfigurationSpecies ConfigurationSpecies => _configurationSpecies;

        public SpeciesGroupCode SpeciesGroupCode => _speciesGroupCode;

        public SpeciesCode SpeciesCode => _speciesCode;

        #endregion

        #region Methods

        public override bool Equals(object obj) {
            if (!(obj is SpeciesEnumContainer speciaCont)) {
                return false;
            }
            return Equals(speciaCont);
        }

        public bool Equals(SpeciesEnumContainer other) {
            // Enum.Equals compares both enum type and value, so containers from different
            // constructors stay unequal even when their numeric values match.
            return SpeciesEnum.Equals(other.SpeciesEnum);
        }

        public override string ToString() {
            return Name;
        }

        public override int GetHashCode() {
            // Hashes the same wrapped value that Equals compares, keeping equal containers on
            // equal hashes.
            return SpeciesEnum.GetHashCode();
        }

        public SpeciesEnumContainer Clone() {
            // A shallow copy: the clone shares the boxed enum, which cannot change, and copies the
            // readonly codes.
            return (SpeciesEnumContainer)this.MemberwiseClone();
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            // The version written here selects the read branch in the serialization constructor.
            // Fields are written in the order that constructor reads them.
            info.AddValue("Version", 1);
            using (var writer = SerializationWriter.GetWriter()) {
                writer.WriteObject(_enum);
                writer.WriteObject(_configurationSpecies);
                writer.WriteObject(_speciesGroupCode);
                writer.WriteObject(_speciesCode);
                writer.AddToInfo(info);
            }
        }

        public static List<SpeciesEnumContainer> GetSpeciesEnumsOnly() {
            var speciesEnumList = new List<SpeciesEnumContainer>();
            // Enum.GetValues yields every declared SpeciesCode, including Unknown, ordered by
            // value.
            foreach (SpeciesCode datdaSpc in Enum.GetValues(typeof(SpeciesCode))) {
                speciesEnumList.Add(new SpeciesEnumContainer(datdaSpc));
            }
            return speciesEnumList;
        }

        public static List<SpeciesEnumContainer> GetSpeciesEnums() {
            // The four markers, starting with None, head the list before every species.
            List<SpeciesEnumContainer> speciesEnumList = new List<SpeciesEnumContainer>{
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.None),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.SiteIndexSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.DominantSpecies),
            };

            speciesEnumList.AddRange(GetSpeciesEnumsOnly());

            return speciesEnumList;
        }

        public static List<SpeciesEnumContainer> GetSpeciesGroupEnumsOnly() {
            // A fixed list of ten groups that leaves out Unknown. Unlike
            // GetSpeciesGroupEnumsWithoutNone, it does not follow any other members of
            // SpeciesGroupCode.
            List<SpeciesEnumContainer> speciesGroupEnumList = new List<SpeciesEnumContainer>{
                new SpeciesEnumContainer(SpeciesGroupCode.Pine),
                new SpeciesEnumContainer(SpeciesGroupCode.Spruce),
                new SpeciesEnumContainer(SpeciesGroupCode.Contorta),
                new SpeciesEnumContainer(SpeciesGroupCode.Larch),
                new SpeciesEnumContainer(SpeciesGroupCode.Birch),
                new SpeciesEnumContainer(SpeciesGroupCode.Beech),
                new SpeciesEnumContainer(SpeciesGroupCode.Aspen),
                new SpeciesEnumContainer(SpeciesGroupCode.Oak),
                new SpeciesEnumContainer(SpeciesGroupCode.SouthernBroadleaf),
                new SpeciesEnumContainer(SpeciesGroupCode.OtherBroadleaf)
            };

            return speciesGroupEnumList;
        }

        public static List<SpeciesEnumContainer> GetSpeciesGroupEnums() {
            List<SpeciesEnumContainer> speciesGroupEnumList = new List<SpeciesEnumContainer>{
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.None),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.SiteIndexSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.DominantSpecies),
            };

            // Same marker prefix as GetSpeciesEnums, followed by the fixed group list.
            speciesGroupEnumList.AddRange(GetSpeciesGroupEnumsOnly());

            return speciesGroupEnumList;
        }

        public static List<SpeciesEnumContainer> GetSpeciesGroupEnumsWithoutNone() {
            // Leaves out the None marker, so the list offers no empty choice.
            List<SpeciesEnumContainer> speciesGroupEnumList = new List<SpeciesEnumContainer>{
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.SiteIndexSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.DominantSpecies),
            };

            foreach (SpeciesGroupCode speciesGroup in Enum.GetValues(typeof(SpeciesGroupCode))) {
                // Unknown is skipped; every other declared group is added in value order.
                if (speciesGroup != SpeciesGroupCode.Unknown) {
                    speciesGroupEnumList.Add(new SpeciesEnumContainer(speciesGroup));
                }
            }

            return speciesGroupEnumList;
        }

        public static List<SpeciesEnumContainer> GetSpeciesAndSpeciesGroupEnums() {
            // The markers and the fixed ten groups come first, followed by every species code,
            // Unknown included.
            List<SpeciesEnumContainer> speciesEnumList = new List<SpeciesEnumContainer>{
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.None),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.SiteIndexSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.DominantSpecies),
                new SpeciesEnumContainer(SpeciesGroupCode.Pine),
                new SpeciesEnumContainer(SpeciesGroupCode.Spruce),
                new SpeciesEnumContainer(SpeciesGroupCode.Contorta),
                new SpeciesEnumContainer(SpeciesGroupCode.Larch),
                new SpeciesEnumContainer(SpeciesGroupCode.Birch),
                new SpeciesEnumContainer(SpeciesGroupCode.Beech),
                new SpeciesEnumContainer(SpeciesGroupCode.Aspen),
                new SpeciesEnumContainer(SpeciesGroupCode.Oak),
                new SpeciesEnumContainer(SpeciesGroupCode.SouthernBroadleaf),
                new SpeciesEnumContainer(SpeciesGroupCode.OtherBroadleaf)
                };

            foreach (SpeciesCode datdaSpc in Enum.GetValues(typeof(SpeciesCode))) {
                speciesEnumList.Add(new SpeciesEnumContainer(datdaSpc));
            }
            return speciesEnumList;
        }

        public static List<SpeciesEnumContainer> GetSpecialEnums() {
            // The three markers other than None, with no species or groups.
            return new List<SpeciesEnumContainer> {
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.SiteIndexSpecies),
                new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.DominantSpecies),
            };
        }

        #endregion
    }

    /// <summary>
    /// Binds ResourceEnumConverter to the marker enum and the domain resource manager; all
    /// conversion behaviour comes from the base class.
    /// </summary>
    internal class HeurekaCleaningConfigurationSpeciesConverter : ResourceEnumConverter {
        public HeurekaCleaningConfigurationSpeciesConverter()
            : base(typeof(HeurekaCleaningConfigurationSpecies), DomainLayer.Properties.Resources.ResourceManager) {
        }
    }
}
