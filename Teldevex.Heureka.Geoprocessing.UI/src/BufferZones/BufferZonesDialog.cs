/*
 * Collects a stand polygon shapefile, a stand register CSV, the shapefile column that links the
 * two, a list of buffer shapefiles, an output folder, a minimum area and a target projection, then
 * runs HeurekaBufferManager.Execute on a BackgroundWorker. Text-changed handlers cache accepted
 * paths, and the stand feature set is opened lazily through StandFeatureSet. After nearly every
 * input change, setRunButtonEnabledState recomputes whether Run is allowed. During a run, progress
 * goes from the manager's OnProgressChanged into SetProgress and then ReportProgress, so the bar
 * and label are updated through ProgressChanged. The completion handler restores the buttons and
 * publishes the output file names. The worker is created anew in each runButton_Click, so
 * SetProgress and the cancel handler depend on a run having been started.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.Geoprocessing.BufferZones;
using Teldevex.Heureka.Geoprocessing.Helpers;
using Teldevex.Heureka.Geoprocessing.UI.Helpers;

namespace Teldevex.Heureka.Geoprocessing.UI.BufferZones {
    using Teldevex.Heureka.Geoprocessing.UI.Properties;
    using global::DotSpatial.Controls.Header;
    using global::DotSpatial.Data;
    using global::DotSpatial.Projections;
    using global::DotSpatial.Projections.Forms;
    using global::DotSpatial.Symbology.Forms;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    public partial class BufferZonesDialog : Form {
        #region Private members
        /// <summary>
        /// Optional external status sink; SetProgress forwards each reported change to it when it
        /// is not null.
        /// </summary>
        private readonly IStatusControl _progressHandler;
        /// <summary>
        /// Last accepted register path, or "" when the typed path does not exist; it is null before
        /// the first edit, and Run needs it non-empty.
        /// </summary>
        private string _standRegisterFile;
        /// <summary>
        /// Last accepted shapefile path, or "" when the file or one of its companion files is
        /// missing; StandFeatureSet opens the file from this path.
        /// </summary>
        private string _standShapeFile;
        private IList<string> _shapeFileColumnNames;
        /// <summary>
        /// Cached stand feature set; it is reset to null whenever the shapefile text changes and is
        /// reopened on demand by StandFeatureSet.
        /// </summary>
        private IFeatureSet _standFeatureSet;
        private HeurekaCsvFileManager _csvFileMgr;
        /// <summary>
        /// Hosts the buffer file list; it is created once in the constructor, and every other
        /// member reads FileList from it.
        /// </summary>
        private readonly FileListSelectControl _selectBufferFilesControl;
        private string _outputDir;
        /// <summary>
        /// Follows minAreaTextBox on every edit and is handed to the buffer manager when Run is
        /// pressed.
        /// </summary>
        private double _minArea;
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// _lastStatus and _lastPercent remember what was last reported so that SetProgress can
        /// skip duplicates.
        /// </summary>
        private string _lastStatus;
        private int _lastPercent;
        /// <summary>
        /// Cursor to restore when the mouse leaves the cancel button; it is the wait cursor during
        /// a run and the default cursor afterwards.
        /// </summary>
        private Cursor _currentCursor;
        private HeurekaBufferManager _bufferManager;
        /// <summary>
        /// Set by the cancel click and cleared at the start of each run; the completion handler
        /// reports "Cancelled" when this is set, even if the worker itself did not flag
        /// cancellation.
        /// </summary>
        private bool _wasCancelled;
        /// <summary>
        /// Target projection that the stand and buffer inputs are reprojected to; it may start as
        /// null and is then taken from the first stand shapefile that loads.
        /// </summary>
        private ProjectionInfo _selectedProjection;
        #endregion

        #region Properties

        // ReSharper disable MemberCanBePrivate.Global
        // ReSharper disable UnusedAutoPropertyAccessor.Global
        public object Argument { get; set; }
        // ReSharper restore UnusedAutoPropertyAccessor.Global
        // ReSharper restore MemberCanBePrivate.Global

        public event System.ComponentModel.DoWorkEventHandler DoWork;
        #endregion

        public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);

        #region Constructors

        /// <summary>
        /// InitializeComponent must run before updateProjectionTextBox, because that method writes
        /// to a control it creates. A null projection leaves the projection box empty. Assigning
        /// "10" to the minimum area box raises TextChanged, so _minArea starts from that value
        /// through minAreaTextBox_TextChanged.
        /// </summary>
        public BufferZonesDialog(IStatusControl progressHandler, IList<BufferFileItem> bufferFileItems, ProjectionInfo projection) {
            _progressHandler = progressHandler;
            InitializeComponent();
            _selectedProjection = projection;
            updateProjectionTextBox();

            progressLabel.Text = "";
            cancelButton.Enabled = false;
            // The list control is built and its events are hooked up before the initial items are
            // added and before the Run state is first computed.
            _selectBufferFilesControl = new FileListSelectControl(".shp", null);
            _selectBufferFilesControl.OnRequestSqlExpression += selectBufferFilesControl_OnRequestSqlExpression;
            _selectBufferFilesControl.Dock = DockStyle.Fill;
            _selectBufferFilesControl.OnFileListChanged += selectBufferFilesControl_OnFileListChanged;
            _selectBufferFilesControl.OnFilePropertyChanged += selectBufferFilesControl_OnIncludeFileItemChanged;
            _selectBufferFilesControl.OnRequestFileListOpen+= selectBufferFilesControl_OnOnRequestFileListOpen;
            panel1.Controls.Add(_selectBufferFilesControl);

            initBufferFileList(bufferFileItems);
            setRunButtonEnabledState();
            _lastStatus = "";
            _lastPercent = 0;
            // ReSharper disable once UnusedVariable
            var decSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            minAreaTextBox.Text = "10";
        }

        /// <summary>
        /// Changing an item's property can change which items are selected or marked as blue class
        /// layers, and both affect the Run and edit buttons.
        /// </summary>
        private void selectBufferFilesControl_OnIncludeFileItemChanged(object sender, EventArgs e) {
            setRunButtonEnabledState();
        }

        private void selectBufferFilesControl_OnOnRequestFileListOpen(object sender, IList<BufferFileItem> bufferFileItems) {
            
        }

        /// <summary>
        /// DoWork is not attached here; runButton_Click attaches the manager's Execute after this
        /// call. Progress reporting and cancellation support are turned on because BackgroundWorker
        /// throws InvalidOperationException from ReportProgress or CancelAsync when they are off,
        /// and SetProgress and cancelButton_Click use both.
        /// </summary>
        private void initializeWorker() {
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
            _backgroundWorker.ProgressChanged += backgroundWorker1_ProgressChanged;
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;
        }

        private void selectBufferFilesControl_OnFileListChanged(object sender, ListChangedEventArgs e) {
            setRunButtonEnabledState();
        }

        /// <summary>
        /// A null list leaves the control empty; otherwise the items are appended in their given
        /// order.
        /// </summary>
        private void initBufferFileList(IList<BufferFileItem> bufferFileItems) {
            if (bufferFileItems != null) {
                foreach (var fileItem in bufferFileItems) {
                    _selectBufferFilesControl.FileList.Add(fileItem);
                }
            }
        }

        /// <summary>
        /// Relays the buffer manager's progress to SetProgress and hands a pending cancel request
        /// back to the manager by setting e.Cancel.
        /// </summary>
        private void notifyProgressChanged(object sender, CustomProgressChangedEventArgs e) {
            SetProgress(e.ProgressPercentage, e.Message);
            if (_backgroundWorker.CancellationPending) {
                e.Cancel = true;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the control's own list object, not a copy, so a caller's changes to it affect
        /// the dialog.
        /// </summary>
        public IList<global::Teldevex.Heureka.Geoprocessing.BufferZones.BufferFileItem> GetBufferFileItems() {
            return _selectBufferFilesControl.FileList;
        }

        /// <summary>
        /// On first read after a path is accepted, the shapefile is opened and the authority code
        /// of its projection is normalized. The setter stores the set without touching
        /// _standShapeFile, so the next change to the shapefile text discards the stored set.
        /// Reprojection in updateInputDataProjections changes this cached set in place.
        /// </summary>
        public IFeatureSet StandFeatureSet {
            get {
                if (null == _standFeatureSet && !string.IsNullOrEmpty(_standShapeFile)) {
                    _standFeatureSet = FeatureSet.OpenFile(_standShapeFile);
                    GISHelpers.UpdateAuthorityCodeForKnowCoordinateSystem(_standFeatureSet.Projection);
                }

                return _standFeatureSet;
            }
            set { _standFeatureSet = value; }
        }

        /// <summary>
        /// The output names are cleared at the start of each run and are filled only when a run
        /// reports that its files were saved.
        /// </summary>
        public string NewShapeFileName { get; private set; }

        public string NewHeurekaCsvFileName { get; private set; }

        public string ShapeFileStandIdColumnName { get; private set; }

        #endregion
        #region Event handlers

        /// <summary>
        /// The button is disabled at once so a second click cannot repeat the request.
        /// _wasCancelled is set before CancelAsync so the completion handler shows "Cancelled"
        /// whatever result the manager returns.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e) {
            cancelButton.Enabled = false;
            _wasCancelled = true;
            if (_backgroundWorker.WorkerSupportsCancellation) {
                progressLabel.Text = "Cancelling...";
                cancelButton.Enabled = false;
                _backgroundWorker.CancelAsync();
            }
        }

        private void closeButton_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// An empty result marks the request as cancelled and leaves the item's current filter
        /// unchanged.
        /// </summary>
        private void selectBufferFilesControl_OnRequestSqlExpression(object sender, FileItemChangedEventArgs e) {
            string expression = showSqlExpressionDialog(e.BufferFileItem);
            if (string.IsNullOrEmpty(expression)) {
                e.Cancel = true;
                return;
            }
            e.BufferFileItem.FilterExpression = expression;
        }

        /// <summary>
        /// Cancel returns the old expression. A new expression is kept only if it is not blank and
        /// SelectByAttribute accepts it, which also changes the feature set's selection. On a
        /// SyntaxErrorException a message is shown and the old expression is returned, so a bad
        /// edit keeps the previous filter. A blank entry also returns the old expression, so a
        /// filter cannot be cleared here.
        /// </summary>
        private string showSqlExpressionDialog(BufferFileItem bufferFileItem) {
            string filterExpression = bufferFileItem.FilterExpression;
            using (var dialog = new SQLExpressionDialog()) {

                dialog.AttributeSource = bufferFileItem.FeatureSet;
                dialog.Expression = filterExpression;
                if (dialog.ShowDialog() == DialogResult.Cancel) return filterExpression;
                if (!String.IsNullOrWhiteSpace(dialog.Expression)) {
                    try {
                        bufferFileItem.FeatureSet.SelectByAttribute(dialog.Expression);
                        filterExpression = dialog.Expression;
                    }
                    catch (SyntaxErrorException ssee) {
                        MessageBox.Show("The syntax of that query isn't quite right: " + ssee.Message);
                    }
                }
                return filterExpression;
            }

        }

        /// <summary>
        /// The error icon is cleared before the dialog result is checked. Assigning the text raises
        /// standPolygonFileEdit_TextChanged, which loads the file. The output folder defaults to
        /// the file's directory only when it is still empty. validExistingFilePath may also show a
        /// message box about a missing companion file.
        /// </summary>
        private void selectStandPolygonShapeFileBtn_Click(object sender, EventArgs e) {
            const string defaultExtension = ".shp";
            const string filter = "Shape files (*.shp)|*.shp";
            const string title = "Select Stand Shape File";

            var fileName = SelectFile.GetFileName(defaultExtension, true, filter, title);
            errorProvider1.SetError(standPolygonFileEdit, "");

            if (String.IsNullOrWhiteSpace(fileName)) {
                return;
            }
            standPolygonFileEdit.Text = fileName;
            setRunButtonEnabledState();
            if (string.IsNullOrEmpty(outputFolderTextBox.Text)) {
                outputFolderTextBox.Text = Path.GetDirectoryName(fileName);
            }
            string errorString;
            if (!validExistingFilePath(fileName, out errorString)) {
                errorProvider1.SetError(standPolygonFileEdit, errorString);
            }
        }

        /// <summary>
        /// Same flow as the shapefile picker, except that the path is checked with
        /// validNewFilePath, which only requires a directory part, and the Run state is computed
        /// after validation.
        /// </summary>
        private void selectCsvFileBtn_Click(object sender, EventArgs e) {
            const string filter = "Csv files (*.csv)|*.csv|Text files (*.txt)|*.txt";
            const string title = "Select Stand Register File";
            var fileName = SelectFile.GetFileName(".csv", true, filter, title);
            errorProvider1.SetError(standRegisterCsvFileEdit, "");

            if (String.IsNullOrWhiteSpace(fileName)) {
                return;
            }
            standRegisterCsvFileEdit.Text = fileName;
            if (string.IsNullOrEmpty(outputFolderTextBox.Text)) {
                outputFolderTextBox.Text = Path.GetDirectoryName(fileName);
            }
            string errorString;
            if (!validNewFilePath(fileName, out errorString)) {
                errorProvider1.SetError(standRegisterCsvFileEdit, errorString);
            }
            setRunButtonEnabledState();
        }

        /// <summary>
        /// Acts only when the text differs from the cached path. A path is accepted when the file
        /// exists and CheckMissingFiles returns empty. Populating the column names then reads
        /// StandFeatureSet, which opens the file. The file's projection is adopted only when none
        /// has been chosen, and the inputs are reprojected to it. A rejected path sets
        /// _standShapeFile to "", so populateShapeFileColumnNames finds no feature set and leaves
        /// the combo box empty.
        /// </summary>
        private void standPolygonFileEdit_TextChanged(object sender, EventArgs e) {
            if (_standShapeFile != standPolygonFileEdit.Text) {
                _standFeatureSet = null;
                if (File.Exists(standPolygonFileEdit.Text) && string.IsNullOrEmpty(ShapeFilesExists.CheckMissingFiles(standPolygonFileEdit.Text))) {
                    _standShapeFile = standPolygonFileEdit.Text;
                    populateShapeFileColumnNames();
                    if (StandFeatureSet != null && _selectedProjection == null) {
                        _selectedProjection = StandFeatureSet.Projection;
                        updateProjectionTextBox();
                        updateInputDataProjections(_selectedProjection);
                    }
                }
                else {
                    _standShapeFile = "";
                    populateShapeFileColumnNames();
                }
            }
            setRunButtonEnabledState();
        }


        /// <summary>
        /// Each newly accepted path gets a new HeurekaCsvFileManager and refreshes the stand ID
        /// preview; a path that does not exist drops the manager and sets the path to "", which
        /// disables Run.
        /// </summary>
        private void standRegisterCsvFileEdit_TextChanged(object sender, EventArgs e) {
            if (_standRegisterFile != standRegisterCsvFileEdit.Text) {
                _standRegisterFile = File.Exists(standRegisterCsvFileEdit.Text) ? standRegisterCsvFileEdit.Text : "";
                if (_standRegisterFile != "") {
                    _csvFileMgr = new HeurekaCsvFileManager(_standRegisterFile);
                    populateStandIdPreview();
                }
                else {
                    _csvFileMgr = null;
                }
            }
            setRunButtonEnabledState();
        }

        /// <summary>
        /// Blank text is ignored. On failure the whole text is selected so the user can retype it,
        /// and the error icon is set; on success the icon is cleared.
        /// </summary>
        private void textBoxExistingFile_Leave(object sender, EventArgs e) {
            var tb = sender as TextBox;
            if (null == tb || string.IsNullOrWhiteSpace(tb.Text)) return;
            string errorMessage;
            if (!validExistingFilePath(tb.Text, out errorMessage)) {
                tb.Select(0, tb.Text.Length);
                errorProvider1.SetError(tb, errorMessage);
            }
            else {
                errorProvider1.SetError(tb, "");
            }
            setRunButtonEnabledState();
        }

        /// <summary>
        /// Same as the existing-file check, but it validates with validNewFilePath.
        /// </summary>
        private void textBoxNewFile_Leave(object sender, EventArgs e) {
            var tb = sender as TextBox;
            if (null == tb || string.IsNullOrWhiteSpace(tb.Text)) return;
            string errorMessage;
            if (!validNewFilePath(tb.Text, out errorMessage)) {
                tb.Select(0, tb.Text.Length);
                errorProvider1.SetError(tb, errorMessage);
            }
            else {
                errorProvider1.SetError(tb, "");
            }
            setRunButtonEnabledState();
        }

        #endregion
        #region Private methods

        /// <summary>
        /// The companion file check runs only when Path.GetExtension returns exactly ".shp"; the
        /// comparison is case-sensitive, so ".SHP" skips it. A missing companion file is reported
        /// both through errorMessage and in a message box.
        /// </summary>
        private bool validExistingFilePath(string fileName, out string errorMessage) {
            if (File.Exists(fileName)) {
                if (Path.GetExtension(fileName) == ".shp") {
                    string missingFile = ShapeFilesExists.CheckMissingFiles(fileName);
                    if (!string.IsNullOrEmpty(missingFile)) {
                        errorMessage = "File " + missingFile + " is missing.";
                        MessageBox.Show(errorMessage);
                        return false;
                    }
                }
                errorMessage = "";
                return true;
            }

            errorMessage = "File does not exist";
            return false;
        }

        /// <summary>
        /// Only checks that the path has a directory part; it does not test whether the file or
        /// folder exists. For example, "stands.csv" gives an empty directory and returns false,
        /// while "C:\data\stands.csv" returns true. An exception from GetDirectoryName becomes the
        /// error message and yields false.
        /// </summary>
        private bool validNewFilePath(string fileName, out string errorMessage) {
            try {
                if (String.IsNullOrWhiteSpace(Path.GetDirectoryName(fileName))) {
                    errorMessage = "Invalid filename or directory";
                    return false;
                }
                errorMessage = "";
            }
            catch (Exception ex) {
                errorMessage = ex.Message;
            }
            return String.IsNullOrWhiteSpace(errorMessage);
        }

        /// <summary>
        /// Run needs both accepted paths, a non-empty buffer list and a non-empty key column. When
        /// nothing is selected, the method selects an item itself: the first blue class layer if
        /// there is one, otherwise the only item. With two or more items, none selected and none
        /// blue, Run stays disabled and its tooltip asks for a selection. For example, three plain
        /// unselected items leave Run disabled. The edit button depends only on whether any blue
        /// class layer is present.
        /// </summary>
        private void setRunButtonEnabledState() {
            runButton.Enabled = !string.IsNullOrEmpty(_standShapeFile) &&
                                        !string.IsNullOrEmpty(_standRegisterFile) &&
                                        _selectBufferFilesControl.FileList != null &&
                                        _selectBufferFilesControl.FileList.Count > 0 &&
                                        foreignKeyFieldComboBox.SelectedItem != null &&
                                        !string.IsNullOrEmpty(foreignKeyFieldComboBox.SelectedItem.ToString());
            toolTip1.SetToolTip(runButton, "");
            if (runButton.Enabled) {
                if (_selectBufferFilesControl.FileList.Count(s => s.IsSelected) == 0) {
                    if (_selectBufferFilesControl.FileList.Any(s => s.IsBlueClassLayer)) {
                        _selectBufferFilesControl.FileList.First(s => s.IsBlueClassLayer).IsSelected = true;
                    }
                    else {
                        if (_selectBufferFilesControl.FileList.Count > 1) {
                            runButton.Enabled = false;
                            toolTip1.SetToolTip(runButton, Resources.runButton_Tooltip_selectItem);
                        }
                        else {
                            _selectBufferFilesControl.FileList.First().IsSelected = true;
                        }
                    }
                }
            }

            editBlueClassDefButton.Enabled = _selectBufferFilesControl.FileList != null &&
                _selectBufferFilesControl.FileList.Any(s => s.IsBlueClassLayer);
        }

        /// <summary>
        /// Clears the combo box and the chosen column first. A column named "standid"
        /// (case-insensitive) is always selected, even if it comes after a match. Otherwise the
        /// first column starting with "avd" is selected. For example, with columns AvdNr and
        /// StandId, AvdNr is selected first and StandId then replaces it. Each selection raises
        /// SelectedIndexChanged, which fills the preview.
        /// </summary>
        private void populateShapeFileColumnNames() {
            foreignKeyFieldComboBox.Items.Clear();
            ShapeFileStandIdColumnName = "";
            if (StandFeatureSet == null) return;
            _shapeFileColumnNames = StandFeatureSet.GetColumns().Select(s => s.ColumnName).ToList();
            foreach (var column in _shapeFileColumnNames) {
                foreignKeyFieldComboBox.Items.Add(column);

                if (column.ToLower() == "standid") {
                    foreignKeyFieldComboBox.SelectedItem = column;
                }
                else if (foreignKeyFieldComboBox.SelectedIndex < 0 && column.ToLower().StartsWith("avd")) {
                    foreignKeyFieldComboBox.SelectedItem = column;
                }
            }
        }

        /// <summary>
        /// The combo box index is used as the column position in each DataRow, which holds because
        /// the items were added in GetColumns order. The loop stops once c exceeds 5, so at most
        /// six values are shown. The selected name also becomes ShapeFileStandIdColumnName, which
        /// is passed to the buffer manager.
        /// </summary>
        private void foreignKeyFieldComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            foreignKeyValuesPreview.Clear();
            var data = StandFeatureSet.DataTable;
            var position = foreignKeyFieldComboBox.SelectedIndex;
            var sb = new StringBuilder();
            var c = 0;
            foreach (var row in data.Rows) {

                string idString = ((DataRow)row).ItemArray[position].ToString();

                sb.AppendLine(idString);
                c++;

                if (c > 5) break;
            }
            foreignKeyValuesPreview.Text = sb.ToString();
            ShapeFileStandIdColumnName = foreignKeyFieldComboBox.SelectedItem.ToString();
            setRunButtonEnabledState();
        }

        /// <summary>
        /// Shows up to six stand IDs from the register, using the same stop condition as the
        /// shapefile preview so the two lists can be compared side by side.
        /// </summary>
        private void populateStandIdPreview() {
            var standIds = _csvFileMgr.GetPreviewStandIds();
            var sb = new StringBuilder();
            var c = 0;
            foreach (var idString in standIds) {
                sb.AppendLine(idString);
                c++;
                if (c > 5) break;
            }
            previewStandIdValues.Text = sb.ToString();
        }

        /// <summary>
        /// The browser opens at the current folder only when that folder exists; a confirmed choice
        /// is written to the text box, which updates _outputDir.
        /// </summary>
        private void outputFoilderBtn_Click(object sender, EventArgs e) {
            using (var folderBrowserDialog1 = new FolderBrowserDialog()) {
                var dir = outputFolderTextBox.Text;
                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir)) {
                    folderBrowserDialog1.SelectedPath = dir;
                }
                folderBrowserDialog1.ShowNewFolderButton = true;
                if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) {
                    outputFolderTextBox.Text = folderBrowserDialog1.SelectedPath;
                }
            }
        }

        #endregion

        /// <summary>
        /// Typed edits and picker choices both end up in _outputDir, which is what the run uses.
        /// </summary>
        private void outputFolderTextBox_TextChanged(object sender, EventArgs e) {
            if (sender is TextBox) _outputDir = (sender as TextBox).Text;
        }


        private void BufferZonesDialog_Load(object sender, EventArgs e) {
        }

        /// <summary>
        /// Flags and outputs are reset, and Run and Close are disabled until completion. The inputs
        /// are reprojected to the chosen projection before the manager receives them. Run is
        /// enabled only with a non-empty list, so First always finds an item. Only selected items
        /// go to the manager, whose Execute becomes the DoWork handler and receives Argument as
        /// e.Argument.
        /// </summary>
        private void runButton_Click(object sender, EventArgs e) {
            _wasCancelled = false;
            cancelButton.Enabled = true;
            runButton.Enabled = false;
            closeButton.Enabled = false;
            NewShapeFileName = string.Empty;
            NewHeurekaCsvFileName = string.Empty;

            _currentCursor = Cursors.WaitCursor;
            Cursor = Cursors.WaitCursor;
            progressLabel.Text = "";
            progressBar1.Value = 0;
            updateInputDataProjections(_selectedProjection);

            // Select the first file as default, if none selected.
            if (_selectBufferFilesControl.FileList.Count(s => s.IsSelected) == 0) {
                _selectBufferFilesControl.FileList.First().IsSelected = true;
            }
            _bufferManager = new HeurekaBufferManager(_selectBufferFilesControl.FileList.Where(s => s.IsSelected).ToList(), 
                                                        StandFeatureSet, _standRegisterFile, 
                                                        ShapeFileStandIdColumnName, 
                                                        _outputDir, _minArea);
            _bufferManager.OnProgressChanged += notifyProgressChanged;

            initializeWorker();
            _backgroundWorker.DoWork += _bufferManager.Execute;
            _backgroundWorker.RunWorkerAsync(Argument);
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context it was started from,
        /// which is the UI thread because RunWorkerAsync is called from the click handler, so the
        /// controls can be updated directly.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            progressBar1.Value = e.ProgressPercentage;
            progressLabel.Text = e.UserState.ToString();
        }

        /// <summary>
        /// An error is shown and takes precedence over cancellation. Otherwise the result's string
        /// form is parsed as a bool; for example, true becomes "True" and parses as true. Only a
        /// true result shows the result form and publishes the output names. Buttons and cursor are
        /// restored in every branch.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                MessageBox.Show(e.Error.Message);
            }
            else {
                if (_wasCancelled || e.Cancelled) {
                    progressLabel.Text = "Cancelled";
                    progressBar1.Value = 0;
                }
                else {
                    var fileSaved = e.Result != null && bool.Parse(e.Result.ToString());
                    if (fileSaved) {
                        progressLabel.Text = "Completed successfully";
                    }
                    if (_bufferManager != null && fileSaved) {
                        using (var mf = new ResultMessageForm("Calculations Completed", Path.GetDirectoryName(_bufferManager.OutputCsvFileName))) {
                            mf.ShowDialog();
                        }
                        NewShapeFileName = _bufferManager.OutputShapeFileName;
                        NewHeurekaCsvFileName = _bufferManager.OutputCsvFileName;
                    }
                }
            }
            runButton.Enabled = true;
            closeButton.Enabled = true;
            cancelButton.Enabled = false;
            _currentCursor = Cursors.Default;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Reports the new status with the last percentage and is skipped when the status is
        /// unchanged or a cancel is pending.
        /// </summary>
        public void SetProgress(string status) {
            if (status != _lastStatus && !_backgroundWorker.CancellationPending) {
                _lastStatus = status;
                // Let the background worker handle the progress
                _backgroundWorker.ReportProgress(_lastPercent, status);
            }
        }

        /// <summary>
        /// Reports only a changed percentage and does not check for a pending cancel.
        /// </summary>
        public void SetProgress(int percent) {
            if (percent != _lastPercent) {
                _lastPercent = percent;
                // Let the background worker handle the progress
                _backgroundWorker.ReportProgress(percent);
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a changed percentage is reported even while a
        /// cancel is pending; only a status-only change is suppressed. The status is passed as both
        /// the first and the last argument to the external handler.
        /// </summary>
        public void SetProgress(int percent, string status) {
            if (percent != _lastPercent || status != _lastStatus && !_backgroundWorker.CancellationPending) {
                _lastPercent = percent;
                _lastStatus = status;
                // Let the background worker handle the progress
                _backgroundWorker.ReportProgress(percent, status);
                // Also send progress to DotSpatial progress handler, in case it exists
                if (_progressHandler != null) {
                    _progressHandler.Progress(status, percent, status);
                }
            }
        }

        /// <summary>
        /// During a run the form shows the wait cursor, so hovering over the enabled cancel button
        /// shows the default cursor to signal that the button can be clicked.
        /// </summary>
        private void cancelButton_MouseEnter(object sender, EventArgs e) {
            if (cancelButton.Enabled) {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Restores whichever cursor the run state last set, which is the wait cursor during a run
        /// and the default cursor afterwards.
        /// </summary>
        private void cancelButton_MouseLeave(object sender, EventArgs e) {
            this.Cursor = _currentCursor;
        }


        /// <summary>
        /// _minArea is overwritten on each edit with the box's DoubleValue.
        /// </summary>
        private void minAreaTextBox_TextChanged(object sender, EventArgs e) {
            _minArea = minAreaTextBox.DoubleValue;
        }

        /// <summary>
        /// The dialog opens with the current projection preselected. On OK the chosen projection's
        /// authority code is normalized, it is displayed, and the inputs are reprojected to it at
        /// once rather than only at run time.
        /// </summary>
        private void btnChangeProjection_Click(object sender, EventArgs e) {
            using (ProjectionSelectDialog dlg = new ProjectionSelectDialog()) {
                if (_selectedProjection != null) {
                    dlg.SelectedCoordinateSystem = _selectedProjection;
                }
                if (dlg.ShowDialog() == DialogResult.OK) {
                    _selectedProjection = dlg.SelectedCoordinateSystem;
                    GISHelpers.UpdateAuthorityCodeForKnowCoordinateSystem(_selectedProjection);
                    updateProjectionTextBox();
                    updateInputDataProjections(_selectedProjection);
                }
            }
        }

        /// <summary>
        /// Formats the projection as its name followed by authority and code, for example "Name
        /// (EPSG;1234)"; a null projection leaves the current text as it is.
        /// </summary>
        private void updateProjectionTextBox() {
            if (_selectedProjection != null) {
                _selectedProjectionTextBox.Text = _selectedProjection.Name +
                string.Format(" ({0};{1})", _selectedProjection.Authority, _selectedProjection.AuthorityCode);
            }
        }

        /// <summary>
        /// Reading StandFeatureSet first makes sure the stand file is loaded, so the field can then
        /// be used directly. Each feature set is reprojected in place only when its projection
        /// differs from the target. The authority code of each buffer projection is normalized
        /// before the comparison.
        /// </summary>
        private void updateInputDataProjections(ProjectionInfo proj) {

            if (StandFeatureSet != null && !GISHelpers.IsSameProjection(_standFeatureSet.Projection, proj)) {
                _standFeatureSet.Reproject(proj);
            }

            foreach (var bufferItem in _selectBufferFilesControl.FileList) {
                GISHelpers.UpdateAuthorityCodeForKnowCoordinateSystem(bufferItem.FeatureSet.Projection);
                if (!GISHelpers.IsSameProjection(bufferItem.FeatureSet, proj)) {
                    bufferItem.FeatureSet.Reproject(proj);
                }
            }
        }

        /// <summary>
        /// Opens the definition dialog for the first BlueClassBufferFileItem in the list; if there
        /// is none, nothing happens.
        /// </summary>
        private void editBlueClassDefButton_Click(object sender, EventArgs e) {
            
            if (_selectBufferFilesControl.FileList.Any(s => s is BlueClassBufferFileItem)) {
                using (var dlg = new BlueTargetClassDialog((BlueClassBufferFileItem)_selectBufferFilesControl.FileList.First(s => s is BlueClassBufferFileItem))) {
                    dlg.ShowDialog();
                }
            }
        }
    }
}
