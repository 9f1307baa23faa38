namespace Teldevex.Heureka.DomainLayer.Forest.DB {
    
    
    public partial class dsForest : global::System.Data.DataSet {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
                this.Reset();
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXml(reader);
                if ((ds.Tables["Area"] != null)) {
                    base.Tables.Add(new AreaDataTable(ds.Tables["Area"]));
                }
                if ((ds.Tables["ReferenceUnit"] != null)) {
                    base.Tables.Add(new ReferenceUnitDataTable(ds.Tables["ReferenceUnit"]));
                }
                if ((ds.Tables["Tree"] != null)) {
                    base.Tables.Add(new TreeDataTable(ds.Tables["Tree"]));
                }
                if ((ds.Tables["TreatmentHistory"] != null)) {
                    base.Tables.Add(new TreatmentHistoryDataTable(ds.Tables["TreatmentHistory"]));
                }
                if ((ds.Tables["TreeLayer"] != null)) {
                    base.Tables.Add(new TreeLayerDataTable(ds.Tables["TreeLayer"]));
                }
                if ((ds.Tables["TreeLayerDistribution"] != null)) {
                    base.Tables.Add(new TreeLayerDistributionDataTable(ds.Tables["TreeLayerDistribution"]));
                }
                if ((ds.Tables["Species"] != null)) {
                    base.Tables.Add(new SpeciesDataTable(ds.Tables["Species"]));
                }
                if ((ds.Tables["TreatmentUnit"] != null)) {
                    base.Tables.Add(new TreatmentUnitDataTable(ds.Tables["TreatmentUnit"]));
                }
                if ((ds.Tables["Cell"] != null)) {
                    base.Tables.Add(new CellDataTable(ds.Tables["Cell"]));
                }
                if ((ds.Tables["SitePosition"] != null)) {
                    base.Tables.Add(new SitePositionDataTable(ds.Tables["SitePosition"]));
                }
                if ((ds.Tables["GIS_Polygon"] != null)) {
                    base.Tables.Add(new GIS_PolygonDataTable(ds.Tables["GIS_Polygon"]));
                }
                if ((ds.Tables["CorrectionFactor"] != null)) {
                    base.Tables.Add(new CorrectionFactorDataTable(ds.Tables["CorrectionFactor"]));
                }
                if ((ds.Tables["IpakTreatmentUnit"] != null)) {
                    base.Tables.Add(new IpakTreatmentUnitDataTable(ds.Tables["IpakTreatmentUnit"]));
                }
                if ((ds.Tables["IpakRegion"] != null)) {
                    base.Tables.Add(new IpakRegionDataTable(ds.Tables["IpakRegion"]));
                }
                if ((ds.Tables["DeadTree"] != null)) {
                    base.Tables.Add(new DeadTreeDataTable(ds.Tables["DeadTree"]));
                }
                if ((ds.Tables["TreatmentUnitNeighbour"] != null)) {
                    base.Tables.Add(new TreatmentUnitNeighbourDataTable(ds.Tables["TreatmentUnitNeighbour"]));
                }
                if ((ds.Tables["Cliques"] != null)) {
                    base.Tables.Add(new CliquesDataTable(ds.Tables["Cliques"]));
                }
                if ((ds.Tables["HarvestClusters"] != null)) {
                    base.Tables.Add(new HarvestClustersDataTable(ds.Tables["HarvestClusters"]));
                }
                if ((ds.Tables["StandObject"] != null)) {
                    base.Tables.Add(new StandObjectDataTable(ds.Tables["StandObject"]));
                }
                if ((ds.Tables["StandRegister"] != null)) {
                    base.Tables.Add(new StandRegisterDataTable(ds.Tables["StandRegister"]));
                }
                if ((ds.Tables["TrialSerieRevision"] != null)) {
                    base.Tables.Add(new TrialSerieRevisionDataTable(ds.Tables["TrialSerieRevision"]));
                }
                if ((ds.Tables["TrialSerieTree"] != null)) {
                    base.Tables.Add(new TrialSerieTreeDataTable(ds.Tables["TrialSerieTree"]));
                }
                if ((ds.Tables["TrialSerieTreatment"] != null)) {
                    base.Tables.Add(new TrialSerieTreatmentDataTable(ds.Tables["TrialSerieTreatment"]));
                }
                if ((ds.Tables["StandRegisterColumnAlias"] != null)) {
                    base.Tables.Add(new StandRegisterColumnAliasDataTable(ds.Tables["StandRegisterColumnAlias"]));
                }
                if ((ds.Tables["TreatmentProposal"] != null)) {
                    base.Tables.Add(new TreatmentProposalDataTable(ds.Tables["TreatmentProposal"]));
                }
                if ((ds.Tables["StandNeighbourhood"] != null)) {
                    base.Tables.Add(new StandNeighbourhoodDataTable(ds.Tables["StandNeighbourhood"]));
                }
                if ((ds.Tables["StandObjectLayer"] != null)) {
                    base.Tables.Add(new StandObjectLayerDataTable(ds.Tables["StandObjectLayer"]));
                }
                if ((ds.Tables["StandObjectTreatmentProposal"] != null)) {
                    base.Tables.Add(new StandObjectTreatmentProposalDataTable(ds.Tables["StandObjectTreatmentProposal"]));
                }
                if ((ds.Tables["StandObjectShape"] != null)) {
                    base.Tables.Add(new StandObjectShapeDataTable(ds.Tables["StandObjectShape"]));
                }
                if ((ds.Tables["GIS_Polygon_New"] != null)) {
                    base.Tables.Add(new GIS_Polygon_NewDataTable(ds.Tables["GIS_Polygon_New"]));
                }
                if ((ds.Tables["TreatmentUnitExternalInfo"] != null)) {
                    base.Tables.Add(new TreatmentUnitExternalInfoDataTable(ds.Tables["TreatmentUnitExternalInfo"]));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.ReadXml(reader);
                this.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        protected override global::System.Xml.Schema.XmlSchema GetSchemaSerializable() {
            global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
            this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
            stream.Position = 0;
            return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        internal void InitVars() {
            this.InitVars(true);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        internal void InitVars(bool initTable) {
            this.tableArea = ((AreaDataTable)(base.Tables["Area"]));
            if ((initTable == true)) {
                if ((this.tableArea != null)) {
                    this.tableArea.InitVars();
                }
            }
            this.tableReferenceUnit = ((ReferenceUnitDataTable)(base.Tables["ReferenceUnit"]));
            if ((initTable == true)) {
                if ((this.tableReferenceUnit != null)) {
                    this.tableReferenceUnit.InitVars();
                }
            }
            this.tableTree = ((TreeDataTable)(base.Tables["Tree"]));
            if ((initTable == true)) {
                if ((this.tableTree != null)) {
                    this.tableTree.InitVars();
                }
            }
            this.tableTreatmentHistory = ((TreatmentHistoryDataTable)(base.Tables["TreatmentHistory"]));
            if ((initTable == true)) {
                if ((this.tableTreatmentHistory != null)) {
                    this.tableTreatmentHistory.InitVars();
                }
            }
            this.tableTreeLayer = ((TreeLayerDataTable)(base.Tables["TreeLayer"]));
            if ((initTable == true)) {
                if ((this.tableTreeLayer != null)) {
                    this.tableTreeLayer.InitVars();
                }
            }
            this.tableTreeLayerDistribution = ((TreeLayerDistributionDataTable)(base.Tables["TreeLayerDistribution"]));
            if ((initTable == true)) {
                if ((this.tableTreeLayerDistribution != null)) {
                    this.tableTreeLayerDistribution.InitVars();
                }
            }
            this.tableSpecies = ((SpeciesDataTable)(base.Tables["Species"]));
            if ((initTable == true)) {
                if ((this.tableSpecies != null)) {
                    this.tableSpecies.InitVars();
                }
            }
            this.tableTreatmentUnit = ((TreatmentUnitDataTable)(base.Tables["TreatmentUnit"]));
            if ((initTable == true)) {
                if ((this.tableTreatmentUnit != null)) {
                    this.tableTreatmentUnit.InitVars();
                }
            }
            this.tableCell = ((CellDataTable)(base.Tables["Cell"]));
            if ((initTable == true)) {
                if ((this.tableCell != null)) {
                    this.tableCell.InitVars();
                }
            }
            this.tableSitePosition = ((SitePositionDataTable)(base.Tables["SitePosition"]));
            if ((initTable == true)) {
                if ((this.tableSitePosition != null)) {
                    this.tableSitePosition.InitVars();
                }
            }
            this.tableGIS_Polygon = ((GIS_PolygonDataTable)(base.Tables["GIS_Polygon"]));
            if ((initTable == true)) {
                if ((this.tableGIS_Polygon != null)) {
                    this.tableGIS_Polygon.InitVars();
                }
            }
            this.tableCorrectionFactor = ((CorrectionFactorDataTable)(base.Tables["CorrectionFactor"]));
            if ((initTable == true)) {
                if ((this.tableCorrectionFactor != null)) {
                    this.tableCorrectionFactor.InitVars();
                }
            }
            this.tableIpakTreatmentUnit = ((IpakTreatmentUnitDataTable)(base.Tables["IpakTreatmentUnit"]));
            if ((initTable == true)) {
                if ((this.tableIpakTreatmentUnit != null)) {
                    this.tableIpakTreatmentUnit.InitVars();
                }
            }
            this.tableIpakRegion = ((IpakRegionDataTable)(base.Tables["IpakRegion"]));
            if ((initTable == true)) {
                if ((this.tableIpakRegion != null)) {
                    this.tableIpakRegion.InitVars();
                }
            }
            this.tableDeadTree = ((DeadTreeDataTable)(base.Tables["DeadTree"]));
            if ((initTable == true)) {
                if ((this.tableDeadTree != null)) {
                    this.tableDeadTree.InitVars();
                }
            }
            this.tableTreatmentUnitNeighbour = ((TreatmentUnitNeighbourDataTable)(base.Tables["TreatmentUnitNeighbour"]));
            if ((initTable == true)) {
                if ((this.tableTreatmentUnitNeighbour != null)) {
                    this.tableTreatmentUnitNeighbour.InitVars();
                }
            }
            this.tableCliques = ((CliquesDataTable)(base.Tables["Cliques"]));
            if ((initTable == true)) {
                if ((this.tableCliques != null)) {
                    this.tableCliques.InitVars();
                }
            }
            this.tableHarvestClusters = ((HarvestClustersDataTable)(base.Tables["HarvestClusters"]));
            if ((initTable == true)) {
                if ((this.tableHarvestClusters != null)) {
                    this.tableHarvestClusters.InitVars();
                }
            }
            this.tableStandObject = ((StandObjectDataTable)(base.Tables["StandObject"]));
            if ((initTable == true)) {
                if ((this.tableStandObject != null)) {
                    this.tableStandObject.InitVars();
                }
            }
            this.tableStandRegister = ((StandRegisterDataTable)(base.Tables["StandRegister"]));
            if ((initTable == true)) {
                if ((this.tableStandRegister != null)) {
                    this.tableStandRegister.InitVars();
                }
            }
            this.tableTrialSerieRevision = ((TrialSerieRevisionDataTable)(base.Tables["TrialSerieRevision"]));
            if ((initTable == true)) {
                if ((this.tableTrialSerieRevision != null)) {
                    this.tableTrialSerieRevision.InitVars();
                }
            }
            this.tableTrialSerieTree = ((TrialSerieTreeDataTable)(base.Tables["TrialSerieTree"]));
            if ((initTable == true)) {
                if ((this.tableTrialSerieTree != null)) {
                    this.tableTrialSerieTree.InitVars();
                }
            }
            this.tableTrialSerieTreatment = ((TrialSerieTreatmentDataTable)(base.Tables["TrialSerieTreatment"]));
            if ((initTable == true)) {
                if ((this.tableTrialSerieTreatment != null)) {
                    this.tableTrialSerieTreatment.InitVars();
                }
            }
            this.tableStandRegisterColumnAlias = ((StandRegisterColumnAliasDataTable)(base.Tables["StandRegisterColumnAlias"]));
            if ((initTable == true)) {
                if ((this.tableStandRegisterColumnAlias != null)) {
                    this.tableStandRegisterColumnAlias.InitVars();
                }
            }
            this.tableTreatmentProposal = ((TreatmentProposalDataTable)(base.Tables["TreatmentProposal"]));
            if ((initTable == true)) {
                if ((this.tableTreatmentProposal != null)) {
                    this.tableTreatmentProposal.InitVars();
                }
            }
            this.tableStandNeighbourhood = ((StandNeighbourhoodDataTable)(base.Tables["StandNeighbourhood"]));
            if ((initTable == true)) {
                if ((this.tableStandNeighbourhood != null)) {
                    this.tableStandNeighbourhood.InitVars();
                }
            }
            this.tableStandObjectLayer = ((StandObjectLayerDataTable)(base.Tables["StandObjectLayer"]));
            if ((initTable == true)) {
                if ((this.tableStandObjectLayer != null)) {
                    this.tableStandObjectLayer.InitVars();
                }
            }
            this.tableStandObjectTreatmentProposal = ((StandObjectTreatmentProposalDataTable)(base.Tables["StandObjectTreatmentProposal"]));
            if ((initTable == true)) {
                if ((this.tableStandObjectTreatmentProposal != null)) {
                    this.tableStandObjectTreatmentProposal.InitVars();
                }
            }
            this.tableStandObjectShape = ((StandObjectShapeDataTable)(base.Tables["StandObjectShape"]));
            if ((initTable == true)) {
                if ((this.tableStandObjectShape != null)) {
                    this.tableStandObjectShape.InitVars();
                }
            }
            this.tableGIS_Polygon_New = ((GIS_Polygon_NewDataTable)(base.Tables["GIS_Polygon_New"]));
            if ((initTable == true)) {
                if ((this.tableGIS_Polygon_New != null)) {
                    this.tableGIS_Polygon_New.InitVars();
                }
            }
            this.tableTreatmentUnitExternalInfo = ((TreatmentUnitExternalInfoDataTable)(base.Tables["TreatmentUnitExternalInfo"]));
            if ((initTable == true)) {
                if ((this.tableTreatmentUnitExternalInfo != null)) {
                    this.tableTreatmentUnitExternalInfo.InitVars();
                }
            }
            this.relationAreaArea = base.Relations["AreaArea"];
            this.relationFK_IpakRegion_ReferenceUnit = base.Relations["FK_IpakRegion_ReferenceUnit"];
            this.relationReferenceUnitTree = base.Relations["ReferenceUnitTree"];
            this.relationReferenceUnitTreatmentHistory = base.Relations["ReferenceUnitTreatmentHistory"];
            this.relationFK_ReferenceUnit_TreeLayer = base.Relations["FK_ReferenceUnit_TreeLayer"];
            this.relationFK_TreeLayer_TreeLayerDistribution = base.Relations["FK_TreeLayer_TreeLayerDistribution"];
            this.relationReferenceUnitSpecies = base.Relations["ReferenceUnitSpecies"];
            this.relationFK_StandObject_TreatmentUnit = base.Relations["FK_StandObject_TreatmentUnit"];
            this.relationFK_Area_TreatmentUnit = base.Relations["FK_Area_TreatmentUnit"];
            this.relationFK_TreatmentUnit_Cell = base.Relations["FK_TreatmentUnit_Cell"];
            this.relationReferenceUnitCell = base.Relations["ReferenceUnitCell"];
            this.relationCellSitePosition = base.Relations["CellSitePosition"];
            this.relationTreatmentUnit_GIS_Polygon = base.Relations["TreatmentUnit_GIS_Polygon"];
            this.relationFK_TreatmentUnit_CorrectionFactor = base.Relations["FK_TreatmentUnit_CorrectionFactor"];
            this.relationTreatmentUnit_IpakTreatmentUnit = base.Relations["TreatmentUnit_IpakTreatmentUnit"];
            this.relationReferenceUnit_DeadTree = base.Relations["ReferenceUnit_DeadTree"];
            this.relationFK_TreatmentUnit_TreatmentUnitNeighbour = base.Relations["FK_TreatmentUnit_TreatmentUnitNeighbour"];
            this.relationFK_StandRegister_StandObject = base.Relations["FK_StandRegister_StandObject"];
            this.relationFK_TreatmentUnit_TrialSerieRevision = base.Relations["FK_TreatmentUnit_TrialSerieRevision"];
            this.relationFK_TrialSerieRevision_TrialSerieTree = base.Relations["FK_TrialSerieRevision_TrialSerieTree"];
            this.relationFK_TrialSerieRevision_TrialSerieTreatment = base.Relations["FK_TrialSerieRevision_TrialSerieTreatment"];
            this.relationFK_StandRegister_StandRegisterColumnAlias = base.Relations["FK_StandRegister_StandRegisterColumnAlias"];
            this.relationFK_TreatmentUnit_TreatmentProposal = base.Relations["FK_TreatmentUnit_TreatmentProposal"];
            this.relationTreatmentUnit_StandNeighbourhood = base.Relations["TreatmentUnit_StandNeighbourhood"];
            this.relationStandObject_StandObjectLayer = base.Relations["StandObject_StandObjectLayer"];
            this.relationStandObject_StandObjectShape = base.Relations["StandObject_StandObjectShape"];
            this.relationTreatmentUnit_TreatmentUnitExternalInfo = base.Relations["TreatmentUnit_TreatmentUnitExternalInfo"];
        }
    }
}
