/*
 * Maps species codes to CorrectionFactor values and looks them up for trees. When a tree's own
 * species has no entry, the lookup falls back to the species code that stands for the tree's
 * species group. ContainsCorrectionFactor, GetCorrectionFactorOrDefault and the tree overload all
 * route through the two-argument lookup, so they share this fallback.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels;

/// <summary>
/// Dictionary holding <see cref="CorrectionFactor"/> for individual species.
/// </summary>
public class CorrectionFactorDictionary : Dictionary<SpeciesCode, CorrectionFactor>, ICloneable
{
    /// <summary>
    /// CorrectionFactor Constructor
    /// </summary>
    public CorrectionFactorDictionary()
        : base()
    {
    }

    /// <summary>
    /// CorrectionFactor Constructor
    /// </summary>
    public CorrectionFactorDictionary(CorrectionFactorDictionary dict)
        : base()
    {
        // Adds each value from dict directly, without calling Clone on it. Use Clone() when the
        // values must be independent.
        foreach (var pair in dict)
            Add(pair.Key, pair.Value);
    }

    /// <summary>
    /// Return weather a correction factor is given for a tree
    /// </summary>
    public bool ContainsCorrectionFactor(Tree t)
    {
        return GetCorrectionFactor(t) != null;
    }

    /// <summary>
    /// Get the correction factor for a tree
    /// If there is not direct match try to get the species group
    /// </summary>
    public CorrectionFactor? GetCorrectionFactor(Tree t)
    {
        return GetCorrectionFactor(t.Species, t.SpeciesGroup);
    }

    public CorrectionFactor GetCorrectionFactorOrDefault(Tree t)
    {
        // When neither the species nor its group has an entry, a new CorrectionFactor() is
        // returned instead of null.
        return GetCorrectionFactor(t) ?? new CorrectionFactor();
    }

    /// <summary>
    /// Gets the correction factor for a certain code
    /// </summary>
    public CorrectionFactor? GetCorrectionFactor(SpeciesCode c)
    {
        if (!ContainsKey(c))
            return null;

        return this[c];
    }

    /// <summary>
    /// Gets the correction factor for a certain code
    /// If there is not direct match try to get the species group
    /// </summary>
    public CorrectionFactor? GetCorrectionFactor(SpeciesCode c, SpeciesGroupCode gc)
    {
        if (ContainsKey(c))
            return this[c];

        // Fallback: the group is turned into the species code SpeciesCodeConverter returns for it,
        // and that key is looked up.
        if (ContainsKey(SpeciesCodeConverter.GetSpeciesCode(gc)))
            return this[SpeciesCodeConverter.GetSpeciesCode(gc)];

        return null;
    }

    /// <summary>
    /// Makes a deep-copy of the collection
    /// </summary>
    /// <returns>CorrectionFactorDictionary</returns>
    public CorrectionFactorDictionary Clone()
    {
        CorrectionFactorDictionary copy = new CorrectionFactorDictionary();
        foreach (KeyValuePair<SpeciesCode, CorrectionFactor> pair in this)
            copy.Add(pair.Key, pair.Value.Clone());


        return copy;
    }



    /// <summary>
    /// Explicit interface member, so ICloneable callers get the same copy as the typed Clone.
    /// </summary>
    object ICloneable.Clone()
    {
        return this.Clone();
    }
}
