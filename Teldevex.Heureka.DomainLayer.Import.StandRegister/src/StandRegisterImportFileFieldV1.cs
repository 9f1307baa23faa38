namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    /// <summary>
    /// The order for these fields is important.
    /// New fields may be added to the END of this list.
    /// Do not insert new fields in the middle of the existing list.
    /// Also do not remove any of the existing (at least not without considering the effects it will have when importing older files)
    /// </summary>
    public enum StandRegisterImportFileFieldV1
    {
        /// <summary>
        /// No member sets an explicit value, so each value is its position counted from zero: MapId
        /// is 0 and StandId is 1. Inserting a member before another shifts the value of every
        /// member after it by one.
        /// </summary>
        MapId,
        StandId,
        SubStandId,
        AreaLevel2,
        AreaLevel3,
        Register,
        Region,
        CountyCode,
        Altitude,
        Latitude,
        CoordEast,
        CoordNorth,
        DistanceToCoast,
        ClimateCode ,
        SoilMoistureCode ,
        VegetationTypeCode ,
        ManagementClass ,
        MaturityClass ,
        EvenAgedCode ,
        SoilBearingCapacity ,
        Surface ,
        Slope,
        InventoryYear,
        OwnerType,
        SiteIndex,
        SiteIndexSpecies,
        TotalArea,
        ProductiveArea,
        ImpedimentArea,
        NatureConservationArea,
        MeanDiameter,
        QuadraticMeanDiameter,
        MeanHeight,
        MeanAge,
        Stems,
        BasalArea,
        Volume,
        VolumeOverstoreyTree,
        CurrentAnnualIncrement,
        ProportionPine,
        ProportionSpruce,
        ProportionBirch,
        ProportionAspen,
        ProportionOak,
        ProportionBeech,
        ProportionDeciduous,
        ProportionContorta,
        ProportionBroadleaf,        
        /// <summary>
        /// The per-species groups repeat one species order: pine, spruce, birch, aspen, oak, beech,
        /// deciduous, contorta, broadleaf. A species added to one group cannot sit beside its
        /// siblings without shifting the groups after it.
        /// </summary>
        MeanDiameterPine,
        MeanDiameterSpruce,
        MeanDiameterBirch,
        MeanDiameterAspen,
        MeanDiameterOak,
        MeanDiameterBeech,
        MeanDiameterDeciduous,
        MeanDiameterContorta, 
        MeanDiameterBroadleaf,
        QuadraticMeanDiameterPine,
        QuadraticMeanDiameterSpruce,
        QuadraticMeanDiameterBirch,
        QuadraticMeanDiameterAspen,
        QuadraticMeanDiameterOak,
        QuadraticMeanDiameterBeech,
        QuadraticMeanDiameterDeciduous,
        QuadraticMeanDiameterContorta,
        QuadraticMeanDiameterBroadleaf,
        MeanHeightPine,
        MeanHeightSpruce,
        MeanHeightBirch,
        MeanHeightAspen,
        MeanHeightOak,
        MeanHeightBeech,
        MeanHeightDeciduous,
        MeanHeightContorta,
        MeanHeightBroadleaf,
        TerrainTransportDistance,
        LastClearcutYear,
        LastThinningYear,
        LastFertilizationYear,
        LastRegenerationYear,
        RegenerationMethod,
        RegenerationSpecies,
        TreatmentProposal,
        TreatmentDescription,
        TreatmentPriority,
        Note,
        /// <summary>
        /// The ten user-defined variables hold the values 86 to 95. Their numbering stays fixed
        /// only while no earlier member is added or removed.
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
        /// <summary>
        /// The last member has the value 95, so the list has 96 members. A new field added after
        /// this line takes the value 96 and leaves every existing value unchanged.
        /// </summary>
        UserDefinedVariable10,
    }
}
