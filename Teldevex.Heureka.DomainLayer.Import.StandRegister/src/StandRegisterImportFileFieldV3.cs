/*
 * Defines one enumeration that gives each field of a stand register import a distinct integer
 * value. Values run contiguously from 0 to 116, with no gaps or duplicates. A member's numeric
 * value therefore maps one-to-one onto a field. Members are grouped by topic, such as areas, site
 * and soil data, stand measures, species proportions and per-species mean diameters and heights.
 */
namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    public enum StandRegisterImportFileFieldV3
    {
        /// <summary>
        /// The first 98 members, AreaLevel2 through Note, carry explicit values 0 to 97, so
        /// reordering these lines does not change their numbers.
        /// </summary>
        AreaLevel2 = 0,
        AreaLevel3 = 1,
        StandId = 2,
        
        TotalArea = 3,  
        ProductiveArea = 4,  
        ImpedimentArea = 5,
        NatureConservationArea= 6, 
        
        Layer = 7,
        Register = 8,
        
        CountyCode = 9,

        Altitude = 10,
        Latitude = 11,
        CoordEast = 12,
        CoordNorth = 13,
        DistanceToCoast = 14,
        RoadId1 = 15,
        RoadId2 = 16,

        ClimateCode = 17,
        ManagementClass = 18,
        MaturityClass = 19,

        SiteIndexSpecies = 20,
        SIS = 21,
        SIH=22,
        SiteIndexManagement = 23,

        SoilMoistureCode = 24,
        VegetationTypeCode = 25,
        GroundLayer = 26,
        SoilDepth = 27,
        SoilWater = 28,
        Texture = 29,
        SlopeDirection = 30,
        Ditch = 31,
        Peat = 32,
        SoilBearingCapacity = 33,
        Surface = 34,
        SlopeType = 35,
        TerrainSlopeType = 36,

        InventoryYear = 37,
        OwnerType = 38,
        EvenAgedCode = 39,
        MeanDiameter = 40,
        QuadraticMeanDiameter = 41,
        MeanHeight = 42,
        MeanAge = 43,
        Stems = 44,
        BasalArea = 45,
        Volume = 46,
        CurrentAnnualIncrement = 47,
        ProportionPine = 48,
        ProportionSpruce = 49,
        ProportionBirch = 50,
        ProportionAspen = 51,
        ProportionOak = 52,
        ProportionBeech = 53,
        ProportionSouthernBroadleaf = 54,
        ProportionContorta = 55,
        ProportionOtherBroadleaf = 56,
        ProportionLarch = 57,

        DiameterType = 58,  
        MeanDiameterPine = 59,
        MeanDiameterSpruce = 60,
        MeanDiameterBirch = 61,
        MeanDiameterAspen = 62,
        MeanDiameterOak = 63,
        MeanDiameterBeech = 64,
        MeanDiameterSouthernBroadleaf = 65,
        MeanDiameterContorta = 66,
        MeanDiameterOtherBroadleaf = 67,
        MeanDiameterLarch = 68,  
        MeanHeightPine = 69,
        MeanHeightSpruce = 70,
        MeanHeightBirch = 71,
        MeanHeightAspen = 72,
        MeanHeightOak  = 73,
        MeanHeightBeech = 74,
        MeanHeightSouthernBroadleaf = 75,
        MeanHeightContorta  = 76,
        MeanHeightOtherBroadleaf  = 77,
        MeanHeightLarch = 78,
        SpeciesUser = 79,   
        ProportionSpeciesUser = 80,
        MeanDiameterSpeciesUser = 81,
        MeanHeightSpeciesUser = 82,

        DeadWoodTotal = 83,
        DeadWoodDecayClass1 = 84,
        DeadWoodDecayClass2 = 85,
        DeadWoodDecayClass3 = 86,
        DeadWoodDecayClass4 = 87,
        DeadWoodDecayClass5 = 88,
        TerrainTransportDistance = 89,

        LastClearcutYear = 90,
        LastThinningYear = 91,
        LastFertilizationYear = 92,
        LastRegenerationYear = 93,
        RegenerationMethod = 94,
        RegenerationSpecies = 95,
        RegenerationBreeded = 96,

        Note = 97, 

        /// <summary>
        /// From here on values are implicit and continue from Note, so UserDefinedVariable1 is 98
        /// and UserDefinedVariable10 is 107. Inserting, removing or moving a member in this tail
        /// shifts the value of every member after it.
        /// </summary>
        UserDefinedVariable1,
        UserDefinedVariable2,
        UserDefinedVariable3,
        UserDefinedVariable4,
        UserDefinedVariable5,
        UserDefinedVariable6,
        UserDefinedVariable7,
        UserDefinedVariable8,
        UserDefinedVariable9,
        UserDefinedVariable10,

        /// <summary>
        /// The implicit sequence continues, so SetAsideWithinStandId is 108 and BlueTargetClass is
        /// 113.
        /// </summary>
        SetAsideWithinStandId,
        SetAsideType,
        TreatmentProposal,
        TreatmentDescription,
        TreatmentPriority,
        BlueTargetClass,

        /// <summary>
        /// LandUse is 114.
        /// </summary>
        LandUse,

        /// <summary>
        /// IsNcUnitCreatedDuringImport is 115 and NcAreaSplitDuringImport is 116, the highest
        /// value. The trailing comma after the last member is allowed by C# and adds no member.
        /// </summary>
        IsNcUnitCreatedDuringImport,
        NcAreaSplitDuringImport,        
    }
}
