using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Teldevex.Heureka.BaseLayer
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resource1
	{
		private static System.Resources.ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal Resource1()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new System.Resources.ResourceManager("Teldevex.Heureka.BaseLayer.Resource1", typeof(Resource1).Assembly);
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static string AboutCommand_BuildDateLabel => ResourceManager.GetString("AboutCommand_BuildDateLabel", resourceCulture);

		internal static string AboutCommand_IntallDataLabel => ResourceManager.GetString("AboutCommand_IntallDataLabel", resourceCulture);

		internal static string ApplicationUpdateHandler_Downloading_file => ResourceManager.GetString("ApplicationUpdateHandler_Downloading_file", resourceCulture);

		internal static string AppSettingsVisual_Category_Plotting => ResourceManager.GetString("AppSettingsVisual_Category_Plotting", resourceCulture);

		internal static string AppSettingsVisual_Category_Visualization3D => ResourceManager.GetString("AppSettingsVisual_Category_Visualization3D", resourceCulture);

		internal static string AppSettingsVisual_GroundColor => ResourceManager.GetString("AppSettingsVisual_GroundColor", resourceCulture);

		internal static string AppSettingsVisual_LoadTexturesOnStartup => ResourceManager.GetString("AppSettingsVisual_LoadTexturesOnStartup", resourceCulture);

		internal static string AppSettingsVisual_MaxAreaPlotted => ResourceManager.GetString("AppSettingsVisual_MaxAreaPlotted", resourceCulture);

		internal static string AppSettingsVisual_MaxStemsPlotted => ResourceManager.GetString("AppSettingsVisual_MaxStemsPlotted", resourceCulture);

		internal static Bitmap ClearAll => (Bitmap)ResourceManager.GetObject("ClearAll", resourceCulture);

		internal static string CommonProjectItemSerializer_checkNameClashAndPromptOverwrite_Saved_as => ResourceManager.GetString("CommonProjectItemSerializer_checkNameClashAndPromptOverwrite_Saved_as", resourceCulture);

		internal static string CommonProjectItemSerializer_checkNameClashAndPromptOverwrite_Saved_as_caption => ResourceManager.GetString("CommonProjectItemSerializer_checkNameClashAndPromptOverwrite_Saved_as_caption", resourceCulture);

		internal static string CommonProjectItemSerializer_overwrite_caption => ResourceManager.GetString("CommonProjectItemSerializer_overwrite_caption", resourceCulture);

		internal static string CommonProjectItemSerializer_overwrite_text => ResourceManager.GetString("CommonProjectItemSerializer_overwrite_text", resourceCulture);

		internal static string ControlTableNestedPropertyText_Click_to_Edit => ResourceManager.GetString("ControlTableNestedPropertyText_Click_to_Edit", resourceCulture);

		internal static Bitmap Copy => (Bitmap)ResourceManager.GetObject("Copy", resourceCulture);

		internal static string CreateForestDatabaseControl_msgCouldNotCreateDb_UnknownError => ResourceManager.GetString("CreateForestDatabaseControl_msgCouldNotCreateDb_UnknownError", resourceCulture);

		internal static string CreateForestDatabaseControl_msgDbCreated => ResourceManager.GetString("CreateForestDatabaseControl_msgDbCreated", resourceCulture);

		internal static string CreateForestDatabaseControl_msgOperationAbortedByUser => ResourceManager.GetString("CreateForestDatabaseControl_msgOperationAbortedByUser", resourceCulture);

		internal static string DatabaseCreator_msg_createDbFailed => ResourceManager.GetString("DatabaseCreator_msg_createDbFailed", resourceCulture);

		internal static string DatabaseCreator_msg_creatingDb => ResourceManager.GetString("DatabaseCreator_msg_creatingDb", resourceCulture);

		internal static string DatabaseCreator_msg_creatingDbStructure => ResourceManager.GetString("DatabaseCreator_msg_creatingDbStructure", resourceCulture);

		internal static string DatabaseCreator_msg_dbAlreadyExists => ResourceManager.GetString("DatabaseCreator_msg_dbAlreadyExists", resourceCulture);

		internal static string DatabaseCreator_msg_dbCreateSuccess => ResourceManager.GetString("DatabaseCreator_msg_dbCreateSuccess", resourceCulture);

		internal static string DatabaseCreator_msg_dbFailedRemovingPartiallyCreated => ResourceManager.GetString("DatabaseCreator_msg_dbFailedRemovingPartiallyCreated", resourceCulture);

		internal static string DatabaseCreator_msg_errorWhileRemoving => ResourceManager.GetString("DatabaseCreator_msg_errorWhileRemoving", resourceCulture);

		internal static string DatabaseCreator_msg_insertingData => ResourceManager.GetString("DatabaseCreator_msg_insertingData", resourceCulture);

		internal static string DatabaseCreator_msg_pleaseRemoveManually => ResourceManager.GetString("DatabaseCreator_msg_pleaseRemoveManually", resourceCulture);

		internal static string DatabaseRemover_PromptRemove_Caption => ResourceManager.GetString("DatabaseRemover_PromptRemove_Caption", resourceCulture);

		internal static string DatabaseRemover_PromptRemove_Text => ResourceManager.GetString("DatabaseRemover_PromptRemove_Text", resourceCulture);

		internal static string DbConfigurationPanel_Database => ResourceManager.GetString("DbConfigurationPanel_Database", resourceCulture);

		internal static string DBConfigurationPanel_DataBaseNameMissingError => ResourceManager.GetString("DBConfigurationPanel_DataBaseNameMissingError", resourceCulture);

		internal static string DBConfigurationPanel_DataBaseNameOverflowError => ResourceManager.GetString("DBConfigurationPanel_DataBaseNameOverflowError", resourceCulture);

		internal static string DbConfigurationPanel_DatabaseNotFoundMessage => ResourceManager.GetString("DbConfigurationPanel_DatabaseNotFoundMessage", resourceCulture);

		internal static string DbConfigurationPanel_DatabaseSuccessMessage => ResourceManager.GetString("DbConfigurationPanel_DatabaseSuccessMessage", resourceCulture);

		internal static string DbConfigurationPanel_DatabaseValidatingMessage => ResourceManager.GetString("DbConfigurationPanel_DatabaseValidatingMessage", resourceCulture);

		internal static Bitmap DbConfigurationPanel_icon_check => (Bitmap)ResourceManager.GetObject("DbConfigurationPanel_icon_check", resourceCulture);

		internal static Bitmap DbConfigurationPanel_icon_cross => (Bitmap)ResourceManager.GetObject("DbConfigurationPanel_icon_cross", resourceCulture);

		internal static Bitmap DbConfigurationPanel_icon_exclamation => (Bitmap)ResourceManager.GetObject("DbConfigurationPanel_icon_exclamation", resourceCulture);

		internal static Bitmap DbConfigurationPanel_icon_waiting => (Bitmap)ResourceManager.GetObject("DbConfigurationPanel_icon_waiting", resourceCulture);

		internal static string DbConfigurationPanel_NameKeywordError => ResourceManager.GetString("DbConfigurationPanel_NameKeywordError", resourceCulture);

		internal static string DbConfigurationPanel_ServerDatabaseCharacterError => ResourceManager.GetString("DbConfigurationPanel_ServerDatabaseCharacterError", resourceCulture);

		internal static string DBConfigurationPanel_ServerNameMissingError => ResourceManager.GetString("DBConfigurationPanel_ServerNameMissingError", resourceCulture);

		internal static string DBConfigurationPanel_ServerNameOverflowError => ResourceManager.GetString("DBConfigurationPanel_ServerNameOverflowError", resourceCulture);

		internal static string DbConfigurationPanel_ServerSuccessMessage => ResourceManager.GetString("DbConfigurationPanel_ServerSuccessMessage", resourceCulture);

		internal static string DbConfigurationPanel_ServerValidatingMessage => ResourceManager.GetString("DbConfigurationPanel_ServerValidatingMessage", resourceCulture);

		internal static string DbConfigurationPanel_SpaceInNameError => ResourceManager.GetString("DbConfigurationPanel_SpaceInNameError", resourceCulture);

		internal static string DBConfigurationPanel_SqlAuthentication_UsernameError => ResourceManager.GetString("DBConfigurationPanel_SqlAuthentication_UsernameError", resourceCulture);

		internal static string DbConfigurationPanel_SqlServerAuthentication => ResourceManager.GetString("DbConfigurationPanel_SqlServerAuthentication", resourceCulture);

		internal static string DBConfigurationPanel_TestingConnection => ResourceManager.GetString("DBConfigurationPanel_TestingConnection", resourceCulture);

		internal static string DbConfigurationPanel_WindowsAuthentication => ResourceManager.GetString("DbConfigurationPanel_WindowsAuthentication", resourceCulture);

		internal static string DirectorySettings_Category => ResourceManager.GetString("DirectorySettings_Category", resourceCulture);

		internal static string DirectorySettings_CommonDirectory => ResourceManager.GetString("DirectorySettings_CommonDirectory", resourceCulture);

		internal static string DirectorySettings_DotSpatialPluginsDirectory => ResourceManager.GetString("DirectorySettings_DotSpatialPluginsDirectory", resourceCulture);

		internal static string DirectorySettings_Name => ResourceManager.GetString("DirectorySettings_Name", resourceCulture);

		internal static string DirectorySettings_Path_Error => ResourceManager.GetString("DirectorySettings_Path_Error", resourceCulture);

		internal static string DirectorySettings_ProjectsDirectory => ResourceManager.GetString("DirectorySettings_ProjectsDirectory", resourceCulture);

		internal static string DontShowAgainInfoBox_Cancel => ResourceManager.GetString("DontShowAgainInfoBox_Cancel", resourceCulture);

		internal static string DontShowAgainInfoBox_No => ResourceManager.GetString("DontShowAgainInfoBox_No", resourceCulture);

		internal static string DontShowAgainInfoBox_OK => ResourceManager.GetString("DontShowAgainInfoBox_OK", resourceCulture);

		internal static string DontShowAgainInfoBox_Yes => ResourceManager.GetString("DontShowAgainInfoBox_Yes", resourceCulture);

		internal static string ForestDbUpgrader_AnotherChangeToUpgrade => ResourceManager.GetString("ForestDbUpgrader_AnotherChangeToUpgrade", resourceCulture);

		internal static string ForestDbUpgrader_DatabaseTooOld => ResourceManager.GetString("ForestDbUpgrader_DatabaseTooOld", resourceCulture);

		internal static string ForestDbUpgrader_DatabaseUpdateMessage => ResourceManager.GetString("ForestDbUpgrader_DatabaseUpdateMessage", resourceCulture);

		internal static string ForestDbUpgrader_DialogForestDbUpgradeRequired => ResourceManager.GetString("ForestDbUpgrader_DialogForestDbUpgradeRequired", resourceCulture);

		internal static string ForestDbUpgrader_DialogTitle => ResourceManager.GetString("ForestDbUpgrader_DialogTitle", resourceCulture);

		internal static string ForestDbUpgrader_ForestDbRequiredMessage => ResourceManager.GetString("ForestDbUpgrader_ForestDbRequiredMessage", resourceCulture);

		internal static string ForestDbUpgrader_IndeterminateVersion => ResourceManager.GetString("ForestDbUpgrader_IndeterminateVersion", resourceCulture);

		internal static string ForestDbUpgrader_NotRecognized => ResourceManager.GetString("ForestDbUpgrader_NotRecognized", resourceCulture);

		internal static string ForestDbUpgrader_NotUpgradeButton => ResourceManager.GetString("ForestDbUpgrader_NotUpgradeButton", resourceCulture);

		internal static string ForestDbUpgrader_UnknownError => ResourceManager.GetString("ForestDbUpgrader_UnknownError", resourceCulture);

		internal static string ForestDbUpgrader_UpgradeButton => ResourceManager.GetString("ForestDbUpgrader_UpgradeButton", resourceCulture);

		internal static string ForestDbUpgrader_UpgradeSuccess => ResourceManager.GetString("ForestDbUpgrader_UpgradeSuccess", resourceCulture);

		internal static string ForestDbUpgrader_upgradingDatabase => ResourceManager.GetString("ForestDbUpgrader_upgradingDatabase", resourceCulture);

		internal static string GeneralAppSettings_Category_Project_Handling => ResourceManager.GetString("GeneralAppSettings_Category_Project_Handling", resourceCulture);

		internal static string GeneralAppSettings_Category_Updates => ResourceManager.GetString("GeneralAppSettings_Category_Updates", resourceCulture);

		internal static string GeneralAppSettings_CategoryName => ResourceManager.GetString("GeneralAppSettings_CategoryName", resourceCulture);

		internal static string GeneralAppSettings_CheckForUpdates => ResourceManager.GetString("GeneralAppSettings_CheckForUpdates", resourceCulture);

		internal static string GeneralAppSettings_ShowAllResults => ResourceManager.GetString("GeneralAppSettings_ShowAllResults", resourceCulture);

		internal static string HelpFile => ResourceManager.GetString("HelpFile", resourceCulture);

		internal static string HeurekaWikiUrl => ResourceManager.GetString("HeurekaWikiUrl", resourceCulture);

		internal static string InterfaceSettings_AutohideAnalysisArea => ResourceManager.GetString("InterfaceSettings_AutohideAnalysisArea", resourceCulture);

		internal static string InterfaceSettings_CategoryName => ResourceManager.GetString("InterfaceSettings_CategoryName", resourceCulture);

		internal static string InterfaceSettings_Culture => ResourceManager.GetString("InterfaceSettings_Culture", resourceCulture);

		internal static string InterfaceSettings_RoundSimulationDecimals => ResourceManager.GetString("InterfaceSettings_RoundSimulationDecimals", resourceCulture);

		internal static string InterfaceSettings_SimpleUI => ResourceManager.GetString("InterfaceSettings_SimpleUI", resourceCulture);

		internal static string Language_English => ResourceManager.GetString("Language_English", resourceCulture);

		internal static string Language_Swedish => ResourceManager.GetString("Language_Swedish", resourceCulture);

		internal static string LogFileSettings_Category_LitterLogging => ResourceManager.GetString("LogFileSettings_Category_LitterLogging", resourceCulture);

		internal static string LogFileSettings_LitterLogDirectory => ResourceManager.GetString("LogFileSettings_LitterLogDirectory", resourceCulture);

		internal static string LogFileSettings_LogLitter => ResourceManager.GetString("LogFileSettings_LogLitter", resourceCulture);

		internal static string MailHandler_Attached_Heureka_Project => ResourceManager.GetString("MailHandler_Attached_Heureka_Project", resourceCulture);

		internal static string MainFormName => ResourceManager.GetString("MainFormName", resourceCulture);

		internal static Bitmap Paste => (Bitmap)ResourceManager.GetObject("Paste", resourceCulture);

		internal static string PerformanceSettings_AggregateClassWidth => ResourceManager.GetString("PerformanceSettings_AggregateClassWidth", resourceCulture);

		internal static string PerformanceSettings_AggregateClassWidth_Description => ResourceManager.GetString("PerformanceSettings_AggregateClassWidth_Description", resourceCulture);

		internal static string PerformanceSettings_AggregatePUnits => ResourceManager.GetString("PerformanceSettings_AggregatePUnits", resourceCulture);

		internal static string PerformanceSettings_AggregateTrees => ResourceManager.GetString("PerformanceSettings_AggregateTrees", resourceCulture);

		internal static string PerformanceSettings_AggregateTrees_Description => ResourceManager.GetString("PerformanceSettings_AggregateTrees_Description", resourceCulture);

		internal static string PerformanceSettings_AutoGenerateInitialState => ResourceManager.GetString("PerformanceSettings_AutoGenerateInitialState", resourceCulture);

		internal static string PerformanceSettings_AutoGenerateInitialState_Description => ResourceManager.GetString("PerformanceSettings_AutoGenerateInitialState_Description", resourceCulture);

		internal static string PerformanceSettings_CalculateWhenVisible => ResourceManager.GetString("PerformanceSettings_CalculateWhenVisible", resourceCulture);

		internal static string PerformanceSettings_CalculateWhenVisible_Description => ResourceManager.GetString("PerformanceSettings_CalculateWhenVisible_Description", resourceCulture);

		internal static string PerformanceSettings_Category_InitialState => ResourceManager.GetString("PerformanceSettings_Category_InitialState", resourceCulture);

		internal static string PerformanceSettings_Category_MulticoreUtilization => ResourceManager.GetString("PerformanceSettings_Category_MulticoreUtilization", resourceCulture);

		internal static string PerformanceSettings_Category_ReductionOfPredictionUnits => ResourceManager.GetString("PerformanceSettings_Category_ReductionOfPredictionUnits", resourceCulture);

		internal static string PerformanceSettings_Category_TreeAggregation => ResourceManager.GetString("PerformanceSettings_Category_TreeAggregation", resourceCulture);

		internal static string PerformanceSettings_MaxNumberOfThreads => ResourceManager.GetString("PerformanceSettings_MaxNumberOfThreads", resourceCulture);

		internal static string PerformanceSettings_MaxNumberOfThreads_Description => ResourceManager.GetString("PerformanceSettings_MaxNumberOfThreads_Description", resourceCulture);

		internal static string PerformanceSettings_MaxPredictionUnits => ResourceManager.GetString("PerformanceSettings_MaxPredictionUnits", resourceCulture);

		internal static string PerformanceSettings_MaxPredictionUnits_Description => ResourceManager.GetString("PerformanceSettings_MaxPredictionUnits_Description", resourceCulture);

		internal static string PerformanceSettings_MinTreesToAggregate => ResourceManager.GetString("PerformanceSettings_MinTreesToAggregate", resourceCulture);

		internal static string PerformanceSettings_MinTreesToAggregate_Description => ResourceManager.GetString("PerformanceSettings_MinTreesToAggregate_Description", resourceCulture);

		internal static string PerformanceSettings_PredictionUnitProportion => ResourceManager.GetString("PerformanceSettings_PredictionUnitProportion", resourceCulture);

		internal static string PerformanceSettings_PredictionUnitProportion_Description => ResourceManager.GetString("PerformanceSettings_PredictionUnitProportion_Description", resourceCulture);

		internal static string PerformanceSettings_ReducePredictionUnits => ResourceManager.GetString("PerformanceSettings_ReducePredictionUnits", resourceCulture);

		internal static string PerformanceSettings_ReducePredictionUnits_Description => ResourceManager.GetString("PerformanceSettings_ReducePredictionUnits_Description", resourceCulture);

		internal static Bitmap Save => (Bitmap)ResourceManager.GetObject("Save", resourceCulture);

		internal static string SaveInProjectOrCommonDialog_SaveInProjectOrCommonDialog_Save_text => ResourceManager.GetString("SaveInProjectOrCommonDialog_SaveInProjectOrCommonDialog_Save_text", resourceCulture);

		internal static string SelectDbDialog_btnTest_msgConnectionFailed => ResourceManager.GetString("SelectDbDialog_btnTest_msgConnectionFailed", resourceCulture);

		internal static string SelectDbDialog_btnTest_msgConnectionSuccessful => ResourceManager.GetString("SelectDbDialog_btnTest_msgConnectionSuccessful", resourceCulture);

		internal static string SelectDbDialog_dlgTitle_InvalidConnection => ResourceManager.GetString("SelectDbDialog_dlgTitle_InvalidConnection", resourceCulture);

		internal static string SelectDbDialog_dlgTitle_OpenDbFailed => ResourceManager.GetString("SelectDbDialog_dlgTitle_OpenDbFailed", resourceCulture);

		internal static string SelectDbDialog_helpPage => ResourceManager.GetString("SelectDbDialog_helpPage", resourceCulture);

		internal static string SelectDbDialog_msg_InvalidConnection => ResourceManager.GetString("SelectDbDialog_msg_InvalidConnection", resourceCulture);

		internal static string SelectDbDialog_msgBoxTitleConnectionTest => ResourceManager.GetString("SelectDbDialog_msgBoxTitleConnectionTest", resourceCulture);

		internal static string SelectDbDialog_msgDbDoesNotExists => ResourceManager.GetString("SelectDbDialog_msgDbDoesNotExists", resourceCulture);

		internal static string ServerSettings_DatabaseAddress => ResourceManager.GetString("ServerSettings_DatabaseAddress", resourceCulture);

		internal static string ServerSettings_DatabaseCategory => ResourceManager.GetString("ServerSettings_DatabaseCategory", resourceCulture);

		internal static string ServerSettings_InstanceName => ResourceManager.GetString("ServerSettings_InstanceName", resourceCulture);

		internal static string ServerSettings_Login => ResourceManager.GetString("ServerSettings_Login", resourceCulture);

		internal static string ServerSettings_Password => ResourceManager.GetString("ServerSettings_Password", resourceCulture);

		internal static string ServerSettings_Port => ResourceManager.GetString("ServerSettings_Port", resourceCulture);

		internal static string ServerSettings_ServerAddress => ResourceManager.GetString("ServerSettings_ServerAddress", resourceCulture);

		internal static string ServerSettings_WebServerCategory => ResourceManager.GetString("ServerSettings_WebServerCategory", resourceCulture);

		internal static string SqlExpressDownloadDialog__installButton_Close_text => ResourceManager.GetString("SqlExpressDownloadDialog__installButton_Close_text", resourceCulture);

		internal static string SqlExpressDownloadDialog_Administrator_privileges_caption => ResourceManager.GetString("SqlExpressDownloadDialog_Administrator_privileges_caption", resourceCulture);

		internal static string SqlExpressDownloadDialog_Administrator_privileges_text => ResourceManager.GetString("SqlExpressDownloadDialog_Administrator_privileges_text", resourceCulture);

		internal static string SqlExpressDownloadDialog_Cancel_download_caption => ResourceManager.GetString("SqlExpressDownloadDialog_Cancel_download_caption", resourceCulture);

		internal static string SqlExpressDownloadDialog_Cancel_download_text => ResourceManager.GetString("SqlExpressDownloadDialog_Cancel_download_text", resourceCulture);

		internal static string SqlExpressDownloadDialog_DownloaderOnDownloadProgress_of => ResourceManager.GetString("SqlExpressDownloadDialog_DownloaderOnDownloadProgress_of", resourceCulture);

		internal static string SqlExpressDownloadDialog_installButton_Custom_data_caption => ResourceManager.GetString("SqlExpressDownloadDialog_installButton_Custom_data_caption", resourceCulture);

		internal static string SqlExpressDownloadDialog_installButton_Custom_data_text => ResourceManager.GetString("SqlExpressDownloadDialog_installButton_Custom_data_text", resourceCulture);

		internal static string SqlExpressDownloadDialog_LocalDB_already_installed => ResourceManager.GetString("SqlExpressDownloadDialog_LocalDB_already_installed", resourceCulture);

		internal static string SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_caption => ResourceManager.GetString("SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_caption", resourceCulture);

		internal static string SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_text => ResourceManager.GetString("SqlExpressDownloadDialog_SqlExpressDownloadDialog_Already_exists_text", resourceCulture);

		internal static string SqlExpressDownloadDialog_Status_done => ResourceManager.GetString("SqlExpressDownloadDialog_Status_done", resourceCulture);

		internal static string SqlExpressDownloadDialog_Status_downloading => ResourceManager.GetString("SqlExpressDownloadDialog_Status_downloading", resourceCulture);

		internal static string SqlExpressDownloadDialog_Status_Installation_failed => ResourceManager.GetString("SqlExpressDownloadDialog_Status_Installation_failed", resourceCulture);

		internal static string SqlExpressDownloadDialog_Status_installing => ResourceManager.GetString("SqlExpressDownloadDialog_Status_installing", resourceCulture);

		internal static string SqlExpressDownloadDialog_Status_ready => ResourceManager.GetString("SqlExpressDownloadDialog_Status_ready", resourceCulture);

		internal static string SqlExpressDownloader_Done_caption => ResourceManager.GetString("SqlExpressDownloader_Done_caption", resourceCulture);

		internal static string SqlExpressDownloader_Done_text => ResourceManager.GetString("SqlExpressDownloader_Done_text", resourceCulture);

		internal static string SqlExpressDownloader_Installation_failed_text => ResourceManager.GetString("SqlExpressDownloader_Installation_failed_text", resourceCulture);

		internal static Bitmap warning => (Bitmap)ResourceManager.GetObject("warning", resourceCulture);

		internal static string WarningToolstrip_Warnings => ResourceManager.GetString("WarningToolstrip_Warnings", resourceCulture);

		internal static string ForestDbUpgrader_ConfirmNoUpgradeMessage => ResourceManager.GetString("ForestDbUpgrader_ConfirmNoUpgradeMessage", resourceCulture);

		internal static string ForestDbUpgrader_ConformNoUpgradeDlgTitle => ResourceManager.GetString("ForestDbUpgrader_ConformNoUpgradeDlgTitle", resourceCulture);

		internal static string ForestDbUpgrader_No_run_the_upgrade => ResourceManager.GetString("ForestDbUpgrader_No_run_the_upgrade", resourceCulture);

		internal static string ForestDbUpgrader_Yes_do_not_upgrade => ResourceManager.GetString("ForestDbUpgrader_Yes_do_not_upgrade", resourceCulture);
	}
}
