/*
 * Lets the user pick the database that receives a project's results, shows it in a read-only text
 * box, and runs a schema update whenever that database is loaded or changed. LoadProject reads the
 * project's ResultConfiguration and subscribes to the project's PropertyChanged event. Either the
 * link label or the browse button opens SelectDbDialog, and a confirmed choice is written back
 * into the configuration. A reported TargetDb change then refreshes the text and calls
 * updateResultDBHandler again. _resultConfig is the state all of these share.
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public partial class ResultConfigurationControl : ProjectItemEditor
    {
        #region PrivateMembers

        /// <summary>
        /// Set only by LoadProject; it is null when no project is loaded or the project has no
        /// ResultConfiguration.
        /// </summary>
        private ResultConfiguration _resultConfig;
        /// <summary>
        /// Stored by SetRequiredTables and passed unchanged to SelectDbDialog when it opens.
        /// </summary>
        private string[] _requiredTables;
        private bool _dbCanBeEmpty;
        /// <summary>
        /// Checked for null before use; updateResultDBHandler clears it when the schema update
        /// throws.
        /// </summary>
        private ResultDBUpgradeHandler _resultDbUpgradeHandler;
        #endregion
        #region Constructors

        /// <summary>
        /// Shows the link label as the only selector, and the text box stops 3 pixels short of the
        /// right edge.
        /// </summary>
        public ResultConfigurationControl()
        {
            InitializeComponent();
            selectTargetLinkLabel.Visible = true;
            selectTargetLinkLabel.Enabled = true;
            browseDbButton.Visible = false;
            browseDbButton.Enabled = false;
            adjustTextBoxWidth(false);
        }
        /// <summary>
        /// Exactly one of the link label and the browse button is visible and enabled, depending on
        /// the flag.
        /// </summary>
        public ResultConfigurationControl(bool showBrowseButton = false)
        {
            InitializeComponent();
            selectTargetLinkLabel.Visible = !showBrowseButton;
            selectTargetLinkLabel.Enabled = !showBrowseButton;
            browseDbButton.Visible = showBrowseButton;
            browseDbButton.Enabled = showBrowseButton;
            adjustTextBoxWidth(showBrowseButton);
        }
        private void adjustTextBoxWidth(bool browseButtonShowing)
        {
            // With Width 400 and the box at X 100, the width is 222 when the button is showing
            // (400-100-78) and 297 when it is not (400-100-3).
            targetDatabaseTextBox.Width =
                Width - targetDatabaseTextBox.Location.X - (browseButtonShowing ? 78 : 3);
        }
        #endregion

        #region ProjectItemEditor Members

        public override void LoadProject(IProject project)
        {
            // Unsubscribes from the old project before base.LoadProject replaces it, so events
            // from a previous project no longer update this control.
            if (Project != null)
                ((ProjectHandling.Project)Project).PropertyChanged -= _project_PropertyChanged;

            base.LoadProject(project);

            _resultConfig = Project == null ? null : (ResultConfiguration)Project.GetItem(typeof(ResultConfiguration));
            updateResultDBHandler();
            // A TargetDb with Provider 0 is shown the same as no database: an empty text box.
            if (_resultConfig == null || _resultConfig.TargetDb == null || _resultConfig.TargetDb.Provider == 0)
                targetDatabaseTextBox.Text = "";
            else
            {
                try
                {
                    // ToString can throw for a malformed DBInfo, so the raw connection string is
                    // shown instead.
                    targetDatabaseTextBox.Text = _resultConfig.TargetDb.ToString();
                }
                catch (Exception)
                {
                    targetDatabaseTextBox.Text = "Invalid connection string: " + _resultConfig.TargetDb.ConnectionString;
                }
            }
            if (Project != null)
                ((ProjectHandling.Project)Project).PropertyChanged += _project_PropertyChanged;
        }

        /// <summary>
        /// Takes effect only for dialogs opened afterwards. Calling it with no table names stores
        /// an empty array.
        /// </summary>
        public void SetRequiredTables(bool canBeEmpty, params string[] requiredTables)
        {
            _requiredTables = requiredTables;
            _dbCanBeEmpty = canBeEmpty;
        }

        #endregion
        #region Properties

        public override int PreferredOrder => 2;

        #endregion
        #region EventHandlingMethods

        private void selectTargetLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            setResultDb(sender);
        }

        private void browseDbButton_Click(object sender, EventArgs e)
        {
            setResultDb(sender);
        }

        /// <summary>
        /// Does not set the text box itself; the text is refreshed when _project_PropertyChanged
        /// sees the TargetDb change.
        /// </summary>
        private void setResultDb(object sender)
        {
            try
            {
                SelectDbDialog diag = new SelectDbDialog();
                diag.Write = true;
                diag.DatabaseType = Teldevex.Heureka.BaseLayer.Database.Common.DatabaseType.ResultDb;
                diag.SetRequiredTables(_dbCanBeEmpty, _requiredTables);
                // Preselects the current provider and connection string so the dialog opens on the
                // existing choice.
                if (_resultConfig != null && _resultConfig.TargetDb != null)
                {
                    diag.ConnectionProvider = _resultConfig.TargetDb.Provider;
                    diag.ConnectionString = _resultConfig.TargetDb.ConnectionString;
                }
                if (diag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DBInfo info = new DBInfo(diag.DatabaseType, diag.ConnectionProvider, diag.ConnectionString);
                    // The project-folder choice names the project's Databases/ResultDb.db, as File › New
                    // does; the TargetDb setter creates its tables where they are missing.
                    if (diag.DbInfo is { IsDatabaseCreated: false })
                    {
                        string filepath = Path.Combine(((ProjectHandling.Project)Project).Directory, "Databases", Path.ChangeExtension(DatabaseType.ResultDb.ToString(), "db"));
                        Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                        info.ConnectionString = DbConnectionStringBuilder.Sqlite(filepath);
                    }
                    _resultConfig.TargetDb = info;
                }
            }
            catch (Exception err)
            {
                // Any failure while building, showing or applying the dialog is reported rather
                // than thrown to the link or button handler.
                new ErrorDialog(err, true).ShowDialog();
            }
        }

        private void upgradeResultDbIfNeeded()
        {
            // Opens the progress form only when a handler exists and it reports that upgrades are
            // pending. An error captured by the form is then shown, owned by Parent.
            if (null != _resultDbUpgradeHandler && _resultDbUpgradeHandler.DbRequiresUpgrades())
            {
                ProgressForm progress = new ProgressForm(_resultDbUpgradeHandler);
                progress.ShowDialog();
                if (progress.Error != null)
                {
                    ErrorDialog diag = new ErrorDialog(progress.Error, true);
                    diag.ShowDialog(Parent);
                }

            }
        }
        private void _project_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores every other sender and property. The text is read from _resultConfig, not
            // from the sender.
            if (
                sender is ResultConfiguration &&
                e.PropertyName == nameof(ResultConfiguration.TargetDb)
            )
            {
                targetDatabaseTextBox.Text = _resultConfig.TargetDb != null ? _resultConfig.TargetDb.ToString() : string.Empty;
                updateResultDBHandler();
            }
        }

        #endregion

        private void updateResultDBHandler(DBInfo info = null)
        {
            // An explicit info takes precedence over the configuration's TargetDb. If both are
            // null, the method returns and _resultDbUpgradeHandler keeps its value.
            var dbinfo = info ?? _resultConfig?.TargetDb;
            if (dbinfo == null)
                return;

            try
            {
                // Any exception from creating the context or updating the schema is swallowed
                // here.
                DatabaseMaintenance.UpdateIfNecessary(dbinfo.CreateResultContext());
            }
            catch (Exception)
            {
                _resultDbUpgradeHandler = null;
            }
        }
    }
}
