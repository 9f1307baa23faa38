/*
 * Maps text codes from an imported stand register onto domain enums: tree layer names to layer
 * types, numeric species codes to species, and even-age codes to age types. Each method is a
 * stateless static lookup that falls back to a default value instead of rejecting unrecognised
 * input. A null argument throws in GetLayerType and GetSpeciesCode but gives Unknown in
 * GetEvenAgeCode.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.XML
{
    internal class StandRegisterXMLConverter
    {
        /// <summary>
        /// Get tree layer code
        /// </summary>
        /// <param name="s">skiktnamn i beskrvningen.xls</param>
        internal static TreeLayerTypeCode GetLayerType(string s)
        {
            // Lowercasing makes the match case-insensitive, so "Fröträd" also gives
            // OverstoreyLayer. Unrecognised names, including an empty string, fall to the default
            // and are treated the same as "produktionsskikt".
            switch (s.ToLower())
            {
                case "produktionsskikt":
                    return TreeLayerTypeCode.MainLayerOrOneLayer;
                case "fröträd":
                case "högskärm":
                    return TreeLayerTypeCode.OverstoreyLayer;
                case "naturvårdsträd":
                case "evighetsträd":
                case "övriga naturvårdsträd":
                    return TreeLayerTypeCode.NatureConservation;
                default:
                    return TreeLayerTypeCode.MainLayerOrOneLayer;
            }
        }

        internal static SpeciesCode GetSpeciesCode(string s)
        {
            // Exact codes are checked before the prefix fallback in the default branch. So "111"
            // gives PinusSylvestris even though it starts with "11", and a one-digit code such as
            // "1" matches nothing and ends as Unknown.
            switch (s)
            {
                case "11":
                    return SpeciesCode.PinusSylvestris;
                case "111":
                    return SpeciesCode.PinusSylvestris;
                case "112":
                    return SpeciesCode.PinusSylvestris;
                case "12":
                    return SpeciesCode.PiceaAbies;
                case "121":
                    return SpeciesCode.PiceaAbies;
                case "13":
                    return SpeciesCode.PinusContorta;
                case "15":
                    return SpeciesCode.PiceaAbies;
                case "16":
                    return SpeciesCode.LarixSibirica;
                default:
                    // Longer codes fall back by their first two digits. For example, "113" gives
                    // PinusOther and "251" gives PopulusTremula.
                    if (s.StartsWith("11"))
                        return SpeciesCode.PinusOther;
                    // The four prefixes cannot overlap, so the order of these checks does not
                    // change the result.
                    if (s.StartsWith("12"))
                        return SpeciesCode.PiceaOther;
                    if (s.StartsWith("25"))
                        return SpeciesCode.PopulusTremula;
                    if (s.StartsWith("31"))
                        return SpeciesCode.FagusSylvatica;
                    // Unknown and empty codes map to Unknown. A null code throws.
                    return SpeciesCode.Unknown;
            }
        }

        /// <summary>
        /// Only "1", "2" and "3" are recognised. Anything else, including an empty string, gives
        /// Unknown.
        /// </summary>
        internal static AgeType GetEvenAgeCode(string s)
        {
            // A null code matches no case and returns Unknown without throwing.
            switch (s)
            {
                case "1":
                    return AgeType.EvenAged;
                case "2":
                    return AgeType.MostlyEvenAged;
                case "3":
                    return AgeType.UnevenAged;
            }
            return AgeType.Unknown;
        }
    }
}
