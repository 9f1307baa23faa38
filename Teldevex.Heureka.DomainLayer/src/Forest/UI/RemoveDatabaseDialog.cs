/*
 * Dialog that removes a whole forest or result database. The database is picked in the database
 * selection dialog; Remove checks its connection, tells a forest database from a result database
 * and hands it to the DatabaseRemover, which asks for confirmation and drops it.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    /// <summary>
    /// Dialog for removing a database.
    /// </summary>
    public class RemoveDatabaseDialog : HeurekaForm
    {
        /// <summary>
        /// The database picked last, or null.
        /// </summary>
        private DBInfo _dbInfo;
        private Label _databaseLabel;
        private TextBox _databaseTextBox;
        private Button _selectButton;
        private Button _removeButton;
        private Button _closeButton;

        public RemoveDatabaseDialog()
        {
            InitializeComponent();
        }

        private void _selectButton_Click(object sender, EventArgs e)
        {
            // The using block disposes the selection dialog once its DbInfo has been read;
            // cancelling keeps the earlier pick.
            using (SelectDbDialog dialog = new SelectDbDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _dbInfo = dialog.DbInfo;
                    // The box shows the connection string of the pick, not a name or type.
                    _databaseTextBox.Text = _dbInfo.ConnectionString;
                }
            }
        }

        /// <summary>
        /// The remover drops the database on a background worker, so success is told as soon as
        /// the removal has started.
        /// </summary>
        private void _removeButton_Click(object sender, EventArgs e)
        {
            // No pick yet, or one cleared after a removal, gives a null validator, which reports
            // the same invalid-connection message as a failed check.
            ConnectionValidator validator = _dbInfo == null ? null : ConnectionValidator.Create(_dbInfo.Provider, _dbInfo.ConnectionString);
            if (validator == null || !validator.IsConnectionValid())
            {
                MessageBox.Show(this, Resources.RemoveDatabaseDialogErrorInvalidConnection, Resources.RemoveDatabaseDialogConfirmationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Both checks block the UI thread through Result. The forest check runs first, so a
            // database that passes it is removed as a forest database, and the result check runs
            // only when it fails.
            DatabaseType type = validator.IsForestDb().Result ? DatabaseType.ForestDb : validator.IsResultDb().Result ? DatabaseType.ResultDb : DatabaseType.Unknown;
            if (type == DatabaseType.Unknown)
            {
                MessageBox.Show(this, Resources.RemoveDatabaseDialogErrorMessage, Resources.RemoveDatabaseDialogConfirmationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DatabaseRemover remover = new DatabaseRemover();
            // The remover gets the type detected above, not the type from the selection dialog,
            // together with the picked provider and connection string.
            if (remover.PromptRemove(new DBInfo(type, _dbInfo.Provider, _dbInfo.ConnectionString)))
            {
                MessageBox.Show(this, Resources.RemoveDatabaseDialogSuccessMessage, Resources.RemoveDatabaseDialogConfirmationCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Clearing the pick means a second Remove reports an invalid connection until
                // another database is selected.
                _dbInfo = null;
                _databaseTextBox.Text = string.Empty;
            }
            else if (remover.ErrorMessageExists())
            {
                // Only a recorded error message is shown; a false return without one shows nothing
                // and keeps the pick.
                MessageBox.Show(this, Resources.RemoveDatabaseDialogErrorMessage + Environment.NewLine + remover.ErrorMessage, Resources.RemoveDatabaseDialogConfirmationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void helpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resources.RemoveDatabaseDialog_helpPage);
        }

        /// <summary>
        /// Layout is set in code; Close is the CancelButton, so Escape or Close ends the dialog
        /// with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this._databaseLabel = new System.Windows.Forms.Label();
            this._databaseTextBox = new System.Windows.Forms.TextBox();
            this._selectButton = new System.Windows.Forms.Button();
            this._removeButton = new System.Windows.Forms.Button();
            this._closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _databaseLabel
            // 
            this._databaseLabel.AutoSize = true;
            this._databaseLabel.Location = new System.Drawing.Point(12, 15);
            this._databaseLabel.Name = "_databaseLabel";
            this._databaseLabel.Text = "Database:";
            // 
            // _databaseTextBox
            // 
            this._databaseTextBox.Location = new System.Drawing.Point(80, 12);
            this._databaseTextBox.Name = "_databaseTextBox";
            this._databaseTextBox.ReadOnly = true;
            this._databaseTextBox.Size = new System.Drawing.Size(300, 20);
            // 
            // _selectButton
            // 
            this._selectButton.Location = new System.Drawing.Point(386, 10);
            this._selectButton.Name = "_selectButton";
            this._selectButton.Size = new System.Drawing.Size(75, 23);
            this._selectButton.Text = "Select...";
            this._selectButton.UseVisualStyleBackColor = true;
            this._selectButton.Click += new System.EventHandler(this._selectButton_Click);
            // 
            // _removeButton
            // 
            this._removeButton.Location = new System.Drawing.Point(305, 50);
            this._removeButton.Name = "_removeButton";
            this._removeButton.Size = new System.Drawing.Size(75, 23);
            this._removeButton.Text = "Remove";
            this._removeButton.UseVisualStyleBackColor = true;
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // _closeButton
            // 
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeButton.Location = new System.Drawing.Point(386, 50);
            this._closeButton.Name = "_closeButton";
            this._closeButton.Size = new System.Drawing.Size(75, 23);
            this._closeButton.Text = "Close";
            this._closeButton.UseVisualStyleBackColor = true;
            // 
            // RemoveDatabaseDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._closeButton;
            this.ClientSize = new System.Drawing.Size(473, 85);
            this.Controls.Add(this._databaseLabel);
            this.Controls.Add(this._databaseTextBox);
            this.Controls.Add(this._selectButton);
            this.Controls.Add(this._removeButton);
            this.Controls.Add(this._closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RemoveDatabaseDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE;
            this.Text = Resources.RemoveDatabaseDialogConfirmationCaption;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.helpButtonClicked);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
