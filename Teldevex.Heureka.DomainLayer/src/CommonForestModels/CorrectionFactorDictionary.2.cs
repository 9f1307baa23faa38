/*
 * Maps species codes to correction factors and finds the factor for a tree, first by its species
 * and then by its species group converted to a species code. Clone copies every entry and calls
 * Clone on each factor, while the copy constructor adds the same factor values without cloning
 * them.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;


namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
  public class CorrectionFactorDictionary: Dictionary<SpeciesCode, CorrectionFactor>, ICloneable
  {
    #region Constructors

    public CorrectionFactorDictionary()
    {

    }

    public CorrectionFactorDictionary(CorrectionFactorDictionary dict)
    {
      foreach (KeyValuePair<SpeciesCode, CorrectionFactor> kvp in dict)
      {
        Add(kvp.Key, kvp.Value);
      }
    }

    #endregion

    /// <summary>
    /// Uses the same species-then-group fallback as GetCorrectionFactor(Tree), so a tree that
    /// matches only through its group still counts as contained.
    /// </summary>
    public bool ContainsCorrectionFactor(Tree t)
    {
      return GetCorrectionFactor(t) != null;
    }

    public CorrectionFactor GetCorrectionFactor(Tree t)
    {
      return GetCorrectionFactor(t.Species, t.SpeciesGroup);
    }

    public CorrectionFactor GetCorrectionFactorOrDefault(Tree t)
    {
      // The fallback factor is created on each call and is not added to the dictionary.
      return GetCorrectionFactor(t) ?? new CorrectionFactor();
    }


    public CorrectionFactor GetCorrectionFactor(SpeciesCode c)
    {
      // There is no group fallback here: only an exact species key matches, otherwise the result
      // is null.
      if (!ContainsKey(c)) return null;
      return this[c];            
    }

    public CorrectionFactor GetCorrectionFactor(SpeciesCode c, SpeciesGroupCode gc)
    {
      if (ContainsKey(c))
        return this[c];
      // When a species has no entry, the factor stored under the code that SpeciesCodeConverter
      // gives for the group is used; a species entry always wins over the group entry.
      if (ContainsKey(SpeciesCodeConverter.GetSpeciesCode(gc)))
        return this[SpeciesCodeConverter.GetSpeciesCode(gc)];

      return null;      
    }


    #region ICloneable Members

    public CorrectionFactorDictionary Clone()
    {
      CorrectionFactorDictionary dict = new CorrectionFactorDictionary();

      foreach (KeyValuePair<SpeciesCode, CorrectionFactor> kvp in this)
      {
        dict.Add(kvp.Key, kvp.Value.Clone());
      }

      return dict;
    }

    #endregion

    #region ICloneable Members

    object ICloneable.Clone()
    {
      return Clone();
    }

    #endregion
  }
}
