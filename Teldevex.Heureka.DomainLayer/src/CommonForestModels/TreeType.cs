/*
 * Tree and stand classification enums. TreeType, TreeCategoryType, TreeOrigin and SmallTreeType
 * are bit sets and the rest are plain codes, several of them bound to type converters for display.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    /// <summary>
    /// Tree is 0, so it is the value when no other bit is set, and HasFlag(Tree) holds for any
    /// value. The other members combine, e.g. Overstorey|Dead is 20.
    /// </summary>
    [Flags]
    [TypeConverter(typeof(TreeTypeConverter))]
    public enum TreeType
    {
        Tree = 0,
        Sapling = 1,
        Secondary = 2,
        Overstorey = 4,
        Retained = 8,
        Dead = 16,
        SeedTree = 32,
        PlantedSapling = 64
    }

    /// <summary>
    /// Starts at 1, so a zero value names no category; e.g. Tree|Sapling is 5.
    /// </summary>
    [Flags]
    public enum TreeCategoryType
    {
        Tree = 1,
        IngrownTree = 2,
        Sapling = 4,
        WaitingTree = 8,
        WaitingSapling = 16,
        RemovedTree = 32,
        InvalidTree = 64
    }

    /// <summary>
    /// Bits may combine, e.g. Containerized|Breeded is 20; Unknown (0) means no bit is set.
    /// </summary>
    [Flags]
    [TypeConverter(typeof(TreeOriginConverter))]
    public enum TreeOrigin
    {
        Unknown = 0,
        Natural = 1,
        Sown = 2,
        Containerized = 4,
        BareRoot = 8,
        Breeded = 16
    }

    /// <summary>
    /// Plain values 0 to 6; FullyLayered is the default.
    /// </summary>
    public enum TreeLayerTypeCode
    {
        FullyLayered,
        MainLayerOrOneLayer,
        OverstoreyLayer,
        StandResidues,
        DelimitedLowerLayer,
        OtherLowerLayer,
        NatureConservation
    }

    public enum TreeSizeDiversityType
    {
        Unknown,
        Homogeneous,
        Heterogeneous,
        InverseJShaped
    }

    [TypeConverter(typeof(ExternalTreeTypeConverter))]
    public enum ExternalTreeType
    {
        SpecialTree,
        OrdinaryTree,
        OverstoreyTree,
        MainSapling,
        SecondarySapling,
        Unknown,
        Retained,
        Dead
    }

    /// <summary>
    /// No zero member; Pine|Birch is 5.
    /// </summary>
    [Flags]
    public enum SmallTreeType
    {
        Pine = 1,
        Spruce = 2,
        Birch = 4,
        Other = 8
    }

    public enum SpeciesType
    {
        Leaf,
        Coniferous
    }

    public enum DeadWoodPositionType
    {
        Standing,
        Lying
    }

    [TypeConverter(typeof(DecayClassTypeTypeConverter))]
    public enum DecayClassType
    {
        Raw,
        Hard,
        SlightlyDecomposed,
        Decomposed,
        VeryDecomposed
    }

    public enum ProductType
    {
        Timber,
        Pulp,
        Fuelwood,
        Cull
    }

    public enum StandObjectDiameterType
    {
        DG,
        DGV
    }

    /// <summary>
    /// Unknown is first, so it is 0 and the default.
    /// </summary>
    [TypeConverter(typeof(MaturityClassRISTypeConverter))]
    public enum MaturityClassRISType
    {
        Unknown,
        A1_BareForestland,
        A2_ThicketForest,
        B1_Plantation,
        B2_YoungStand,
        B3_YoungStand,
        C1_UnthinnedMidAgeStand,
        C2_ThinnedMidAgeFineStand,
        C3_ThinnedMidAgeCoarseStand,
        C4_LastThinningStand,
        D1_FinalFellingAgeNotReached,
        D2_FinalFellingAllowed,
        E1
    }

    /// <summary>
    /// Unknown is last, at 12, so the default 0 is K1 rather than Unknown.
    /// </summary>
    [TypeConverter(typeof(MaturityClassSKSTypeConverter))]
    public enum MaturityClassSKSType
    {
        K1,
        K2,
        R1,
        R2,
        G1,
        G2,
        S1,
        S2,
        S3,
        E1,
        E2,
        E3,
        Unknown
    }
}
