/*
 * Holds the per-species coefficient sets for two thinning guides and the three coefficients of a
 * selective-harvest target-volume function, as types nested in the control table. Each
 * thinning-guide settings object keeps one dictionary from species to that species' configuration.
 * Every constructor fills it with six entries, and the typed properties, lookups, cloning and
 * saving all read and write through it. Serialization writes and reads the six configurations by
 * position in the order Pine, Spruce, Deciduous, Oak, Beech, Contorta, so the writing method and
 * the reading constructor must stay in step. Clones hold their own copies of the configurations
 * and have no listeners, while property setters raise change notifications for bound editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Database;
using System.Security.Permissions;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using System.Linq;


namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
	public partial class TreatmentModelControlTable : ControlTable,ICloneable
	{

    #region Inner classes

    #region class StemDensityThinningGuideSetting

    /// <summary>
    ///   Settings for thinning guide base  on prior basal area in different species
    /// </summary>
    public partial class StemDensityThinningGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<StemDensityThinningGuideSettings>
    {
      /// <summary>
      /// Keys the six given configurations by species. Afterwards the dictionary holds one entry
      /// per species, which the typed properties and GetObjectData rely on: they index it directly
      /// and would throw KeyNotFoundException for a species that has no entry.
      /// </summary>
      public StemDensityThinningGuideSettings(StemDensityThinningGuideSpeciesConfiguration pine, 
        StemDensityThinningGuideSpeciesConfiguration spruce, 
        StemDensityThinningGuideSpeciesConfiguration deciduous, 
        StemDensityThinningGuideSpeciesConfiguration oak, 
        StemDensityThinningGuideSpeciesConfiguration beech,
        StemDensityThinningGuideSpeciesConfiguration contorta)
      {
        _dict.Add(BasalAreaCalculatorSpecies.Pine, pine);
        _dict.Add(BasalAreaCalculatorSpecies.Spruce, spruce);
        _dict.Add(BasalAreaCalculatorSpecies.Deciduous, deciduous);
        _dict.Add(BasalAreaCalculatorSpecies.Oak, oak);
        _dict.Add(BasalAreaCalculatorSpecies.Beech, beech);
        _dict.Add(BasalAreaCalculatorSpecies.Contorta, contorta);
      }


      /// <summary>
      /// Restores the six configurations in the same order that GetObjectData writes them. Values
      /// are matched by position, not by name, so reordering either side would attach coefficients
      /// to the wrong species. The reader is disposed when the block ends.
      /// </summary>
      protected StemDensityThinningGuideSettings(SerializationInfo info, StreamingContext context)
      {
        using (SerializationReader reader = SerializationReader.GetReader(info))
        {
          // Each cast throws InvalidCastException if the stored object is not a configuration of
          // this type.
          _dict.Add(BasalAreaCalculatorSpecies.Pine, (StemDensityThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Spruce, (StemDensityThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Deciduous, (StemDensityThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Oak, (StemDensityThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Beech, (StemDensityThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Contorta, (StemDensityThinningGuideSpeciesConfiguration) (reader.ReadObject()));
        }



      }

      #region "Public properties"

      /// <summary>
      ///   Get/set the settings for pine
      /// </summary>
      [Description("Coefficients for Pine in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual StemDensityThinningGuideSpeciesConfiguration Pine
      {
        get { return _dict[BasalAreaCalculatorSpecies.Pine]; }
        set 
        { 
          // The indexer replaces the existing entry rather than adding one, so the dictionary
          // keeps one entry per species.
          _dict[BasalAreaCalculatorSpecies.Pine] = value;
          // Every species setter reports the same name, the class name, rather than its own
          // property name. A listener therefore learns that the settings changed but not which
          // species changed.
          NotifyPropertyChanged("StemDensityThinningGuideSettings");
        }
      }

      /// <summary>
      ///   Get/set the settings for spruce
      /// </summary>
      [Description("Coefficients for Spruce in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual StemDensityThinningGuideSpeciesConfiguration Spruce
      {
        get { return _dict[BasalAreaCalculatorSpecies.Spruce]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Spruce] = value;
          NotifyPropertyChanged("StemDensityThinningGuideSettings");
        }
      }

      /// <summary>
      ///   Get/set the settings for deciduous
      /// </summary>
      [Description("Coefficients for Deciduous in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual StemDensityThinningGuideSpeciesConfiguration Deciduous
      {
        get { return _dict[BasalAreaCalculatorSpecies.Deciduous]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Deciduous] = value;
          NotifyPropertyChanged("StemDensityThinningGuideSettings");
        }
      }

      /// <summary>
      ///   Get/set the settings for oak
      /// </summary>
      [Description("Coefficients for oak in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual StemDensityThinningGuideSpeciesConfiguration Oak
      {
        get { return _dict[BasalAreaCalculatorSpecies.Oak]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Oak] = value;
          NotifyPropertyChanged("StemDensityThinningGuideSettings");
        }
      }


      /// <summary>
      ///   Get/set the settings for Beech
      /// </summary>
      [Description("Coefficients for beech in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual StemDensityThinningGuideSpeciesConfiguration Beech
      {
        get { return _dict[BasalAreaCalculatorSpecies.Beech]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Beech] = value;
          NotifyPropertyChanged("StemDensityThinningGuideSettings");
        }
      }

      /// <summary>
      ///   Get/set the settings for contorta
      /// </summary>
      [Description("Coefficients for contorta in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual StemDensityThinningGuideSpeciesConfiguration Contorta
      {
        get { return _dict[BasalAreaCalculatorSpecies.Contorta]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Contorta] = value;
          NotifyPropertyChanged("StemDensityThinningGuideSettings");
        }
      }

      /// <summary>
      /// Looks up a species chosen at run time. A species without an entry raises a configuration
      /// error, not the KeyNotFoundException that the typed properties would give.
      /// </summary>
      public StemDensityThinningGuideSpeciesConfiguration GetConfiguration(BasalAreaCalculatorSpecies sp)
      {
        if (!_dict.ContainsKey(sp))
        {
          throw new HeurekaConfigurationErrorException("Invalid species for thinning guide");
        }
        return _dict[sp];
      }


      /// <summary>
      /// Returns zero only when the dictionary is empty. Otherwise Pine's coefficient count stands
      /// for the whole set, so all species are taken to share one length. If there are entries but
      /// none for Pine, the index throws KeyNotFoundException.
      /// </summary>
      public int GetNumberOfCoefficients()
      {
        if (_dict.Count==0) {return 0;}
        return _dict[BasalAreaCalculatorSpecies.Pine].Coefficients.NumberOfCoefficients;
      }


      #endregion


      /// <summary>
      /// Compares the sets species by species, using each configuration's own Equals, and stops at
      /// the first mismatch. The result is true only when all six pairs match.
      /// </summary>
      public bool Equals(StemDensityThinningGuideSettings other)
      {
        return Pine.Equals(other.Pine) && Spruce.Equals(other.Spruce) && Deciduous.Equals(other.Deciduous) && Beech.Equals(other.Beech) && Oak.Equals(other.Oak) && Contorta.Equals(other.Contorta);
      }

      /// <summary>
      /// Returns false for null or for an object of another type before the typed comparison runs.
      /// The typed overload is therefore only reached from here with a non-null instance.
      /// </summary>
      public override bool Equals(object obj)
      {
        StemDensityThinningGuideSettings other = obj as StemDensityThinningGuideSettings;
        return other != null && Equals(other);
      }

      public override int GetHashCode()
      {
        return base.GetHashCode();
      }

      /// <summary>
      /// MemberwiseClone copies field references, so without further steps the copy would share the
      /// original's dictionary. Giving it a new dictionary filled with cloned configurations means
      /// edits to the copy leave the original unchanged.
      /// </summary>
      public StemDensityThinningGuideSettings Clone()
      {
        StemDensityThinningGuideSettings t = (StemDensityThinningGuideSettings)MemberwiseClone();
        // Clears the handlers that the shallow copy carried over, so editors bound to the original
        // are not told about changes made to the copy.
        t.ClearEventHandlers();
        t._dict = new Dictionary<BasalAreaCalculatorSpecies, StemDensityThinningGuideSpeciesConfiguration>();
        foreach (BasalAreaCalculatorSpecies species in _dict.Keys)
        {
          t._dict.Add(species,_dict[species].Clone());
        }
        return t;
      }

      object ICloneable.Clone()
      {
        return Clone();
      }

      /// <summary>
      /// Puts each configuration's text on its own line, joined with CR LF, in the order Pine,
      /// Spruce, Deciduous, Beech, Oak, Contorta. This places Beech before Oak, unlike the
      /// serialization order.
      /// </summary>
      public override string ToString()
      {
        return String.Join("\r\n", Pine, Spruce, Deciduous, Beech, Oak, Contorta);
      }


      /// <summary>
      /// Writes the six configurations in the fixed order that the deserialization constructor
      /// reads them, then AddToInfo stores the written data in info. If a species has no entry, the
      /// index throws KeyNotFoundException before anything is added to info.
      /// </summary>
      [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true), SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
      public void GetObjectData(SerializationInfo info, StreamingContext context)
      {
        using (SerializationWriter writer = SerializationWriter.GetWriter())
        {
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Pine]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Spruce]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Deciduous]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Oak]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Beech]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Contorta]);
          writer.AddToInfo(info);
        }
      }

    }

    #endregion

    #region class SKSThinningGuideSetting

    /// <summary>
    ///   Settings for thinning guide base  on prior basal area in different species
    /// </summary>
    [Serializable]
    public class SKSThinningGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<SKSThinningGuideSettings>
    {

      /// <summary>
      /// The single store behind all species properties. The field initializer creates it before
      /// any constructor body runs, so each constructor only has to add entries.
      /// </summary>
      private Dictionary<BasalAreaCalculatorSpecies, SKSThinningGuideSpeciesConfiguration> _dict=new Dictionary<BasalAreaCalculatorSpecies, SKSThinningGuideSpeciesConfiguration>();

      /// <summary>
      /// Builds a default set in which each species gets a new configuration created for that same
      /// species. Each entry's key therefore matches the species its configuration was built with.
      /// </summary>
      public SKSThinningGuideSettings()
      {
        _dict.Add(BasalAreaCalculatorSpecies.Pine, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Pine));
        _dict.Add(BasalAreaCalculatorSpecies.Spruce, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Spruce));
        _dict.Add(BasalAreaCalculatorSpecies.Deciduous, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Deciduous));
        _dict.Add(BasalAreaCalculatorSpecies.Oak, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Oak));
        _dict.Add(BasalAreaCalculatorSpecies.Beech, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Beech));
        _dict.Add(BasalAreaCalculatorSpecies.Contorta, new SKSThinningGuideSpeciesConfiguration(BasalAreaCalculatorSpecies.Contorta));
      }

      /// <summary>
      /// Keys the given configurations by species, as the default constructor does, but stores the
      /// caller's objects instead of new defaults.
      /// </summary>
      public SKSThinningGuideSettings(SKSThinningGuideSpeciesConfiguration pine, 
        SKSThinningGuideSpeciesConfiguration spruce, 
        SKSThinningGuideSpeciesConfiguration deciduous, 
        SKSThinningGuideSpeciesConfiguration oak, 
        SKSThinningGuideSpeciesConfiguration beech,
        SKSThinningGuideSpeciesConfiguration contorta)
      {
        _dict.Add(BasalAreaCalculatorSpecies.Pine, pine);
        _dict.Add(BasalAreaCalculatorSpecies.Spruce, spruce);
        _dict.Add(BasalAreaCalculatorSpecies.Deciduous, deciduous);
        _dict.Add(BasalAreaCalculatorSpecies.Oak, oak);
        _dict.Add(BasalAreaCalculatorSpecies.Beech, beech);
        _dict.Add(BasalAreaCalculatorSpecies.Contorta, contorta);
      }


      /// <summary>
      /// Reads the six configurations back by position, in the order GetObjectData writes them;
      /// swapping two reads would swap those species' coefficients.
      /// </summary>
      protected SKSThinningGuideSettings(SerializationInfo info, StreamingContext context)
      {
        using (SerializationReader reader = SerializationReader.GetReader(info))
        {
          _dict.Add(BasalAreaCalculatorSpecies.Pine, (SKSThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Spruce, (SKSThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Deciduous, (SKSThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Oak, (SKSThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Beech, (SKSThinningGuideSpeciesConfiguration) (reader.ReadObject()));
          _dict.Add(BasalAreaCalculatorSpecies.Contorta, (SKSThinningGuideSpeciesConfiguration) (reader.ReadObject()));
        }
      }

      #region "Public properties"

      /// <summary>
      ///   Get/set the settings for pine
      /// </summary>
      [Description("Coefficients for Pine in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual SKSThinningGuideSpeciesConfiguration Pine
      {
        get { return _dict[BasalAreaCalculatorSpecies.Pine]; }
        set 
        { 
          _dict[BasalAreaCalculatorSpecies.Pine] = value;
          // As with every species setter in this class, the notification carries the class name
          // rather than the property name.
          NotifyPropertyChanged("SKSThinningGuideSettings");
        }
      }

      /// <summary>
      ///   Get/set the settings for spruce
      /// </summary>
      [Description("Coefficients for Spruce in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual SKSThinningGuideSpeciesConfiguration Spruce
      {
        get { return _dict[BasalAreaCalculatorSpecies.Spruce]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Spruce] = value;
          NotifyPropertyChanged("SKSThinningGuideSettings");
        }
      }

      /// <summary>
      ///   Get/set the settings for deciduous
      /// </summary>
      [Description("Coefficients for Deciduous in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual SKSThinningGuideSpeciesConfiguration Deciduous
      {
        get { return _dict[BasalAreaCalculatorSpecies.Deciduous]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Deciduous] = value;
          NotifyPropertyChanged("SKSThinningGuideSettings");
        }
      }

      /// <summary>
      ///   Get/set the settings for oak
      /// </summary>
      [Description("Coefficients for oak in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual SKSThinningGuideSpeciesConfiguration Oak
      {
        get { return _dict[BasalAreaCalculatorSpecies.Oak]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Oak] = value;
          NotifyPropertyChanged("SKSThinningGuideSettings");
        }
      }


      /// <summary>
      ///   Get/set the settings for Beech
      /// </summary>
      [Description("Coefficients for beech in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual SKSThinningGuideSpeciesConfiguration Beech
      {
        get { return _dict[BasalAreaCalculatorSpecies.Beech]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Beech] = value;
          NotifyPropertyChanged("SKSThinningGuideSettings");
        }
      }

      /// <summary>
      ///   Get/set the settings for contorta
      /// </summary>
      [Description("Coefficients for contorta in calculation of basal area for thinning guide")]
      [Browsable(false)]
      public virtual SKSThinningGuideSpeciesConfiguration Contorta
      {
        get { return _dict[BasalAreaCalculatorSpecies.Contorta]; }
        set
        {
          _dict[BasalAreaCalculatorSpecies.Contorta] = value;
          NotifyPropertyChanged("SKSThinningGuideSettings");
        }
      }

      /// <summary>
      /// Raises a configuration error for a species with no entry instead of letting the indexer
      /// throw KeyNotFoundException.
      /// </summary>
      public SKSThinningGuideSpeciesConfiguration GetConfiguration(BasalAreaCalculatorSpecies sp)
      {
        if (!_dict.ContainsKey(sp))
        {
          throw new HeurekaConfigurationErrorException("Invalid species for thinning guide");
        }
        return _dict[sp];
      }


      /// <summary>
      /// Follows the same rule as the stem-density settings: zero when the dictionary is empty,
      /// otherwise the count taken from Pine's CoefficientsBefore set for the whole guide.
      /// </summary>
      public int GetNumberOfCoefficients()
      {
        if (_dict.Count==0) {return 0;}
        return _dict[BasalAreaCalculatorSpecies.Pine].CoefficientsBefore.NumberOfCoefficients;
      }


      #endregion


      public bool Equals(SKSThinningGuideSettings other)
      {
        // Requires all six species configurations to match; the first mismatch ends the
        // comparison.
        return Pine.Equals(other.Pine) && Spruce.Equals(other.Spruce) && Deciduous.Equals(other.Deciduous) && Beech.Equals(other.Beech) && Oak.Equals(other.Oak) && Contorta.Equals(other.Contorta);
      }

      public override bool Equals(object obj)
      {
        SKSThinningGuideSettings other = obj as SKSThinningGuideSettings;
        return other != null && Equals(other);
      }

      public override int GetHashCode()
      {
        return base.GetHashCode();
      }

      /// <summary>
      /// Makes a deep copy in the same way as the stem-density settings: a new dictionary of cloned
      /// configurations, with the handlers cleared so listeners of the original are not notified.
      /// </summary>
      public SKSThinningGuideSettings Clone()
      {
        SKSThinningGuideSettings t = (SKSThinningGuideSettings)MemberwiseClone();
        t.ClearEventHandlers();
        t._dict = new Dictionary<BasalAreaCalculatorSpecies, SKSThinningGuideSpeciesConfiguration>();
        foreach (BasalAreaCalculatorSpecies species in _dict.Keys)
        {
          t._dict.Add(species,_dict[species].Clone());
        }
        return t;
      }

      object ICloneable.Clone()
      {
        return Clone();
      }

      public override string ToString()
      {
        // Lists Beech before Oak, as the stem-density settings do, which differs from the order
        // used for serialization.
        return String.Join("\r\n", Pine, Spruce, Deciduous, Beech, Oak, Contorta);
      }


      /// <summary>
      /// Writes the configurations in the same order the protected constructor reads them.
      /// AddToInfo is only reached after all six entries were found.
      /// </summary>
      [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true), SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
      public void GetObjectData(SerializationInfo info, StreamingContext context)
      {
        using (SerializationWriter writer = SerializationWriter.GetWriter())
        {
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Pine]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Spruce]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Deciduous]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Oak]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Beech]);
          writer.WriteObject(_dict[BasalAreaCalculatorSpecies.Contorta]);
          writer.AddToInfo(info);
        }
      }

    }

    #endregion


    #region class SelectionGuide

    /// <summary>
    ///   Settings for the selection guide in conjunction with selective thinning
    /// </summary>
    [Serializable]
    [TypeConverter(typeof (DefaultValueObjectConverter))]
    public class SelectionGuideSettings : UndoablePropertyChangedBase, ICloneable, ISerializable, IEquatable<SelectionGuideSettings>
    {
      /// <summary>
      /// Coefficients of the target-volume polynomial a0 + a1*x + a2*x^2. For example, a0 = 10, a1
      /// = 2 and a2 = 0.5 at a mean height x = 20 give 10 + 40 + 200 = 250.
      /// </summary>
      private double _a0;
      private double _a1;
      private double _a2;

      /// <summary>
      /// Stores the coefficients as given with no range check, so any double is accepted, including
      /// zero, negative values and NaN.
      /// </summary>
      public SelectionGuideSettings(double a0, double a1, double a2) 
      {
        _a0 = a0;
        _a1 = a1;
        _a2 = a2;
      }

      /// <summary>
      /// If info is null, the fields keep their default value of zero. Otherwise each value is read
      /// under the same key that GetObjectData writes, and a missing key makes GetValue throw
      /// SerializationException.
      /// </summary>
      protected SelectionGuideSettings(SerializationInfo info, StreamingContext context) 
      {
        if (info != null) 
        {
          _a0 = (double)info.GetValue("_a0", typeof(double));
          _a1 = (double)info.GetValue("_a1", typeof(double));
          _a2 = (double)info.GetValue("_a2", typeof(double));          
        }
      }

      #region "Public properties"

      /// <summary>
      /// Unlike the thinning-guide settings, each coefficient here is a browsable property with its
      /// own name, so an editor can show and change it.
      /// </summary>
      [Description("Coefficent a0 in function for target volume after harvest (a0 + a1*x + a2*x^2), where x = mean height (hgv) before harvest")]
      public virtual double A0
      {
        get { return _a0; }
        // The field goes to ChangeProperty by reference together with the name "A0", so the change
        // is reported under this coefficient's own name rather than under the class name.
        set { ChangeProperty(ref _a0, value, "A0"); }
      }

      [Description("Coefficent a1 in function for target volume after harvest (a0 + a1*x + a2*x^2), where x = mean height (hgv) before harvest")]
      public virtual double A1
      {
        get { return _a1; }
        set { ChangeProperty(ref _a1, value, "A1"); }
      }

      [Description("Coefficent a2 in function for target volume after harvest (a0 + a1*x + a2*x^2), where x = mean height (hgv) before harvest")]
      public virtual double A2
      {
        get { return _a2; }
        set { ChangeProperty(ref _a2, value, "A2"); }
      }


      #endregion

      /// <summary>
      /// Joins the three coefficients with semicolons using the current culture, so the example
      /// coefficients give "10;2;0.5" in a culture with a decimal point and "10;2;0,5" in one with
      /// a decimal comma.
      /// </summary>
      public override string ToString()
      {
        return String.Format("{0};{1};{2}", _a0, _a1, _a2);
      }

      public override bool Equals(object obj ) 
      {
        // Returns false for null or for an object of another type, so the typed Equals is reached
        // only with a non-null instance.
        SelectionGuideSettings other = obj as SelectionGuideSettings;
        return other != null && Equals(other);
      }

      public override int GetHashCode() 
      {
        return base.GetHashCode();
      }

      /// <summary>
      /// A shallow copy is enough here because the three fields are doubles, which MemberwiseClone
      /// copies by value. Only the event handlers need clearing, so editors bound to the original
      /// do not react to the copy.
      /// </summary>
      public SelectionGuideSettings Clone() 
      {
        SelectionGuideSettings t = (SelectionGuideSettings)MemberwiseClone();
        t.ClearEventHandlers();
        return t;
      }

      object ICloneable.Clone() 
      {
        return Clone();
      }

      [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true), SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
      public void GetObjectData(SerializationInfo info, StreamingContext context) 
      {
        // With a null info nothing is written, matching the null check in the deserialization
        // constructor.
        if (info != null) 
        {
          // The keys written here must match the keys the protected constructor reads; renaming
          // one on only one side makes restoring fail.
          info.AddValue("_a0", _a0, typeof(double));
          info.AddValue("_a1", _a1, typeof(double));
          info.AddValue("_a2", _a2, typeof(double));
        }
      }

      /// <summary>
      /// Compares each field exactly with double.Equals. Values that differ only by rounding, such
      /// as 0.1 + 0.2 and 0.3, compare unequal, while NaN compares equal to NaN.
      /// </summary>
      public bool Equals(SelectionGuideSettings other)
      {
        return _a0.Equals(other.A0) && _a1.Equals(other.A1) && _a2.Equals(other.A2);
      }

    }

    #endregion
  }

    #endregion
}
