namespace Teldevex.Heureka.DomainLayer.Forest.DB {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("dsForest")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class dsForest : global::System.Data.DataSet {


        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class StandObjectDataTable : global::System.Data.TypedTableBase<StandObjectRow> {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            private void InitClass() {
                this.columnStandObjectGuid = new global::System.Data.DataColumn("StandObjectGuid", typeof(global::System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStandObjectGuid);
                this.columnStandRegisterId = new global::System.Data.DataColumn("StandRegisterId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStandRegisterId);
                this.columnStandId = new global::System.Data.DataColumn("StandId", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStandId);
                this.columnMeanDiameterTotal = new global::System.Data.DataColumn("MeanDiameterTotal", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameterTotal);
                this.columnMeanHeightTotal = new global::System.Data.DataColumn("MeanHeightTotal", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeightTotal);
                this.columnMeanAge = new global::System.Data.DataColumn("MeanAge", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanAge);
                this.columnSiteIndexSpecies = new global::System.Data.DataColumn("SiteIndexSpecies", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteIndexSpecies);
                this.columnSIS = new global::System.Data.DataColumn("SIS", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSIS);
                this.columnLatitude = new global::System.Data.DataColumn("Latitude", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLatitude);
                this.columnAltitude = new global::System.Data.DataColumn("Altitude", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAltitude);
                this.columnCoordEast = new global::System.Data.DataColumn("CoordEast", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCoordEast);
                this.columnCoordNorth = new global::System.Data.DataColumn("CoordNorth", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCoordNorth);
                this.columnCloseToCoast = new global::System.Data.DataColumn("CloseToCoast", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCloseToCoast);
                this.columnDate = new global::System.Data.DataColumn("Date", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDate);
                this.columnOwnerType = new global::System.Data.DataColumn("OwnerType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOwnerType);
                this.columnTotalArea = new global::System.Data.DataColumn("TotalArea", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTotalArea);
                this.columnProductiveArea = new global::System.Data.DataColumn("ProductiveArea", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProductiveArea);
                this.columnImpedimentArea = new global::System.Data.DataColumn("ImpedimentArea", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnImpedimentArea);
                this.columnBasalArea = new global::System.Data.DataColumn("BasalArea", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnBasalArea);
                this.columnVolume = new global::System.Data.DataColumn("Volume", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnVolume);
                this.columnVolumeStandardTree = new global::System.Data.DataColumn("VolumeStandardTree", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnVolumeStandardTree);
                this.columnCurrentAnnualIncrement = new global::System.Data.DataColumn("CurrentAnnualIncrement", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCurrentAnnualIncrement);
                this.columnStems = new global::System.Data.DataColumn("Stems", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStems);
                this.columnManagementClass = new global::System.Data.DataColumn("ManagementClass", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnManagementClass);
                this.columnMaturityClass = new global::System.Data.DataColumn("MaturityClass", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMaturityClass);
                this.columnEvenAgedCode = new global::System.Data.DataColumn("EvenAgedCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEvenAgedCode);
                this.columnSlope = new global::System.Data.DataColumn("Slope", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSlope);
                this.columnSurface = new global::System.Data.DataColumn("Surface", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSurface);
                this.columnTerrainTransportDistance = new global::System.Data.DataColumn("TerrainTransportDistance", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTerrainTransportDistance);
                this.columnLastFinalFellingYear = new global::System.Data.DataColumn("LastFinalFellingYear", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastFinalFellingYear);
                this.columnLastThinningYear = new global::System.Data.DataColumn("LastThinningYear", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastThinningYear);
                this.columnLastFertilizationYear = new global::System.Data.DataColumn("LastFertilizationYear", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastFertilizationYear);
                this.columnProportion_Pine = new global::System.Data.DataColumn("Proportion_Pine", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Pine);
                this.columnProportion_Spruce = new global::System.Data.DataColumn("Proportion_Spruce", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Spruce);
                this.columnProportion_Birch = new global::System.Data.DataColumn("Proportion_Birch", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Birch);
                this.columnProportion_Aspen = new global::System.Data.DataColumn("Proportion_Aspen", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Aspen);
                this.columnProportion_Oak = new global::System.Data.DataColumn("Proportion_Oak", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Oak);
                this.columnProportion_Beech = new global::System.Data.DataColumn("Proportion_Beech", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Beech);
                this.columnProportion_SouthernBroadleaf = new global::System.Data.DataColumn("Proportion_SouthernBroadleaf", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_SouthernBroadleaf);
                this.columnProportion_Contorta = new global::System.Data.DataColumn("Proportion_Contorta", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Contorta);
                this.columnProportion_OtherBroadleaf = new global::System.Data.DataColumn("Proportion_OtherBroadleaf", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_OtherBroadleaf);
                this.columnNote = new global::System.Data.DataColumn("Note", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNote);
                this.columnSurveyorCode = new global::System.Data.DataColumn("SurveyorCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSurveyorCode);
                this.columnSpacingPlots = new global::System.Data.DataColumn("SpacingPlots", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSpacingPlots);
                this.columnRadPlants = new global::System.Data.DataColumn("RadPlants", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRadPlants);
                this.columnRadTrees = new global::System.Data.DataColumn("RadTrees", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRadTrees);
                this.columnP1 = new global::System.Data.DataColumn("P1", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnP1);
                this.columnP2 = new global::System.Data.DataColumn("P2", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnP2);
                this.columnP3 = new global::System.Data.DataColumn("P3", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnP3);
                this.columnCreateDate = new global::System.Data.DataColumn("CreateDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreateDate);
                this.columnCountyCode = new global::System.Data.DataColumn("CountyCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountyCode);
                this.columnClimateCode = new global::System.Data.DataColumn("ClimateCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnClimateCode);
                this.columnSoilBearingCapacity = new global::System.Data.DataColumn("SoilBearingCapacity", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSoilBearingCapacity);
                this.columnAreaFactor = new global::System.Data.DataColumn("AreaFactor", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAreaFactor);
                this.columnStrata = new global::System.Data.DataColumn("Strata", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStrata);
                this.columnUserDefined1 = new global::System.Data.DataColumn("UserDefined1", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined1);
                this.columnUserDefined2 = new global::System.Data.DataColumn("UserDefined2", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined2);
                this.columnUserDefined3 = new global::System.Data.DataColumn("UserDefined3", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined3);
                this.columnRegenerationMethod = new global::System.Data.DataColumn("RegenerationMethod", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRegenerationMethod);
                this.columnRegenerationSpecies = new global::System.Data.DataColumn("RegenerationSpecies", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRegenerationSpecies);
                this.columnSoilMoistCode = new global::System.Data.DataColumn("SoilMoistCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSoilMoistCode);
                this.columnVegetationTypeCode = new global::System.Data.DataColumn("VegetationTypeCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnVegetationTypeCode);
                this.columnDiameterType = new global::System.Data.DataColumn("DiameterType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDiameterType);
                this.columnMeanDiameter_Pine = new global::System.Data.DataColumn("MeanDiameter_Pine", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Pine);
                this.columnMeanDiameter_Spruce = new global::System.Data.DataColumn("MeanDiameter_Spruce", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Spruce);
                this.columnMeanDiameter_Birch = new global::System.Data.DataColumn("MeanDiameter_Birch", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Birch);
                this.columnMeanDiameter_Aspen = new global::System.Data.DataColumn("MeanDiameter_Aspen", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Aspen);
                this.columnMeanDiameter_Oak = new global::System.Data.DataColumn("MeanDiameter_Oak", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Oak);
                this.columnMeanDiameter_Beech = new global::System.Data.DataColumn("MeanDiameter_Beech", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Beech);
                this.columnMeanDiameter_SouthernBroadleaf = new global::System.Data.DataColumn("MeanDiameter_SouthernBroadleaf", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_SouthernBroadleaf);
                this.columnMeanDiameter_Contorta = new global::System.Data.DataColumn("MeanDiameter_Contorta", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Contorta);
                this.columnMeanDiameter_OtherBroadleaf = new global::System.Data.DataColumn("MeanDiameter_OtherBroadleaf", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_OtherBroadleaf);
                this.columnMeanHeight_Pine = new global::System.Data.DataColumn("MeanHeight_Pine", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Pine);
                this.columnMeanHeight_Spruce = new global::System.Data.DataColumn("MeanHeight_Spruce", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Spruce);
                this.columnMeanHeight_Birch = new global::System.Data.DataColumn("MeanHeight_Birch", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Birch);
                this.columnMeanHeight_Aspen = new global::System.Data.DataColumn("MeanHeight_Aspen", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Aspen);
                this.columnMeanHeight_Oak = new global::System.Data.DataColumn("MeanHeight_Oak", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Oak);
                this.columnMeanHeight_Beech = new global::System.Data.DataColumn("MeanHeight_Beech", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Beech);
                this.columnMeanHeight_SouthernBroadleaf = new global::System.Data.DataColumn("MeanHeight_SouthernBroadleaf", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_SouthernBroadleaf);
                this.columnMeanHeight_Contorta = new global::System.Data.DataColumn("MeanHeight_Contorta", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Contorta);
                this.columnMeanHeight_OtherBroadleaf = new global::System.Data.DataColumn("MeanHeight_OtherBroadleaf", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_OtherBroadleaf);
                this.columnUserDefined4 = new global::System.Data.DataColumn("UserDefined4", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined4);
                this.columnUserDefined5 = new global::System.Data.DataColumn("UserDefined5", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined5);
                this.columnUserDefined6 = new global::System.Data.DataColumn("UserDefined6", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined6);
                this.columnUserDefined7 = new global::System.Data.DataColumn("UserDefined7", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined7);
                this.columnUserDefined8 = new global::System.Data.DataColumn("UserDefined8", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined8);
                this.columnUserDefined9 = new global::System.Data.DataColumn("UserDefined9", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined9);
                this.columnUserDefined10 = new global::System.Data.DataColumn("UserDefined10", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserDefined10);
                this.columnQuadraticMeanDiameterTotal = new global::System.Data.DataColumn("QuadraticMeanDiameterTotal", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameterTotal);
                this.columnLastRegenerationYear = new global::System.Data.DataColumn("LastRegenerationYear", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastRegenerationYear);
                this.columnAreaLevel2 = new global::System.Data.DataColumn("AreaLevel2", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAreaLevel2);
                this.columnAreaLevel3 = new global::System.Data.DataColumn("AreaLevel3", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAreaLevel3);
                this.columnRegister = new global::System.Data.DataColumn("Register", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRegister);
                this.columnNatureConservationArea = new global::System.Data.DataColumn("NatureConservationArea", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNatureConservationArea);
                this.columnParentStandObjectGuid = new global::System.Data.DataColumn("ParentStandObjectGuid", typeof(global::System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnParentStandObjectGuid);
                this.columnLayer = new global::System.Data.DataColumn("Layer", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLayer);
                this.columnTextureCode = new global::System.Data.DataColumn("TextureCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTextureCode);
                this.columnSoilWaterCode = new global::System.Data.DataColumn("SoilWaterCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSoilWaterCode);
                this.columnSlopeDirectionCode = new global::System.Data.DataColumn("SlopeDirectionCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSlopeDirectionCode);
                this.columnSoilDepthCode = new global::System.Data.DataColumn("SoilDepthCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSoilDepthCode);
                this.columnSIH = new global::System.Data.DataColumn("SIH", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSIH);
                this.columnCalculatedSIS = new global::System.Data.DataColumn("CalculatedSIS", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCalculatedSIS);
                this.columnGroundLayerCode = new global::System.Data.DataColumn("GroundLayerCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroundLayerCode);
                this.columnDitch = new global::System.Data.DataColumn("Ditch", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDitch);
                this.columnPeat = new global::System.Data.DataColumn("Peat", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPeat);
                this.columnDeadWoodDecayClass1 = new global::System.Data.DataColumn("DeadWoodDecayClass1", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeadWoodDecayClass1);
                this.columnDeadWoodDecayClass2 = new global::System.Data.DataColumn("DeadWoodDecayClass2", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeadWoodDecayClass2);
                this.columnDeadWoodDecayClass3 = new global::System.Data.DataColumn("DeadWoodDecayClass3", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeadWoodDecayClass3);
                this.columnDeadWoodDecayClass4 = new global::System.Data.DataColumn("DeadWoodDecayClass4", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeadWoodDecayClass4);
                this.columnDeadWoodDecayClass5 = new global::System.Data.DataColumn("DeadWoodDecayClass5", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeadWoodDecayClass5);
                this.columnDeadWoodTotal = new global::System.Data.DataColumn("DeadWoodTotal", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDeadWoodTotal);
                this.columnRoadId1 = new global::System.Data.DataColumn("RoadId1", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRoadId1);
                this.columnRoadId2 = new global::System.Data.DataColumn("RoadId2", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRoadId2);
                this.columnSpecies_User = new global::System.Data.DataColumn("Species_User", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSpecies_User);
                this.columnProportion_Species_User = new global::System.Data.DataColumn("Proportion_Species_User", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Species_User);
                this.columnMeanDiameter_Species_User = new global::System.Data.DataColumn("MeanDiameter_Species_User", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Species_User);
                this.columnMeanHeight_Species_User = new global::System.Data.DataColumn("MeanHeight_Species_User", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Species_User);
                this.columnSiteIndexManagement = new global::System.Data.DataColumn("SiteIndexManagement", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteIndexManagement);
                this.columnSetAsideWithinParentStandObjectGuid = new global::System.Data.DataColumn("SetAsideWithinParentStandObjectGuid", typeof(global::System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSetAsideWithinParentStandObjectGuid);
                this.columnProportion_Larch = new global::System.Data.DataColumn("Proportion_Larch", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Larch);
                this.columnMeanDiameter_Larch = new global::System.Data.DataColumn("MeanDiameter_Larch", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Larch);
                this.columnMeanHeight_Larch = new global::System.Data.DataColumn("MeanHeight_Larch", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Larch);
                this.columnSetAsideType = new global::System.Data.DataColumn("SetAsideType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSetAsideType);
                this.columnSiteIndexSpeciesOriginal = new global::System.Data.DataColumn("SiteIndexSpeciesOriginal", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteIndexSpeciesOriginal);
                this.columnSISOriginal = new global::System.Data.DataColumn("SISOriginal", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSISOriginal);
                this.columnRegenerationBreeded = new global::System.Data.DataColumn("RegenerationBreeded", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRegenerationBreeded);
                this.columnTerrainRoadSlope = new global::System.Data.DataColumn("TerrainRoadSlope", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTerrainRoadSlope);
                this.columnBlueTargetClass = new global::System.Data.DataColumn("BlueTargetClass", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnBlueTargetClass);
                this.columnLandUse = new global::System.Data.DataColumn("LandUse", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLandUse);
                this.columnIsNcUnitCreatedDuringImport = new global::System.Data.DataColumn("IsNcUnitCreatedDuringImport", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsNcUnitCreatedDuringImport);
                this.columnNcAreaSplitDuringImport = new global::System.Data.DataColumn("NcAreaSplitDuringImport", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNcAreaSplitDuringImport);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnStandObjectGuid}, true));
                this.columnStandObjectGuid.AllowDBNull = false;
                this.columnStandObjectGuid.Unique = true;
                this.columnStandId.AllowDBNull = false;
                this.columnStandId.MaxLength = 50;
                this.columnNote.MaxLength = 2147483647;
                this.columnAreaLevel2.MaxLength = 50;
                this.columnAreaLevel3.MaxLength = 50;
                this.columnDitch.AllowDBNull = false;
                this.columnDitch.DefaultValue = ((object)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnPeat.AllowDBNull = false;
                this.columnPeat.DefaultValue = ((object)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnRegenerationBreeded.AllowDBNull = false;
                this.columnRegenerationBreeded.DefaultValue = ((object)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnIsNcUnitCreatedDuringImport.AllowDBNull = false;
                this.columnIsNcUnitCreatedDuringImport.DefaultValue = ((object)(System.Convert.ChangeType(false, typeof(bool))));
                this.columnNcAreaSplitDuringImport.AllowDBNull = false;
                this.columnNcAreaSplitDuringImport.DefaultValue = ((object)(System.Convert.ChangeType(false, typeof(bool))));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public StandObjectRow NewStandObjectRow() {
                return ((StandObjectRow)(this.NewRow()));
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new StandObjectRow(builder);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override global::System.Type GetRowType() {
                return typeof(StandObjectRow);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.StandObjectRowChanged != null)) {
                    this.StandObjectRowChanged(this, new StandObjectRowChangeEvent(((StandObjectRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.StandObjectRowChanging != null)) {
                    this.StandObjectRowChanging(this, new StandObjectRowChangeEvent(((StandObjectRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.StandObjectRowDeleted != null)) {
                    this.StandObjectRowDeleted(this, new StandObjectRowChangeEvent(((StandObjectRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.StandObjectRowDeleting != null)) {
                    this.StandObjectRowDeleting(this, new StandObjectRowChangeEvent(((StandObjectRow)(e.Row)), e.Action));
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            public void RemoveStandObjectRow(StandObjectRow row) {
                this.Rows.Remove(row);
            }
        }
    }
}
#pragma warning restore 1591
