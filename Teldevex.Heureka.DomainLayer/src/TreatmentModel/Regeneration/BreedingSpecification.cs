/*
 * Describes the breeding settings for one species group: a per-period table giving the percentage
 * of seedlings with no breeding, provenance gain and high genetic gain, and a per-decade table of
 * increased-production factors for plantations. A new specification starts with eleven default
 * production factors and an empty distribution table. The clone constructor and the binding-list
 * helpers copy tables out for editing, and LoadFromBindingList replaces a table with the edited
 * contents. GetDistribution, GetBreedingLevel and GetIncreasedProductionPlantation look values up
 * in these tables, each handling periods or decades past the end of a table in its own way.
 * Serialization writes the species, then each table as a count followed by its entries, in that
 * order.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
 using System;
 using System.Collections.Generic;
 using System.ComponentModel;
 using System.Runtime.Serialization;
 using System.Security.Permissions;

 using BaseLayer.SerializationManagement;
 using CommonForestModels;

 [Serializable]
 public class BreedingSpecification : ISerializable, ICloneable
 {
  #region Constructors

  /// <summary>
  /// Parameterless constructor.
  /// </summary>
  /// <remarks>This constructor used only when cloning and serialising.</remarks>
  BreedingSpecification()
  {
   // The field initializers have already run here, so the defaults list is filled. Each of its
   // eleven values becomes one decade's factor, the first covering years 0 to 9.
   for (int i = 0; i < _incProdDefaults.Count; i++)
   {
    _increasedProduction.Add(new BreedingIncreasedProduction(_incProdDefaults[i]));
   }
  }

  /// <summary>
  /// Creates a new breeding specification for the given species.
  /// </summary>
  /// <param name="species">The species in question.</param>
  public BreedingSpecification(SpeciesGroupCode species) : this()
  {
   _species = species;
  }

  /// <summary>
  /// Clone constructor.
  /// </summary>
  /// <param name="original">The object to clone from.</param>
  public BreedingSpecification(BreedingSpecification original)
  {
   // This constructor does not chain to the parameterless one, so both lists start empty and hold
   // only the cloned entries of the original.
   _species = original._species;
   _distribution.Clear();
   foreach (BreedingDistribution bd in original._distribution)
   {
    _distribution.Add(bd.Clone());
   }
   _increasedProduction.Clear();
   foreach (BreedingIncreasedProduction bi in original._increasedProduction)
   {
    _increasedProduction.Add(bi.Clone());
   }
  }

  /// <summary>
  /// Instantiates a breeding specification from a serialized object.
  /// </summary>
  /// <param name="info">The serialization information object.</param>
  /// <param name="context">The streaming context for the serialized object.</param>
  protected BreedingSpecification(SerializationInfo info, StreamingContext context)
  {
   // With no "Version" entry, or any version other than 1, nothing is read. The species and both
   // tables then stay at their defaults, and the lists are empty because this constructor does not
   // add the default factors.
   int nVersion = 0;
   IList<string> valuenames = SerializationHelper.GetSerializedNames(info);
   if(valuenames.Contains("Version"))
   {
    nVersion = info.GetInt32("Version");
   }
   switch (nVersion)
   {
    case 1:
     using (SerializationReader reader = SerializationReader.GetReader(info))
     {
      // Reads must follow the exact order written by GetObjectData: species, then the distribution
      // count and entries, then the production count and entries.
      _species = (SpeciesGroupCode) reader.ReadInt32();
      int nDistributions = reader.ReadInt32();
      for (int i = 0; i < nDistributions; i++)
      {
       _distribution.Add((BreedingDistribution)reader.ReadObject());
      }
      int nIncreased = reader.ReadInt32();
      for (int i = 0; i < nIncreased; i++)
      {
       _increasedProduction.Add((BreedingIncreasedProduction)reader.ReadObject());
      }
     }
     break;
   }
  }

  #endregion

  #region Properties

  /// <summary>
  /// Gets the breeding distribution table.
  /// </summary>
  public List<BreedingDistribution> BreedingDistribution
  {
   get { return _distribution; }
  }

  /// <summary>
  /// Gets the increased production table.
  /// </summary>
  public List<BreedingIncreasedProduction> BreedingIncreasedProduction
  {
   get { return _increasedProduction; }
  }

  public BindingList<BreedingDistribution> BreedingDistributionAsBindingList()
  {
   BindingList<BreedingDistribution> retVal = new BindingList<BreedingDistribution>();
   retVal.AllowNew = true;
   retVal.AllowRemove = true;
   retVal.AllowEdit = true;
   foreach (BreedingDistribution bd in _distribution)
   {
    retVal.Add(bd.Clone());
   }
   return retVal;
  }

  public BindingList<BreedingIncreasedProduction> IncreasedProductionAsBindingList()
  {
   BindingList<BreedingIncreasedProduction> retVal = new BindingList<BreedingIncreasedProduction>();
   retVal.AllowNew = true;
   retVal.AllowRemove = true;
   retVal.AllowEdit = true;
   foreach (BreedingIncreasedProduction bi in _increasedProduction)
   {
    // Unlike the distribution list, this adds the stored instances themselves, so editing an entry
    // through the returned list changes this specification at once.
    retVal.Add(bi);
   }
   return retVal;
  }

  public void LoadFromBindingList(BindingList<BreedingDistribution> list)
  {
   _distribution.Clear();
   foreach (BreedingDistribution distribution in list)
   {
    _distribution.Add(distribution);
   }
  }

  public void LoadFromBindingList(BindingList<BreedingIncreasedProduction> list)
  {
   _increasedProduction.Clear();
   foreach (BreedingIncreasedProduction increasedProduction in list)
   {
    _increasedProduction.Add(increasedProduction);
   }
  }

  #endregion

  #region Methods

  #region Deep copy

  public BreedingSpecification Clone()
  {
   return new BreedingSpecification(this);
  }

  object ICloneable.Clone()
  {
   return Clone();
  }

  #endregion

  #region Serialize/Deserialize
  [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
  [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
  public void GetObjectData(SerializationInfo info, StreamingContext context)
  {
   info.AddValue("Version", 1);
   using (SerializationWriter writer = SerializationWriter.GetWriter())
   {
    writer.Write((int)_species);
    writer.Write(_distribution.Count);
    foreach (BreedingDistribution bd in _distribution)
    {
     writer.WriteObject(bd);
    }
    writer.Write(_increasedProduction.Count);
    foreach (BreedingIncreasedProduction bi in _increasedProduction)
    {
     writer.WriteObject(bi);
    }
    writer.AddToInfo(info);
   }
  }

  #endregion
  internal int GetDistribution(int period, BreedingLevel level)
  {
   // With two table rows, period 2 falls here and yields 100 for None and 0 for any other level.
   if (period > _distribution.Count - 1)
   {
    // Beyond the specified periods all trees are of unknown breeding level ...
    switch (level)
    {
     case BreedingLevel.None: break;
     default: return 0; 
    }
    return 100;
   }
   else
   {
    BreedingDistribution distribution = _distribution[period];
    switch (level)
    {
     case BreedingLevel.None:
      return distribution.NoBreeding;
     case BreedingLevel.ProvenanceGain:
      return distribution.ProvenanceGain;
     case BreedingLevel.HighGeneticGain:
      return distribution.HighGeneticGain;
     default:
      throw new HeurekaModelErrorException(string.Format("Cannot get distribution for breedinglevel '{0}'", level.ToString()));
    }
   }
  }

  internal BreedingLevel GetBreedingLevel(int period, double random)
  {
   // If nothing specified we return "no breeding"
   if (_distribution.Count == 0)
    return BreedingLevel.None;
   // Periods past the last row reuse the last row. The random value is compared with cumulative
   // fractions: with ProvenanceGain 30 and HighGeneticGain 50, 0.25 gives ProvenanceGain, 0.6
   // gives HighGeneticGain (up to 0.8) and 0.9 gives None, so the NoBreeding column itself is
   // never read.
   period = Math.Min(period, _distribution.Count - 1);
   BreedingDistribution distribution = _distribution[period];
   double provenance = distribution.ProvenanceGain * 0.01;
   double highgenetic = distribution.HighGeneticGain * 0.01;
   if (random <= provenance)
   {
    return BreedingLevel.ProvenanceGain;
   }
   else if (random <= provenance + highgenetic)
   {
    return BreedingLevel.HighGeneticGain;
   }
   else
   {
    return BreedingLevel.None;
   }
  }

  internal double GetIncreasedProductionPlantation(double yearsSinceStartOfSimulation)
  {
   // The increased production only applies provenanced (and genetically improved, as the case may be)  ...
   // ... regeneration (and never does it apply to unknown provenance or breeding status plantations).  ...
   if (yearsSinceStartOfSimulation < 0 || _increasedProduction.Count == 0)
   {
    return 0.0;
   }
   else
   {
    // Years map to decades by truncation and are clamped to the last entry. With the defaults, 37
    // years gives decade 3 and 0.23, while 150 years gives decade 15, clamped to 10, and 0.44.
    int nDecade = (int) Math.Truncate(yearsSinceStartOfSimulation / 10.0);
    nDecade = Math.Min(nDecade, _increasedProduction.Count - 1);
    return _increasedProduction[nDecade].Increase;
   }
  }

  #endregion
  private readonly SpeciesGroupCode _species;
  private readonly List<BreedingDistribution> _distribution = new List<BreedingDistribution>();
  private readonly List<BreedingIncreasedProduction> _increasedProduction = new List<BreedingIncreasedProduction>();
  private readonly List<double> _incProdDefaults = new List<double>(new double[] {0.12, 0.15, 0.19, 0.23, 0.27, 0.31, 0.35, 0.39, 0.42, 0.44, 0.44});
 }
}
