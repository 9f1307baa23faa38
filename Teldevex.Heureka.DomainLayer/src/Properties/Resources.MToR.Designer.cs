namespace Teldevex.Heureka.DomainLayer.Properties {

  public partial class Resources {

    public static string MapPropertyControl_Domain_Error_Title {
      get {
        return ResourceManager.GetString("MapPropertyControl_Domain_Error_Title", resourceCulture);
      }
    }

    public static string MapPropertyCreate_helpButtonClicked_Create_Gradient {
      get {
        return ResourceManager.GetString("MapPropertyCreate_helpButtonClicked_Create_Gradient", resourceCulture);
      }
    }

    public static string MapPropertyCreate_helpPage {
      get {
        return ResourceManager.GetString("MapPropertyCreate_helpPage", resourceCulture);
      }
    }

    public static string MapPropertyEdit_helpPage {
      get {
        return ResourceManager.GetString("MapPropertyEdit_helpPage", resourceCulture);
      }
    }

    public static string MapSettings_Select_Result {
      get {
        return ResourceManager.GetString("MapSettings_Select_Result", resourceCulture);
      }
    }

    public static string MaturityClass_Name {
      get {
        return ResourceManager.GetString("MaturityClass_Name", resourceCulture);
      }
    }

    public static string MaturityClassRISType_A1_BareForestland {
      get {
        return ResourceManager.GetString("MaturityClassRISType_A1_BareForestland", resourceCulture);
      }
    }

    public static string MaturityClassRISType_A2_ThicketForest {
      get {
        return ResourceManager.GetString("MaturityClassRISType_A2_ThicketForest", resourceCulture);
      }
    }

    public static string MaturityClassRISType_B1_Plantation {
      get {
        return ResourceManager.GetString("MaturityClassRISType_B1_Plantation", resourceCulture);
      }
    }

    public static string MaturityClassRISType_B2_YoungStand {
      get {
        return ResourceManager.GetString("MaturityClassRISType_B2_YoungStand", resourceCulture);
      }
    }

    public static string MaturityClassRISType_B3_YoungStand {
      get {
        return ResourceManager.GetString("MaturityClassRISType_B3_YoungStand", resourceCulture);
      }
    }

    public static string MaturityClassRISType_C1_UnthinnedMidAgeStand {
      get {
        return ResourceManager.GetString("MaturityClassRISType_C1_UnthinnedMidAgeStand", resourceCulture);
      }
    }

    public static string MaturityClassRISType_C2_ThinnedMidAgeFineStand {
      get {
        return ResourceManager.GetString("MaturityClassRISType_C2_ThinnedMidAgeFineStand", resourceCulture);
      }
    }

    public static string MaturityClassRISType_C3_ThinnedMidAgeCoarseStand {
      get {
        return ResourceManager.GetString("MaturityClassRISType_C3_ThinnedMidAgeCoarseStand", resourceCulture);
      }
    }

    public static string MaturityClassRISType_C4_LastThinningStand {
      get {
        return ResourceManager.GetString("MaturityClassRISType_C4_LastThinningStand", resourceCulture);
      }
    }

    public static string MaturityClassRISType_D1_FinalFellingAgeNotReached {
      get {
        return ResourceManager.GetString("MaturityClassRISType_D1_FinalFellingAgeNotReached", resourceCulture);
      }
    }

    public static string MaturityClassRISType_D2_FinalFellingAllowed {
      get {
        return ResourceManager.GetString("MaturityClassRISType_D2_FinalFellingAllowed", resourceCulture);
      }
    }

    public static string MaturityClassRISType_Unknown {
      get {
        return ResourceManager.GetString("MaturityClassRISType_Unknown", resourceCulture);
      }
    }

    public static string MaturityClassSKSType_Unknown {
      get {
        return ResourceManager.GetString("MaturityClassSKSType_Unknown", resourceCulture);
      }
    }

    public static string MaturitySKSClass_Name {
      get {
        return ResourceManager.GetString("MaturitySKSClass_Name", resourceCulture);
      }
    }

    public static string MeanVolumeClass_Name {
      get {
        return ResourceManager.GetString("MeanVolumeClass_Name", resourceCulture);
      }
    }

    public static System.Drawing.Bitmap member {
      get {
        object obj = ResourceManager.GetObject("member", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static string MissingRequiredFields {
      get {
        return ResourceManager.GetString("MissingRequiredFields", resourceCulture);
      }
    }

    public static string ModelHandler_No_GIS_data {
      get {
        return ResourceManager.GetString("ModelHandler_No_GIS_data", resourceCulture);
      }
    }

    public static System.Drawing.Bitmap moneybag {
      get {
        object obj = ResourceManager.GetObject("moneybag", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static string MonteCarloRunner_Performing_simulation {
      get {
        return ResourceManager.GetString("MonteCarloRunner_Performing_simulation", resourceCulture);
      }
    }

    public static string MonteCarloRunner_Simulations_completed {
      get {
        return ResourceManager.GetString("MonteCarloRunner_Simulations_completed", resourceCulture);
      }
    }

    public static string MonteCarloRunner_Simulations_failed {
      get {
        return ResourceManager.GetString("MonteCarloRunner_Simulations_failed", resourceCulture);
      }
    }

    public static string MortalityPerDiameterEditDialog_Diameter_class_data_parse {
      get {
        return ResourceManager.GetString("MortalityPerDiameterEditDialog_Diameter_class_data_parse", resourceCulture);
      }
    }

    public static string MortalityPerDiameterEditDialog_Diameter_Classes {
      get {
        return ResourceManager.GetString("MortalityPerDiameterEditDialog_Diameter_Classes", resourceCulture);
      }
    }

    public static string MortalityPerDiameterEditDialog_Edit {
      get {
        return ResourceManager.GetString("MortalityPerDiameterEditDialog_Edit", resourceCulture);
      }
    }

    public static string MortalityPerDiameterEditDialog_Min_one_diameter_class {
      get {
        return ResourceManager.GetString("MortalityPerDiameterEditDialog_Min_one_diameter_class", resourceCulture);
      }
    }

    public static string MortalityPerDiameterEditDialog_Min_one_species_set {
      get {
        return ResourceManager.GetString("MortalityPerDiameterEditDialog_Min_one_species_set", resourceCulture);
      }
    }

    public static string MortalityPerDiameterEditDialog_Min_one_speciesgroup_set {
      get {
        return ResourceManager.GetString("MortalityPerDiameterEditDialog_Min_one_speciesgroup_set", resourceCulture);
      }
    }

    public static string MortalityPerDiameterEditDialog_One_or_more_rows_contains_errors {
      get {
        return ResourceManager.GetString("MortalityPerDiameterEditDialog_One_or_more_rows_contains_errors", resourceCulture);
      }
    }

    public static string MortalityPerDiameterEditDialog_Species {
      get {
        return ResourceManager.GetString("MortalityPerDiameterEditDialog_Species", resourceCulture);
      }
    }

    public static string Msg_sum_of_inflow_must_not_be_greater_than_one {
      get {
        return ResourceManager.GetString("Msg_sum_of_inflow_must_not_be_greater_than_one", resourceCulture);
      }
    }

    public static string Msg_val_must_be_between_zero_and_one {
      get {
        return ResourceManager.GetString("Msg_val_must_be_between_zero_and_one", resourceCulture);
      }
    }

    public static string Msg_val_must_be_larger_than_zero {
      get {
        return ResourceManager.GetString("Msg_val_must_be_larger_than_zero", resourceCulture);
      }
    }

    public static string Msg_val_must_be_less_than_zero {
      get {
        return ResourceManager.GetString("Msg_val_must_be_less_than_zero", resourceCulture);
      }
    }

    public static string NameAlreadyInUse {
      get {
        return ResourceManager.GetString("NameAlreadyInUse", resourceCulture);
      }
    }

    public static string NameConflict {
      get {
        return ResourceManager.GetString("NameConflict", resourceCulture);
      }
    }

    public static System.Drawing.Bitmap New {
      get {
        object obj = ResourceManager.GetObject("New", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static string NewProjectDialog_helpPage {
      get {
        return ResourceManager.GetString("NewProjectDialog_helpPage", resourceCulture);
      }
    }

    public static string NewProjectWizard_Dont_Import {
      get {
        return ResourceManager.GetString("NewProjectWizard_Dont_Import", resourceCulture);
      }
    }

    public static string NewProjectWizard_Import_from {
      get {
        return ResourceManager.GetString("NewProjectWizard_Import_from", resourceCulture);
      }
    }

    public static string NewProjectWizard_Pricelist_error_title {
      get {
        return ResourceManager.GetString("NewProjectWizard_Pricelist_error_title", resourceCulture);
      }
    }

    public static string No {
      get {
        return ResourceManager.GetString("No", resourceCulture);
      }
    }

    public static string NoOptimizationFileHasBeenSelected {
      get {
        return ResourceManager.GetString("NoOptimizationFileHasBeenSelected", resourceCulture);
      }
    }

    public static string One_or_more_simulation_s__differ_from_the_others_in_terms_of_number_of_planning_periods_and_or_mid_point {
      get {
        return ResourceManager.GetString("One_or_more_simulation_s__differ_from_the_others_in_terms_of_number_of_planning_perio" +
                "ds_and_or_mid_point", resourceCulture);
      }
    }

    public static System.Drawing.Bitmap OpenFile {
      get {
        object obj = ResourceManager.GetObject("OpenFile", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static System.Drawing.Bitmap openHS {
      get {
        object obj = ResourceManager.GetObject("openHS", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static string OpenProjectCommand_FutureVersionWarning {
      get {
        return ResourceManager.GetString("OpenProjectCommand_FutureVersionWarning", resourceCulture);
      }
    }

    public static string OpenProjectCommand_OpenAsReadOnly {
      get {
        return ResourceManager.GetString("OpenProjectCommand_OpenAsReadOnly", resourceCulture);
      }
    }

    public static string OperatorType_Equal {
      get {
        return ResourceManager.GetString("OperatorType_Equal", resourceCulture);
      }
    }

    public static string OperatorType_GreaterThan {
      get {
        return ResourceManager.GetString("OperatorType_GreaterThan", resourceCulture);
      }
    }

    public static string OperatorType_GreaterThanOrEqual {
      get {
        return ResourceManager.GetString("OperatorType_GreaterThanOrEqual", resourceCulture);
      }
    }

    public static string OperatorType_GreaterThanPercentage {
      get {
        return ResourceManager.GetString("OperatorType_GreaterThanPercentage", resourceCulture);
      }
    }

    public static string OperatorType_In {
      get {
        return ResourceManager.GetString("OperatorType_In", resourceCulture);
      }
    }

    public static string OperatorType_LessThan {
      get {
        return ResourceManager.GetString("OperatorType_LessThan", resourceCulture);
      }
    }

    public static string OperatorType_LessThanOrEqual {
      get {
        return ResourceManager.GetString("OperatorType_LessThanOrEqual", resourceCulture);
      }
    }

    public static string OperatorType_LessThanPercentage {
      get {
        return ResourceManager.GetString("OperatorType_LessThanPercentage", resourceCulture);
      }
    }

    public static string OperatorType_Like {
      get {
        return ResourceManager.GetString("OperatorType_Like", resourceCulture);
      }
    }

    public static string OperatorType_NotEqual {
      get {
        return ResourceManager.GetString("OperatorType_NotEqual", resourceCulture);
      }
    }

    public static string OperatorType_NotIn {
      get {
        return ResourceManager.GetString("OperatorType_NotIn", resourceCulture);
      }
    }

    public static string OptimizationResultDetailsControl_fillColumnResults_Pivot_failure {
      get {
        return ResourceManager.GetString("OptimizationResultDetailsControl_fillColumnResults_Pivot_failure", resourceCulture);
      }
    }

    public static string OptimizationResultDetailsControl_fillColumnResults_We_can_t_pivot_HabitatData {
      get {
        return ResourceManager.GetString("OptimizationResultDetailsControl_fillColumnResults_We_can_t_pivot_HabitatData", resourceCulture);
      }
    }

    public static string OptimizationResultDetailsControl_helpPage {
      get {
        return ResourceManager.GetString("OptimizationResultDetailsControl_helpPage", resourceCulture);
      }
    }

    public static string OptimizationResultDetailsControl_OptimizationChanged_No_optimization_selected {
      get {
        return ResourceManager.GetString("OptimizationResultDetailsControl_OptimizationChanged_No_optimization_selected", resourceCulture);
      }
    }

    public static string OptimizationResultDetailsControl_OptimizationChanged_Only_results_from_one_optimization_can_be_displayed_at_the_same_time {
      get {
        return ResourceManager.GetString("OptimizationResultDetailsControl_OptimizationChanged_Only_results_from_one_optimizatio" +
                "n_can_be_displayed_at_the_same_time", resourceCulture);
      }
    }

    public static string OptimizationResultDetailsControl_OptimizationChanged_Optimization_Results {
      get {
        return ResourceManager.GetString("OptimizationResultDetailsControl_OptimizationChanged_Optimization_Results", resourceCulture);
      }
    }

    public static System.Drawing.Bitmap outlook_icon {
      get {
        object obj = ResourceManager.GetObject("outlook_icon", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static string OutputPageName {
      get {
        return ResourceManager.GetString("OutputPageName", resourceCulture);
      }
    }

    public static System.Drawing.Bitmap Paste {
      get {
        object obj = ResourceManager.GetObject("Paste", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static string PerformanceSettings_CategoryName {
      get {
        return ResourceManager.GetString("PerformanceSettings_CategoryName", resourceCulture);
      }
    }

    public static string PerformanceSettings_Value_greater_than_0 {
      get {
        return ResourceManager.GetString("PerformanceSettings_Value_greater_than_0", resourceCulture);
      }
    }

    public static string PerformanceSettings_Value_greater_than_or_equal_0 {
      get {
        return ResourceManager.GetString("PerformanceSettings_Value_greater_than_or_equal_0", resourceCulture);
      }
    }

    public static string PerformanceSettings_Value_range_0_1 {
      get {
        return ResourceManager.GetString("PerformanceSettings_Value_range_0_1", resourceCulture);
      }
    }

    public static string PeriodAggregateDialog_helpButtonClicked {
      get {
        return ResourceManager.GetString("PeriodAggregateDialog_helpButtonClicked", resourceCulture);
      }
    }

    public static string PlantSimulatorDialog_helpButton_Click_HelpPage {
      get {
        return ResourceManager.GetString("PlantSimulatorDialog_helpButton_Click_HelpPage", resourceCulture);
      }
    }

    public static string PlantSimulatorDialog_Regeneration_species_calculated_text {
      get {
        return ResourceManager.GetString("PlantSimulatorDialog_Regeneration_species_calculated_text", resourceCulture);
      }
    }

    public static string PlantSimulatorDialog_Regeneration_species_calculated_title {
      get {
        return ResourceManager.GetString("PlantSimulatorDialog_Regeneration_species_calculated_title", resourceCulture);
      }
    }

    public static string PlantSimulatorDialog_simulatePlants_Mean_height_too_low_text {
      get {
        return ResourceManager.GetString("PlantSimulatorDialog_simulatePlants_Mean_height_too_low_text", resourceCulture);
      }
    }

    public static string PlantSimulatorDialog_simulatePlants_Mean_height_too_low_title {
      get {
        return ResourceManager.GetString("PlantSimulatorDialog_simulatePlants_Mean_height_too_low_title", resourceCulture);
      }
    }

    public static string PlotTypes_Impediment {
      get {
        return ResourceManager.GetString("PlotTypes_Impediment", resourceCulture);
      }
    }

    public static string PlotTypes_Saplings {
      get {
        return ResourceManager.GetString("PlotTypes_Saplings", resourceCulture);
      }
    }

    public static string PlotTypes_Trees {
      get {
        return ResourceManager.GetString("PlotTypes_Trees", resourceCulture);
      }
    }

    public static string PlotTypes_Unknown {
      get {
        return ResourceManager.GetString("PlotTypes_Unknown", resourceCulture);
      }
    }

    public static string Pricelist_Calculating_price_trends {
      get {
        return ResourceManager.GetString("Pricelist_Calculating_price_trends", resourceCulture);
      }
    }

    public static string Pricelist_Calculating_prices {
      get {
        return ResourceManager.GetString("Pricelist_Calculating_prices", resourceCulture);
      }
    }

    public static string Pricelist_Untitled_pricelist {
      get {
        return ResourceManager.GetString("Pricelist_Untitled_pricelist", resourceCulture);
      }
    }

    public static string PricelistDefaultSaver_Overwrite {
      get {
        return ResourceManager.GetString("PricelistDefaultSaver_Overwrite", resourceCulture);
      }
    }

    public static string PricelistDefaultSaver_Save_Complete {
      get {
        return ResourceManager.GetString("PricelistDefaultSaver_Save_Complete", resourceCulture);
      }
    }

    public static string PricelistDefaultSaver_Saved {
      get {
        return ResourceManager.GetString("PricelistDefaultSaver_Saved", resourceCulture);
      }
    }

    public static string PricelistMenuBuilder_Calculate_pricelist {
      get {
        return ResourceManager.GetString("PricelistMenuBuilder_Calculate_pricelist", resourceCulture);
      }
    }

    public static string PricelistMenuBuilder_Duplicate_pricelist {
      get {
        return ResourceManager.GetString("PricelistMenuBuilder_Duplicate_pricelist", resourceCulture);
      }
    }

    public static string PricelistMenuBuilder_Save_as_Default {
      get {
        return ResourceManager.GetString("PricelistMenuBuilder_Save_as_Default", resourceCulture);
      }
    }

    public static string PricelistMenuBuilder_Save_as_Template {
      get {
        return ResourceManager.GetString("PricelistMenuBuilder_Save_as_Template", resourceCulture);
      }
    }

    public static string Project {
      get {
        return ResourceManager.GetString("Project", resourceCulture);
      }
    }

    public static string Project_Changes_to_pricelists {
      get {
        return ResourceManager.GetString("Project_Changes_to_pricelists", resourceCulture);
      }
    }

    public static string Project_checkPricelistDeserializationError_Save {
      get {
        return ResourceManager.GetString("Project_checkPricelistDeserializationError_Save", resourceCulture);
      }
    }

    public static string Project_checkPricelistDeserializationError_Save_as_default {
      get {
        return ResourceManager.GetString("Project_checkPricelistDeserializationError_Save_as_default", resourceCulture);
      }
    }

    public static string Project_FindItem_Specified_property_does_not_exist_for_current_type {
      get {
        return ResourceManager.GetString("Project_FindItem_Specified_property_does_not_exist_for_current_type", resourceCulture);
      }
    }

    public static string Project_GenericValidationIssue {
      get {
        return ResourceManager.GetString("Project_GenericValidationIssue", resourceCulture);
      }
    }

    public static string Project_GenericValidationIssueMessage {
      get {
        return ResourceManager.GetString("Project_GenericValidationIssueMessage", resourceCulture);
      }
    }

    public static string Project_Initialize_Pricelist_text {
      get {
        return ResourceManager.GetString("Project_Initialize_Pricelist_text", resourceCulture);
      }
    }

    public static string Project_Initialize_Pricelist_title {
      get {
        return ResourceManager.GetString("Project_Initialize_Pricelist_title", resourceCulture);
      }
    }

    public static string Project_loadingFile {
      get {
        return ResourceManager.GetString("Project_loadingFile", resourceCulture);
      }
    }

    public static string Project_LoadProject_failedToLoadItem {
      get {
        return ResourceManager.GetString("Project_LoadProject_failedToLoadItem", resourceCulture);
      }
    }

    public static string Project_LoadProject_IntializingProjectItems {
      get {
        return ResourceManager.GetString("Project_LoadProject_IntializingProjectItems", resourceCulture);
      }
    }

    public static string Project_msg_CannotSaveReadOnlyProject {
      get {
        return ResourceManager.GetString("Project_msg_CannotSaveReadOnlyProject", resourceCulture);
      }
    }

    public static string Project_msg_FileNameNotSet {
      get {
        return ResourceManager.GetString("Project_msg_FileNameNotSet", resourceCulture);
      }
    }

    public static string Project_Old_pricelists_text {
      get {
        return ResourceManager.GetString("Project_Old_pricelists_text", resourceCulture);
      }
    }

    public static string Project_resultCateogryRemoved {
      get {
        return ResourceManager.GetString("Project_resultCateogryRemoved", resourceCulture);
      }
    }

    public static string Project_unableToOpenProject {
      get {
        return ResourceManager.GetString("Project_unableToOpenProject", resourceCulture);
      }
    }

    public static string Project_UpdatedSettingsNeedsReview {
      get {
        return ResourceManager.GetString("Project_UpdatedSettingsNeedsReview", resourceCulture);
      }
    }

    public static string Project_WarningSettingValidation {
      get {
        return ResourceManager.GetString("Project_WarningSettingValidation", resourceCulture);
      }
    }

    public static string ProjectAreaControl_helpPage {
      get {
        return ResourceManager.GetString("ProjectAreaControl_helpPage", resourceCulture);
      }
    }

    public static string ProjectAreaControl_No_matching_node_caption {
      get {
        return ResourceManager.GetString("ProjectAreaControl_No_matching_node_caption", resourceCulture);
      }
    }

    public static string ProjectAreaControl_No_matching_node_text {
      get {
        return ResourceManager.GetString("ProjectAreaControl_No_matching_node_text", resourceCulture);
      }
    }

    public static string ProjectAreaControl_RemoveForestToolStripText_Plural {
      get {
        return ResourceManager.GetString("ProjectAreaControl_RemoveForestToolStripText_Plural", resourceCulture);
      }
    }

    public static string ProjectAreaControl_RemoveForestToolStripText_Singular {
      get {
        return ResourceManager.GetString("ProjectAreaControl_RemoveForestToolStripText_Singular", resourceCulture);
      }
    }

    public static string ProjectAreaControlArea_projection_cancelled_text {
      get {
        return ResourceManager.GetString("ProjectAreaControlArea_projection_cancelled_text", resourceCulture);
      }
    }

    public static string ProjectAreaControlArea_projection_cancelled_title {
      get {
        return ResourceManager.GetString("ProjectAreaControlArea_projection_cancelled_title", resourceCulture);
      }
    }

    public static string ProjectAreaControlArea_projection_completed_text {
      get {
        return ResourceManager.GetString("ProjectAreaControlArea_projection_completed_text", resourceCulture);
      }
    }

    public static string ProjectAreaControlArea_projection_completed_title {
      get {
        return ResourceManager.GetString("ProjectAreaControlArea_projection_completed_title", resourceCulture);
      }
    }

    public static string ProjectAreaControlArea_projection_error_text {
      get {
        return ResourceManager.GetString("ProjectAreaControlArea_projection_error_text", resourceCulture);
      }
    }

    public static string ProjectAreaControlArea_projection_failed_title {
      get {
        return ResourceManager.GetString("ProjectAreaControlArea_projection_failed_title", resourceCulture);
      }
    }

    public static string ProjectAreaControlArea_projection_no_permission_text {
      get {
        return ResourceManager.GetString("ProjectAreaControlArea_projection_no_permission_text", resourceCulture);
      }
    }

    public static string ProjectChecker_saveChangedProject {
      get {
        return ResourceManager.GetString("ProjectChecker_saveChangedProject", resourceCulture);
      }
    }

    public static string ProjectControl_Invalid_name {
      get {
        return ResourceManager.GetString("ProjectControl_Invalid_name", resourceCulture);
      }
    }

    public static string ProjectControl_Name_already_exists {
      get {
        return ResourceManager.GetString("ProjectControl_Name_already_exists", resourceCulture);
      }
    }

    public static string ProjectImporter_Project_not_found_header {
      get {
        return ResourceManager.GetString("ProjectImporter_Project_not_found_header", resourceCulture);
      }
    }

    public static string ProjectImporter_Project_not_found_text {
      get {
        return ResourceManager.GetString("ProjectImporter_Project_not_found_text", resourceCulture);
      }
    }

    public static string ProjectImporter_WrongApplicationText {
      get {
        return ResourceManager.GetString("ProjectImporter_WrongApplicationText", resourceCulture);
      }
    }

    public static string ProjectImporter_WrongApplicationTitle {
      get {
        return ResourceManager.GetString("ProjectImporter_WrongApplicationTitle", resourceCulture);
      }
    }

    public static string ProjectPricelistsEditorDialog_Add {
      get {
        return ResourceManager.GetString("ProjectPricelistsEditorDialog_Add", resourceCulture);
      }
    }

    public static string ProjectPricelistsEditorDialog_Add_timber_pricelist {
      get {
        return ResourceManager.GetString("ProjectPricelistsEditorDialog_Add_timber_pricelist", resourceCulture);
      }
    }

    public static string ProjectPricelistsEditorDialog_Confirm_remove {
      get {
        return ResourceManager.GetString("ProjectPricelistsEditorDialog_Confirm_remove", resourceCulture);
      }
    }

    public static string ProjectPricelistsEditorDialog_helpPage {
      get {
        return ResourceManager.GetString("ProjectPricelistsEditorDialog_helpPage", resourceCulture);
      }
    }

    public static string ProjectPricelistsEditorDialog_Invalid_Values {
      get {
        return ResourceManager.GetString("ProjectPricelistsEditorDialog_Invalid_Values", resourceCulture);
      }
    }

    public static string ProjectPricelistsEditorDialog_Remove_Pricelist {
      get {
        return ResourceManager.GetString("ProjectPricelistsEditorDialog_Remove_Pricelist", resourceCulture);
      }
    }

    public static string ProjectPricelistsEditorDialog_Remove_timber {
      get {
        return ResourceManager.GetString("ProjectPricelistsEditorDialog_Remove_timber", resourceCulture);
      }
    }

    public static string ProjectService_activatingProject {
      get {
        return ResourceManager.GetString("ProjectService_activatingProject", resourceCulture);
      }
    }

    public static string ProjectService_Failed_to_load_project {
      get {
        return ResourceManager.GetString("ProjectService_Failed_to_load_project", resourceCulture);
      }
    }

    public static string ProjectService_projectOpened {
      get {
        return ResourceManager.GetString("ProjectService_projectOpened", resourceCulture);
      }
    }

    public static System.Drawing.Bitmap Properties {
      get {
        object obj = ResourceManager.GetObject("Properties", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static System.Drawing.Bitmap Properties1 {
      get {
        object obj = ResourceManager.GetObject("Properties1", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static System.Drawing.Bitmap PropertiesHS {
      get {
        object obj = ResourceManager.GetObject("PropertiesHS", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static string PropertyPageName {
      get {
        return ResourceManager.GetString("PropertyPageName", resourceCulture);
      }
    }

    public static string PulpWood {
      get {
        return ResourceManager.GetString("PulpWood", resourceCulture);
      }
    }

    public static string RecalculateCorrectionFactorDialog_Calculation_failed {
      get {
        return ResourceManager.GetString("RecalculateCorrectionFactorDialog_Calculation_failed", resourceCulture);
      }
    }

    public static string RecalculateCorrectionFactorDialog_Calculation_failed_caption {
      get {
        return ResourceManager.GetString("RecalculateCorrectionFactorDialog_Calculation_failed_caption", resourceCulture);
      }
    }

    public static string RecalculateCorrectionFactorDialog_Done {
      get {
        return ResourceManager.GetString("RecalculateCorrectionFactorDialog_Done", resourceCulture);
      }
    }

    public static System.Drawing.Bitmap Redo {
      get {
        object obj = ResourceManager.GetObject("Redo", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static System.Drawing.Bitmap refresh {
      get {
        object obj = ResourceManager.GetObject("refresh", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static System.Drawing.Bitmap refresh1 {
      get {
        object obj = ResourceManager.GetObject("refresh1", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static System.Drawing.Bitmap refresh2 {
      get {
        object obj = ResourceManager.GetObject("refresh2", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }

    public static string RegenerationMethodCode_Extensive {
      get {
        return ResourceManager.GetString("RegenerationMethodCode_Extensive", resourceCulture);
      }
    }

    public static string RegenerationMethodCode_Planting {
      get {
        return ResourceManager.GetString("RegenerationMethodCode_Planting", resourceCulture);
      }
    }

    public static string RegenerationMethodCode_SeedTrees {
      get {
        return ResourceManager.GetString("RegenerationMethodCode_SeedTrees", resourceCulture);
      }
    }

    public static string RegenerationMethodCode_Sowing {
      get {
        return ResourceManager.GetString("RegenerationMethodCode_Sowing", resourceCulture);
      }
    }

    public static string RegenerationSettings_ClearCutName {
      get {
        return ResourceManager.GetString("RegenerationSettings_ClearCutName", resourceCulture);
      }
    }

    public static string RegenerationSettings_Use_control_category {
      get {
        return ResourceManager.GetString("RegenerationSettings_Use_control_category", resourceCulture);
      }
    }

    public static string RegenerationSettingsControl_askIfResetToDefault {
      get {
        return ResourceManager.GetString("RegenerationSettingsControl_askIfResetToDefault", resourceCulture);
      }
    }

    public static string RegenerationSettingsControl_Automatic {
      get {
        return ResourceManager.GetString("RegenerationSettingsControl_Automatic", resourceCulture);
      }
    }

    public static string RegenerationSettingsControl_resetToDefaultCaption {
      get {
        return ResourceManager.GetString("RegenerationSettingsControl_resetToDefaultCaption", resourceCulture);
      }
    }

    public static string RegenerationSettingsControl_siteIndexSpeciesString {
      get {
        return ResourceManager.GetString("RegenerationSettingsControl_siteIndexSpeciesString", resourceCulture);
      }
    }

    public static string RegenerationSettingsDialog_Continue {
      get {
        return ResourceManager.GetString("RegenerationSettingsDialog_Continue", resourceCulture);
      }
    }

    public static string RegenerationSimulatorBase_Plantation_period_invalid {
      get {
        return ResourceManager.GetString("RegenerationSimulatorBase_Plantation_period_invalid", resourceCulture);
      }
    }

    public static string RemoveClimateScenarioDialog_Not_removed_text {
      get {
        return ResourceManager.GetString("RemoveClimateScenarioDialog_Not_removed_text", resourceCulture);
      }
    }

    public static string RemoveClimateScenarioDialog_Not_removed_title {
      get {
        return ResourceManager.GetString("RemoveClimateScenarioDialog_Not_removed_title", resourceCulture);
      }
    }

    public static string RemoveClimateScenarioDialog_Remove_text {
      get {
        return ResourceManager.GetString("RemoveClimateScenarioDialog_Remove_text", resourceCulture);
      }
    }

    public static string RemoveClimateScenarioDialog_Remove_title {
      get {
        return ResourceManager.GetString("RemoveClimateScenarioDialog_Remove_title", resourceCulture);
      }
    }

    public static string RemoveDatabaseDialog_helpPage {
      get {
        return ResourceManager.GetString("RemoveDatabaseDialog_helpPage", resourceCulture);
      }
    }

    public static string RemoveDatabaseDialogConfirmationCaption {
      get {
        return ResourceManager.GetString("RemoveDatabaseDialogConfirmationCaption", resourceCulture);
      }
    }

    public static string RemoveDatabaseDialogErrorInvalidConnection {
      get {
        return ResourceManager.GetString("RemoveDatabaseDialogErrorInvalidConnection", resourceCulture);
      }
    }
  }
}
