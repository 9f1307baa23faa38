/*
 * Holds the cleaning settings for a treatment: a regeneration species, whether the stem count is
 * automatic, a target stems-after-cleaning value, and per-species-group settings keyed by each
 * group's species set. Groups are added or replaced through Add, synced in one pass from an edited
 * BindingList, or looked up by a single species. Scalar setters go through the base class's
 * ChangeProperty, while dictionary changes raise at most one "this" notification, from
 * LoadFromBindingList. Instances round-trip through versioned custom serialization, whose write
 * order in GetObjectData must match the read order in the deserialization constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
  /// <summary>
  /// This is the cleaning configuration used by the Heureka Treatments engine.
  /// </summary>
  [Serializable]
  public class HeurekaCleaningConfiguration : UndoablePropertyChangedBase, ISerializable, IThinningConfiguration, IEquatable<HeurekaCleaningConfiguration>
  {
    #region Fields

    /// <summary>
    /// Readonly, so it is fixed in the constructors: true from the parameterless one, false from
    /// the species one, and copied or read back otherwise.
    /// </summary>
    readonly bool 
      _isDefault;

    double 
      _stemsAfterCleaning;


    /// <summary>
    /// Each entry is keyed by its value's own SpeciesSet, so a second group with an equal set
    /// replaces the first rather than sitting beside it.
    /// </summary>
    readonly Dictionary<KeySet<SpeciesEnumContainer>, HeurekaCleaningSpeciesConfiguration>
      _cleaningGroupConfigurations = new Dictionary<KeySet<SpeciesEnumContainer>, HeurekaCleaningSpeciesConfiguration>();

    /// <summary>
    /// Starts as true, which is also what a configuration deserialized without a version entry
    /// keeps.
    /// </summary>
    bool
      _automaticNoOfStems = true;
    #endregion Fields

    #region Constructors

    /// <summary>
    /// "null-parameterless" constructor.
    /// </summary>
    public HeurekaCleaningConfiguration()
    {
      _isDefault = true;
    }

    /// <summary>
    /// Leaves automatic stems on, stems after cleaning at 0 and no species groups.
    /// </summary>
    public HeurekaCleaningConfiguration(SpeciesGroupCode regenerationSpecies)
    {
      RegenerationSpecies = regenerationSpecies;
      _isDefault = false;
    }

    /// <summary>
    /// copy constructor
    /// </summary>
    /// <param name="original">instance to make a copy of</param>
    HeurekaCleaningConfiguration(HeurekaCleaningConfiguration original)
    {
      RegenerationSpecies = original.RegenerationSpecies;
      _stemsAfterCleaning = original.StemsAfterCleaning;
      _automaticNoOfStems = original.AutomaticNumberOfStems;
      _isDefault = original.IsDefault;
      foreach (HeurekaCleaningSpeciesConfiguration speciesConfiguration in original.SpeciesConfigurationDictionary.Values)
      {
        // Each group is cloned, so editing the copy's groups does not reach the original; the
        // clone is keyed by its own SpeciesSet.
        Add(speciesConfiguration.Clone());
      }
    }

    /// <summary>
    ///   Deserialization constructor
    /// </summary>
    public HeurekaCleaningConfiguration(SerializationInfo info, StreamingContext context)
    {
      // A stream with no "Version" entry counts as version 0 and leaves every field at its
      // initializer, including _isDefault as false.
      int version = 0;
      if (SerializationHelper.GetSerializedNames(info).Contains("Version"))
      {
        version = info.GetInt32("Version");
      }
      if (version == 0)
      {
        return;
      }
      using (SerializationReader reader = SerializationReader.GetReader(info))
      {
        // Read order must match the write order in GetObjectData: flag, species as int, automatic
        // flag, stems, group count, then the groups.
        _isDefault = reader.ReadBoolean();
        RegenerationSpecies = (SpeciesGroupCode)Enum.Parse(typeof(SpeciesGroupCode), reader.ReadInt32().ToString());
        _automaticNoOfStems = reader.ReadBoolean();
        _stemsAfterCleaning = reader.ReadDouble();

        int nrOfSpeciesConfigurations = reader.ReadInt32();
        for (int i = 0; i < nrOfSpeciesConfigurations; ++i)
        {
          Add((HeurekaCleaningSpeciesConfiguration)reader.ReadObject());
        }
        // Runs after all groups are added. A group stored with an empty species set gets the
        // regeneration species put into both its own set and its dictionary key, and is stored
        // again under the updated key.
        validateAllSpeciesConfigurations();
      }
    }

    void validateAllSpeciesConfigurations()
    {
      // Iterates a snapshot because the loop removes and re-adds entries, which would break
      // enumeration of the live dictionary.
      foreach (var kv in _cleaningGroupConfigurations.ToList() )
      {
        if(kv.Value.SpeciesSet.Count == 0)
        {
          // The entry is removed before its key set is changed, while the key still matches the
          // hash it was stored under.
          _cleaningGroupConfigurations.Remove(kv.Key);
          //should contain regeneration group as default
          var regSpec = new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies);
          kv.Value.SpeciesSet.Add(regSpec);
          kv.Key.Add(regSpec);
          Add(kv.Value);
        }
      }
      
    }

    #endregion Constructors

    #region Properties

    public bool IsDefault
    {
      get { return _isDefault; }
    }

    public bool IsEmpty
    {
      // True when no species group exists; the scalar settings play no part.
      get { return !_cleaningGroupConfigurations.Any(); }
    }

    /// <summary>
    /// Clear all entries
    /// </summary>
    public void Clear()
    {
      // Raises no property notification, unlike LoadFromBindingList.
      _cleaningGroupConfigurations.Clear();
    }
    public SpeciesGroupCode RegenerationSpecies { get; private set; }

    public bool AutomaticNumberOfStems
    {
      get { return _automaticNoOfStems; }
      set
      {
        // Equal values return early, so ChangeProperty runs only for a real change.
        if (value != _automaticNoOfStems)
        {
          ChangeProperty(ref _automaticNoOfStems, value, "AutomaticNumberOfStems");
        }
      }
    }

    public double StemsAfterCleaning
    {
      get { return _stemsAfterCleaning; }
      set
      {
        if (value != _stemsAfterCleaning)
        {
          ChangeProperty(ref _stemsAfterCleaning, value, "StemsAfterCleaning");
        }
      }
    }
    #endregion Properties

    #region Methods

    /// <summary>
    /// Add a setting for a species group. Replaces existing group species if any
    /// </summary>
    /// <param name="speciesConfiguration">The specific settings for the group of species</param>
    public void Add(HeurekaCleaningSpeciesConfiguration speciesConfiguration)
    {
      _cleaningGroupConfigurations[speciesConfiguration.SpeciesSet] = speciesConfiguration;
    }

    public void Remove(HeurekaCleaningSpeciesConfiguration speciesConfiguration)
    {
      // Removing a group whose species set is not present does nothing.
      if (!_cleaningGroupConfigurations.ContainsKey(speciesConfiguration.SpeciesSet))
      {
        return;
      }
      _cleaningGroupConfigurations.Remove(speciesConfiguration.SpeciesSet);
    }

    public Dictionary<KeySet<SpeciesEnumContainer>, HeurekaCleaningSpeciesConfiguration> SpeciesConfigurationDictionary
    {
      // Returns the live dictionary, so callers' edits bypass Add and raise no notification.
      get { return _cleaningGroupConfigurations; }
    }

    public IEnumerable<IThinningConfigurationSpecies> SpeciesConfigurations
    {
      get { return _cleaningGroupConfigurations.Values; }
    }

    public void AddDefaultSettingToEmptyConfiguration()
    {
      // Locks on the instance so that two callers cannot both see it empty and add the default
      // group twice.
      lock( this )
      {
        if( IsEmpty )
        {
          // The default group covers the regeneration species with 80 trees after thinning and
          // priority 1.
          HeurekaCleaningSpeciesConfiguration speciesConfiguration = new HeurekaCleaningSpeciesConfiguration { SpeciesSet = new KeySet<SpeciesEnumContainer> { new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies) }, NumberOfTreesAfterThinning = 80, Priority = 1 };
          Add( speciesConfiguration );
        }
      }
    }

    /// <returns>A bindingList of <see cref="HeurekaCleaningSpeciesConfiguration"/> objects representing the species settings</returns>
    public BindingList<HeurekaCleaningSpeciesConfiguration> SpeciesConfigurationsAsBindingList()
    {
      // The list holds clones, so UI edits change nothing here until the list is passed back to
      // LoadFromBindingList.
      BindingList<HeurekaCleaningSpeciesConfiguration> returnList = new BindingList<HeurekaCleaningSpeciesConfiguration>
      {
        AllowNew = true,
        AllowRemove = true,
        AllowEdit = true
      };
      foreach( HeurekaCleaningSpeciesConfiguration speciesConfiguration in _cleaningGroupConfigurations.Values)
      {
        returnList.Add(speciesConfiguration.Clone());
      }
      return returnList;
    }

    public void LoadFromBindingList( BindingList<HeurekaCleaningSpeciesConfiguration> list )
    {
      bool changed = false;
      List<KeySet<SpeciesEnumContainer>> sets = new List<KeySet<SpeciesEnumContainer>>();
      // List items are stored as they are, not cloned. If two items share a species set, the later
      // one wins when it differs from the stored one.
      foreach( HeurekaCleaningSpeciesConfiguration speciesConf in list )
      {
        sets.Add(speciesConf.SpeciesSet);
        if( !_cleaningGroupConfigurations.ContainsKey( speciesConf.SpeciesSet ) )
        {
          Add( speciesConf );
          changed = true;
        }
        else
        {
          if (!speciesConf.Equals(_cleaningGroupConfigurations[speciesConf.SpeciesSet]))
          {
            _cleaningGroupConfigurations[ speciesConf.SpeciesSet ] = speciesConf;
            changed = true;
          }
        }
      }
      // Keys are copied first because entries are removed while looping; any group whose set is
      // not in the list is dropped.
      foreach (KeySet<SpeciesEnumContainer> key in new List<KeySet<SpeciesEnumContainer>>(_cleaningGroupConfigurations.Keys))
      {
        if (!sets.Contains(key))
        {
          _cleaningGroupConfigurations.Remove(key);
          changed = true;
        }
      }
      // A single "this" notification covers all additions, replacements and removals made in this
      // call.
      if (changed)
      {
        NotifyPropertyChanged("this");
      }
    }

    public HeurekaCleaningSpeciesConfiguration SpeciesConfiguration( SpeciesEnumContainer key )
    {
      // Returns the first group whose set contains the species, in dictionary order, or null when
      // none does; if a species sits in several sets, which one is found depends on that order.
      KeySet<SpeciesEnumContainer> set = _cleaningGroupConfigurations.Keys.FirstOrDefault(k => k.Contains(key));
      return set != null ? _cleaningGroupConfigurations[set] : null;
    }
    
    public override int GetHashCode()
    {
      // Delegates to the base class rather than combining the fields Equals compares.
      return base.GetHashCode();
    }

    public bool Equals(HeurekaCleaningConfiguration other)
    {
      if ((object)other == null)
      {
        return false;
      }
      // The four scalar settings are compared first as the cheapest check.
      if ( !( other.IsDefault.Equals( IsDefault ) && other.RegenerationSpecies.Equals( RegenerationSpecies ) && other.AutomaticNumberOfStems.Equals( AutomaticNumberOfStems ) && other.StemsAfterCleaning.Equals( StemsAfterCleaning ) ) )
      {
        return false;
      }
      if( other._cleaningGroupConfigurations.Count != _cleaningGroupConfigurations.Count )
      {
        return false;
      }
      // All keys are checked before the next step looks values up by key, so that lookup cannot
      // throw KeyNotFoundException.
      if( _cleaningGroupConfigurations.Keys.Any( key => !other._cleaningGroupConfigurations.ContainsKey( key ) ) )
      {
        return false;
      }
      if( _cleaningGroupConfigurations.Any( kv => !other._cleaningGroupConfigurations[kv.Key].Equals( kv.Value ) ) )
      {
        return false;
      }
      return true;
    }

    public override bool Equals( object obj )
    {
      // Any object that is not a HeurekaCleaningConfiguration, and null, compares unequal.
      HeurekaCleaningConfiguration cfg = obj as HeurekaCleaningConfiguration;
      if( cfg == null )
      {
        return false;
      }
      return Equals( cfg );
    }

    /// <summary>
    /// Clone the object
    /// </summary>
    /// <returns>A copy of this.</returns>
    public HeurekaCleaningConfiguration Clone()
    {
      HeurekaCleaningConfiguration returnValue = new HeurekaCleaningConfiguration(this);
      // The copy is returned with its event handlers cleared, so it starts with no listeners.
      returnValue.ClearEventHandlers();
      return returnValue;
    }

    #region Serialization members

    /// <summary>
    ///   Method used to serialize an object
    /// </summary>
    [SecurityPermission( SecurityAction.Demand, SerializationFormatter = true )]
    [SecurityPermission( SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter )]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // The version goes in its own entry, which the constructor checks before it opens the
      // reader; every other value is packed by the writer and stored through AddToInfo.
      info.AddValue("Version", 1);
      using (SerializationWriter writer = SerializationWriter.GetWriter())
      {
        writer.Write(_isDefault);

        // The species is written as its integer value and read back with Enum.Parse.
        writer.Write((int)RegenerationSpecies);
        writer.Write(_automaticNoOfStems);
        writer.Write(_stemsAfterCleaning); // no of trees
        writer.Write(_cleaningGroupConfigurations.Count);
        foreach (HeurekaCleaningSpeciesConfiguration speciesConfig in _cleaningGroupConfigurations.Values)
        {
          writer.WriteObject(speciesConfig);
        }
        writer.AddToInfo(info);
      }
    }

    #endregion Serialization members

    public override string ToString()
    {
      StringBuilder strBld = new StringBuilder();
      if( _cleaningGroupConfigurations.Count > 0 )
      {
        // Groups are joined with ", " and no line break, so "Default:" follows the last group on
        // the same line.
        strBld.Append(string.Join(", ", 
          _cleaningGroupConfigurations.Select( kv => string.Format( "{0}: {1}", kv.Key, kv.Value ) ))
          );
      }
      strBld.Append( "Default: " ).AppendLine( _isDefault.ToYesNoString() );
      strBld.Append("Automatic No. Stems: ").AppendLine(_automaticNoOfStems.ToYesNoString());
      // N2 gives two decimals, so 80 prints as 80.00, with separators from the current culture.
      strBld.Append( "Stems after cleaning: " ).AppendLine( string.Format("{0:N2}",_stemsAfterCleaning) );
      return strBld.ToString();
    }
    #endregion Methods
  }
}
