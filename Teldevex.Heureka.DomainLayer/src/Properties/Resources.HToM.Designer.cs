namespace Teldevex.Heureka.DomainLayer.Properties {
    public partial class Resources {

        /// <summary>
        ///   Looks up a localized string similar to Raster.
        /// </summary>
        public static string HabitatModelDialog_AddNodesToTree_Raster {
            get {
                return ResourceManager.GetString("HabitatModelDialog_AddNodesToTree_Raster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add templates.
        /// </summary>
        public static string HabitatModelDialog_AddNodesToTree_Template {
            get {
                return ResourceManager.GetString("HabitatModelDialog_AddNodesToTree_Template", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vector.
        /// </summary>
        public static string HabitatModelDialog_AddNodesToTree_Vector {
            get {
                return ResourceManager.GetString("HabitatModelDialog_AddNodesToTree_Vector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete template.
        /// </summary>
        public static string HabitatModelDialog_DeleteHabitatModel_Delete_template {
            get {
                return ResourceManager.GetString("HabitatModelDialog_DeleteHabitatModel_Delete_template", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Habitat Model selected.
        /// </summary>
        public static string HabitatModelDialog_DeleteHabitatModel_No_Habitat_Model_selected {
            get {
                return ResourceManager.GetString("HabitatModelDialog_DeleteHabitatModel_No_Habitat_Model_selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected Habitat Model(s) will be permanently deleted..
        /// </summary>
        public static string HabitatModelDialog_DeleteHabitatModel_Selected_Habitat_Models_will_be_permanently_deleted {
            get {
                return ResourceManager.GetString("HabitatModelDialog_DeleteHabitatModel_Selected_Habitat_Models_will_be_permanently_" +
                        "deleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose one Habitat Model for edit data.
        /// </summary>
        public static string HabitatModelDialog_EditHabitatModel_Choose_one_Habitat_Model {
            get {
                return ResourceManager.GetString("HabitatModelDialog_EditHabitatModel_Choose_one_Habitat_Model", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move slider left to prioritise higher processing speed, move to the right to prioritise higher accuracy.
        /// </summary>
        public static string HabitatModelDialog_HabitatModelDialog_Speed_over_accuracy {
            get {
                return ResourceManager.GetString("HabitatModelDialog_HabitatModelDialog_Speed_over_accuracy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected Habitat Model(s) will be permanently deleted.
        ///
        ///Continue?.
        /// </summary>
        public static string HabitatModelDialog_Selected_Habitat_Models_will_be_permanently_deleted {
            get {
                return ResourceManager.GetString("HabitatModelDialog_Selected_Habitat_Models_will_be_permanently_deleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Habitat Model.
        /// </summary>
        public static string HabitatModelDialog_toolStripMenuItemDelete_Click_Delete_Habitat_Model {
            get {
                return ResourceManager.GetString("HabitatModelDialog_toolStripMenuItemDelete_Click_Delete_Habitat_Model", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Root folder may not be removed.
        /// </summary>
        public static string HabitatModelDialog_toolStripMenuItemDelete_Click_Root_folder_may_not_be_removed_ {
            get {
                return ResourceManager.GetString("HabitatModelDialog_toolStripMenuItemDelete_Click_Root_folder_may_not_be_removed_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected Habitat Model will be deleted. Continue?.
        /// </summary>
        public static string HabitatModelDialog_toolStripMenuItemDelete_Click_Selected_Habitat_Model_will_be_deleted__Continue_ {
            get {
                return ResourceManager.GetString("HabitatModelDialog_toolStripMenuItemDelete_Click_Selected_Habitat_Model_will_be_del" +
                        "eted__Continue_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One or more Habital Models exists. Overwrite?.
        /// </summary>
        public static string HabitatModelManager_overwriteDelegate_One_or_more_Habital_Models_exists_ {
            get {
                return ResourceManager.GetString("HabitatModelManager_overwriteDelegate_One_or_more_Habital_Models_exists_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One or more templates with the same name already exists. Overwrite?.
        /// </summary>
        public static string HabitatModelManager_overwriteDelegate_One_or_more_templates_already_exists_ {
            get {
                return ResourceManager.GetString("HabitatModelManager_overwriteDelegate_One_or_more_templates_already_exists_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite Habital Models.
        /// </summary>
        public static string HabitatModelManager_overwriteDelegate_Overwrite_Habital_Models_ {
            get {
                return ResourceManager.GetString("HabitatModelManager_overwriteDelegate_Overwrite_Habital_Models_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite templates.
        /// </summary>
        public static string HabitatModelManager_overwriteDelegate_Overwrite_templates {
            get {
                return ResourceManager.GetString("HabitatModelManager_overwriteDelegate_Overwrite_templates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Raster.
        /// </summary>
        public static string HabitatModelType_Raster {
            get {
                return ResourceManager.GetString("HabitatModelType_Raster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Template.
        /// </summary>
        public static string HabitatModelType_Template {
            get {
                return ResourceManager.GetString("HabitatModelType_Template", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undefined.
        /// </summary>
        public static string HabitatModelType_Undefined {
            get {
                return ResourceManager.GetString("HabitatModelType_Undefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vector.
        /// </summary>
        public static string HabitatModelType_Vector {
            get {
                return ResourceManager.GetString("HabitatModelType_Vector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap help {
            get {
                object obj = ResourceManager.GetObject("help", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap heureka {
            get {
                object obj = ResourceManager.GetObject("heureka", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap heureka_logo_small {
            get {
                object obj = ResourceManager.GetObject("heureka_logo_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap heureka_small {
            get {
                object obj = ResourceManager.GetObject("heureka_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dominant species.
        /// </summary>
        public static string HeurekaCleaningConfigurationSpecies_DominantSpecies {
            get {
                return ResourceManager.GetString("HeurekaCleaningConfigurationSpecies_DominantSpecies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Regeneration species.
        /// </summary>
        public static string HeurekaCleaningConfigurationSpecies_RegenerationSpecies {
            get {
                return ResourceManager.GetString("HeurekaCleaningConfigurationSpecies_RegenerationSpecies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Site index species.
        /// </summary>
        public static string HeurekaCleaningConfigurationSpecies_SiteIndexSpecies {
            get {
                return ResourceManager.GetString("HeurekaCleaningConfigurationSpecies_SiteIndexSpecies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string HeurekaForumUrl {
            get {
                return ResourceManager.GetString("HeurekaForumUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string HeurekaHelpDocMainPage {
            get {
                return ResourceManager.GetString("HeurekaHelpDocMainPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Background Transparency.
        /// </summary>
        public static string HeurekaMap_Background_Transparency {
            get {
                return ResourceManager.GetString("HeurekaMap_Background_Transparency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Foreground Transparency.
        /// </summary>
        public static string HeurekaMap_Foreground_Transparency {
            get {
                return ResourceManager.GetString("HeurekaMap_Foreground_Transparency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transparency.
        /// </summary>
        public static string HeurekaMap_transparencyLabel {
            get {
                return ResourceManager.GetString("HeurekaMap_transparencyLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string HeurekaShaRssFeed {
            get {
                return ResourceManager.GetString("HeurekaShaRssFeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thinning settings.
        /// </summary>
        public static string HeurekaThinningConfigurationTabControl_ThinningSettings {
            get {
                return ResourceManager.GetString("HeurekaThinningConfigurationTabControl_ThinningSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string HeurekaUpdateNewsFeed {
            get {
                return ResourceManager.GetString("HeurekaUpdateNewsFeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string HeurekaWiki {
            get {
                return ResourceManager.GetString("HeurekaWiki", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string HeurekaWikiMainPage {
            get {
                return ResourceManager.GetString("HeurekaWikiMainPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to High stump priority.
        /// </summary>
        public static string HighStumpRetentionPriorityEditor_High_Stump_Priority {
            get {
                return ResourceManager.GetString("HighStumpRetentionPriorityEditor_High_Stump_Priority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap hotmail_icon {
            get {
                object obj = ResourceManager.GetObject("hotmail_icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import cancelled.
        /// </summary>
        public static string Import_cancelled {
            get {
                return ResourceManager.GetString("Import_cancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string ImportGisMapDialog_helpPageBackgroundImage {
            get {
                return ResourceManager.GetString("ImportGisMapDialog_helpPageBackgroundImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import optimization for simulation.
        /// </summary>
        public static string ImportOptimizationResultDialog_Import_optimization_for_simulation {
            get {
                return ResourceManager.GetString("ImportOptimizationResultDialog_Import_optimization_for_simulation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap index_add {
            get {
                object obj = ResourceManager.GetObject("index_add", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap index_delete {
            get {
                object obj = ResourceManager.GetObject("index_delete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap index_edit {
            get {
                object obj = ResourceManager.GetObject("index_edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap info1 {
            get {
                object obj = ResourceManager.GetObject("info1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All domains.
        /// </summary>
        public static string InitialStateContainerControl_AllDomains {
            get {
                return ResourceManager.GetString("InitialStateContainerControl_AllDomains", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The initial state is calculated from current forest data. Do you want to calculate initial state now and save it in the database? If you only press &quot;No&quot; the initial state will be calculated anyway when you start a simulation. Heureka will thereby be easier to use because in some situations, e.g. if you open a project in SweNSE, you must choose if the initial state should be calculated again or loaded from database. If the initial state is saved in the project database the model will directly use it..
        /// </summary>
        public static string InitialStateContainerControl_askIfCalculateInitStateNow {
            get {
                return ResourceManager.GetString("InitialStateContainerControl_askIfCalculateInitStateNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string InitialStateContainerControl_helpPage {
            get {
                return ResourceManager.GetString("InitialStateContainerControl_helpPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The initial state will be calculated again when simulation is start because the forest data has been changed..
        /// </summary>
        public static string InitialStateContainerControl_initStateWillBeCalculated {
            get {
                return ResourceManager.GetString("InitialStateContainerControl_initStateWillBeCalculated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to and.
        /// </summary>
        public static string InteractiveAreaProjector_and {
            get {
                return ResourceManager.GetString("InteractiveAreaProjector_and", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to area.
        /// </summary>
        public static string InteractiveAreaProjector_area {
            get {
                return ResourceManager.GetString("InteractiveAreaProjector_area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Area projection completed.
        /// </summary>
        public static string InteractiveAreaProjector_Area_Projection_Complete {
            get {
                return ResourceManager.GetString("InteractiveAreaProjector_Area_Projection_Complete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Area projection failed.
        ///
        ///The reason might be that the shapefile cannot be saved because it is opened in another program..
        /// </summary>
        public static string InteractiveAreaProjector_Area_Projection_Failed {
            get {
                return ResourceManager.GetString("InteractiveAreaProjector_Area_Projection_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove original.
        /// </summary>
        public static string InteractiveAreaProjector_Remove_Title {
            get {
                return ResourceManager.GetString("InteractiveAreaProjector_Remove_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stand register.
        /// </summary>
        public static string InteractiveAreaProjector_stand_register {
            get {
                return ResourceManager.GetString("InteractiveAreaProjector_stand_register", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The area was created successfully.
        ///
        ///Remove the original area from the map?.
        /// </summary>
        public static string InteractiveAreaProjector_The_area_was_created_successfully {
            get {
                return ResourceManager.GetString("InteractiveAreaProjector_The_area_was_created_successfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Would you like to remove the original area?.
        /// </summary>
        public static string InteractiveAreaProjector_Would_you_like_to_remove_the_original {
            get {
                return ResourceManager.GetString("InteractiveAreaProjector_Would_you_like_to_remove_the_original", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string KnownIssuesFeed {
            get {
                return ResourceManager.GetString("KnownIssuesFeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Land use.
        /// </summary>
        public static string LandUseClass_Name {
            get {
                return ResourceManager.GetString("LandUseClass_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cropland.
        /// </summary>
        public static string LandUseCode_Cropland {
            get {
                return ResourceManager.GetString("LandUseCode_Cropland", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forest land (Temporarily non-productive).
        /// </summary>
        public static string LandUseCode_ForestNonProductive {
            get {
                return ResourceManager.GetString("LandUseCode_ForestNonProductive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forest land (Productive).
        /// </summary>
        public static string LandUseCode_ForestProductive {
            get {
                return ResourceManager.GetString("LandUseCode_ForestProductive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grassland.
        /// </summary>
        public static string LandUseCode_Grassland {
            get {
                return ResourceManager.GetString("LandUseCode_Grassland", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No information.
        /// </summary>
        public static string LandUseCode_NotReported {
            get {
                return ResourceManager.GetString("LandUseCode_NotReported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other land.
        /// </summary>
        public static string LandUseCode_OtherLand {
            get {
                return ResourceManager.GetString("LandUseCode_OtherLand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settlements.
        /// </summary>
        public static string LandUseCode_Settlements {
            get {
                return ResourceManager.GetString("LandUseCode_Settlements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wetlands.
        /// </summary>
        public static string LandUseCode_Wetlands {
            get {
                return ResourceManager.GetString("LandUseCode_Wetlands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid default years.
        /// </summary>
        public static string LandUseConfigurationDialog_Invalid_default_years {
            get {
                return ResourceManager.GetString("LandUseConfigurationDialog_Invalid_default_years", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overlapping transition.
        /// </summary>
        public static string LandUseConfigurationDialog_Overlapping_transition {
            get {
                return ResourceManager.GetString("LandUseConfigurationDialog_Overlapping_transition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Land overs on forestry,.
        /// </summary>
        public static string LandUseForestand_E1 {
            get {
                return ResourceManager.GetString("LandUseForestand_E1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forest land that is longer than two years forest land,.
        /// </summary>
        public static string LandUseForestand_E2_0 {
            get {
                return ResourceManager.GetString("LandUseForestand_E2_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forest land that has remained forest land for more than twenty years,.
        /// </summary>
        public static string LandUseForestand_E2_1 {
            get {
                return ResourceManager.GetString("LandUseForestand_E2_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forest land that has remained forest land for less than twenty years,.
        /// </summary>
        public static string LandUseForestand_E2_2 {
            get {
                return ResourceManager.GetString("LandUseForestand_E2_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forest land that has been converted to forest land (i.e. only in year 1),.
        /// </summary>
        public static string LandUseForestand_E2_3 {
            get {
                return ResourceManager.GetString("LandUseForestand_E2_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forest land that has been converted to forest land year 2 and later,.
        /// </summary>
        public static string LandUseForestand_E2_4 {
            get {
                return ResourceManager.GetString("LandUseForestand_E2_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1. Land that has been converted to infrastructure,.
        /// </summary>
        public static string LandUseForestand_E3_0 {
            get {
                return ResourceManager.GetString("LandUseForestand_E3_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forest land that has been converted to forest land (draining environments),.
        /// </summary>
        public static string LandUseForestand_E3_1 {
            get {
                return ResourceManager.GetString("LandUseForestand_E3_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forestland that has been converted to forest land,.
        /// </summary>
        public static string LandUseForestand_E3_2 {
            get {
                return ResourceManager.GetString("LandUseForestand_E3_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Land continuously used as settlement and other land.
        ///.
        /// </summary>
        public static string LandUseForestand_E4_0 {
            get {
                return ResourceManager.GetString("LandUseForestand_E4_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Land that has been converted from settlement to other land,.
        /// </summary>
        public static string LandUseForestand_E4_1 {
            get {
                return ResourceManager.GetString("LandUseForestand_E4_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Land that has been converted from other land to settlement.
        ///.
        /// </summary>
        public static string LandUseForestand_E4_2 {
            get {
                return ResourceManager.GetString("LandUseForestand_E4_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other land and settlements.
        ///.
        /// </summary>
        public static string LandUseForestand_E5_0 {
            get {
                return ResourceManager.GetString("LandUseForestand_E5_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Land that is continuously other land.
        ///.
        /// </summary>
        public static string LandUseForestand_E5_1 {
            get {
                return ResourceManager.GetString("LandUseForestand_E5_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Land that has been converted from other land to flowering land (draining environments).
        ///.
        /// </summary>
        public static string LandUseForestand_E5_2 {
            get {
                return ResourceManager.GetString("LandUseForestand_E5_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Land that has been converted from flowland to other land.
        ///.
        /// </summary>
        public static string LandUseForestand_E5_3 {
            get {
                return ResourceManager.GetString("LandUseForestand_E5_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Land that has been converted from other land to settlement.
        ///.
        /// </summary>
        public static string LandUseForestand_E5_4 {
            get {
                return ResourceManager.GetString("LandUseForestand_E5_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (Default).
        /// </summary>
        public static string LandUseTransitionControl__Default {
            get {
                return ResourceManager.GetString("LandUseTransitionControl__Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Area must be greater than 0.
        /// </summary>
        public static string LandUseTransitionControl_Area_greater_than_0 {
            get {
                return ResourceManager.GetString("LandUseTransitionControl_Area_greater_than_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid area, only number values are allowed!.
        /// </summary>
        public static string LandUseTransitionControl_Invalid_area {
            get {
                return ResourceManager.GetString("LandUseTransitionControl_Invalid_area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid from, only number values are allowed!.
        /// </summary>
        public static string LandUseTransitionControl_Invalid_from {
            get {
                return ResourceManager.GetString("LandUseTransitionControl_Invalid_from", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid percentage, only number values are allowed!.
        /// </summary>
        public static string LandUseTransitionControl_Invalid_percentage {
            get {
                return ResourceManager.GetString("LandUseTransitionControl_Invalid_percentage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid to only number values are allowed!.
        /// </summary>
        public static string LandUseTransitionControl_Invalid_to {
            get {
                return ResourceManager.GetString("LandUseTransitionControl_Invalid_to", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid years, only number values are allowed!.
        /// </summary>
        public static string LandUseTransitionControl_Invalid_years {
            get {
                return ResourceManager.GetString("LandUseTransitionControl_Invalid_years", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Min period must be greater than 0.
        /// </summary>
        public static string LandUseTransitionControl_Min_period_greater {
            get {
                return ResourceManager.GetString("LandUseTransitionControl_Min_period_greater", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose another value.
        /// </summary>
        public static string LandUseTransitionControl_Same_value {
            get {
                return ResourceManager.GetString("LandUseTransitionControl_Same_value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Years must be greater than 0.
        /// </summary>
        public static string LandUseTransitionControl_Years_greater_than_0 {
            get {
                return ResourceManager.GetString("LandUseTransitionControl_Years_greater_than_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last edited:.
        /// </summary>
        public static string LastEdited {
            get {
                return ResourceManager.GetString("LastEdited", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Longer periods.
        /// </summary>
        public static string LateralWaterMovementType_LongerPeriods {
            get {
                return ResourceManager.GetString("LateralWaterMovementType_LongerPeriods", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rarely.
        /// </summary>
        public static string LateralWaterMovementType_Rarely {
            get {
                return ResourceManager.GetString("LateralWaterMovementType_Rarely", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shorter periods.
        /// </summary>
        public static string LateralWaterMovementType_ShorterPeriods {
            get {
                return ResourceManager.GetString("LateralWaterMovementType_ShorterPeriods", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add length class.
        /// </summary>
        public static string LengthClassesEditorDialog_Add_Length_class {
            get {
                return ResourceManager.GetString("LengthClassesEditorDialog_Add_Length_class", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input length class value.
        /// </summary>
        public static string LengthClassesEditorDialog_Input_Length_class_value {
            get {
                return ResourceManager.GetString("LengthClassesEditorDialog_Input_Length_class_value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length class.
        /// </summary>
        public static string LengthClassesEditorDialog_Length_class {
            get {
                return ResourceManager.GetString("LengthClassesEditorDialog_Length_class", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add diameter class.
        /// </summary>
        public static string LengthCorrectionListControl_Add_Diameter_class {
            get {
                return ResourceManager.GetString("LengthCorrectionListControl_Add_Diameter_class", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete quality.
        /// </summary>
        public static string LengthCorrectionListControl_Delete_caption {
            get {
                return ResourceManager.GetString("LengthCorrectionListControl_Delete_caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The quality assortment uses all the location&apos;s quantity class, be sure to remove the targeted quantity classes to correctly commit it..
        /// </summary>
        public static string LengthCorrectionListControl_Delete_message {
            get {
                return ResourceManager.GetString("LengthCorrectionListControl_Delete_message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Diameter class.
        /// </summary>
        public static string LengthCorrectionListControl_Diameter_class {
            get {
                return ResourceManager.GetString("LengthCorrectionListControl_Diameter_class", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input diameter class value.
        /// </summary>
        public static string LengthCorrectionListControl_Input_Diameter_class_value {
            get {
                return ResourceManager.GetString("LengthCorrectionListControl_Input_Diameter_class_value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quality.
        /// </summary>
        public static string LengthCorrectionListControl_Quality {
            get {
                return ResourceManager.GetString("LengthCorrectionListControl_Quality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap List_BulletsHS {
            get {
                object obj = ResourceManager.GetObject("List_BulletsHS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap List_Numbered {
            get {
                object obj = ResourceManager.GetObject("List_Numbered", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap loader {
            get {
                object obj = ResourceManager.GetObject("loader", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap loader_white {
            get {
                object obj = ResourceManager.GetObject("loader_white", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Follow the expert system to copy parts from templates to a new simulation..
        /// </summary>
        public static string LoadFromTemplateStart_Description {
            get {
                return ResourceManager.GetString("LoadFromTemplateStart_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expert Defined Simulation.
        /// </summary>
        public static string LoadFromTemplateStart_Name {
            get {
                return ResourceManager.GetString("LoadFromTemplateStart_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log cull.
        /// </summary>
        public static string LogCull {
            get {
                return ResourceManager.GetString("LogCull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log file.
        /// </summary>
        public static string LogFileSettings_CategoryName {
            get {
                return ResourceManager.GetString("LogFileSettings_CategoryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Butt log.
        /// </summary>
        public static string LogParts_Butt {
            get {
                return ResourceManager.GetString("LogParts_Butt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Middle log.
        /// </summary>
        public static string LogParts_Middle {
            get {
                return ResourceManager.GetString("LogParts_Middle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top log.
        /// </summary>
        public static string LogParts_Top {
            get {
                return ResourceManager.GetString("LogParts_Top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project files.
        /// </summary>
        public static string MailWizard_Project_files {
            get {
                return ResourceManager.GetString("MailWizard_Project_files", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mail sent.
        /// </summary>
        public static string MailWizard_Send_completed {
            get {
                return ResourceManager.GetString("MailWizard_Send_completed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending of mail failed..
        /// </summary>
        public static string MailWizard_Send_failed {
            get {
                return ResourceManager.GetString("MailWizard_Send_failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending email ....
        /// </summary>
        public static string MailWizard_Sending {
            get {
                return ResourceManager.GetString("MailWizard_Sending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login to:.
        /// </summary>
        public static string MailWizard_wizardControl1_Login_to {
            get {
                return ResourceManager.GetString("MailWizard_wizardControl1_Login_to", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Advanced View.
        /// </summary>
        public static string MainFormBase_Enable_Advanced_View {
            get {
                return ResourceManager.GetString("MainFormBase_Enable_Advanced_View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Simple View.
        /// </summary>
        public static string MainFormBase_Enable_Simple_View {
            get {
                return ResourceManager.GetString("MainFormBase_Enable_Simple_View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import succeeded.
        /// </summary>
        public static string MainFormBase_Import_succeeded_caption {
            get {
                return ResourceManager.GetString("MainFormBase_Import_succeeded_caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import succeeded, but one or more of the imported simulation results are too large to be visualised in Heureka. These simulation results will be ignored.
        ///
        ///Would you like to see the log file containing the ignored simulation results?.
        /// </summary>
        public static string MainFormBase_Import_succeeded_text {
            get {
                return ResourceManager.GetString("MainFormBase_Import_succeeded_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Large result database.
        /// </summary>
        public static string MainFormBase_Large_result_database_caption {
            get {
                return ResourceManager.GetString("MainFormBase_Large_result_database_caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving of simulation results failed probably due to a large result database. The project database size is now &apos;{0}&apos; GB.
        ///
        ///Projects with databases that are too large will suffer from reduced performance when loading and when calculating initial state. Please read Heureka help System Requirements for more details.
        ///
        ///Do you want Heureka to store simulation results in a new database while retaining simulation data in the current database? If you select ’Yes’, the results will be stored in a new database, and the original database be moved to a backup file..
        /// </summary>
        public static string MainFormBase_Large_result_database_text {
            get {
                return ResourceManager.GetString("MainFormBase_Large_result_database_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred while saving this file.
        ///
        ///Close other Heureka sessions and try again.
        ///
        ///If the situation persists please Restart your computer..
        /// </summary>
        public static string MainFormBase_saveZipError_text {
            get {
                return ResourceManager.GetString("MainFormBase_saveZipError_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove configuration.
        /// </summary>
        public static string ManageCategoryConfigsDialog_Remove_Text {
            get {
                return ResourceManager.GetString("ManageCategoryConfigsDialog_Remove_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm.
        /// </summary>
        public static string ManageCategoryConfigsDialog_Remove_Title {
            get {
                return ResourceManager.GetString("ManageCategoryConfigsDialog_Remove_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to rename the configuration ‘{0}’ to ‘{1}’?.
        /// </summary>
        public static string ManageCategoryConfigsDialog_Rename_Text {
            get {
                return ResourceManager.GetString("ManageCategoryConfigsDialog_Rename_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm.
        /// </summary>
        public static string ManageCategoryConfigsDialog_Rename_Title {
            get {
                return ResourceManager.GetString("ManageCategoryConfigsDialog_Rename_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Treatment.
        /// </summary>
        public static string ManagementClass_Name {
            get {
                return ResourceManager.GetString("ManagementClass_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fit map to window.
        /// </summary>
        public static string MapAppearanceToolStrip_FitMapToWindow {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_FitMapToWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide labels.
        /// </summary>
        public static string MapAppearanceToolStrip_hideLabels {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_hideLabels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opacity.
        /// </summary>
        public static string MapAppearanceToolStrip_Opacity {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_Opacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pan map.
        /// </summary>
        public static string MapAppearanceToolStrip_PanMap {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_PanMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save map as image.
        /// </summary>
        public static string MapAppearanceToolStrip_SaveAsImage {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_SaveAsImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search treatmentunit.
        /// </summary>
        public static string MapAppearanceToolStrip_SearchTreatmentunit {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_SearchTreatmentunit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select area.
        /// </summary>
        public static string MapAppearanceToolStrip_SelectArea {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_SelectArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select treatment units in map.
        /// </summary>
        public static string MapAppearanceToolStrip_SelectTreatmentUnitsInMap {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_SelectTreatmentUnitsInMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show labels.
        /// </summary>
        public static string MapAppearanceToolStrip_showLabels {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_showLabels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transparency.
        /// </summary>
        public static string MapAppearanceToolStrip_Transparency {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_Transparency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View map properties window.
        /// </summary>
        public static string MapAppearanceToolStrip_ViewMapPropertiesWindow {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_ViewMapPropertiesWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View treatment unit information window.
        /// </summary>
        public static string MapAppearanceToolStrip_ViewTreatmentUnitInformationWindow {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_ViewTreatmentUnitInformationWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom in.
        /// </summary>
        public static string MapAppearanceToolStrip_ZoomIn {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_ZoomIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom out.
        /// </summary>
        public static string MapAppearanceToolStrip_ZoomOut {
            get {
                return ResourceManager.GetString("MapAppearanceToolStrip_ZoomOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Map and treatment units.
        /// </summary>
        public static string MapAppSettings_CategoryName {
            get {
                return ResourceManager.GetString("MapAppSettings_CategoryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save screenshot.
        /// </summary>
        public static string MapComponent_SaveMapImageToFile_Save_screenshot {
            get {
                return ResourceManager.GetString("MapComponent_SaveMapImageToFile_Save_screenshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result.
        /// </summary>
        public static string MapContentsToolStrip_InitializeComponent_Result_ {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_InitializeComponent_Result_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh results.
        /// </summary>
        public static string MapContentsToolStrip_RefreshResults {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_RefreshResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Results type.
        /// </summary>
        public static string MapContentsToolStrip_Result_types {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_Result_types", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Result number.
        /// </summary>
        public static string MapContentsToolStrip_ResultNumber {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_ResultNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select period.
        /// </summary>
        public static string MapContentsToolStrip_SelectPeriod {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_SelectPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select resultrow to view in map.
        /// </summary>
        public static string MapContentsToolStrip_SelectResultrowToViewInMap {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_SelectResultrowToViewInMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select type of simulation.
        /// </summary>
        public static string MapContentsToolStrip_SelectTypeOfSimulation {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_SelectTypeOfSimulation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View first period in map.
        /// </summary>
        public static string MapContentsToolStrip_ViewFirstPeriodInMap {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_ViewFirstPeriodInMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View last period.
        /// </summary>
        public static string MapContentsToolStrip_ViewLastPeriod {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_ViewLastPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View next period.
        /// </summary>
        public static string MapContentsToolStrip_ViewNextPeriod {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_ViewNextPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View next result row in map.
        /// </summary>
        public static string MapContentsToolStrip_ViewNextResultRowInMap {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_ViewNextResultRowInMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View previous period.
        /// </summary>
        public static string MapContentsToolStrip_ViewPreviousPeriod {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_ViewPreviousPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View previous result row in map.
        /// </summary>
        public static string MapContentsToolStrip_ViewPreviousResultRowInMap {
            get {
                return ResourceManager.GetString("MapContentsToolStrip_ViewPreviousResultRowInMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add layer.
        /// </summary>
        public static string MapControl_Add_Layer {
            get {
                return ResourceManager.GetString("MapControl_Add_Layer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Map properties.
        /// </summary>
        public static string MapControlBase_createControls_Map_Properties {
            get {
                return ResourceManager.GetString("MapControlBase_createControls_Map_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Treatment unit properties.
        /// </summary>
        public static string MapControlBase_createControls_Treatment_Unit_Properties {
            get {
                return ResourceManager.GetString("MapControlBase_createControls_Treatment_Unit_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string MapControlBase_helpPage {
            get {
                return ResourceManager.GetString("MapControlBase_helpPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Layers and tools.
        /// </summary>
        public static string MapControlBase_LayersAndTools {
            get {
                return ResourceManager.GetString("MapControlBase_LayersAndTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No simulation chosen, select a simulation before showing the map.
        /// </summary>
        public static string MapControlBase_NoSimulationChosenException {
            get {
                return ResourceManager.GetString("MapControlBase_NoSimulationChosenException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Variables.
        /// </summary>
        public static string MapControlBase_TabPageHeurekaVariables {
            get {
                return ResourceManager.GetString("MapControlBase_TabPageHeurekaVariables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Legend.
        /// </summary>
        public static string MapControlBase_TabPageLegend {
            get {
                return ResourceManager.GetString("MapControlBase_TabPageLegend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tools.
        /// </summary>
        public static string MapControlBase_TabPageTools {
            get {
                return ResourceManager.GetString("MapControlBase_TabPageTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The map is empty. Maybe the map property &apos;{0}&apos; is missing..
        /// </summary>
        public static string MapPropertyControl_Domain_Error_Text {
            get {
                return ResourceManager.GetString("MapPropertyControl_Domain_Error_Text", resourceCulture);
            }
        }
    }
}
