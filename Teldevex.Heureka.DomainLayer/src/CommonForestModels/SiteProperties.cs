/*
 * Site description codes, mostly bound to type converters for display. Most start at 1 with no 0
 * member, so a default-initialised field of those types holds an unnamed 0 until it is set.
 * SlopeDirection, SoilMoistureType, VegetationType and DirectionType do name 0.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    [TypeConverter(typeof(GroundLayerTypeConverter))]
    public enum GroundLayerType
    {
        Lichen = 1,
        LichenRichBogMoss = 2,
        LichenRich = 3,
        BogMoss = 4,
        SwampMoss = 5,
        FreshMoss = 6
    }

    /// <summary>
    /// Only two directions are told apart: NorthEast (1) and Other (0), which is the default.
    /// </summary>
    [TypeConverter(typeof(SlopeDirectionTypeEnumConverter))]
    public enum SlopeDirection
    {
        Other = 0,
        NorthEast = 1
    }

    [TypeConverter(typeof(SlopeTypeEnumConverter))]
    public enum SlopeType
    {
        UpToTen = 1,
        TenToTwenty = 2,
        TwentyToThirtyThree = 3,
        ThirtyThreeToFifty = 4,
        FiftyAndMore = 5
    }

    public enum SoilBearingCapacityType
    {
        Class1 = 1,
        Class2 = 2,
        Class3 = 3,
        Class4 = 4,
        Class5 = 5
    }

    [TypeConverter(typeof(SoilDepthConverter))]
    public enum SoilDepth
    {
        Deep = 1,
        RatherShallow = 2,
        Shallow = 3,
        Varied = 4
    }

    [TypeConverter(typeof(SoilMoistureTypeConverter))]
    public enum SoilMoistureType
    {
        Unknown = 0,
        Dry = 1,
        Mesic = 2,
        MesicMoist = 3,
        Moist = 4,
        Wet = 5
    }

    [TypeConverter(typeof(SoilWaterCodeConverter))]
    public enum SoilWaterCode
    {
        Seldom = 1,
        ShorterPeriods = 2,
        LongerPeriods = 3
    }

    [TypeConverter(typeof(SurfaceTypeEnumConverter))]
    public enum SurfaceType
    {
        NoSurfaceBoulders = 1,
        FewBoulders = 2,
        ScatteredBoulders = 3,
        FrequentBoulders = 4,
        LargeBoulders = 5
    }

    [TypeConverter(typeof(TextureTypeConverter))]
    public enum TextureType
    {
        Rocks = 1,
        Gravel = 2,
        SandCoarse = 3,
        SandMedium = 4,
        SandFine = 5,
        SiltCoarse = 6,
        SiltFine = 7,
        Clay = 8,
        Peat = 9
    }

    /// <summary>
    /// Unknown is 0, so an unset value reads as Unknown; codes 1 to 18 follow without gaps.
    /// </summary>
    [TypeConverter(typeof(VegetationTypeConverter))]
    public enum VegetationType
    {
        Unknown = 0,
        HerbHigh = 1,
        HerbHighBilberry = 2,
        HerbHighCowberry = 3,
        HerbLow = 4,
        HerbLowBilberry = 5,
        HerbLowCowberry = 6,
        NoVegetation = 7,
        GrassBroad = 8,
        GrassThin = 9,
        SedgeHigh = 10,
        SedgeLow = 11,
        Horsetail = 12,
        Bilberry = 13,
        Lingonberry = 14,
        Crowberry = 15,
        Shrub = 16,
        LichenRich = 17,
        Lichen = 18
    }

    /// <summary>
    /// Composite directions are written as two-digit codes built from the single ones, e.g.
    /// Northeast 12 from North 1 and East 2, and Southwest 34 from South 3 and West 4.
    /// </summary>
    public enum DirectionType
    {
        North = 1,
        East = 2,
        South = 3,
        West = 4,
        Northeast = 12,
        Northwest = 14,
        Southeast = 32,
        Southwest = 34,
        NotAssessed = 99,
        NotSpecified = 0,
        /// <summary>
        /// Within has the value 1, the same as North, so the two compare equal and ToString may
        /// print either name.
        /// </summary>
        Within = 1
    }
}
