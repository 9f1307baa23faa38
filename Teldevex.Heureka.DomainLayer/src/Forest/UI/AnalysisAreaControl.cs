/*
 * Shows and edits the forest database of a project's analysis area. LoadProject moves the
 * PropertyChanged subscription to the new project, caches the area and fills the read-only text
 * box. The link label or the browse button, whichever the constructor enabled, opens a database
 * selection dialog through setForestDb. After the user picks a database, the text box is refreshed
 * only by _project_PropertyChanged, when a ForestDb change arrives with an AnalysisArea as sender.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.Database.Common;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public class AnalysisAreaControl : ProjectItemEditor
    {
        /// <summary>
        /// Set in LoadProject; null when no project is loaded or the project holds no AnalysisArea
        /// item.
        /// </summary>
        AnalysisArea? _analysisArea;

        private IContainer? components;
        private LinkLabel selectForestDbLinkLabel;
        private TextBox forestDbtextBox;
        private Label label4;
        private Button browseDbButton;

        public AnalysisAreaControl()
        {
            InitializeComponent();
            this.selectForestDbLinkLabel.Visible = true;
            this.selectForestDbLinkLabel.Enabled = true;
            this.browseDbButton.Visible = false;
            this.browseDbButton.Enabled = false;
            adjustTextBoxWidth(false);
        }

        /// <summary>
        /// Exactly one of the link label and the browse button is shown and enabled, and the text
        /// box is sized to match.
        /// </summary>
        public AnalysisAreaControl(bool showBrowseButton = false)
        {
            InitializeComponent();
            this.selectForestDbLinkLabel.Visible = !showBrowseButton;
            this.selectForestDbLinkLabel.Enabled = !showBrowseButton;
            this.browseDbButton.Visible = showBrowseButton;
            this.browseDbButton.Enabled = showBrowseButton;
            adjustTextBoxWidth(showBrowseButton);
        }

        /// <summary>
        /// Stretches the box to the control's right edge, keeping 78 pixels for the browse button
        /// or 3 otherwise; with Width 400 and X 100 this gives 222 or 297.
        /// </summary>
        private void adjustTextBoxWidth(bool browseButtonShowing)
        {
            forestDbtextBox.Width = Width - forestDbtextBox.Location.X -
                (browseButtonShowing ? 78 : 3);
        }


        /// <summary>
        /// Sets the project.
        /// </summary>
        /// <param name="project"></param>
        public override void LoadProject(IProject project)
        {
            // Detaches from the previous project first, so reloading leaves no handler on the old
            // one.
            if (Project != null)
            {
                ((Project)Project).PropertyChanged -= _project_PropertyChanged;
            }

            base.LoadProject(project);
            this._analysisArea = Project == null ? null : (AnalysisArea?)Project.GetItem(typeof(AnalysisArea));

            if (_analysisArea != null)
            {
                // A missing database, or one with no provider, shows as an empty field with the
                // invalid tint.
                if (_analysisArea.ForestDb == null || _analysisArea.ForestDb.Provider == DbProvider.Unknown)
                {
                    this.forestDbtextBox.Text = "";
                    updateDbColor(false);
                }
                else
                {
                    this.forestDbtextBox.Text = _analysisArea.ForestDb.ToString();
                    updateDbColor(_analysisArea.ForestDbValid);
                }

            }

            if (Project != null)
            {
                ((Project)Project).PropertyChanged += _project_PropertyChanged;
            }
        }

        /// <summary>
        /// Editor order preference
        /// </summary>
        public override int PreferredOrder { get { return 1; } }

        private void selectForestDbLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            setForestDb(sender);
        }

        private void browseDbButton_Click(object sender, EventArgs e)
        {
            setForestDb(sender);
            
        }

        /// <summary>
        /// Serves both the link and the button; the sender argument is not read.
        /// </summary>
        private void setForestDb(object sender)
        {
            try
            {
                SelectDbDialog dlg = new SelectDbDialog();
                dlg.Write = true;
                dlg.SetRequiredTables(false, ForestManager.RequiredTables);
                dlg.DatabaseType = DatabaseType.ForestDb;

                // Preselects the current connection in the dialog when one is set.
                if (_analysisArea.ForestDb != null && _analysisArea.ForestDb.Provider != DbProvider.Unknown)
                {
                    dlg.ConnectionProvider = _analysisArea.ForestDb.Provider;
                    dlg.ConnectionString = _analysisArea.ForestDb.ConnectionString;
                }

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ((Project)Project).PropertyChanged -= _project_PropertyChanged;
                    ((Project)Project).PropertyChanged += _project_PropertyChanged;
                    // Only OK replaces ForestDb, with a new DBInfo built from the dialog's type,
                    // provider and connection string; cancelling changes nothing.
                    DBInfo forestDb = new DBInfo(dlg.DatabaseType, dlg.ConnectionProvider, dlg.ConnectionString);
                    // The project-folder choice names the project's Databases/ForestDb.db, as File › New
                    // does, and makes it as File › New does (schema and default data) where it is missing.
                    if (dlg.DbInfo is { IsDatabaseCreated: false })
                    {
                        string filepath = Path.Combine(((Project)Project).Directory, "Databases",
                                                       Path.ChangeExtension(DatabaseType.ForestDb.ToString(), "db"));
                        forestDb.ConnectionString = DbConnectionStringBuilder.Sqlite(filepath);
                        if (!File.Exists(filepath))
                        {
                            CreateForestDBTinyDialog createDialog = new CreateForestDBTinyDialog();
                            if (createDialog.ShowDialog() != DialogResult.Yes)
                                return;
                            Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                            using (ForestDbContext dbContext = ForestDbContextFactory.CreateSqliteContext(filepath))
                                dbContext.CreateDatabase();
                            var imported = Task.Run(() => DatabaseDataImporter.ImportData(forestDb, createDialog.IncludeDemoData)).Result;
                            if (!imported.IsSuccess)
                                throw imported.Error;
                        }
                    }
                    _analysisArea.ForestDb = forestDb;
                }

            }
            catch (Exception ex)
            {
                // Any exception from building or showing the dialog, or from storing its result,
                // is shown here instead of propagating.
                new ErrorDialog(ex, true).ShowDialog();
            }
        }

        private void _project_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            AnalysisArea? analysisArea = sender as AnalysisArea;
            // Ignores every change except ForestDb raised with an AnalysisArea as sender.
            if (analysisArea != null && e.PropertyName == "ForestDb")
            {
                this.forestDbtextBox.Text = _analysisArea.ForestDb.ToString();
                updateDbColor(analysisArea.ForestDbValid);
            }
        }

        private void updateDbColor(bool valid)
        {
            // Valid databases get the normal control background; invalid or missing ones get a
            // fixed tint.
            forestDbtextBox.BackColor = valid ? SystemColors.Control : Color.FromArgb(192, 128, 128);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, positions and sizes come from the resource file through ApplyResources; only
        /// names, event wiring, read-only state and transparency are set in code.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AnalysisAreaControl));
            this.selectForestDbLinkLabel = new LinkLabel();
            this.forestDbtextBox = new TextBox();
            this.label4 = new Label();
            this.browseDbButton = new Button();
            this.SuspendLayout();
            // 
            // selectForestDbLinkLabel
            // 
            resources.ApplyResources(this.selectForestDbLinkLabel, "selectForestDbLinkLabel");
            this.selectForestDbLinkLabel.Name = "selectForestDbLinkLabel";
            this.selectForestDbLinkLabel.TabStop = true;
            this.selectForestDbLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.selectForestDbLinkLabel_LinkClicked);
            // 
            // forestDbtextBox
            // 
            resources.ApplyResources(this.forestDbtextBox, "forestDbtextBox");
            this.forestDbtextBox.Name = "forestDbtextBox";
            this.forestDbtextBox.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // browseDbButton
            // 
            resources.ApplyResources(this.browseDbButton, "browseDbButton");
            this.browseDbButton.Name = "browseDbButton";
            this.browseDbButton.UseVisualStyleBackColor = true;
            this.browseDbButton.Click += new EventHandler(this.browseDbButton_Click);
            // 
            // AnalysisAreaControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.browseDbButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.forestDbtextBox);
            this.Controls.Add(this.selectForestDbLinkLabel);
            this.Name = "AnalysisAreaControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
