/*
 * Edits the result database target of a project. LoadProject reads the project's
 * ResultConfiguration, shows its TargetDb in the text box and subscribes to the project's
 * PropertyChanged. Picking a database through SelectDbDialog writes TargetDb. The property-change
 * handler then refreshes the text box and rebuilds the upgrade handler, which may immediately run
 * a modal database upgrade.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public partial class ResultConfigurationControl : ProjectItemEditor
    {
        /// <summary>
        /// May be null when no project is loaded or the project has no ResultConfiguration.
        /// </summary>
        private ResultConfiguration _resultConfig;
        private string[] _requiredTables;
        private bool _dbCanBeEmpty;
        /// <summary>
        /// Built for the current target database; set to null when creation or upgrade throws.
        /// </summary>
        private ResultDBUpgradeHandler _resultDbUpgradeHandler;

        /// <summary>
        /// A call with no arguments binds here rather than to the optional-parameter overload,
        /// because C# prefers the candidate that needs no default arguments.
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
            // Example: Width 400 and text box X 100 give 222 with the browse button and 297
            // without. It runs once, with the width at construction time.
            targetDatabaseTextBox.Width = this.Width - targetDatabaseTextBox.Location.X - (browseButtonShowing ? 78 : 3);
        }

        public override void LoadProject(IProject project)
        {
            // Unsubscribes from the old project before base.LoadProject replaces Project, so
            // changes in the old project no longer update this control and the handler is not
            // added twice.
            if (Project != null)
            {
                ((Project)Project).PropertyChanged -= _project_PropertyChanged;
            }

            base.LoadProject(project);
            _resultConfig = (ResultConfiguration)(Project?.GetItem(typeof(ResultConfiguration)));
            // May show an upgrade progress dialog before the text box is filled.
            updateResultDBHandler();
            // A Type of 0 is treated like no target and shows an empty box.
            if (_resultConfig == null || _resultConfig.TargetDb == null || _resultConfig.TargetDb.Type == 0)
            {
                targetDatabaseTextBox.Text = "";
            }
            else
            {
                try
                {
                    targetDatabaseTextBox.Text = _resultConfig.TargetDb.ToString();
                }
                catch (Exception)
                {
                    // Falls back to the raw connection string when formatting the DBInfo throws.
                    targetDatabaseTextBox.Text = "Invalid connection string: " + _resultConfig.TargetDb.ConnectionString;
                }
            }

            if (Project != null)
            {
                ((Project)Project).PropertyChanged += _project_PropertyChanged;
            }
        }

        /// <summary>
        /// Values are only stored here and read when the select dialog opens, so this must be
        /// called before the user picks a database.
        /// </summary>
        public void SetRequiredTables(bool canBeEmpty, params string[] requiredTables)
        {
            _requiredTables = requiredTables;
            _dbCanBeEmpty = canBeEmpty;
        }

        public override int PreferredOrder
        {
            get
            {
                return 2;
            }
        }

        private void selectTargetLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            setResultDb(sender);
        }

        private void browseDbButton_Click(object sender, EventArgs e)
        {
            setResultDb(sender);
        }

        private void setResultDb(object sender)
        {
            try
            {
                SelectDbDialog selectDbDialog = new SelectDbDialog();
                selectDbDialog.Write = true;
                selectDbDialog.DatabaseType = HeurekaDBType.Result;
                selectDbDialog.SetRequiredTables(_dbCanBeEmpty, _requiredTables);
                // The dialog starts from the current target when one exists.
                if (_resultConfig != null && _resultConfig.TargetDb != null)
                {
                    selectDbDialog.ConnectionType = _resultConfig.TargetDb.Type;
                    selectDbDialog.ConnectionString = _resultConfig.TargetDb.ConnectionString;
                }
                if (selectDbDialog.ShowDialog() == DialogResult.OK)
                {
                    var info = new DBInfo(selectDbDialog.ConnectionType, selectDbDialog.ConnectionString);
                    // The text box is not updated here; _project_PropertyChanged refreshes it when
                    // the project reports the TargetDb change. Any exception, including from the
                    // dialog, is shown in an ErrorDialog.
                    _resultConfig.TargetDb = info;
                }
            }
            catch (Exception e)
            {
                new ErrorDialog(e, true).ShowDialog();
            }
        }

        private void upgradeResultDbIfNeeded()
        {
            if (_resultDbUpgradeHandler != null && _resultDbUpgradeHandler.DbRequiresUpgrades())
            {
                ProgressForm pf = new ProgressForm(_resultDbUpgradeHandler);
                pf.ShowDialog();
                // Errors from the upgrade run are shown to the user, owned by the parent control.
                if (pf.Error != null)
                {
                    ErrorDialog ed = new ErrorDialog(pf.Error, true);
                    ed.ShowDialog(this.Parent);
                }
            }
        }

        private void _project_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only TargetDb changes on a ResultConfiguration are handled; the displayed text is
            // taken from _resultConfig.
            if (sender is ResultConfiguration)
            {
                if (e.PropertyName == nameof(ResultConfiguration.TargetDb))
                {
                    targetDatabaseTextBox.Text = _resultConfig.TargetDb != null ? _resultConfig.TargetDb.ToString() : string.Empty;
                    updateResultDBHandler();
                }
            }
        }

        private void updateResultDBHandler(DBInfo info = null)
        {
            // With no DBInfo available, the previous handler is left in place.
            if ((info ?? _resultConfig?.TargetDb) == null)
            {
                return;
            }

            try
            {
                _resultDbUpgradeHandler = new ResultDBUpgradeHandler(info ?? _resultConfig.TargetDb);
                upgradeResultDbIfNeeded();
            }
            catch (Exception)
            {
                // Failures here are swallowed, so no upgrade is offered until the target changes
                // again.
                _resultDbUpgradeHandler = null;
            }
        }
    }
}
