/*
 * Land-use classifications from several schemes, plus owner types; LandUseCode and
 * LandUseForestand are displayed through their type converters. Several enums carry explicit codes
 * with gaps, so values must be cast with care.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    [TypeConverter(typeof(LandUseCodeConverter))]
    public enum LandUseCode
    {
        ForestProductive,
        ForestNonProductive,
        Cropland,
        Grassland,
        Settlements,
        OtherLand,
        Wetlands,
        NotReported
    }

    [TypeConverter(typeof(LandUseForestandConverter))]
    public enum LandUseForestand
    {
        E1,
        E2_0,
        E2_1,
        E2_2,
        E2_3,
        E2_4,
        E3_0,
        E3_1,
        E3_2,
        E4_0,
        E4_1,
        E4_2,
        E5_0,
        E5_1,
        E5_2,
        E5_3,
        E5_4
    }

    /// <summary>
    /// Numbering skips 2 and 13. RoadWide is 19 here but 21 in PositionType, so a numeric cast to
    /// PositionType keeps every other shared name but turns RoadWide into an unnamed 19.
    /// </summary>
    public enum LandUseType
    {
        Other = 0,
        Settlement = 1,
        Sea = 3,
        LargeLake = 4,
        SmallLake = 5,
        ProductiveForest = 6,
        Pasture = 7,
        Agriculture = 8,
        Mire = 9,
        Rock = 10,
        MontaneForest = 11,
        Mountain = 12,
        Railroad = 14,
        PowerLine = 15,
        Military = 16,
        OtherLand = 17,
        Reserve = 18,
        RoadWide = 19
    }

    /// <summary>
    /// Repeats LandUseType's codes 0 to 18, except RoadWide, and adds codes 20 to 25.
    /// </summary>
    public enum PositionType
    {
        Other = 0,
        Settlement = 1,
        Sea = 3,
        LargeLake = 4,
        SmallLake = 5,
        ProductiveForest = 6,
        Pasture = 7,
        Agriculture = 8,
        Mire = 9,
        Rock = 10,
        MontaneForest = 11,
        Mountain = 12,
        Railroad = 14,
        PowerLine = 15,
        Military = 16,
        OtherLand = 17,
        Reserve = 18,
        HigherStand = 20,
        RoadWide = 21,
        LowerStandRecent = 22,
        LowerStandOlder = 23,
        OtherLandUseRecent = 24,
        OtherLandUseOlder = 25
    }

    /// <summary>
    /// Codes 0 to 16 run without gaps; Vatten jumps to 25.
    /// </summary>
    public enum NFILandUse
    {
        Obestamt = 0,
        ProduktivSkogsmark = 1,
        Bete = 2,
        Aker = 3,
        Myr = 4,
        Berg = 5,
        Fjallbarrskog = 6,
        Fjall = 7,
        AnnatKlimatimpediment = 8,
        Vag = 9,
        Kraftledning = 10,
        Fridlyst = 11,
        MilitartImpediment = 12,
        BebyggdMark = 13,
        AnnanMark = 14,
        Sotvatten = 15,
        Saltvatten = 16,
        Vatten = 25
    }

    /// <summary>
    /// Values are powers of two, but the enum has no [Flags] attribute, so a combination such as 6
    /// prints as a number, not as names.
    /// </summary>
    public enum OtherLandUseDegree
    {
        Vilthägn = 2,
        Bete = 4,
        Rekreationsområde = 8
    }

    public enum OwnerType
    {
        Unknown,
        State,
        Ecclesiastical,
        OtherPublic,
        Corporation,
        Private
    }
}
