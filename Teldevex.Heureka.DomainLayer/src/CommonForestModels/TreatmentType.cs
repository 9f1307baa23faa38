/*
 * Treatment codes: a bit-flag TreatmentType with display texts, a separate consecutive numbering
 * for cost trends, and plain enums for status, priority, thinning, cleaning configuration,
 * regeneration, machines, management classes and set-aside relations. TreatmentType and
 * TreatmentCostTrendType use different numbers for like-named members, so one cannot be converted
 * to the other by casting.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    /// <summary>
    /// Each member is one bit, so a value can carry several treatments at once, e.g.
    /// Thinning|Fertilization is 36. Test membership with HasFlag or a bitwise &amp;. The
    /// Description texts hold a display name for each member.
    /// </summary>
    [Flags]
    [TypeConverter(typeof(TreatmentTypeConverter))]
    public enum TreatmentType
    {
        /// <summary>
        /// None is 0, so HasFlag(TreatmentType.None) is true for every value; test for None with ==
        /// instead.
        /// </summary>
        [Description("No Treatment")]
        None = 0,
        [Description("Planting")]
        Planting = 1,
        [Description("Cleaning")]
        Cleaning = 2,
        [Description("Thinning")]
        Thinning = 4,
        [Description("Final felling")]
        FinalFelling = 8,
        [Description("Soil preparation")]
        SoilPreparation = 16,
        [Description("Fertilization")]
        Fertilization = 32,
        [Description("Other felling")]
        OtherFelling = 64,
        [Description("Ditching")]
        Ditching = 128,
        [Description("Selection felling")]
        Selection = 256,
        [Description("Burning")]
        Burning = 512,
        [Description("Pruning")]
        Pruning = 1024,
        [Description("Fencing")]
        Fencing = 2048,
        [Description("Natural regeneration")]
        NaturalRegeneration = 4096,
        [Description("Sowing")]
        Sowing = 8192,
        [Description("Final felling with seed trees")]
        FinalFellingSeedTrees = 16384,
        [Description("Removal of overstorey")]
        RemovalOfOverstorey = 32768,
        [Description("Closing ditch")]
        ClosingDitch = 65536,
        [Description("Stump extraction")]
        StumpExtraction = 131072,
        [Description("Harvest residues extraction")]
        HarvestResiduesExtraction = 262144,
        [Description("Extensive regeneration")]
        ExtensiveRegeneration = 524288,
        [Description("Treatment not applicable")]
        TreatmentNotApplicable = 1048576,
        /// <summary>
        /// Bits run consecutively up to 1048576 (2^20); this member takes 4194304 (2^22), which
        /// leaves 2^21 unnamed.
        /// </summary>
        [Description("Nature Conservation Understorey Cleaning")]
        NatureConservationUnderstoreyCleaning = 4194304
    }

    /// <summary>
    /// Consecutive codes 0 to 12, not flags; Thinning is 6 here but 4 in TreatmentType.
    /// </summary>
    [TypeConverter(typeof(TreatmentCostTrendTypeConverter))]
    public enum TreatmentCostTrendType
    {
        [Description("No Treatment")]
        Default = 0,
        [Description("Soil preparation")]
        SoilPreparation = 1,
        [Description("Burning")]
        Burning = 2,
        [Description("Planting")]
        Planting = 3,
        [Description("Sowing")]
        Sowing = 4,
        [Description("Cleaning")]
        Cleaning = 5,
        [Description("Thinning")]
        Thinning = 6,
        [Description("Selection felling")]
        SelectionFelling = 7,
        [Description("Biofuel Thinning")]
        BiofuelThinning = 8,
        [Description("Final felling")]
        FinalFelling = 9,
        [Description("Fertilization")]
        Fertilization = 10,
        [Description("Stump extraction")]
        StumpExtraction = 11,
        [Description("Harvest residues extraction")]
        HarvestResiduesExtraction = 12
    }

    public enum TreatmentHistoryStatus
    {
        Unknown,
        Performed,
        NotPerformed
    }

    /// <summary>
    /// Ordered by increasing time span; NotAvailable is 0 and the default.
    /// </summary>
    public enum TreatmentPriority
    {
        NotAvailable,
        Within5Years,
        Within5To10Years,
        Within10To15Years,
        MoreThan15Years
    }

    public enum TreatmentUnitResultType
    {
        Before,
        After,
        Treatment
    }

    public enum TreatmentUnitType
    {
        Production,
        NatureConservation
    }

    /// <summary>
    /// Numbered 1 to 3 with no 0 member, so default(ThinningFormType) is unnamed.
    /// </summary>
    [TypeConverter(typeof(ThinningFormTypeConverter))]
    public enum ThinningFormType
    {
        Low = 1,
        Uniform = 2,
        High = 3
    }

    public enum ThinningSystem
    {
        NotSpecified,
        StripRoad,
        StripRoadMidFieldMachine,
        StripRoadMidFieldChainsaw
    }

    /// <summary>
    /// None is 0, so ThinningType defaults to no thinning. YoungStandThinningType below has no None
    /// and defaults to Ordinary.
    /// </summary>
    public enum ThinningType
    {
        None,
        Ordinary,
        Biofuel
    }

    public enum YoungStandThinningType
    {
        Ordinary,
        Biofuel
    }

    /// <summary>
    /// None is 0 and the default; values are displayed through their own type converter.
    /// </summary>
    [TypeConverter(typeof(HeurekaCleaningConfigurationSpeciesConverter))]
    public enum HeurekaCleaningConfigurationSpecies
    {
        None,
        RegenerationSpecies,
        DominantSpecies,
        SiteIndexSpecies,
        SpeciesGroupCode,
        SpeciesCode
    }

    public enum ReasonForHistoricTreatment
    {
        Normal = 1,
        Remediation = 2,
        NatureConservation = 3,
        Other = 4
    }

    /// <summary>
    /// Codes 1 to 3; 0 has no member.
    /// </summary>
    public enum ExternalTreatmentCategoryType
    {
        Production = 1,
        NoFinalFelling = 2,
        NoTreatments = 3
    }

    /// <summary>
    /// Codes skip 5 to 8, so casting any of those, or 0, gives an unnamed value.
    /// </summary>
    public enum RegenerationType
    {
        NaturalRegeneration = 1,
        Sown = 2,
        SprucePlantation = 3,
        PinePlantation = 4,
        ContortaPlantation = 9,
        DeciduousPlantation = 10,
        Extensive = 11
    }

    public enum MachineSize
    {
        Small,
        Medium,
        Large
    }

    public enum ManagementClassType
    {
        NO,
        NS,
        PG,
        PF,
        K
    }

    public enum SetAsideType
    {
        NoRelation,
        WithinStand,
        EdgeZone,
        ParentStand
    }
}
