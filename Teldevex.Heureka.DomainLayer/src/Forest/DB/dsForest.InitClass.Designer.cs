namespace Teldevex.Heureka.DomainLayer.Forest.DB {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class dsForest : global::System.Data.DataSet {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private void InitClass() {
            this.DataSetName = "dsForest";
            this.Prefix = "";
            this.Namespace = "http://www.tempuri.org/dsForest.xsd";
            this.Locale = new global::System.Globalization.CultureInfo("sv-SE");
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;
            this.tableArea = new AreaDataTable();
            base.Tables.Add(this.tableArea);
            this.tableReferenceUnit = new ReferenceUnitDataTable();
            base.Tables.Add(this.tableReferenceUnit);
            this.tableTree = new TreeDataTable();
            base.Tables.Add(this.tableTree);
            this.tableTreatmentHistory = new TreatmentHistoryDataTable();
            base.Tables.Add(this.tableTreatmentHistory);
            this.tableTreeLayer = new TreeLayerDataTable();
            base.Tables.Add(this.tableTreeLayer);
            this.tableTreeLayerDistribution = new TreeLayerDistributionDataTable();
            base.Tables.Add(this.tableTreeLayerDistribution);
            this.tableSpecies = new SpeciesDataTable();
            base.Tables.Add(this.tableSpecies);
            this.tableTreatmentUnit = new TreatmentUnitDataTable();
            base.Tables.Add(this.tableTreatmentUnit);
            this.tableCell = new CellDataTable();
            base.Tables.Add(this.tableCell);
            this.tableSitePosition = new SitePositionDataTable();
            base.Tables.Add(this.tableSitePosition);
            this.tableGIS_Polygon = new GIS_PolygonDataTable();
            base.Tables.Add(this.tableGIS_Polygon);
            this.tableCorrectionFactor = new CorrectionFactorDataTable();
            base.Tables.Add(this.tableCorrectionFactor);
            this.tableIpakTreatmentUnit = new IpakTreatmentUnitDataTable();
            base.Tables.Add(this.tableIpakTreatmentUnit);
            this.tableIpakRegion = new IpakRegionDataTable();
            base.Tables.Add(this.tableIpakRegion);
            this.tableDeadTree = new DeadTreeDataTable();
            base.Tables.Add(this.tableDeadTree);
            this.tableTreatmentUnitNeighbour = new TreatmentUnitNeighbourDataTable();
            base.Tables.Add(this.tableTreatmentUnitNeighbour);
            this.tableCliques = new CliquesDataTable();
            base.Tables.Add(this.tableCliques);
            this.tableHarvestClusters = new HarvestClustersDataTable();
            base.Tables.Add(this.tableHarvestClusters);
            this.tableStandObject = new StandObjectDataTable();
            base.Tables.Add(this.tableStandObject);
            this.tableStandRegister = new StandRegisterDataTable();
            base.Tables.Add(this.tableStandRegister);
            this.tableTrialSerieRevision = new TrialSerieRevisionDataTable();
            base.Tables.Add(this.tableTrialSerieRevision);
            this.tableTrialSerieTree = new TrialSerieTreeDataTable();
            base.Tables.Add(this.tableTrialSerieTree);
            this.tableTrialSerieTreatment = new TrialSerieTreatmentDataTable();
            base.Tables.Add(this.tableTrialSerieTreatment);
            this.tableStandRegisterColumnAlias = new StandRegisterColumnAliasDataTable();
            base.Tables.Add(this.tableStandRegisterColumnAlias);
            this.tableTreatmentProposal = new TreatmentProposalDataTable();
            base.Tables.Add(this.tableTreatmentProposal);
            this.tableStandNeighbourhood = new StandNeighbourhoodDataTable();
            base.Tables.Add(this.tableStandNeighbourhood);
            this.tableStandObjectLayer = new StandObjectLayerDataTable();
            base.Tables.Add(this.tableStandObjectLayer);
            this.tableStandObjectTreatmentProposal = new StandObjectTreatmentProposalDataTable();
            base.Tables.Add(this.tableStandObjectTreatmentProposal);
            this.tableStandObjectShape = new StandObjectShapeDataTable();
            base.Tables.Add(this.tableStandObjectShape);
            this.tableGIS_Polygon_New = new GIS_Polygon_NewDataTable();
            base.Tables.Add(this.tableGIS_Polygon_New);
            this.tableTreatmentUnitExternalInfo = new TreatmentUnitExternalInfoDataTable();
            base.Tables.Add(this.tableTreatmentUnitExternalInfo);
            global::System.Data.ForeignKeyConstraint fkc;
            fkc = new global::System.Data.ForeignKeyConstraint("AreaArea", new global::System.Data.DataColumn[] {
                        this.tableArea.AreaGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableArea.ParentAreaGUIDColumn});
            this.tableArea.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_IpakRegion_ReferenceUnit", new global::System.Data.DataColumn[] {
                        this.tableIpakRegion.IpakRegionColumn}, new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.IpakRegionColumn});
            this.tableReferenceUnit.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.SetNull;
            fkc.UpdateRule = global::System.Data.Rule.SetNull;
            fkc = new global::System.Data.ForeignKeyConstraint("ReferenceUnitTree", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTree.ReferenceUnitGUIDColumn});
            this.tableTree.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("ReferenceUnitTreatmentHistory", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentHistory.ReferenceUnitGUIDColumn});
            this.tableTreatmentHistory.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_ReferenceUnit_TreeLayer", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreeLayer.ReferenceUnitGUIDColumn});
            this.tableTreeLayer.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_TreeLayer_TreeLayerDistribution", new global::System.Data.DataColumn[] {
                        this.tableTreeLayer.TreeLayerGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreeLayerDistribution.TreeLayerGUIDColumn});
            this.tableTreeLayerDistribution.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("ReferenceUnitSpecies", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableSpecies.ReferenceUnitGUIDColumn});
            this.tableSpecies.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_StandObject_TreatmentUnit", new global::System.Data.DataColumn[] {
                        this.tableStandObject.StandObjectGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.StandObjectGuidColumn});
            this.tableTreatmentUnit.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.SetNull;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_Area_TreatmentUnit", new global::System.Data.DataColumn[] {
                        this.tableArea.AreaGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.AreaGUIDColumn});
            this.tableTreatmentUnit.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_TreatmentUnit_Cell", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableCell.TreatmentUnitGUIDColumn});
            this.tableCell.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("ReferenceUnitCell", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableCell.ReferenceUnitGUIDColumn});
            this.tableCell.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("CellSitePosition", new global::System.Data.DataColumn[] {
                        this.tableCell.CellGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableSitePosition.CellGUIDColumn});
            this.tableSitePosition.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("TreatmentUnit_GIS_Polygon", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableGIS_Polygon.TreatmentUnitGUIDColumn});
            this.tableGIS_Polygon.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.None;
            fkc.UpdateRule = global::System.Data.Rule.None;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_TreatmentUnit_CorrectionFactor", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableCorrectionFactor.TreatmentUnitGuidColumn});
            this.tableCorrectionFactor.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("TreatmentUnit_IpakTreatmentUnit", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableIpakTreatmentUnit.TreatmentUnitGuidColumn});
            this.tableIpakTreatmentUnit.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("ReferenceUnit_DeadTree", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableDeadTree.ReferenceUnitGUIDColumn});
            this.tableDeadTree.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_TreatmentUnit_TreatmentUnitNeighbour", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnitNeighbour.TreatmentUnitGUIDColumn});
            this.tableTreatmentUnitNeighbour.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_StandRegister_StandObject", new global::System.Data.DataColumn[] {
                        this.tableStandRegister.StandRegisterIdColumn}, new global::System.Data.DataColumn[] {
                        this.tableStandObject.StandRegisterIdColumn});
            this.tableStandObject.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_TreatmentUnit_TrialSerieRevision", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTrialSerieRevision.TreatmentUnitGuidColumn});
            this.tableTrialSerieRevision.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_TrialSerieRevision_TrialSerieTree", new global::System.Data.DataColumn[] {
                        this.tableTrialSerieRevision.TrialSerieGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableTrialSerieTree.TrialSerieGuidColumn});
            this.tableTrialSerieTree.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_TrialSerieRevision_TrialSerieTreatment", new global::System.Data.DataColumn[] {
                        this.tableTrialSerieRevision.TrialSerieGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableTrialSerieTreatment.TrialSerieGuidColumn});
            this.tableTrialSerieTreatment.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_StandRegister_StandRegisterColumnAlias", new global::System.Data.DataColumn[] {
                        this.tableStandRegister.StandRegisterIdColumn}, new global::System.Data.DataColumn[] {
                        this.tableStandRegisterColumnAlias.StandRegisterIdColumn});
            this.tableStandRegisterColumnAlias.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("FK_TreatmentUnit_TreatmentProposal", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentProposal.TreatmentUnitGuidColumn});
            this.tableTreatmentProposal.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            this.relationAreaArea = new global::System.Data.DataRelation("AreaArea", new global::System.Data.DataColumn[] {
                        this.tableArea.AreaGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableArea.ParentAreaGUIDColumn}, false);
            this.Relations.Add(this.relationAreaArea);
            this.relationFK_IpakRegion_ReferenceUnit = new global::System.Data.DataRelation("FK_IpakRegion_ReferenceUnit", new global::System.Data.DataColumn[] {
                        this.tableIpakRegion.IpakRegionColumn}, new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.IpakRegionColumn}, false);
            this.Relations.Add(this.relationFK_IpakRegion_ReferenceUnit);
            this.relationReferenceUnitTree = new global::System.Data.DataRelation("ReferenceUnitTree", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTree.ReferenceUnitGUIDColumn}, false);
            this.relationReferenceUnitTree.Nested = true;
            this.Relations.Add(this.relationReferenceUnitTree);
            this.relationReferenceUnitTreatmentHistory = new global::System.Data.DataRelation("ReferenceUnitTreatmentHistory", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentHistory.ReferenceUnitGUIDColumn}, false);
            this.relationReferenceUnitTreatmentHistory.Nested = true;
            this.Relations.Add(this.relationReferenceUnitTreatmentHistory);
            this.relationFK_ReferenceUnit_TreeLayer = new global::System.Data.DataRelation("FK_ReferenceUnit_TreeLayer", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreeLayer.ReferenceUnitGUIDColumn}, false);
            this.relationFK_ReferenceUnit_TreeLayer.Nested = true;
            this.Relations.Add(this.relationFK_ReferenceUnit_TreeLayer);
            this.relationFK_TreeLayer_TreeLayerDistribution = new global::System.Data.DataRelation("FK_TreeLayer_TreeLayerDistribution", new global::System.Data.DataColumn[] {
                        this.tableTreeLayer.TreeLayerGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreeLayerDistribution.TreeLayerGUIDColumn}, false);
            this.relationFK_TreeLayer_TreeLayerDistribution.Nested = true;
            this.Relations.Add(this.relationFK_TreeLayer_TreeLayerDistribution);
            this.relationReferenceUnitSpecies = new global::System.Data.DataRelation("ReferenceUnitSpecies", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableSpecies.ReferenceUnitGUIDColumn}, false);
            this.Relations.Add(this.relationReferenceUnitSpecies);
            this.relationFK_StandObject_TreatmentUnit = new global::System.Data.DataRelation("FK_StandObject_TreatmentUnit", new global::System.Data.DataColumn[] {
                        this.tableStandObject.StandObjectGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.StandObjectGuidColumn}, false);
            this.Relations.Add(this.relationFK_StandObject_TreatmentUnit);
            this.relationFK_Area_TreatmentUnit = new global::System.Data.DataRelation("FK_Area_TreatmentUnit", new global::System.Data.DataColumn[] {
                        this.tableArea.AreaGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.AreaGUIDColumn}, false);
            this.Relations.Add(this.relationFK_Area_TreatmentUnit);
            this.relationFK_TreatmentUnit_Cell = new global::System.Data.DataRelation("FK_TreatmentUnit_Cell", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableCell.TreatmentUnitGUIDColumn}, false);
            this.relationFK_TreatmentUnit_Cell.Nested = true;
            this.Relations.Add(this.relationFK_TreatmentUnit_Cell);
            this.relationReferenceUnitCell = new global::System.Data.DataRelation("ReferenceUnitCell", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableCell.ReferenceUnitGUIDColumn}, false);
            this.Relations.Add(this.relationReferenceUnitCell);
            this.relationCellSitePosition = new global::System.Data.DataRelation("CellSitePosition", new global::System.Data.DataColumn[] {
                        this.tableCell.CellGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableSitePosition.CellGUIDColumn}, false);
            this.relationCellSitePosition.Nested = true;
            this.Relations.Add(this.relationCellSitePosition);
            this.relationTreatmentUnit_GIS_Polygon = new global::System.Data.DataRelation("TreatmentUnit_GIS_Polygon", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableGIS_Polygon.TreatmentUnitGUIDColumn}, false);
            this.relationTreatmentUnit_GIS_Polygon.Nested = true;
            this.Relations.Add(this.relationTreatmentUnit_GIS_Polygon);
            this.relationFK_TreatmentUnit_CorrectionFactor = new global::System.Data.DataRelation("FK_TreatmentUnit_CorrectionFactor", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableCorrectionFactor.TreatmentUnitGuidColumn}, false);
            this.Relations.Add(this.relationFK_TreatmentUnit_CorrectionFactor);
            this.relationTreatmentUnit_IpakTreatmentUnit = new global::System.Data.DataRelation("TreatmentUnit_IpakTreatmentUnit", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableIpakTreatmentUnit.TreatmentUnitGuidColumn}, false);
            this.Relations.Add(this.relationTreatmentUnit_IpakTreatmentUnit);
            this.relationReferenceUnit_DeadTree = new global::System.Data.DataRelation("ReferenceUnit_DeadTree", new global::System.Data.DataColumn[] {
                        this.tableReferenceUnit.ReferenceUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableDeadTree.ReferenceUnitGUIDColumn}, false);
            this.Relations.Add(this.relationReferenceUnit_DeadTree);
            this.relationFK_TreatmentUnit_TreatmentUnitNeighbour = new global::System.Data.DataRelation("FK_TreatmentUnit_TreatmentUnitNeighbour", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnitNeighbour.TreatmentUnitGUIDColumn}, false);
            this.Relations.Add(this.relationFK_TreatmentUnit_TreatmentUnitNeighbour);
            this.relationFK_StandRegister_StandObject = new global::System.Data.DataRelation("FK_StandRegister_StandObject", new global::System.Data.DataColumn[] {
                        this.tableStandRegister.StandRegisterIdColumn}, new global::System.Data.DataColumn[] {
                        this.tableStandObject.StandRegisterIdColumn}, false);
            this.Relations.Add(this.relationFK_StandRegister_StandObject);
            this.relationFK_TreatmentUnit_TrialSerieRevision = new global::System.Data.DataRelation("FK_TreatmentUnit_TrialSerieRevision", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTrialSerieRevision.TreatmentUnitGuidColumn}, false);
            this.Relations.Add(this.relationFK_TreatmentUnit_TrialSerieRevision);
            this.relationFK_TrialSerieRevision_TrialSerieTree = new global::System.Data.DataRelation("FK_TrialSerieRevision_TrialSerieTree", new global::System.Data.DataColumn[] {
                        this.tableTrialSerieRevision.TrialSerieGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableTrialSerieTree.TrialSerieGuidColumn}, false);
            this.Relations.Add(this.relationFK_TrialSerieRevision_TrialSerieTree);
            this.relationFK_TrialSerieRevision_TrialSerieTreatment = new global::System.Data.DataRelation("FK_TrialSerieRevision_TrialSerieTreatment", new global::System.Data.DataColumn[] {
                        this.tableTrialSerieRevision.TrialSerieGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableTrialSerieTreatment.TrialSerieGuidColumn}, false);
            this.Relations.Add(this.relationFK_TrialSerieRevision_TrialSerieTreatment);
            this.relationFK_StandRegister_StandRegisterColumnAlias = new global::System.Data.DataRelation("FK_StandRegister_StandRegisterColumnAlias", new global::System.Data.DataColumn[] {
                        this.tableStandRegister.StandRegisterIdColumn}, new global::System.Data.DataColumn[] {
                        this.tableStandRegisterColumnAlias.StandRegisterIdColumn}, false);
            this.Relations.Add(this.relationFK_StandRegister_StandRegisterColumnAlias);
            this.relationFK_TreatmentUnit_TreatmentProposal = new global::System.Data.DataRelation("FK_TreatmentUnit_TreatmentProposal", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentProposal.TreatmentUnitGuidColumn}, false);
            this.Relations.Add(this.relationFK_TreatmentUnit_TreatmentProposal);
            this.relationTreatmentUnit_StandNeighbourhood = new global::System.Data.DataRelation("TreatmentUnit_StandNeighbourhood", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableStandNeighbourhood.TreatmentUnitGuidColumn}, false);
            this.Relations.Add(this.relationTreatmentUnit_StandNeighbourhood);
            this.relationStandObject_StandObjectLayer = new global::System.Data.DataRelation("StandObject_StandObjectLayer", new global::System.Data.DataColumn[] {
                        this.tableStandObject.StandObjectGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableStandObjectLayer.StandObjectGuidColumn}, false);
            this.Relations.Add(this.relationStandObject_StandObjectLayer);
            this.relationStandObject_StandObjectShape = new global::System.Data.DataRelation("StandObject_StandObjectShape", new global::System.Data.DataColumn[] {
                        this.tableStandObject.StandObjectGuidColumn}, new global::System.Data.DataColumn[] {
                        this.tableStandObjectShape.StandObjectGuidColumn}, false);
            this.Relations.Add(this.relationStandObject_StandObjectShape);
            this.relationTreatmentUnit_TreatmentUnitExternalInfo = new global::System.Data.DataRelation("TreatmentUnit_TreatmentUnitExternalInfo", new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnit.TreatmentUnitGUIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableTreatmentUnitExternalInfo.TreatmentUnitGuidColumn}, false);
            this.Relations.Add(this.relationTreatmentUnit_TreatmentUnitExternalInfo);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeArea() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeReferenceUnit() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeTree() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeTreatmentHistory() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeTreeLayer() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeTreeLayerDistribution() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeSpecies() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeTreatmentUnit() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeCell() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeSitePosition() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private bool ShouldSerializeGIS_Polygon() {
            return false;
        }
    }
}
