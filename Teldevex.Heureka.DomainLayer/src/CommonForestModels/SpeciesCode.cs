using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    /// <summary>
    /// Two-digit codes: the tens digit groups species and a trailing zero marks the general code of
    /// that group. For example Picea = 20 and PiceaAbies = 21.
    /// </summary>
    [TypeConverter(typeof(SpeciesCodeNameConverter))]
    public enum SpeciesCode
    {
        /// <summary>
        /// Unknown is 9, not 0, so default(SpeciesCode) is not a named member.
        /// </summary>
        Unknown = 9,
        Pinus = 10,                         // General pine
        PinusSylvestris = 11,               // Scots pine
        PinusMugo = 12,                     // Dwarf-mountain pine
        LarixSibirica = 13,                 // Siberian larch
        PinusOther = 14,                    // Other pine
        Picea = 20,                         // General spruce
        PiceaAbies = 21,                    // Norway spruce
        PiceaOther = 22,                    // Other spruce
        Abies = 23,                         // General others conifer
        OtherConifer = 24,                  // Other conifer    
        Betula = 30,                        // General birch
        BetulaPendula = 31,                 // Sliver birch
        BetulaPubescens = 32,               // Downy birch
        /// <summary>
        /// 40 includes aspen and 90 excludes it, so the two broadleaf codes are not
        /// interchangeable.
        /// </summary>
        OtherBroadleafIncludingAspen = 40,  // General broadleaf
        PopulusTremula = 41,                // Aspen (Or Populus)
        Querqus = 51,                       // Ek (Or Quercus)
        FagusSylvatica = 61,                // Bok (Or Fagus)
        SouthernBroadleaf = 70,             // Sydlövträd
        FraxinusExcelsior = 71,
        UlmusGlabra = 72,
        TiliaCordata = 73,
        AcerPlatanoides = 74,
        CarpinusBetulus = 75,
        PrunusAvium = 76,
        PinusContorta = 81,                 // Contorta
        OtherBroadleafExcludingAspen = 90,  // Other broadleaf
        AlnusGlutinosa = 91,     // Général alder
        AlnusIncana = 92,    // Cendré alder
        AcerPseudoplatanus = 93,   // Sycamoreï
        SalixCaprea = 94,   // Goat's willow (Or Salix Caprea)
        SorbusAucuparia = 95,   // Rowan (Or Sorbus aucuparia)
        OtherBroadleaf = 96,   // Other broadleaf 2
        SorbusAria = 97       // Swedish whitebeam (Or Sorbus Intermedia)
    }

    /// <summary>
    /// Species groups. Unknown = 0 is the default.
    /// </summary>
    [TypeConverter(typeof(SpeciesGroupCodeConverter))]
    public enum SpeciesGroupCode
    {
        Unknown = 0,

        Pine = 1,
        Spruce = 2,
        Birch = 3,
        Aspen = 4,
        Oak = 5,
        Beech = 6,
        /// <summary>
        /// The legacy name lets stored data that uses the old member name still map to this value.
        /// </summary>
        [DbObjectLegacyNames("Deciduous")]
        SouthernBroadleaf = 7,
        Contorta = 8,
        /// <summary>
        /// Same as above: the old name "Broadleaf" maps to OtherBroadleaf.
        /// </summary>
        [DbObjectLegacyNames("Broadleaf")]
        OtherBroadleaf = 9,
        Larch = 10
    }


}
