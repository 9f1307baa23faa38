/*
 * Holds cleaning settings as one default configuration plus one configuration per species group,
 * keyed by each configuration's RegenerationSpecies. Every configuration that comes in through
 * Add, the indexer or deserialization is subscribed to. A property change inside it, like any add,
 * replace or remove, is re-raised as this object's own PropertyChanged named "this". Serialization
 * writes a version number, then the default, the count and each configuration, and the streaming
 * constructor reads them back in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning.Design;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using Serializable = System.SerializableAttribute;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    [Editor(typeof(HeurekaCleaningConfigurationEditor), typeof(UITypeEditor))]
    [SerializableAttribute()]
    public class HeurekaCleaningConfigurationDictionary : UndoablePropertyChangedBase, ICloneable, ISerializable,
                                                                IEquatable<HeurekaCleaningConfigurationDictionary>
    {
        /// <summary>
        /// Starts with a default holding a single regeneration-species entry (priority 1, 90 trees
        /// after thinning) and no per-species configurations. Every other constructor runs this
        /// first, so the dictionary is never null.
        /// </summary>
        public HeurekaCleaningConfigurationDictionary()
        {
            _defaultCleaningConfiguration = new HeurekaCleaningConfiguration();

            _defaultCleaningConfiguration.Add(new HeurekaCleaningSpeciesConfiguration(new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies))
            {
                Priority = 1,
                NumberOfTreesAfterThinning = 90
            });

            _cleaningConfigurations = new Dictionary<SpeciesGroupCode, HeurekaCleaningConfiguration>();
        }

        /// <summary>
        /// Keeps the caller's configuration by reference, replacing the default built by this().
        /// </summary>
        public HeurekaCleaningConfigurationDictionary(HeurekaCleaningConfiguration defaultConfiguration)
            : this()
        {
            _defaultCleaningConfiguration = defaultConfiguration;
        }

        /// <summary>
        /// Deep copy: the default and every entry are cloned, and Add subscribes the new instance
        /// to each clone rather than to the originals.
        /// </summary>
        private HeurekaCleaningConfigurationDictionary(HeurekaCleaningConfigurationDictionary original)
            : this()
        {
            _defaultCleaningConfiguration = original.DefaultCleaningConfiguration.Clone();

            foreach (SpeciesGroupCode value in original.Keys)
            {
                this.Add(original[value].Clone());
            }
        }

        public HeurekaCleaningConfigurationDictionary(SerializationInfo info, StreamingContext context)
            : this()
        {
            // A missing Version entry counts as version 0, for which nothing is read and the
            // defaults from this() stay in place.
            int version = 0;

            if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
            {
                version = info.GetInt32("Version");
            }

            if (version == 0)
            {
                return;
            }

            // The read order must match GetObjectData: default, count, then that many
            // configurations. Entries go through Add, so each is keyed by its RegenerationSpecies
            // and hooked for change events, and two with the same species make Dictionary.Add
            // throw.
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                _defaultCleaningConfiguration = (HeurekaCleaningConfiguration)reader.ReadObject();

                int count = reader.ReadInt32();

                for (int i = 0; i < count; i++)
                {
                    HeurekaCleaningConfiguration cleaningConfiguration = (HeurekaCleaningConfiguration)reader.ReadObject();
                    Add(cleaningConfiguration);
                }
            }
        }

        public HeurekaCleaningConfiguration DefaultCleaningConfiguration
        {
            get { return _defaultCleaningConfiguration; }
            set
            {
                _defaultCleaningConfiguration = value;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate species before the handler is
        /// attached, so a rejected value is never subscribed.
        /// </summary>
        public void Add(HeurekaCleaningConfiguration value)
        {
            _cleaningConfigurations.Add(value.RegenerationSpecies, value);
            value.PropertyChanged += new PropertyChangedEventHandler(configurationPropertyChanged);
            onDictionaryChanged();
        }

        /// <summary>
        /// A missing key is ignored without raising a change. A fresh delegate to the same method
        /// and target compares equal, so -= detaches the handler added earlier.
        /// </summary>
        public void Remove(SpeciesGroupCode key)
        {
            if (!_cleaningConfigurations.ContainsKey(key))
                return;

            _cleaningConfigurations[key].PropertyChanged -= new PropertyChangedEventHandler(configurationPropertyChanged);
            _cleaningConfigurations.Remove(key);

            onDictionaryChanged();
        }

        public ICollection<SpeciesGroupCode> Keys
        {
            get { return _cleaningConfigurations.Keys; }
        }

        public bool ContainsKey(SpeciesGroupCode key)
        {
            return _cleaningConfigurations.ContainsKey(key);
        }

        public HeurekaCleaningConfiguration this[SpeciesGroupCode key]
        {
            get
            {
                return _cleaningConfigurations[key];
            }
            set
            {
                // Detaching the replaced configuration stops it from raising this dictionary's
                // change event after it is gone. The value is stored under the given key, not
                // under its own RegenerationSpecies.
                if (_cleaningConfigurations.ContainsKey(key))
                {
                    _cleaningConfigurations[key].PropertyChanged -= new PropertyChangedEventHandler(configurationPropertyChanged);
                }

                _cleaningConfigurations[key] = value;
                _cleaningConfigurations[key].PropertyChanged += new PropertyChangedEventHandler(configurationPropertyChanged);
                onDictionaryChanged();
            }
        }

        public void ClearSpeciesConfiguration()
        {
            // ToList takes a snapshot because Remove changes the dictionary during the loop; each
            // removal raises its own change event, and the default configuration is left
            // untouched.
            foreach (var species in _cleaningConfigurations.Keys.ToList())
            {
                this.Remove(species);
            }
        }

        #region IEquatable<HeurekaCleaningConfigurationDictionary> Members

        public bool Equals(HeurekaCleaningConfigurationDictionary other)
        {
            // Differing defaults still count as equal when exactly one side is empty and filling
            // it with default settings makes them equal. The filled side is cleared again in
            // finally, even when returning false, so it ends up empty as before.
            if (!_defaultCleaningConfiguration.Equals(other._defaultCleaningConfiguration))
            {
                if (this.DefaultCleaningConfiguration.IsEmpty && !other.DefaultCleaningConfiguration.IsEmpty)
                {
                    try
                    {
                        this.DefaultCleaningConfiguration.AddDefaultSettingToEmptyConfiguration();
                        if (!_defaultCleaningConfiguration.Equals(other._defaultCleaningConfiguration))
                            return false;
                    }
                    finally
                    {
                        _defaultCleaningConfiguration.Clear();
                    }
                }
                else if (!this.DefaultCleaningConfiguration.IsEmpty && other.DefaultCleaningConfiguration.IsEmpty)
                {
                    try
                    {
                        other.DefaultCleaningConfiguration.AddDefaultSettingToEmptyConfiguration();
                        if (!_defaultCleaningConfiguration.Equals(other._defaultCleaningConfiguration))
                            return false;
                    }
                    finally
                    {
                        other.DefaultCleaningConfiguration.Clear();
                    }
                }
                else
                {
                    return false;
                }
            }
            // Equal counts plus every key of this being present in other means the key sets match,
            // so only this side's keys need checking.
            if (_cleaningConfigurations.Count != other._cleaningConfigurations.Count)
                return false;
            if (this.Keys.Any(key => !other.ContainsKey(key)))
                return false;
            if (this.Keys.Any(key => !other[key].Equals(this[key])))
                return false;
            return true;
        }

        #endregion

        #region Overriden methods

        public override bool Equals(object obj)
        {
            HeurekaCleaningConfigurationDictionary other = obj as HeurekaCleaningConfigurationDictionary;
            if (other == null)
                return false;

            return Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region ICloneable Members

        public HeurekaCleaningConfigurationDictionary Clone()
        {
            HeurekaCleaningConfigurationDictionary clone =
                                                        new HeurekaCleaningConfigurationDictionary(this);
            clone.ClearEventHandlers();
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region EventHandlers

        private void configurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onDictionaryChanged();
        }

        private void onDictionaryChanged()
        {
            // Structural changes and changes inside any entry are all reported under the single
            // property name "this".
            onPropertyChanged(new PropertyChangedEventArgs("this"));
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Only Version goes into info directly; everything else is written through
        /// SerializationWriter and added as one block. Keys are not written, since reading rebuilds
        /// them from each configuration's RegenerationSpecies.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", 1);

            using (SerializationWriter innerInfo = SerializationWriter.GetWriter())
            {
                innerInfo.WriteObject(_defaultCleaningConfiguration);
                innerInfo.Write(_cleaningConfigurations.Count);

                foreach (var conf in _cleaningConfigurations.Values)
                {
                    innerInfo.WriteObject(conf);
                }
                innerInfo.AddToInfo(info);
            }
        }

        #endregion

        #region Private backing field

        private HeurekaCleaningConfiguration _defaultCleaningConfiguration;
        private readonly Dictionary<SpeciesGroupCode, HeurekaCleaningConfiguration> _cleaningConfigurations;

        #endregion

        #region ToString

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // The per-species section appears only when there is at least one entry; the default
            // is always printed last.
            if (_cleaningConfigurations.Count > 0)
            {
                sb.AppendLine("Cleaning configurations: ");
                foreach (var cc in _cleaningConfigurations)
                {
                    sb.AppendLine(cc.Key + ": ").AppendLine(cc.Value.ToString());
                }
                sb.AppendLine();
            }

            sb.Append("Default cleaning conf.:").AppendLine(_defaultCleaningConfiguration.ToString());
            return sb.ToString();
        }

        #endregion
    }
}
