/*
 * A Windows Forms user control that gathers settings for importing FMPP data files from a folder
 * into the forest database of the project's analysis area, and then runs an FMPPImporter under a
 * progress dialog. The Load handler must run first: it builds a private AnalysisArea that shares
 * the project's forest database, sets _dbInfo, fills the county, height model and sampling type
 * lists, and reads the remembered folder from the shared "Import" configuration store. The browse
 * button then fills the path and proposes a description that no stand already uses. Import
 * validates the input, asks for two confirmations, forwards the importer's errors through
 * ErrorOccured and can hand the new area to a projection step.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using FMPP = Teldevex.Heureka.DomainLayer.Import.FMPP;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using System.Resources;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;

namespace Teldevex.Heureka.DomainLayer.Import.FMPP.UI
{
    public partial class ImportFromFMPPControl : UserControl
    {
        /// <summary>
        /// Stays null until Load copies the forest database info here; the importer, the
        /// description generator and the projection step all read it.
        /// </summary>
        private DBInfo _dbInfo = null;
        /// <summary>
        /// Built fresh in Load and holding only the forest database, this object is filled by
        /// projectAreaControl1. SelectedArea reads its first area, and it is reloaded after every
        /// import attempt.
        /// </summary>
        private AnalysisArea _analysisArea;
        /// <summary>
        /// Static, so every instance of the control shares one store, fetched once when the class
        /// is first used.
        /// </summary>
        static private ConfigurationStore _store = getStore();
        /// <summary>
        /// Load sets this, defaulting to an empty string. The browse handler reads its Length, so
        /// it depends on Load having run.
        /// </summary>
        private string _folderPath = null;

        /// <summary>
        /// Null when the parameterless constructor is used; Load and the projection step then fall
        /// back to the active project from IProjectService.
        /// </summary>
        IProject _project = null;

        static ConfigurationStore getStore()
        {
            return Configuration.Instance.GetStore("Import");
        }

        /// <summary>
        /// ErrorOccured event
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorOccured;

        public ImportFromFMPPControl() : this(null)
        { }

        public ImportFromFMPPControl(IProject project)
        {
            InitializeComponent();
            this._project = project;
        }

        /// <summary>
        /// Returns silently after a failed validation, since ValidateInput has already shown the
        /// warning. Otherwise it snapshots every setting before any dialog opens.
        /// </summary>
        public void Import()
        {
            if (!ValidateInput())
                return;

            // Stays null when "new root area" is checked or no area is loaded, and the importer is
            // constructed with that null.
            Guid? rootAreaGuid = null;
            Area ownerArea = SelectedArea();
            if (ownerArea != null)
                rootAreaGuid = ownerArea.AreaGuid;
            string inputFolder = SelectedPath;
            string description = SelectedDescription;
            HeightInitModelType heightModel = SelectedHeightModel;

            int county = SelectedCounty;
            string countyDescription = SelectedCountyDescription;
            int samplingType = SelectedSamplingType;

            if (inputFolder.Length > 0 && description.Length > 0)
            {
                // The first question names the chosen county; the second lists the recognised
                // files found in the folder.
                if (MessageBox.Show(String.Format(Properties.Resource.ImportFromFMPPDialog_ImportConfirm1, countyDescription, Environment.NewLine),
                                    Properties.Resource.ImportFromFMPPDialog_Import_FMPP_data,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    string fileList = getFiles(inputFolder);
                    if (MessageBox.Show(String.Format(Properties.Resource.ImportFromFMPPDialog_ImportConfirm2, Environment.NewLine, fileList),
                                        Properties.Resource.ImportFromFMPPDialog_Import_FMPP_data,
                                        MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                    {
                        ProgressForm progress = null;
                        try
                        {
                            // The importer is the work that the progress form runs, and the
                            // progress form is disposed in the outer finally.
                            FMPPImporter importIpak = new FMPPImporter(_dbInfo, heightModel, inputFolder, description, rootAreaGuid, county, samplingType);
                            progress = new ProgressForm(importIpak);
                            try
                            {
                                // Subscribed before ShowDialog so that errors raised during the
                                // run reach ErrorOccured. The inner finally unsubscribes, so the
                                // importer holds no reference to this control afterwards.
                                importIpak.ErrorOccured += importIpak_ErrorOccured;

                                // Cancel shows a notice and Abort shows progress.Error. Every
                                // other result counts as success and leads to the offer to
                                // project.
                                DialogResult result = progress.ShowDialog();

                                if (result == DialogResult.Cancel)
                                    MessageBox.Show(Properties.Resource.ImportFromFMPPDialog_Import_cancelled, Properties.Resource.ImportFromFMPPDialog_Import_FMPP_data, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                else if (result == DialogResult.Abort)
                                    new ErrorDialog(progress.Error, true).ShowDialog();
                                else
                                {
                                    if (MessageBox.Show(DomainLayer.Properties.Resources.Would_you_like_to_project_the_new_area_to_a_future_date, Application.ProductName,
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                                    {
                                        // Perform projection of newly imported area
                                        IProject projectToUse = _project ?? Service<IProjectService>.Get().ActiveProject;
                                        // Projects the area the importer reports as its root,
                                        // using the control's project or else the active one.
                                        DomainLayer.ProjectHandling.UI.InteractiveAreaProjector.Project(this, projectToUse, importIpak.RootAreaGuid, _dbInfo);
                                    }
                                }
                            }
                            finally
                            {
                                importIpak.ErrorOccured -= importIpak_ErrorOccured;
                                Cursor = Cursors.Default;
                            }
                        }
                        catch (Exception exc)
                        {
                            // Catches failures from building the importer or the progress form,
                            // and from anything in the inner block, and shows them in the error
                            // dialog.
                            new ErrorDialog(exc, true).ShowDialog();
                        }
                        finally
                        {
                            if (progress != null)
                                progress.Dispose();
                            Cursor = Cursors.Default;
                            // Runs after success, cancel or failure alike, so the area picker
                            // re-reads the areas now in the forest database.
                            projectAreaControl1.LoadAnalysisArea(_analysisArea);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-raises the importer's error on this control's event; the sender passed on is the
        /// importer, not this control.
        /// </summary>
        void importIpak_ErrorOccured(object sender, ErrorEventArgs e)
        {
            if (ErrorOccured != null)
                ErrorOccured(sender, e);
        }

        /// <summary>
        /// Returns one line per recognised file. For a folder holding YTOR.DAT, plant.dat and
        /// notes.txt, it returns two lines and leaves out notes.txt. With no matches it returns an
        /// empty string.
        /// </summary>
        private string getFiles(string selectedPath)
        {
            StringBuilder fileList = new StringBuilder();
            DirectoryInfo di = new DirectoryInfo(selectedPath);
            foreach (FileInfo fileInfo in di.GetFiles("*.DAT"))
            {
                // These names are compared ignoring case, as the "*.DAT" pattern matches any
                // case on Windows. A file named ytor.dat is accepted by the search and listed
                // here too.
                string upperName = fileInfo.Name.ToUpperInvariant();
                if (upperName == "YTOR.DAT" || upperName == "PLANT.DAT" || upperName == "RESFI.DAT" || upperName == "PTFI.DAT")
                {
                    fileList.AppendLine(fileInfo.Name);
                }
            }

            return fileList.ToString();
        }

        /// <summary>
        /// Checks run in this order and stop at the first failure, showing a warning and returning
        /// false. YTOR.DAT is the only file that has to exist.
        /// </summary>
        public bool ValidateInput()
        {
            if (SelectedPath.Length == 0)
            {
                MessageBox.Show(FMPP.Properties.Resource.ImportFromFMPPDialog_Path_must_be_set, FMPP.Properties.Resource.ImportFromFMPPDialog_Import_FMPP_data, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (!Directory.Exists(SelectedPath))
            {
                MessageBox.Show(String.Format(FMPP.Properties.Resource.ImportFromFMPPDialog_Path_not_found, Environment.NewLine), FMPP.Properties.Resource.ImportFromFMPPDialog_Import_FMPP_data, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (!File.Exists(SelectedPath + "\\YTOR.DAT"))
            {
                MessageBox.Show(FMPP.Properties.Resource.ImportFromFMPPDialog_Ytor_dat_not_found, FMPP.Properties.Resource.ImportFromFMPPDialog_Import_FMPP_data, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (SelectedDescription.Length == 0)
            {
                MessageBox.Show(Properties.Resource.ImportFromFMPPDialog_Description_must_be_set, Properties.Resource.ImportFromFMPPDialog_Import_FMPP_data, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            //// Om inte ny rotyta ska skapas...
            if (!newRootAreaCheckBox.Checked)
            {
                //// Förutsätter att en befintlig ram- eller aggregeringsyta ska användas...
                if (_analysisArea == null || _analysisArea.AreaCount == 0)
                {
                    MessageBox.Show(Properties.Resource.ImportFromFMPPDialog_Root_area, Properties.Resource.ImportFromFMPPDialog_Import_FMPP_data, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the dialog at the remembered folder only if that folder still exists. On OK it
        /// fills the read-only path box, stores the folder for later sessions and replaces the
        /// description with one derived from the folder's last segment.
        /// </summary>
        private void btnSelectPath_Click(object sender, EventArgs e)
        {
            if (_folderPath.Length > 0 && new DirectoryInfo(_folderPath).Exists)
                folderBrowserDialog1.SelectedPath = _folderPath;

            folderBrowserDialog1.RootFolder = Environment.SpecialFolder.MyComputer;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                _ytorTextBox.Text = folderBrowserDialog1.SelectedPath;
                // Saved under the same key that Load reads into _folderPath.
                _store.SetObject("IpakFilesFolder", folderBrowserDialog1.SelectedPath);
                string folderName = Path.GetFileName(folderBrowserDialog1.SelectedPath);
                if (folderName != null)
                {
                    _descriptionTextBox.Text = generateDescriptionText(folderName);
                }
            }
        }

        /// <summary>
        /// Loads the whole StandRegister and tries the folder name, then the name with 2, 3 and so
        /// on appended, until no stand has that description. It then capitalises the first letter.
        /// Example: if "skog" and "skog2" are taken, it returns "Skog3".
        /// </summary>
        private string generateDescriptionText(string filename)
        {
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();
                DbDataAdapter stdAdapter = db.BuildDbAdapter("select * from StandRegister");
                Heureka.DomainLayer.Forest.DB.dsForest dsForest = new Heureka.DomainLayer.Forest.DB.dsForest();
                stdAdapter.Fill(dsForest);
                // Pre-incremented inside the loop, so the first number appended is 2.
                int suffix = 1;
                string descriptionText = filename;
                // Single quotes are doubled so that the name forms a valid string literal in the
                // DataTable filter expression.
                while (dsForest.StandRegister.Select(string.Format("Description = '{0}'", descriptionText.Replace("'", "''"))).Length != 0)
                {
                    descriptionText = filename + (++suffix).ToString();
                }
                // An empty folder name, as for a drive root, returns here before the index below
                // would throw.
                if (descriptionText.Length == 0)
                    return descriptionText;
                var firstChar = char.ToUpper(descriptionText[0]);
                return firstChar + descriptionText.Substring(1);
            }
        }

        /// <summary>
        /// Fills countyList with all counties from the database.
        /// Sets it's values to it's description.
        /// </summary>
        /// <param name="dbInfo">Database connection information</param>
        public void FillCountyList(DBInfo dbInfo)
        {
            using (DBBase db = DBFactory.GetDB(dbInfo))
            {
                db.Open();
                DbDataAdapter strAdp = db.BuildDbAdapter("SELECT DirectCountyCode, Description FROM County ORDER BY Description");
                DataSet dsCountyList = new DataSet();
                strAdp.Fill(dsCountyList);
                // Value and display columns are set before DataSource so that the binding uses
                // them from the start.
                _countyComboBox.ValueMember = "DirectCountyCode";
                _countyComboBox.DisplayMember = "Description";
                _countyComboBox.DataSource = dsCountyList.Tables[0];
                db.Close();
            }
        }

        /// <summary>
        /// Returns the first area of _analysisArea. It returns null when a new root area is wanted
        /// or no area is loaded; the picker is set to single selection in the designer.
        /// </summary>
        private Area SelectedArea()
        {
            if (newRootAreaCheckBox.Checked)
                return null;

            if (_analysisArea == null || _analysisArea.Areas.Count == 0)
                return null;

            return _analysisArea.Areas[0];
        }

        private string SelectedPath
        {
            get { return _ytorTextBox.Text; }
        }

        private string SelectedDescription
        {
            get { return _descriptionTextBox.Text; }
        }

        private HeightInitModelType SelectedHeightModel
        {
            // Unboxes the enum value bound from Enum.GetValues in Load.
            get { return (HeightInitModelType)_heightModelComboBox.SelectedItem; }
        }

        private int SelectedCounty
        {
            // The value comes from the DirectCountyCode column set as ValueMember in
            // FillCountyList (an Int64 on SQLite, an Int32 on SQL Server).
            get { return Convert.ToInt32(_countyComboBox.SelectedValue); }
        }

        private string SelectedCountyDescription
        {
            // The item is a DataRowView because the combo box is bound to a DataTable.
            get { return (string)((DataRowView)_countyComboBox.SelectedItem)["Description"]; }
        }

        private int SelectedSamplingType
        {
            // Items are enum names stored as strings, so the selected one is parsed back and
            // returned as its integer value.
            get { return (int)Enum.Parse(typeof(SamplingType), _samplingTypeComboBox.SelectedItem.ToString()); }
        }

        private void newRootAreaCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The area picker only matters when an existing area is to be used.
            projectAreaControl1.Enabled = !newRootAreaCheckBox.Checked;
        }

        /// <summary>
        /// Throws HeurekaConfigurationErrorException when the project has no analysis area or its
        /// forest database has an unknown provider, so nothing else here runs without a database.
        /// </summary>
        private void ImportFromFMPPDialog_Load(object sender, EventArgs e)
        {
            // prevent this method from being accessed in design mode
            if (DesignMode)
                return;

            IProject project = _project ?? Service<IProjectService>.Get().ActiveProject;
            AnalysisArea analysisArea = (AnalysisArea)project.GetItem(typeof(AnalysisArea));
            if (analysisArea == null || analysisArea.ForestDb == null || analysisArea.ForestDb.Provider == BaseLayer.Database.Common.DbProvider.Unknown)
                throw new HeurekaConfigurationErrorException("Forest database not set");

            _analysisArea = new AnalysisArea();

            // Set the forest database from the current analysis area
            _analysisArea.ForestDb = analysisArea.ForestDb;

            // Load the analysis area with the areas in the forest database
            projectAreaControl1.LoadAnalysisArea(_analysisArea);

            _dbInfo = _analysisArea.ForestDb;

            FillCountyList(_dbInfo);

            _heightModelComboBox.DataSource = Enum.GetValues(typeof(HeightInitModelType));
            // Preselects the second value in the enum's declared order.
            _heightModelComboBox.SelectedIndex = 1;

            _samplingTypeComboBox.Items.Clear();

            // Undefined is left out so the user cannot import with an undetermined sampling type.
            foreach (string samplingTypeString in Enum.GetNames(typeof(SamplingType)))
                if (samplingTypeString != SamplingType.Undefined.ToString())
                    _samplingTypeComboBox.Items.Add(samplingTypeString);

            // Preselects the first name left in the list.
            _samplingTypeComboBox.SelectedIndex = 0;

            // The empty default means _folderPath is never null once Load has run.
            _folderPath = _store.GetObject("IpakFilesFolder", "").ToString();
        }

        /// <summary>
        /// gör importområdespanelen synlig eller osynlig
        /// </summary>
        /// <param name="visible">synlig?</param>
        public void RootAreaControlVisible(bool visible)
        {
            // Hiding the group does not change the "new root area" box, which is checked by
            // default and still drives SelectedArea and ValidateInput.
            _importAreaGroupBox.Visible = visible;
        }
    }
}
