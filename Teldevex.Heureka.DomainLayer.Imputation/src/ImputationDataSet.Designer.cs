namespace Teldevex.Heureka.DomainLayer.Imputation {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("ImputationDataSet")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class ImputationDataSet : global::System.Data.DataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class StandObjectDataTable : global::System.Data.TypedTableBase<StandObjectRow> {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            internal void InitVars() {
                this.columnStandObjectGuid = base.Columns["StandObjectGuid"];
                this.columnStandRegisterId = base.Columns["StandRegisterId"];
                this.columnStandId = base.Columns["StandId"];
                this.columnMeanDiameterTotal = base.Columns["MeanDiameterTotal"];
                this.columnMeanHeightTotal = base.Columns["MeanHeightTotal"];
                this.columnMeanAge = base.Columns["MeanAge"];
                this.columnDominantSpecies = base.Columns["DominantSpecies"];
                this.columnSiteIndex = base.Columns["SiteIndex"];
                this.columnLatitude = base.Columns["Latitude"];
                this.columnAltitude = base.Columns["Altitude"];
                this.columnCoordEast = base.Columns["CoordEast"];
                this.columnCoordNorth = base.Columns["CoordNorth"];
                this.columnCloseToCoast = base.Columns["CloseToCoast"];
                this.columnInventoryYear = base.Columns["InventoryYear"];
                this.columnOwnerType = base.Columns["OwnerType"];
                this.columnTotalArea = base.Columns["TotalArea"];
                this.columnProductiveArea = base.Columns["ProductiveArea"];
                this.columnImpedimentArea = base.Columns["ImpedimentArea"];
                this.columnBasalArea = base.Columns["BasalArea"];
                this.columnVolume = base.Columns["Volume"];
                this.columnVolumeStandardTree = base.Columns["VolumeStandardTree"];
                this.columnCurrentAnnualIncrement = base.Columns["CurrentAnnualIncrement"];
                this.columnStems = base.Columns["Stems"];
                this.columnManagementClass = base.Columns["ManagementClass"];
                this.columnMaturityClass = base.Columns["MaturityClass"];
                this.columnEvenAgedCode = base.Columns["EvenAgedCode"];
                this.columnSlope = base.Columns["Slope"];
                this.columnSurface = base.Columns["Surface"];
                this.columnTerrainTransportDistance = base.Columns["TerrainTransportDistance"];
                this.columnLastFinalFellingYear = base.Columns["LastFinalFellingYear"];
                this.columnLastThinningYear = base.Columns["LastThinningYear"];
                this.columnLastFertilizationYear = base.Columns["LastFertilizationYear"];
                this.columnTreatmentProposal = base.Columns["TreatmentProposal"];
                this.columnTreatmentDescription = base.Columns["TreatmentDescription"];
                this.columnTreatmentPriority = base.Columns["TreatmentPriority"];
                this.columnProportion_Pine = base.Columns["Proportion_Pine"];
                this.columnProportion_Spruce = base.Columns["Proportion_Spruce"];
                this.columnProportion_Birch = base.Columns["Proportion_Birch"];
                this.columnProportion_Aspen = base.Columns["Proportion_Aspen"];
                this.columnProportion_Oak = base.Columns["Proportion_Oak"];
                this.columnProportion_Beech = base.Columns["Proportion_Beech"];
                this.columnProportion_Deciduous = base.Columns["Proportion_Deciduous"];
                this.columnProportion_Contorta = base.Columns["Proportion_Contorta"];
                this.columnProportion_Broadleaf = base.Columns["Proportion_Broadleaf"];
                this.columnNote = base.Columns["Note"];
                this.columnSurveyorCode = base.Columns["SurveyorCode"];
                this.columnSpacingPlots = base.Columns["SpacingPlots"];
                this.columnRadPlants = base.Columns["RadPlants"];
                this.columnRadTrees = base.Columns["RadTrees"];
                this.columnP1 = base.Columns["P1"];
                this.columnP2 = base.Columns["P2"];
                this.columnP3 = base.Columns["P3"];
                this.columnCreateDate = base.Columns["CreateDate"];
                this.columnRegion = base.Columns["Region"];
                this.columnCountyCode = base.Columns["CountyCode"];
                this.columnClimateCode = base.Columns["ClimateCode"];
                this.columnSoilBearingCapacity = base.Columns["SoilBearingCapacity"];
                this.columnAreaFactor = base.Columns["AreaFactor"];
                this.columnStrata = base.Columns["Strata"];
                this.columnUserDefined1 = base.Columns["UserDefined1"];
                this.columnUserDefined2 = base.Columns["UserDefined2"];
                this.columnUserDefined3 = base.Columns["UserDefined3"];
                this.columnQuadraticMeanDiameter_Pine = base.Columns["QuadraticMeanDiameter_Pine"];
                this.columnQuadraticMeanDiameter_Spruce = base.Columns["QuadraticMeanDiameter_Spruce"];
                this.columnQuadraticMeanDiameter_Birch = base.Columns["QuadraticMeanDiameter_Birch"];
                this.columnQuadraticMeanDiameter_Aspen = base.Columns["QuadraticMeanDiameter_Aspen"];
                this.columnQuadraticMeanDiameter_Oak = base.Columns["QuadraticMeanDiameter_Oak"];
                this.columnQuadraticMeanDiameter_Beech = base.Columns["QuadraticMeanDiameter_Beech"];
                this.columnQuadraticMeanDiameter_Deciduous = base.Columns["QuadraticMeanDiameter_Deciduous"];
                this.columnQuadraticMeanDiameter_Contorta = base.Columns["QuadraticMeanDiameter_Contorta"];
                this.columnQuadraticMeanDiameter_Broadleaf = base.Columns["QuadraticMeanDiameter_Broadleaf"];
                this.columnRegenerationMethod = base.Columns["RegenerationMethod"];
                this.columnRegenerationSpecies = base.Columns["RegenerationSpecies"];
                this.columnSoilMoistCode = base.Columns["SoilMoistCode"];
                this.columnVegetationTypeCode = base.Columns["VegetationTypeCode"];
                this.columnMeanDiameter_Pine = base.Columns["MeanDiameter_Pine"];
                this.columnMeanDiameter_Spruce = base.Columns["MeanDiameter_Spruce"];
                this.columnMeanDiameter_Birch = base.Columns["MeanDiameter_Birch"];
                this.columnMeanDiameter_Aspen = base.Columns["MeanDiameter_Aspen"];
                this.columnMeanDiameter_Oak = base.Columns["MeanDiameter_Oak"];
                this.columnMeanDiameter_Beech = base.Columns["MeanDiameter_Beech"];
                this.columnMeanDiameter_Deciduous = base.Columns["MeanDiameter_Deciduous"];
                this.columnMeanDiameter_Contorta = base.Columns["MeanDiameter_Contorta"];
                this.columnMeanDiameter_Broadleaf = base.Columns["MeanDiameter_Broadleaf"];
                this.columnMeanHeight_Pine = base.Columns["MeanHeight_Pine"];
                this.columnMeanHeight_Spruce = base.Columns["MeanHeight_Spruce"];
                this.columnMeanHeight_Birch = base.Columns["MeanHeight_Birch"];
                this.columnMeanHeight_Aspen = base.Columns["MeanHeight_Aspen"];
                this.columnMeanHeight_Oak = base.Columns["MeanHeight_Oak"];
                this.columnMeanHeight_Beech = base.Columns["MeanHeight_Beech"];
                this.columnMeanHeight_Deciduous = base.Columns["MeanHeight_Deciduous"];
                this.columnMeanHeight_Contorta = base.Columns["MeanHeight_Contorta"];
                this.columnMeanHeight_Broadleaf = base.Columns["MeanHeight_Broadleaf"];
                this.columnUserDefined4 = base.Columns["UserDefined4"];
                this.columnUserDefined5 = base.Columns["UserDefined5"];
                this.columnUserDefined6 = base.Columns["UserDefined6"];
                this.columnUserDefined7 = base.Columns["UserDefined7"];
                this.columnUserDefined8 = base.Columns["UserDefined8"];
                this.columnUserDefined9 = base.Columns["UserDefined9"];
                this.columnUserDefined10 = base.Columns["UserDefined10"];
                this.columnQuadraticMeanDiameterTotal = base.Columns["QuadraticMeanDiameterTotal"];
                this.columnLastRegenerationYear = base.Columns["LastRegenerationYear"];
            }
            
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
                this.columnDominantSpecies = new global::System.Data.DataColumn("DominantSpecies", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDominantSpecies);
                this.columnSiteIndex = new global::System.Data.DataColumn("SiteIndex", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteIndex);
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
                this.columnInventoryYear = new global::System.Data.DataColumn("InventoryYear", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnInventoryYear);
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
                this.columnTreatmentProposal = new global::System.Data.DataColumn("TreatmentProposal", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTreatmentProposal);
                this.columnTreatmentDescription = new global::System.Data.DataColumn("TreatmentDescription", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTreatmentDescription);
                this.columnTreatmentPriority = new global::System.Data.DataColumn("TreatmentPriority", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnTreatmentPriority);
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
                this.columnProportion_Deciduous = new global::System.Data.DataColumn("Proportion_Deciduous", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Deciduous);
                this.columnProportion_Contorta = new global::System.Data.DataColumn("Proportion_Contorta", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Contorta);
                this.columnProportion_Broadleaf = new global::System.Data.DataColumn("Proportion_Broadleaf", typeof(float), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProportion_Broadleaf);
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
                this.columnRegion = new global::System.Data.DataColumn("Region", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRegion);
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
                this.columnQuadraticMeanDiameter_Pine = new global::System.Data.DataColumn("QuadraticMeanDiameter_Pine", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameter_Pine);
                this.columnQuadraticMeanDiameter_Spruce = new global::System.Data.DataColumn("QuadraticMeanDiameter_Spruce", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameter_Spruce);
                this.columnQuadraticMeanDiameter_Birch = new global::System.Data.DataColumn("QuadraticMeanDiameter_Birch", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameter_Birch);
                this.columnQuadraticMeanDiameter_Aspen = new global::System.Data.DataColumn("QuadraticMeanDiameter_Aspen", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameter_Aspen);
                this.columnQuadraticMeanDiameter_Oak = new global::System.Data.DataColumn("QuadraticMeanDiameter_Oak", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameter_Oak);
                this.columnQuadraticMeanDiameter_Beech = new global::System.Data.DataColumn("QuadraticMeanDiameter_Beech", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameter_Beech);
                this.columnQuadraticMeanDiameter_Deciduous = new global::System.Data.DataColumn("QuadraticMeanDiameter_Deciduous", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameter_Deciduous);
                this.columnQuadraticMeanDiameter_Contorta = new global::System.Data.DataColumn("QuadraticMeanDiameter_Contorta", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameter_Contorta);
                this.columnQuadraticMeanDiameter_Broadleaf = new global::System.Data.DataColumn("QuadraticMeanDiameter_Broadleaf", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuadraticMeanDiameter_Broadleaf);
                this.columnRegenerationMethod = new global::System.Data.DataColumn("RegenerationMethod", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRegenerationMethod);
                this.columnRegenerationSpecies = new global::System.Data.DataColumn("RegenerationSpecies", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRegenerationSpecies);
                this.columnSoilMoistCode = new global::System.Data.DataColumn("SoilMoistCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSoilMoistCode);
                this.columnVegetationTypeCode = new global::System.Data.DataColumn("VegetationTypeCode", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnVegetationTypeCode);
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
                this.columnMeanDiameter_Deciduous = new global::System.Data.DataColumn("MeanDiameter_Deciduous", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Deciduous);
                this.columnMeanDiameter_Contorta = new global::System.Data.DataColumn("MeanDiameter_Contorta", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Contorta);
                this.columnMeanDiameter_Broadleaf = new global::System.Data.DataColumn("MeanDiameter_Broadleaf", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanDiameter_Broadleaf);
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
                this.columnMeanHeight_Deciduous = new global::System.Data.DataColumn("MeanHeight_Deciduous", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Deciduous);
                this.columnMeanHeight_Contorta = new global::System.Data.DataColumn("MeanHeight_Contorta", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Contorta);
                this.columnMeanHeight_Broadleaf = new global::System.Data.DataColumn("MeanHeight_Broadleaf", typeof(double), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMeanHeight_Broadleaf);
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
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnStandObjectGuid}, true));
                this.columnStandObjectGuid.AllowDBNull = false;
                this.columnStandObjectGuid.Unique = true;
                this.columnStandId.AllowDBNull = false;
                this.columnStandId.MaxLength = 50;
                this.columnTreatmentDescription.MaxLength = 255;
                this.columnNote.MaxLength = 2147483647;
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
        }
    }
}
