namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written in the form the StronglyTypedResourceBuilder generates, for Resources.resx beside it;
    // it holds the members that its callers use.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ajax_loader_trans {
            get {
                object obj = ResourceManager.GetObject("ajax_loader_trans", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load the AMPL executable.
        /// </summary>
        internal static string AmplSettingsControl_failedToLoadAmplExecutable {
            get {
                return ResourceManager.GetString("AmplSettingsControl_failedToLoadAmplExecutable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} does not exist..
        /// </summary>
        internal static string AmplSettingsControl_fileDoesntExist {
            get {
                return ResourceManager.GetString("AmplSettingsControl_fileDoesntExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file is named {0}, expected {1}..
        /// </summary>
        internal static string AmplSettingsControl_unexpectedName {
            get {
                return ResourceManager.GetString("AmplSettingsControl_unexpectedName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected file name.
        /// </summary>
        internal static string AmplSettingsControl_unexpectedNameCaption {
            get {
                return ResourceManager.GetString("AmplSettingsControl_unexpectedNameCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optimization.
        /// </summary>
        internal static string AppSettingsOptimization_GetCategoryName {
            get {
                return ResourceManager.GetString("AppSettingsOptimization_GetCategoryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap collapse {
            get {
                object obj = ResourceManager.GetObject("collapse", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The common border lengths must be calculated first. Calculate them now?.
        /// </summary>
        internal static string CommonBorderLengthParameter_Dialog_Text {
            get {
                return ResourceManager.GetString("CommonBorderLengthParameter_Dialog_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Common border length.
        /// </summary>
        internal static string CommonBorderLengthParameter_Dialog_Title {
            get {
                return ResourceManager.GetString("CommonBorderLengthParameter_Dialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap CopyHS {
            get {
                object obj = ResourceManager.GetObject("CopyHS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap data_view {
            get {
                object obj = ResourceManager.GetObject("data_view", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Definitions.
        /// </summary>
        internal static string DefinitionForm_btnHelpPage {
            get {
                return ResourceManager.GetString("DefinitionForm_btnHelpPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DeleteHS {
            get {
                object obj = ResourceManager.GetObject("DeleteHS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ampl.cgt.
        /// </summary>
        internal static string GoldParserAmplFilename {
            get {
                return ResourceManager.GetString("GoldParserAmplFilename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to zimpl.cgt.
        /// </summary>
        internal static string GoldParserFileName {
            get {
                return ResourceManager.GetString("GoldParserFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The set cannot be deleted because it is used by: .
        /// </summary>
        internal static string Model_Cannot_delete_set {
            get {
                return ResourceManager.GetString("Model_Cannot_delete_set", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot delete set.
        /// </summary>
        internal static string Model_Cannot_delete_set_title {
            get {
                return ResourceManager.GetString("Model_Cannot_delete_set_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The model has changed. Do you want to save it?.
        /// </summary>
        internal static string ModelManager_saveModel {
            get {
                return ResourceManager.GetString("ModelManager_saveModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create new folder.
        /// </summary>
        internal static string ModelManagerControl_addNewFolder_Create_new_folder {
            get {
                return ResourceManager.GetString("ModelManagerControl_addNewFolder_Create_new_folder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter the name of the new folder.
        /// </summary>
        internal static string ModelManagerControl_addNewFolder_Enter_name_of_new_folder {
            get {
                return ResourceManager.GetString("ModelManagerControl_addNewFolder_Enter_name_of_new_folder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New folder.
        /// </summary>
        internal static string ModelManagerControl_addNewFolder_New_folder {
            get {
                return ResourceManager.GetString("ModelManagerControl_addNewFolder_New_folder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  - Copy.
        /// </summary>
        internal static string ModelManagerControl_copySelectedNode_Copy {
            get {
                return ResourceManager.GetString("ModelManagerControl_copySelectedNode_Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  and its content.
        /// </summary>
        internal static string ModelManagerControl_deleteAndContent {
            get {
                return ResourceManager.GetString("ModelManagerControl_deleteAndContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete {0}?.
        /// </summary>
        internal static string ModelManagerControl_deleteInquiry {
            get {
                return ResourceManager.GetString("ModelManagerControl_deleteInquiry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        internal static string ModelManagerControl_deleteSelection_DeleteCaption {
            get {
                return ResourceManager.GetString("ModelManagerControl_deleteSelection_DeleteCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The active model cannot be deleted..
        /// </summary>
        internal static string ModelManagerControl_deleteSelection_warning_deleteactivemodel {
            get {
                return ResourceManager.GetString("ModelManagerControl_deleteSelection_warning_deleteactivemodel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The folder cannot be deleted..
        /// </summary>
        internal static string ModelManagerControl_deleteSelection_warning_deletefolder {
            get {
                return ResourceManager.GetString("ModelManagerControl_deleteSelection_warning_deletefolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A folder with subfolders cannot be deleted..
        /// </summary>
        internal static string ModelManagerControl_deleteSelection_warning_deletesubdirectories {
            get {
                return ResourceManager.GetString("ModelManagerControl_deleteSelection_warning_deletesubdirectories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The folder already exists..
        /// </summary>
        internal static string ModelManagerControl_modelsTreeView_AfterLabelEdit_Directory_already_exists_ {
            get {
                return ResourceManager.GetString("ModelManagerControl_modelsTreeView_AfterLabelEdit_Directory_already_exists_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file already exists..
        /// </summary>
        internal static string ModelManagerControl_modelsTreeView_AfterLabelEdit_File_already_exists_ {
            get {
                return ResourceManager.GetString("ModelManagerControl_modelsTreeView_AfterLabelEdit_File_already_exists_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file already exists..
        /// </summary>
        internal static string ModelManagerControl_modelsTreeView_DragDrop_File_already_exists_ {
            get {
                return ResourceManager.GetString("ModelManagerControl_modelsTreeView_DragDrop_File_already_exists_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The model was created but not saved..
        /// </summary>
        internal static string ModelManagerControl_onCompletedWizard_Model_created_but_not_saved {
            get {
                return ResourceManager.GetString("ModelManagerControl_onCompletedWizard_Model_created_but_not_saved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action not allowed.
        /// </summary>
        internal static string ModelManagerControl_showWarning_Action_not_allowed {
            get {
                return ResourceManager.GetString("ModelManagerControl_showWarning_Action_not_allowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap opt {
            get {
                object obj = ResourceManager.GetObject("opt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid proportion for stand {0}..
        /// </summary>
        internal static string OptimizationImporter_Invalid_proportion {
            get {
                return ResourceManager.GetString("OptimizationImporter_Invalid_proportion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to settings.
        /// </summary>
        internal static string OptimizationSettingsControl_Settings {
            get {
                return ResourceManager.GetString("OptimizationSettingsControl_Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Models.
        /// </summary>
        internal static string PathModels {
            get {
                return ResourceManager.GetString("PathModels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Plan the management of a forest holding with optimization..
        /// </summary>
        internal static string PlanwiseStart_Description {
            get {
                return ResourceManager.GetString("PlanwiseStart_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Optimization planning.
        /// </summary>
        internal static string PlanwiseStart_Name {
            get {
                return ResourceManager.GetString("PlanwiseStart_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap refresh2 {
            get {
                object obj = ResourceManager.GetObject("refresh2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving optimization results....
        /// </summary>
        internal static string SolveModelCommand_solve_Saving_optimization_results {
            get {
                return ResourceManager.GetString("SolveModelCommand_solve_Saving_optimization_results", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The model could not be built..
        /// </summary>
        internal static string SolverManager_msg_CouldNotBuildModel {
            get {
                return ResourceManager.GetString("SolverManager_msg_CouldNotBuildModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The AMPL file could not be created..
        /// </summary>
        internal static string SolverManager_msg_CouldNotCreateAmplFile {
            get {
                return ResourceManager.GetString("SolverManager_msg_CouldNotCreateAmplFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The temporary folder could not be created..
        /// </summary>
        internal static string SolverManager_msg_CouldNotCreateTempFolder {
            get {
                return ResourceManager.GetString("SolverManager_msg_CouldNotCreateTempFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The ZIMPL file could not be created..
        /// </summary>
        internal static string SolverManager_msg_CouldNotCreateZimplFile {
            get {
                return ResourceManager.GetString("SolverManager_msg_CouldNotCreateZimplFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to lp_solve could not be added to the PATH variable: .
        /// </summary>
        internal static string SolverManager_msg_CouldNotRegisterLpSolveToPathVar {
            get {
                return ResourceManager.GetString("SolverManager_msg_CouldNotRegisterLpSolveToPathVar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap TELDEVEX {
            get {
                object obj = ResourceManager.GetObject("TELDEVEX", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap wizard {
            get {
                object obj = ResourceManager.GetObject("wizard", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Broadleaf proportion, minimum (%).
        /// </summary>
        internal static string WizardPageConstraintVariables_initializeInputControls_Broadleaf_proportion_minimum_ {
            get {
                return ResourceManager.GetString("WizardPageConstraintVariables_initializeInputControls_Broadleaf_proportion_minimum_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum increase of standing volume.
        /// </summary>
        internal static string WizardPageConstraintVariables_initializeInputControls_Minimum_increase_of_standing_volume {
            get {
                return ResourceManager.GetString("WizardPageConstraintVariables_initializeInputControls_Minimum_increase_of_standing_volume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Old forest, minimum age (years).
        /// </summary>
        internal static string WizardPageConstraintVariables_initializeInputControls_Old_forest_minimum_age_years_ {
            get {
                return ResourceManager.GetString("WizardPageConstraintVariables_initializeInputControls_Old_forest_minimum_age_years_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Old forest proportion, minimum (%).
        /// </summary>
        internal static string WizardPageConstraintVariables_initializeInputControls_Old_forest_proportion_minimum_ {
            get {
                return ResourceManager.GetString("WizardPageConstraintVariables_initializeInputControls_Old_forest_proportion_minimum_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Proportion of downed deadwood (minimum).
        /// </summary>
        internal static string WizardPageConstraintVariables_initializeInputControls_Proportion_downed_deadwood__minimum__ {
            get {
                return ResourceManager.GetString("WizardPageConstraintVariables_initializeInputControls_Proportion_downed_deadwood__minimum__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Young forest, maximum age (years).
        /// </summary>
        internal static string WizardPageConstraintVariables_initializeInputControls_Young_forest_maximum_age_years_ {
            get {
                return ResourceManager.GetString("WizardPageConstraintVariables_initializeInputControls_Young_forest_maximum_age_years_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Young forest proportion, maximum (%).
        /// </summary>
        internal static string WizardPageConstraintVariables_initializeInputControls_Young_forest_proportion_maximum_ {
            get {
                return ResourceManager.GetString("WizardPageConstraintVariables_initializeInputControls_Young_forest_proportion_maximum_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Constraint variables.
        /// </summary>
        internal static string WizardPageConstraintVariables_Title {
            get {
                return ResourceManager.GetString("WizardPageConstraintVariables_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Decision variable.
        /// </summary>
        internal static string WizardPageDecisionVariable_Title {
            get {
                return ResourceManager.GetString("WizardPageDecisionVariable_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Even flow constraint.
        /// </summary>
        internal static string WizardPageEvenFlowConstraint_Title {
            get {
                return ResourceManager.GetString("WizardPageEvenFlowConstraint_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New optimization model.
        /// </summary>
        internal static string WizardPageIntroPage_Title {
            get {
                return ResourceManager.GetString("WizardPageIntroPage_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Target variable.
        /// </summary>
        internal static string WizardPageTargetVariable_Title {
            get {
                return ResourceManager.GetString("WizardPageTargetVariable_Title", resourceCulture);
            }
        }
    }
}
