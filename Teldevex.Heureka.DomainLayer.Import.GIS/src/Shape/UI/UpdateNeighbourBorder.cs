/*
 * Runs the neighbour calculation for the active project's analysis area. The constructor finds
 * that area and throws if it or its forest database is missing. OK runs an AdjacenciesCommand
 * through the environment's command manager and writes the reported counts to the result label. It
 * locks the dialog against a rerun only when the command completes.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.SpatialRelations;

namespace Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI
{
    /// <summary>
    /// Recalculates which treatment units of the active analysis area share a border, and how long
    /// it is, from their polygons: AdjacenciesCommand writes the TreatmentUnitNeighbour rows.
    /// </summary>
    public class UpdateNeighbourBorder : HeurekaForm
    {
        private readonly AnalysisArea _analysisArea;

        private Label _infoLabel;
        private Label _resultLabel;
        private Button _okButton;
        private Button _cancelButton;

        /// <summary>
        /// Throws when the active project has no analysis area with a forest database.
        /// </summary>
        public UpdateNeighbourBorder()
        {
            InitializeComponent();

            _analysisArea = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
            if (_analysisArea == null || _analysisArea.ForestDb == null)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // The command gets both the forest database and the area whose treatment units it
            // processes.
            var command = new AdjacenciesCommand(_analysisArea.ForestDb, _analysisArea);
            Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(command);

            // The counts stay on the dialog, which Cancel (now reading Close) then closes.
            _resultLabel.Text = string.Format("{0} polygons, {1} neighbours.", command.NumberOfPolygons(), command.FoundNeighbours);
            // If the command does not complete, OK stays enabled so it can be run again. The label
            // still shows the counts the command reported.
            if (command.Completed)
            {
                _okButton.Enabled = false;
                _cancelButton.Text = "Close";
            }
        }

        /// <summary>
        /// Only the Cancel button sets a DialogResult, so OK never closes the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateNeighbourBorder));
            this._infoLabel = new System.Windows.Forms.Label();
            this._resultLabel = new System.Windows.Forms.Label();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _infoLabel
            // 
            resources.ApplyResources(this._infoLabel, "_infoLabel");
            this._infoLabel.Name = "_infoLabel";
            // 
            // _resultLabel
            // 
            resources.ApplyResources(this._resultLabel, "_resultLabel");
            this._resultLabel.Name = "_resultLabel";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // UpdateNeighbourBorder
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._infoLabel);
            this.Controls.Add(this._resultLabel);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateNeighbourBorder";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
