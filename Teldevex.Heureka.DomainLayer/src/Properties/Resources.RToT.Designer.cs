namespace Teldevex.Heureka.DomainLayer.Properties {
    public partial class Resources {
        
        public static string RemoveDatabaseDialogErrorMessage {
            get {
                return ResourceManager.GetString("RemoveDatabaseDialogErrorMessage", resourceCulture);
            }
        }
        
        public static string RemoveDatabaseDialogSuccessMessage {
            get {
                return ResourceManager.GetString("RemoveDatabaseDialogSuccessMessage", resourceCulture);
            }
        }
        
        public static string RemoveForestDialog_helpPage {
            get {
                return ResourceManager.GetString("RemoveForestDialog_helpPage", resourceCulture);
            }
        }
        
        public static string RemoveForestDialog_loadAnalysisArea_msg_ForestDbNotSet {
            get {
                return ResourceManager.GetString("RemoveForestDialog_loadAnalysisArea_msg_ForestDbNotSet", resourceCulture);
            }
        }
        
        public static string RemoveForestDialog_msg_DeleteCancelledByUser {
            get {
                return ResourceManager.GetString("RemoveForestDialog_msg_DeleteCancelledByUser", resourceCulture);
            }
        }
        
        public static string RemoveForestDialog_msg_NoAreaSelected {
            get {
                return ResourceManager.GetString("RemoveForestDialog_msg_NoAreaSelected", resourceCulture);
            }
        }
        
        public static string RemoveForestDialog_msg_RemovalCompleted {
            get {
                return ResourceManager.GetString("RemoveForestDialog_msg_RemovalCompleted", resourceCulture);
            }
        }
        
        public static string RemoveForestDialog_paneMsg_DeleteCancelledByUserWithParam {
            get {
                return ResourceManager.GetString("RemoveForestDialog_paneMsg_DeleteCancelledByUserWithParam", resourceCulture);
            }
        }
        
        public static string RemoveForestDialog_removeSelected_AskIfContinuePermanentDelete {
            get {
                return ResourceManager.GetString("RemoveForestDialog_removeSelected_AskIfContinuePermanentDelete", resourceCulture);
            }
        }
        
        public static string RemoveSimulationDialogTitle {
            get {
                return ResourceManager.GetString("RemoveSimulationDialogTitle", resourceCulture);
            }
        }
        
        public static string RemoveSimulationWhenEmptyAfterOperation {
            get {
                return ResourceManager.GetString("RemoveSimulationWhenEmptyAfterOperation", resourceCulture);
            }
        }
        
        public static string RemoveStandRegisterCommand_msg_AskIfDeleteStandRegister {
            get {
                return ResourceManager.GetString("RemoveStandRegisterCommand_msg_AskIfDeleteStandRegister", resourceCulture);
            }
        }
        
        public static string RemoveStandRegisterDialog_msg_NoStandRegisterSelected {
            get {
                return ResourceManager.GetString("RemoveStandRegisterDialog_msg_NoStandRegisterSelected", resourceCulture);
            }
        }
        
        public static string RemoveTreatmentUnitFromSimulationQuestion {
            get {
                return ResourceManager.GetString("RemoveTreatmentUnitFromSimulationQuestion", resourceCulture);
            }
        }
        
        public static string ReportBuilderControl_SetReportDefinition_Variable_used_in_this_report_does_no_longer_exist {
            get {
                return ResourceManager.GetString("ReportBuilderControl_SetReportDefinition_Variable_used_in_this_report_does_no_longer_e" +
                        "xist", resourceCulture);
            }
        }
        
        public static string ReportBuilderDialog_helpPage {
            get {
                return ResourceManager.GetString("ReportBuilderDialog_helpPage", resourceCulture);
            }
        }
        
        public static string ReportContainerControl_Missing_variable_caption {
            get {
                return ResourceManager.GetString("ReportContainerControl_Missing_variable_caption", resourceCulture);
            }
        }
        
        public static string ReportContainerControl_Missing_variable_text {
            get {
                return ResourceManager.GetString("ReportContainerControl_Missing_variable_text", resourceCulture);
            }
        }
        
        public static string ReportManagerControl_editToolStripButton_Click_Edit_report_error {
            get {
                return ResourceManager.GetString("ReportManagerControl_editToolStripButton_Click_Edit_report_error", resourceCulture);
            }
        }
        
        public static string ReportViewer_Csv_files {
            get {
                return ResourceManager.GetString("ReportViewer_Csv_files", resourceCulture);
            }
        }
        
        public static string ReportViewer_Fetching_results {
            get {
                return ResourceManager.GetString("ReportViewer_Fetching_results", resourceCulture);
            }
        }
        
        public static string Resources_MainFormBase_saveZipError_title {
            get {
                return ResourceManager.GetString("Resources.MainFormBase_saveZipError_title", resourceCulture);
            }
        }
        
        public static string Result_CreateCopyOfResults_noTrmtUnitResultAttributeDefined {
            get {
                return ResourceManager.GetString("Result_CreateCopyOfResults_noTrmtUnitResultAttributeDefined", resourceCulture);
            }
        }
        
        public static string ResultConfigurationControl_Database_removed {
            get {
                return ResourceManager.GetString("ResultConfigurationControl_Database_removed", resourceCulture);
            }
        }
        
        public static string ResultConfigurationControl_database_upgraded {
            get {
                return ResourceManager.GetString("ResultConfigurationControl_database_upgraded", resourceCulture);
            }
        }
        
        public static string ResultControl_searchBoxDefaultPlaceHolderText {
            get {
                return ResourceManager.GetString("ResultControl_searchBoxDefaultPlaceHolderText", resourceCulture);
            }
        }
        
        public static string ResultControl_Unable_to_open_file {
            get {
                return ResourceManager.GetString("ResultControl_Unable_to_open_file", resourceCulture);
            }
        }
        
        public static string ResultDBUpgradeHandler_Database_doesnt_exist {
            get {
                return ResourceManager.GetString("ResultDBUpgradeHandler_Database_doesnt_exist", resourceCulture);
            }
        }
        
        public static string ResultDBUpgradeHandler_Upgrading_database {
            get {
                return ResourceManager.GetString("ResultDBUpgradeHandler_Upgrading_database", resourceCulture);
            }
        }
        
        public static string ResultListControl__helpPageOptRes {
            get {
                return ResourceManager.GetString("ResultListControl__helpPageOptRes", resourceCulture);
            }
        }
        
        public static string ResultListControl__helpPageRegWise {
            get {
                return ResourceManager.GetString("ResultListControl__helpPageRegWise", resourceCulture);
            }
        }
        
        public static string ResultListControl__helpToolStripButton_Click_tpgresultat {
            get {
                return ResourceManager.GetString("ResultListControl__helpToolStripButton_Click_tpgresultat", resourceCulture);
            }
        }
        
        public static string ResultListControl_canOnlySelectOneOptimizationEachTime {
            get {
                return ResourceManager.GetString("ResultListControl_canOnlySelectOneOptimizationEachTime", resourceCulture);
            }
        }
        
        public static string ResultListControl_canOnlyShowOnePropEachTime {
            get {
                return ResourceManager.GetString("ResultListControl_canOnlyShowOnePropEachTime", resourceCulture);
            }
        }
        
        public static string ResultListControl_deleteResult_ {
            get {
                return ResourceManager.GetString("ResultListControl_deleteResult_", resourceCulture);
            }
        }
        
        public static string ResultListControl_deleteSimulationFailed {
            get {
                return ResourceManager.GetString("ResultListControl_deleteSimulationFailed", resourceCulture);
            }
        }
        
        public static string ResultListControl_Filter_Simulations {
            get {
                return ResourceManager.GetString("ResultListControl_Filter_Simulations", resourceCulture);
            }
        }
        
        public static string ResultListControl_Filter_Simulations_Tooltip {
            get {
                return ResourceManager.GetString("ResultListControl_Filter_Simulations_Tooltip", resourceCulture);
            }
        }
        
        public static string ResultListControl_helpPage {
            get {
                return ResourceManager.GetString("ResultListControl_helpPage", resourceCulture);
            }
        }
        
        public static string ResultListControl_noResultSelected {
            get {
                return ResourceManager.GetString("ResultListControl_noResultSelected", resourceCulture);
            }
        }
        
        public static string ResultListControl_Optimization_remove_error {
            get {
                return ResourceManager.GetString("ResultListControl_Optimization_remove_error", resourceCulture);
            }
        }
        
        public static string ResultListControl_Rename {
            get {
                return ResourceManager.GetString("ResultListControl_Rename", resourceCulture);
            }
        }
        
        public static string ResultListControl_RenameEnterNewName {
            get {
                return ResourceManager.GetString("ResultListControl_RenameEnterNewName", resourceCulture);
            }
        }
        
        public static string ResultListControl_resultTypeOptimization {
            get {
                return ResourceManager.GetString("ResultListControl_resultTypeOptimization", resourceCulture);
            }
        }
        
        public static string ResultListControl_resultTypeSimulation {
            get {
                return ResourceManager.GetString("ResultListControl_resultTypeSimulation", resourceCulture);
            }
        }
        
        public static string ResultListControl_viewOptimizationResultDetails {
            get {
                return ResourceManager.GetString("ResultListControl_viewOptimizationResultDetails", resourceCulture);
            }
        }
        
        public static string ResultListControl_viewTreatmentPrograms {
            get {
                return ResourceManager.GetString("ResultListControl_viewTreatmentPrograms", resourceCulture);
            }
        }
        
        public static string ResultListTreeControl_helpButtonClick {
            get {
                return ResourceManager.GetString("ResultListTreeControl_helpButtonClick", resourceCulture);
            }
        }
        
        public static string ResultListTreeControl_No_spatial_data {
            get {
                return ResourceManager.GetString("ResultListTreeControl_No_spatial_data", resourceCulture);
            }
        }
        
        public static string ResultListTreeControl_Select_All {
            get {
                return ResourceManager.GetString("ResultListTreeControl_Select_All", resourceCulture);
            }
        }
        
        public static string ResultsContainerControl_Max_one_result {
            get {
                return ResourceManager.GetString("ResultsContainerControl_Max_one_result", resourceCulture);
            }
        }
        
        public static string ResultsContainerControl_No_simulation_selected {
            get {
                return ResourceManager.GetString("ResultsContainerControl_No_simulation_selected", resourceCulture);
            }
        }
        
        public static string ResultViewerBase_All {
            get {
                return ResourceManager.GetString("ResultViewerBase_All", resourceCulture);
            }
        }
        
        public static string RetentionPatchLinkageImporterDialog_msg_RetentionPatchLinkageSuccess {
            get {
                return ResourceManager.GetString("RetentionPatchLinkageImporterDialog_msg_RetentionPatchLinkageSuccess", resourceCulture);
            }
        }
        
        public static string RetentionPatchLinkageImporterDialog_msg_RetetionPatchLinkageError {
            get {
                return ResourceManager.GetString("RetentionPatchLinkageImporterDialog_msg_RetetionPatchLinkageError", resourceCulture);
            }
        }
        
        public static string RetentionPatchLinkageImporterDialog_msgBoxTitle_ImportDone {
            get {
                return ResourceManager.GetString("RetentionPatchLinkageImporterDialog_msgBoxTitle_ImportDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap row_delete {
            get {
                object obj = ResourceManager.GetObject("row_delete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string RssPage_More_News {
            get {
                return ResourceManager.GetString("RssPage_More_News", resourceCulture);
            }
        }
        
        public static string SaplingDiameter_Invalid_sapling_height {
            get {
                return ResourceManager.GetString("SaplingDiameter_Invalid_sapling_height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Save {
            get {
                object obj = ResourceManager.GetObject("Save", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SelectResultTypesDialog_Assignment_Random_seed_Tooltip {
            get {
                return ResourceManager.GetString("SelectResultTypesDialog_Assignment_Random_seed_Tooltip", resourceCulture);
            }
        }
        
        public static string SelectResultTypesDialog_no_simulation_selected {
            get {
                return ResourceManager.GetString("SelectResultTypesDialog_no_simulation_selected", resourceCulture);
            }
        }
        
        public static string SelectResultTypesDialog_Random_seed {
            get {
                return ResourceManager.GetString("SelectResultTypesDialog_Random_seed", resourceCulture);
            }
        }
        
        public static string SelectResultTypesDialog_Random_seed_Tooltip {
            get {
                return ResourceManager.GetString("SelectResultTypesDialog_Random_seed_Tooltip", resourceCulture);
            }
        }
        
        public static string SelectSimulationDialog_okButton_Click_Select_simulation {
            get {
                return ResourceManager.GetString("SelectSimulationDialog_okButton_Click_Select_simulation", resourceCulture);
            }
        }
        
        public static string SelectSimulationDialog_Select_a_simulation {
            get {
                return ResourceManager.GetString("SelectSimulationDialog_Select_a_simulation", resourceCulture);
            }
        }
        
        public static string SelectSimulationDialog_Select_one_or_more_sims {
            get {
                return ResourceManager.GetString("SelectSimulationDialog_Select_one_or_more_sims", resourceCulture);
            }
        }
        
        public static string SelectSimulationDialog_Select_Optimization {
            get {
                return ResourceManager.GetString("SelectSimulationDialog_Select_Optimization", resourceCulture);
            }
        }
        
        public static string SelectStandRegisterControl_errorMsg_ProblemReadingStandRegister {
            get {
                return ResourceManager.GetString("SelectStandRegisterControl_errorMsg_ProblemReadingStandRegister", resourceCulture);
            }
        }
        
        public static string SelectVariable {
            get {
                return ResourceManager.GetString("SelectVariable", resourceCulture);
            }
        }
        
        public static string SettingsContainerControl_Add_to_visible_properties_text {
            get {
                return ResourceManager.GetString("SettingsContainerControl_Add_to_visible_properties_text", resourceCulture);
            }
        }
        
        public static string SettingsContainerControl_Add_to_visible_properties_title {
            get {
                return ResourceManager.GetString("SettingsContainerControl_Add_to_visible_properties_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap si_class {
            get {
                object obj = ResourceManager.GetObject("si_class", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SIClass_Label {
            get {
                return ResourceManager.GetString("SIClass_Label", resourceCulture);
            }
        }
        
        public static string SIClass_Name {
            get {
                return ResourceManager.GetString("SIClass_Name", resourceCulture);
            }
        }
        
        public static string Simulation_Initializing_Database {
            get {
                return ResourceManager.GetString("Simulation_Initializing_Database", resourceCulture);
            }
        }
        
        public static string SimulationDeleter_deleteSimulationFailed {
            get {
                return ResourceManager.GetString("SimulationDeleter_deleteSimulationFailed", resourceCulture);
            }
        }
        
        public static string SimulationDeleter_DoWork_deleteSimulation {
            get {
                return ResourceManager.GetString("SimulationDeleter_DoWork_deleteSimulation", resourceCulture);
            }
        }
        
        public static string SimulationReportControl_No_report_data {
            get {
                return ResourceManager.GetString("SimulationReportControl_No_report_data", resourceCulture);
            }
        }
        
        public static string SlopeType_FiftyAndMore {
            get {
                return ResourceManager.GetString("SlopeType_FiftyAndMore", resourceCulture);
            }
        }
        
        public static string SlopeType_TenToTwenty {
            get {
                return ResourceManager.GetString("SlopeType_TenToTwenty", resourceCulture);
            }
        }
        
        public static string SlopeType_ThirtyThreeToFifty {
            get {
                return ResourceManager.GetString("SlopeType_ThirtyThreeToFifty", resourceCulture);
            }
        }
        
        public static string SlopeType_TwentyToThirtyThree {
            get {
                return ResourceManager.GetString("SlopeType_TwentyToThirtyThree", resourceCulture);
            }
        }
        
        public static string SlopeType_UpToTen {
            get {
                return ResourceManager.GetString("SlopeType_UpToTen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        public static System.Drawing.Icon TELDEVEX {
            get {
                object obj = ResourceManager.GetObject("TELDEVEX", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string SoilDepth_Deep {
            get {
                return ResourceManager.GetString("SoilDepth_Deep", resourceCulture);
            }
        }
        
        public static string SoilDepth_RatherShallow {
            get {
                return ResourceManager.GetString("SoilDepth_RatherShallow", resourceCulture);
            }
        }
        
        public static string SoilDepth_Shallow {
            get {
                return ResourceManager.GetString("SoilDepth_Shallow", resourceCulture);
            }
        }
        
        public static string SoilDepth_Varied {
            get {
                return ResourceManager.GetString("SoilDepth_Varied", resourceCulture);
            }
        }
        
        public static string SoilMoistureType_Dry {
            get {
                return ResourceManager.GetString("SoilMoistureType_Dry", resourceCulture);
            }
        }
        
        public static string SoilMoistureType_Mesic {
            get {
                return ResourceManager.GetString("SoilMoistureType_Mesic", resourceCulture);
            }
        }
        
        public static string SoilMoistureType_MesicMoist {
            get {
                return ResourceManager.GetString("SoilMoistureType_MesicMoist", resourceCulture);
            }
        }
        
        public static string SoilMoistureType_Moist {
            get {
                return ResourceManager.GetString("SoilMoistureType_Moist", resourceCulture);
            }
        }
        
        public static string SoilMoistureType_Unknown {
            get {
                return ResourceManager.GetString("SoilMoistureType_Unknown", resourceCulture);
            }
        }
        
        public static string SoilMoistureType_Wet {
            get {
                return ResourceManager.GetString("SoilMoistureType_Wet", resourceCulture);
            }
        }
        
        public static string SoilPreparationTreatmentCode_ControlledBurning {
            get {
                return ResourceManager.GetString("SoilPreparationTreatmentCode_ControlledBurning", resourceCulture);
            }
        }
        
        public static string SoilPreparationTreatmentCode_None {
            get {
                return ResourceManager.GetString("SoilPreparationTreatmentCode_None", resourceCulture);
            }
        }
        
        public static string SoilPreparationTreatmentCode_SoilScarification {
            get {
                return ResourceManager.GetString("SoilPreparationTreatmentCode_SoilScarification", resourceCulture);
            }
        }
        
        public static string SoilWaterCode_LongerPeriods {
            get {
                return ResourceManager.GetString("SoilWaterCode_LongerPeriods", resourceCulture);
            }
        }
        
        public static string SoilWaterCode_Seldom {
            get {
                return ResourceManager.GetString("SoilWaterCode_Seldom", resourceCulture);
            }
        }
        
        public static string SoilWaterCode_ShorterPeriods {
            get {
                return ResourceManager.GetString("SoilWaterCode_ShorterPeriods", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap sort_ascending {
            get {
                object obj = ResourceManager.GetObject("sort_ascending", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Species {
            get {
                return ResourceManager.GetString("Species", resourceCulture);
            }
        }
        
        public static string SpeciesClass_Name {
            get {
                return ResourceManager.GetString("SpeciesClass_Name", resourceCulture);
            }
        }
        
        public static string SpeciesCode_Abies {
            get {
                return ResourceManager.GetString("SpeciesCode_Abies", resourceCulture);
            }
        }
        
        public static string SpeciesCode_AcerPlatanoides {
            get {
                return ResourceManager.GetString("SpeciesCode_AcerPlatanoides", resourceCulture);
            }
        }
        
        public static string SpeciesCode_AcerPseudoplatanus {
            get {
                return ResourceManager.GetString("SpeciesCode_AcerPseudoplatanus", resourceCulture);
            }
        }
        
        public static string SpeciesCode_AlnusGlutinosa {
            get {
                return ResourceManager.GetString("SpeciesCode_AlnusGlutinosa", resourceCulture);
            }
        }
        
        public static string SpeciesCode_AlnusIncana {
            get {
                return ResourceManager.GetString("SpeciesCode_AlnusIncana", resourceCulture);
            }
        }
        
        public static string SpeciesCode_Betula {
            get {
                return ResourceManager.GetString("SpeciesCode_Betula", resourceCulture);
            }
        }
        
        public static string SpeciesCode_BetulaPendula {
            get {
                return ResourceManager.GetString("SpeciesCode_BetulaPendula", resourceCulture);
            }
        }
        
        public static string SpeciesCode_BetulaPubescens {
            get {
                return ResourceManager.GetString("SpeciesCode_BetulaPubescens", resourceCulture);
            }
        }
        
        public static string SpeciesCode_CarpinusBetulus {
            get {
                return ResourceManager.GetString("SpeciesCode_CarpinusBetulus", resourceCulture);
            }
        }
        
        public static string SpeciesCode_FagusSylvatica {
            get {
                return ResourceManager.GetString("SpeciesCode_FagusSylvatica", resourceCulture);
            }
        }
        
        public static string SpeciesCode_FraxinusExcelsior {
            get {
                return ResourceManager.GetString("SpeciesCode_FraxinusExcelsior", resourceCulture);
            }
        }
        
        public static string SpeciesCode_LarixSibirica {
            get {
                return ResourceManager.GetString("SpeciesCode_LarixSibirica", resourceCulture);
            }
        }
        
        public static string SpeciesCode_OtherBroadleaf {
            get {
                return ResourceManager.GetString("SpeciesCode_OtherBroadleaf", resourceCulture);
            }
        }
        
        public static string SpeciesCode_OtherBroadleafExcludingAspen {
            get {
                return ResourceManager.GetString("SpeciesCode_OtherBroadleafExcludingAspen", resourceCulture);
            }
        }
        
        public static string SpeciesCode_OtherBroadleafIncludingAspen {
            get {
                return ResourceManager.GetString("SpeciesCode_OtherBroadleafIncludingAspen", resourceCulture);
            }
        }
        
        public static string SpeciesCode_OtherConifer {
            get {
                return ResourceManager.GetString("SpeciesCode_OtherConifer", resourceCulture);
            }
        }
        
        public static string SpeciesCode_Picea {
            get {
                return ResourceManager.GetString("SpeciesCode_Picea", resourceCulture);
            }
        }
        
        public static string SpeciesCode_PiceaAbies {
            get {
                return ResourceManager.GetString("SpeciesCode_PiceaAbies", resourceCulture);
            }
        }
        
        public static string SpeciesCode_PiceaOther {
            get {
                return ResourceManager.GetString("SpeciesCode_PiceaOther", resourceCulture);
            }
        }
        
        public static string SpeciesCode_Pinus {
            get {
                return ResourceManager.GetString("SpeciesCode_Pinus", resourceCulture);
            }
        }
        
        public static string SpeciesCode_PinusContorta {
            get {
                return ResourceManager.GetString("SpeciesCode_PinusContorta", resourceCulture);
            }
        }
        
        public static string SpeciesCode_PinusMugo {
            get {
                return ResourceManager.GetString("SpeciesCode_PinusMugo", resourceCulture);
            }
        }
        
        public static string SpeciesCode_PinusOther {
            get {
                return ResourceManager.GetString("SpeciesCode_PinusOther", resourceCulture);
            }
        }
        
        public static string SpeciesCode_PinusSylvestris {
            get {
                return ResourceManager.GetString("SpeciesCode_PinusSylvestris", resourceCulture);
            }
        }
        
        public static string SpeciesCode_PopulusTremula {
            get {
                return ResourceManager.GetString("SpeciesCode_PopulusTremula", resourceCulture);
            }
        }
        
        public static string SpeciesCode_PrunusAvium {
            get {
                return ResourceManager.GetString("SpeciesCode_PrunusAvium", resourceCulture);
            }
        }
        
        public static string SpeciesCode_Querqus {
            get {
                return ResourceManager.GetString("SpeciesCode_Querqus", resourceCulture);
            }
        }
        
        public static string SpeciesCode_SalixCaprea {
            get {
                return ResourceManager.GetString("SpeciesCode_SalixCaprea", resourceCulture);
            }
        }
        
        public static string SpeciesCode_SorbusAria {
            get {
                return ResourceManager.GetString("SpeciesCode_SorbusAria", resourceCulture);
            }
        }
        
        public static string SpeciesCode_SorbusAucuparia {
            get {
                return ResourceManager.GetString("SpeciesCode_SorbusAucuparia", resourceCulture);
            }
        }
        
        public static string SpeciesCode_SouthernBroadleaf {
            get {
                return ResourceManager.GetString("SpeciesCode_SouthernBroadleaf", resourceCulture);
            }
        }
        
        public static string SpeciesCode_TiliaCordata {
            get {
                return ResourceManager.GetString("SpeciesCode_TiliaCordata", resourceCulture);
            }
        }
        
        public static string SpeciesCode_UlmusGlabra {
            get {
                return ResourceManager.GetString("SpeciesCode_UlmusGlabra", resourceCulture);
            }
        }
        
        public static string SpeciesCode_Unknown {
            get {
                return ResourceManager.GetString("SpeciesCode_Unknown", resourceCulture);
            }
        }
        
        public static string SpeciesEnumContainer_Select_species {
            get {
                return ResourceManager.GetString("SpeciesEnumContainer_Select_species", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_All {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_All", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_Aspen {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_Aspen", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_Beech {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_Beech", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_Birch {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_Birch", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_Contorta {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_Contorta", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_Larch {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_Larch", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_Oak {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_Oak", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_OtherBroadleaf {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_OtherBroadleaf", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_Pine {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_Pine", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_SouthernBroadleaf {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_SouthernBroadleaf", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_Spruce {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_Spruce", resourceCulture);
            }
        }
        
        public static string SpeciesGroupCode_Unknown {
            get {
                return ResourceManager.GetString("SpeciesGroupCode_Unknown", resourceCulture);
            }
        }
        
        public static string SplitArea_ManagementClassMessage {
            get {
                return ResourceManager.GetString("SplitArea_ManagementClassMessage", resourceCulture);
            }
        }
        
        public static string SplitArea_ManagementClassTitle {
            get {
                return ResourceManager.GetString("SplitArea_ManagementClassTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SpruceSmall {
            get {
                object obj = ResourceManager.GetObject("SpruceSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string StandAgeClass_Label {
            get {
                return ResourceManager.GetString("StandAgeClass_Label", resourceCulture);
            }
        }
        
        public static string StandAgeClass_Name {
            get {
                return ResourceManager.GetString("StandAgeClass_Name", resourceCulture);
            }
        }
        
        public static string StandRegisterDeleter_errorMsg_DeleteFailed {
            get {
                return ResourceManager.GetString("StandRegisterDeleter_errorMsg_DeleteFailed", resourceCulture);
            }
        }
        
        public static string StandRegisterDeleter_errorMsg_FailedToDeleteStandRegister {
            get {
                return ResourceManager.GetString("StandRegisterDeleter_errorMsg_FailedToDeleteStandRegister", resourceCulture);
            }
        }
        
        public static string StandRegisterDeleter_msg_ClearReferencesToTreatmentUnit {
            get {
                return ResourceManager.GetString("StandRegisterDeleter_msg_ClearReferencesToTreatmentUnit", resourceCulture);
            }
        }
        
        public static string StandRegisterDeleter_msg_DeletionStartedForStandRegisterNumber {
            get {
                return ResourceManager.GetString("StandRegisterDeleter_msg_DeletionStartedForStandRegisterNumber", resourceCulture);
            }
        }
        
        public static string StandRegisterImporter_Import_aborted {
            get {
                return ResourceManager.GetString("StandRegisterImporter_Import_aborted", resourceCulture);
            }
        }
        
        public static string StandRegisterImporter_Invalid_number_of_stems {
            get {
                return ResourceManager.GetString("StandRegisterImporter_Invalid_number_of_stems", resourceCulture);
            }
        }
        
        public static string StandRegisterImporter_inventoryyear_inconsistency_abort {
            get {
                return ResourceManager.GetString("StandRegisterImporter_inventoryyear_inconsistency_abort", resourceCulture);
            }
        }
        
        public static string StandRegisterImporter_inventoryyear_inconsistency_text {
            get {
                return ResourceManager.GetString("StandRegisterImporter_inventoryyear_inconsistency_text", resourceCulture);
            }
        }
        
        public static string StandRegisterImporter_inventoryyear_inconsistency_title {
            get {
                return ResourceManager.GetString("StandRegisterImporter_inventoryyear_inconsistency_title", resourceCulture);
            }
        }
        
        public static string StartPageName {
            get {
                return ResourceManager.GetString("StartPageName", resourceCulture);
            }
        }
        
        public static string StormDialog_Reset_text {
            get {
                return ResourceManager.GetString("StormDialog_Reset_text", resourceCulture);
            }
        }
        
        public static string StormDialog_Reset_title {
            get {
                return ResourceManager.GetString("StormDialog_Reset_title", resourceCulture);
            }
        }
        
        public static string SurfaceType_FewBoulders {
            get {
                return ResourceManager.GetString("SurfaceType_FewBoulders", resourceCulture);
            }
        }
        
        public static string SurfaceType_FrequentBoulders {
            get {
                return ResourceManager.GetString("SurfaceType_FrequentBoulders", resourceCulture);
            }
        }
        
        public static string SurfaceType_LargeBoulders {
            get {
                return ResourceManager.GetString("SurfaceType_LargeBoulders", resourceCulture);
            }
        }
        
        public static string SurfaceType_NoSurfaceBoulders {
            get {
                return ResourceManager.GetString("SurfaceType_NoSurfaceBoulders", resourceCulture);
            }
        }
        
        public static string SurfaceType_ScatteredBoulders {
            get {
                return ResourceManager.GetString("SurfaceType_ScatteredBoulders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap table {
            get {
                object obj = ResourceManager.GetObject("table", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap table_preferences {
            get {
                object obj = ResourceManager.GetObject("table_preferences", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap template {
            get {
                object obj = ResourceManager.GetObject("template", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string TemplateManager_Select_template {
            get {
                return ResourceManager.GetString("TemplateManager_Select_template", resourceCulture);
            }
        }
        
        public static string TemplateManager_Select_template_or_project {
            get {
                return ResourceManager.GetString("TemplateManager_Select_template_or_project", resourceCulture);
            }
        }
        
        public static string TemplateManager_Supported_file_types {
            get {
                return ResourceManager.GetString("TemplateManager_Supported_file_types", resourceCulture);
            }
        }
        
        public static string TextureType_Clay {
            get {
                return ResourceManager.GetString("TextureType_Clay", resourceCulture);
            }
        }
        
        public static string TextureType_Gravel {
            get {
                return ResourceManager.GetString("TextureType_Gravel", resourceCulture);
            }
        }
        
        public static string TextureType_Peat {
            get {
                return ResourceManager.GetString("TextureType_Peat", resourceCulture);
            }
        }
    }
}
