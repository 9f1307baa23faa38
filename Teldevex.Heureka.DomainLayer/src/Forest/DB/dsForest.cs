#pragma warning disable 1591

namespace Teldevex.Heureka.DomainLayer.Forest.DB {
    
    
    public partial class dsForest : global::System.Data.DataSet {
        
        public partial class StandObjectDataTable : global::System.Data.TypedTableBase<StandObjectRow> {
            
            /// <summary>
            /// InitVars only reads base.Columns and assigns fields, and it adds, removes and checks
            /// nothing. It must run whenever the column collection has been built or replaced, or
            /// the cached fields keep pointing at columns this table no longer owns. Running it
            /// again does no harm, because it assigns the same references again.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
            internal void InitVars() {
                // The DataColumnCollection string indexer returns null when no column has that
                // name, so a name that doesn't match leaves this field null and raises no error
                // here. A failure shows up only where the field is later used.
                this.columnStandObjectGuid = base.Columns["StandObjectGuid"];
                this.columnStandRegisterId = base.Columns["StandRegisterId"];
                this.columnStandId = base.Columns["StandId"];
                this.columnMeanDiameterTotal = base.Columns["MeanDiameterTotal"];
                this.columnMeanHeightTotal = base.Columns["MeanHeightTotal"];
                this.columnMeanAge = base.Columns["MeanAge"];
                // SiteIndexSpecies and SIS are separate columns with separate fields, and a value
                // stored in one does not fill the other.
                this.columnSiteIndexSpecies = base.Columns["SiteIndexSpecies"];
                this.columnSIS = base.Columns["SIS"];
                this.columnLatitude = base.Columns["Latitude"];
                this.columnAltitude = base.Columns["Altitude"];
                this.columnCoordEast = base.Columns["CoordEast"];
                this.columnCoordNorth = base.Columns["CoordNorth"];
                this.columnCloseToCoast = base.Columns["CloseToCoast"];
                // The string must match the name the column was added under. Renaming the column
                // in the schema without changing this literal leaves the field null.
                this.columnDate = base.Columns["Date"];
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
                // The per-species proportion columns are looked up one by one. Adding a species
                // needs its own field and its own line here, and nothing loops over the species.
                this.columnProportion_Pine = base.Columns["Proportion_Pine"];
                this.columnProportion_Spruce = base.Columns["Proportion_Spruce"];
                this.columnProportion_Birch = base.Columns["Proportion_Birch"];
                this.columnProportion_Aspen = base.Columns["Proportion_Aspen"];
                this.columnProportion_Oak = base.Columns["Proportion_Oak"];
                this.columnProportion_Beech = base.Columns["Proportion_Beech"];
                this.columnProportion_SouthernBroadleaf = base.Columns["Proportion_SouthernBroadleaf"];
                this.columnProportion_Contorta = base.Columns["Proportion_Contorta"];
                this.columnProportion_OtherBroadleaf = base.Columns["Proportion_OtherBroadleaf"];
                this.columnNote = base.Columns["Note"];
                this.columnSurveyorCode = base.Columns["SurveyorCode"];
                this.columnSpacingPlots = base.Columns["SpacingPlots"];
                this.columnRadPlants = base.Columns["RadPlants"];
                this.columnRadTrees = base.Columns["RadTrees"];
                // P1, P2 and P3 are bound the same way as every other column, by their literal
                // names.
                this.columnP1 = base.Columns["P1"];
                this.columnP2 = base.Columns["P2"];
                this.columnP3 = base.Columns["P3"];
                this.columnCreateDate = base.Columns["CreateDate"];
                this.columnCountyCode = base.Columns["CountyCode"];
                this.columnClimateCode = base.Columns["ClimateCode"];
                this.columnSoilBearingCapacity = base.Columns["SoilBearingCapacity"];
                this.columnAreaFactor = base.Columns["AreaFactor"];
                this.columnStrata = base.Columns["Strata"];
                // UserDefined1 to UserDefined3 are bound here, and UserDefined4 to UserDefined10
                // are bound further down. The gap has no effect, because each lookup is by name
                // and not by position.
                this.columnUserDefined1 = base.Columns["UserDefined1"];
                this.columnUserDefined2 = base.Columns["UserDefined2"];
                this.columnUserDefined3 = base.Columns["UserDefined3"];
                this.columnRegenerationMethod = base.Columns["RegenerationMethod"];
                this.columnRegenerationSpecies = base.Columns["RegenerationSpecies"];
                this.columnSoilMoistCode = base.Columns["SoilMoistCode"];
                this.columnVegetationTypeCode = base.Columns["VegetationTypeCode"];
                this.columnDiameterType = base.Columns["DiameterType"];
                // The per-species mean diameter block uses the same species order as the
                // proportion block. This order is only for reading, since each field is matched by
                // its own name.
                this.columnMeanDiameter_Pine = base.Columns["MeanDiameter_Pine"];
                this.columnMeanDiameter_Spruce = base.Columns["MeanDiameter_Spruce"];
                this.columnMeanDiameter_Birch = base.Columns["MeanDiameter_Birch"];
                this.columnMeanDiameter_Aspen = base.Columns["MeanDiameter_Aspen"];
                this.columnMeanDiameter_Oak = base.Columns["MeanDiameter_Oak"];
                this.columnMeanDiameter_Beech = base.Columns["MeanDiameter_Beech"];
                this.columnMeanDiameter_SouthernBroadleaf = base.Columns["MeanDiameter_SouthernBroadleaf"];
                this.columnMeanDiameter_Contorta = base.Columns["MeanDiameter_Contorta"];
                this.columnMeanDiameter_OtherBroadleaf = base.Columns["MeanDiameter_OtherBroadleaf"];
                // The per-species mean height fields follow the same pattern. A species added to
                // the proportion and diameter blocks also needs a line here, or its height field
                // stays unassigned.
                this.columnMeanHeight_Pine = base.Columns["MeanHeight_Pine"];
                this.columnMeanHeight_Spruce = base.Columns["MeanHeight_Spruce"];
                this.columnMeanHeight_Birch = base.Columns["MeanHeight_Birch"];
                this.columnMeanHeight_Aspen = base.Columns["MeanHeight_Aspen"];
                this.columnMeanHeight_Oak = base.Columns["MeanHeight_Oak"];
                this.columnMeanHeight_Beech = base.Columns["MeanHeight_Beech"];
                this.columnMeanHeight_SouthernBroadleaf = base.Columns["MeanHeight_SouthernBroadleaf"];
                this.columnMeanHeight_Contorta = base.Columns["MeanHeight_Contorta"];
                this.columnMeanHeight_OtherBroadleaf = base.Columns["MeanHeight_OtherBroadleaf"];
                this.columnUserDefined4 = base.Columns["UserDefined4"];
                this.columnUserDefined5 = base.Columns["UserDefined5"];
                this.columnUserDefined6 = base.Columns["UserDefined6"];
                this.columnUserDefined7 = base.Columns["UserDefined7"];
                this.columnUserDefined8 = base.Columns["UserDefined8"];
                this.columnUserDefined9 = base.Columns["UserDefined9"];
                this.columnUserDefined10 = base.Columns["UserDefined10"];
                // QuadraticMeanDiameterTotal is bound to its own field, separate from
                // MeanDiameterTotal. Each field reads and writes only its own column.
                this.columnQuadraticMeanDiameterTotal = base.Columns["QuadraticMeanDiameterTotal"];
                this.columnLastRegenerationYear = base.Columns["LastRegenerationYear"];
                this.columnAreaLevel2 = base.Columns["AreaLevel2"];
                this.columnAreaLevel3 = base.Columns["AreaLevel3"];
                this.columnRegister = base.Columns["Register"];
                this.columnNatureConservationArea = base.Columns["NatureConservationArea"];
                // This only caches the ParentStandObjectGuid column. Nothing in this method links
                // it to StandObjectGuid or checks the values it holds.
                this.columnParentStandObjectGuid = base.Columns["ParentStandObjectGuid"];
                this.columnLayer = base.Columns["Layer"];
                this.columnTextureCode = base.Columns["TextureCode"];
                this.columnSoilWaterCode = base.Columns["SoilWaterCode"];
                this.columnSlopeDirectionCode = base.Columns["SlopeDirectionCode"];
                this.columnSoilDepthCode = base.Columns["SoilDepthCode"];
                this.columnSIH = base.Columns["SIH"];
                // CalculatedSIS has its own column apart from SIS. Later SISOriginal also gets its
                // own field, so the three can hold different values side by side.
                this.columnCalculatedSIS = base.Columns["CalculatedSIS"];
                this.columnGroundLayerCode = base.Columns["GroundLayerCode"];
                this.columnDitch = base.Columns["Ditch"];
                this.columnPeat = base.Columns["Peat"];
                // The five dead-wood decay class columns and DeadWoodDecayClass total are bound on
                // their own. Nothing here ties the total to the sum of the classes.
                this.columnDeadWoodDecayClass1 = base.Columns["DeadWoodDecayClass1"];
                this.columnDeadWoodDecayClass2 = base.Columns["DeadWoodDecayClass2"];
                this.columnDeadWoodDecayClass3 = base.Columns["DeadWoodDecayClass3"];
                this.columnDeadWoodDecayClass4 = base.Columns["DeadWoodDecayClass4"];
                this.columnDeadWoodDecayClass5 = base.Columns["DeadWoodDecayClass5"];
                this.columnDeadWoodTotal = base.Columns["DeadWoodTotal"];
                this.columnRoadId1 = base.Columns["RoadId1"];
                this.columnRoadId2 = base.Columns["RoadId2"];
                // The Species_User group (species, proportion, mean diameter and mean height)
                // follows the same per-species pattern as the fixed species, under its own names.
                this.columnSpecies_User = base.Columns["Species_User"];
                this.columnProportion_Species_User = base.Columns["Proportion_Species_User"];
                this.columnMeanDiameter_Species_User = base.Columns["MeanDiameter_Species_User"];
                this.columnMeanHeight_Species_User = base.Columns["MeanHeight_Species_User"];
                this.columnSiteIndexManagement = base.Columns["SiteIndexManagement"];
                this.columnSetAsideWithinParentStandObjectGuid = base.Columns["SetAsideWithinParentStandObjectGuid"];
                // The Larch columns sit apart from the other species blocks. That is fine, because
                // lookup by name makes the order of these assignments irrelevant.
                this.columnProportion_Larch = base.Columns["Proportion_Larch"];
                this.columnMeanDiameter_Larch = base.Columns["MeanDiameter_Larch"];
                this.columnMeanHeight_Larch = base.Columns["MeanHeight_Larch"];
                this.columnSetAsideType = base.Columns["SetAsideType"];
                // SiteIndexSpeciesOriginal and SISOriginal are bound to their own fields, separate
                // from SiteIndexSpecies and SIS.
                this.columnSiteIndexSpeciesOriginal = base.Columns["SiteIndexSpeciesOriginal"];
                this.columnSISOriginal = base.Columns["SISOriginal"];
                this.columnRegenerationBreeded = base.Columns["RegenerationBreeded"];
                this.columnTerrainRoadSlope = base.Columns["TerrainRoadSlope"];
                this.columnBlueTargetClass = base.Columns["BlueTargetClass"];
                this.columnLandUse = base.Columns["LandUse"];
                // The two import-related columns are the last ones bound. Once this line runs,
                // every field listed in the method reflects the current column collection, or is
                // null where no column of that name exists.
                this.columnIsNcUnitCreatedDuringImport = base.Columns["IsNcUnitCreatedDuringImport"];
                this.columnNcAreaSplitDuringImport = base.Columns["NcAreaSplitDuringImport"];
            }
        }
    }
}

#pragma warning restore 1591
