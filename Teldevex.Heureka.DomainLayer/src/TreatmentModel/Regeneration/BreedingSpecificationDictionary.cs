namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
 using System;
 using System.ComponentModel;
 using System.Runtime.Serialization;
 using System.Security.Permissions;

 using Teldevex.Heureka.BaseLayer.SerializationManagement;
 using Teldevex.Heureka.DomainLayer.CommonForestModels;

 using TreatmentModel.Design;

 
 /// <summary>
 /// This class contains a dictionary for breeding (regeneration)
 /// specifications.
 /// </summary>
 [Serializable]
 [Editor(typeof(BreedingSettingsEditor), typeof(System.Drawing.Design.UITypeEditor))]
 public class BreedingSpecificationDictionary : ICloneable, ISerializable
 {
  #region Constructors

  /// <summary>
  /// Creates a new regeneration specification dictionary.
  /// </summary>
  /// <remarks>The constructor creates a default specification dictionary.</remarks>
  public BreedingSpecificationDictionary()
  {
   _specifications.Add(SpeciesGroupCode.Pine, new BreedingSpecification(SpeciesGroupCode.Pine));
   _specifications.Add(SpeciesGroupCode.Spruce, new BreedingSpecification(SpeciesGroupCode.Spruce));
   _specifications.Add(SpeciesGroupCode.Contorta, new BreedingSpecification(SpeciesGroupCode.Contorta));
  }

  /// <summary>
  /// Creates a regeneration specification dictionary as a clone of another.
  /// </summary>
  /// <param name="original">The object to clone.</param>
  public BreedingSpecificationDictionary(BreedingSpecificationDictionary original)
  {
   // The dictionary is built again so the clone never shares it with the original; each value is
   // deep-cloned.
   _specifications = new System.Collections.Generic.Dictionary<SpeciesGroupCode, BreedingSpecification>();
   foreach (SpeciesGroupCode code in original._specifications.Keys)
   {
    _specifications.Add(code, original._specifications[code].Clone());
   }
  }

  /// <summary>
  /// Instantiates a breeding specification from a serialized object.
  /// </summary>
  /// <param name="info">The serialization information object.</param>
  /// <param name="context">The streaming context for the serialized object.</param>
  protected BreedingSpecificationDictionary(SerializationInfo info, StreamingContext context)
  {
   int nVersion = 0;
   System.Collections.Generic.IList<string> valuenames = SerializationHelper.GetSerializedNames(info);
   if (valuenames.Contains("Version"))
   {
    nVersion = info.GetInt32("Version");
   }
   // Only version 1 is read; any other version leaves the dictionary empty, even without the three
   // default species.
   switch (nVersion)
   {
    case 1:
     using (SerializationReader reader = SerializationReader.GetReader(info))
     {
      int nItems = reader.ReadInt32();
      for (int i = 0; i < nItems; i++)
      {
       SpeciesGroupCode key = (SpeciesGroupCode)reader.ReadInt32();
       BreedingSpecification value = (BreedingSpecification)reader.ReadObject();
       // A key that appears twice in the stream makes Add throw.
       _specifications.Add(key, value);
      }
     }
     break;
   }
  }

  #endregion

  #region Properties

  /// <summary>
  /// The dictionary of specifications.
  /// </summary>
  public System.Collections.Generic.Dictionary<SpeciesGroupCode, BreedingSpecification> Specifications
  {
   get { return _specifications; }
  }

  /// <summary>
  /// Returns the regeneration distribution for the specified species.
  /// </summary>
  /// <param name="species">The given species.</param>
  /// <param name="period">The current regeneration period (1, 2 or "more").</param>
  /// <param name="level">The breeding level (type of seedling).</param>
  /// <returns>The number of percent of seedlings of a certain breeding level.</returns>
  public int GetDistribution(SpeciesGroupCode species, int period, BreedingLevel level)
  {
   if (_specifications.ContainsKey(species))
   {
    return _specifications[species].GetDistribution(period, level);
   }
   else
   {
    // This will only happen if the species cannot be represented on the stand ...
    // ... in the species algorithm used (eg mixed regeneration of Spruce and   ...
    // ... Birch using the Contorta. There are no coefficient groups for Birch).      ...
    return 0;
   }
  }

  /// <summary>
  /// A species with no specification always gets no breeding.
  /// </summary>
  public BreedingLevel GetBreedingLevel(SpeciesGroupCode species, int period, double random)
  {
   if (_specifications.ContainsKey(species))
   {
    return _specifications[species].GetBreedingLevel(period, random);
   }
   else
   {
    return BreedingLevel.None;
   }
  }

  /// <summary>
  /// The specification of a species, or null when the species has none.
  /// </summary>
  public BreedingSpecification GetBreedingSpecification(SpeciesGroupCode species)
  {
   return _specifications.TryGetValue(species, out var specification) ? specification : null;
  }


  /// <summary>
  /// A fixed extra growth for provenance regeneration that does not depend on species or time.
  /// </summary>
  public double IncreasedProductionProvenance
  {
   get { return 0.075; }
  }

  public double GetIncreasedProductionPlantation(SpeciesGroupCode species, double yearsSinceStartOfSimulation)
  {
   // N.B.! NEVER should this function be called unless the stand really is a Plantation ...

   if (_specifications.ContainsKey(species))
   {
    return _specifications[species].GetIncreasedProductionPlantation(yearsSinceStartOfSimulation);
   }
   else
   {
    // This will only happen if the species cannot be represented on the stand ...
    // ... in the species algorithm used (eg mixed regeneration of Spruce and   ...
    // ... Birch using the Contorta. There are no coefficient groups for Birch).      ...
    return 0.0;
   }
  }

  /// <summary>
  /// The grid shows this resource text in place of the contents; editing opens
  /// BreedingSettingsEditor.
  /// </summary>
  public override string ToString()
  {
   return Teldevex.Heureka.DomainLayer.Properties.Resources.ControlTableNestedPropertyText_Click_to_Edit;
  }

  #endregion

  #region Methods

  #region Serialize/Deserialize
  [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
  [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
  public void GetObjectData(SerializationInfo info, StreamingContext context)
  {
   info.AddValue("Version", 1);
   using (SerializationWriter writer = SerializationWriter.GetWriter())
   {
    // The count comes first so the reader knows how many key and value pairs follow.
    writer.Write(_specifications.Count);
    foreach (SpeciesGroupCode code in _specifications.Keys)
    {
     writer.Write((int) code);
     writer.WriteObject(_specifications[code]);
    }
    writer.AddToInfo(info);
   }
  }

  #endregion

  #region Deep copy

  /// <summary>
  /// Returns a clone of this.
  /// </summary>
  /// <returns></returns>
  public BreedingSpecificationDictionary Clone()
  {
   return new BreedingSpecificationDictionary(this);
  }

  object ICloneable.Clone()
  {
   return Clone();
  }

  #endregion

  #endregion

  #region Variables

  private System.Collections.Generic.Dictionary<SpeciesGroupCode, BreedingSpecification> _specifications = new System.Collections.Generic.Dictionary<SpeciesGroupCode, BreedingSpecification>();

  #endregion
 }
}
