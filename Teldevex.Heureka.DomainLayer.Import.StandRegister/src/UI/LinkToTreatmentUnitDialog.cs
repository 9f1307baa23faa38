/*
 * A dialog that lists the stand registers in the active analysis area's forest database and the
 * areas of that analysis area. StandRegisterLinker then links the chosen register to the treatment
 * units of the chosen area. The register list is read once in the constructor through a
 * short-lived forest context and is bound by StandRegisterId. The area list holds the Area objects
 * themselves. On OK the dialog reports how many units were linked; when some found no stand with
 * the same id, it lists up to twenty of them, then closes with OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    /// <summary>
    /// Links a stand register of the forest database to the treatment units of an area of the
    /// active analysis area (StandRegisterLinker).
    /// </summary>
    public class LinkToTreatmentUnitDialog : HeurekaForm
    {
        /// <summary>
        /// Set in the constructor; the OK click takes the linker's forest database from it.
        /// </summary>
        private readonly AnalysisArea _analysisArea;

        private Label _standRegisterLabel;
        private ComboBox _standRegisterComboBox;
        private Label _areaLabel;
        private ComboBox _areaComboBox;
        private Button _okButton;
        private Button _cancelButton;

        /// <summary>
        /// Throws when the active project has no analysis area with a forest database.
        /// </summary>
        public LinkToTreatmentUnitDialog()
        {
            // Runs before the forest database check, so the combo boxes exist before they are
            // filled.
            InitializeComponent();

            _analysisArea = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
            if (_analysisArea == null || _analysisArea.ForestDb == null)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }

            // The context is disposed when this block ends, but ToList has already read the
            // registers, so the bound list no longer needs it.
            using (var context = _analysisArea.ForestDb.CreateForestContext())
            {
                // Set before DataSource so that the binding uses these members when the list is
                // attached.
                _standRegisterComboBox.DisplayMember = "Description";
                _standRegisterComboBox.ValueMember = "StandRegisterId";
                _standRegisterComboBox.DataSource = context.StandRegisters
                    .Select(sr => new { sr.StandRegisterId, sr.Description }).ToList();
            }
            foreach (Area area in _analysisArea.Areas)
            {
                _areaComboBox.Items.Add(area);
            }
            _areaComboBox.DisplayMember = "Description";
            // With no areas the combo keeps no selection, and OK then does nothing.
            if (_areaComboBox.Items.Count > 0)
            {
                _areaComboBox.SelectedIndex = 0;
            }
        }

        private void LinkToTreatmentUnitDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resources.LinkToTreatmentUnitDialog_helpButtonClicked);
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // If no register or no area is selected, the click returns without a message.
            if (_standRegisterComboBox.SelectedValue == null || _areaComboBox.SelectedItem == null)
            {
                return;
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                var linker = new StandRegisterLinker(_analysisArea.ForestDb);
                // SelectedValue is the StandRegisterId of the chosen item, cast back to int; the
                // result is the number of units linked.
                int linked = linker.LinkToArea((int)_standRegisterComboBox.SelectedValue, (Area)_areaComboBox.SelectedItem);
                Cursor = Cursors.Default;

                string message = string.Format("{0} treatment units linked to the stand register.", linked);
                if (linker.NotLinked.Count > 0)
                {
                    // Only the first 20 entries are listed; for example, 35 unlinked units show
                    // the count 35 followed by 20 entries.
                    message += Environment.NewLine + string.Format("{0} have no stand of the same id: {1}", linker.NotLinked.Count,
                        string.Join(", ", linker.NotLinked.Take(20)));
                }
                MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog(this);
            }
            finally
            {
                // Restores the cursor even when linking throws.
                Cursor = Cursors.Default;
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkToTreatmentUnitDialog));
            this._standRegisterLabel = new System.Windows.Forms.Label();
            this._standRegisterComboBox = new System.Windows.Forms.ComboBox();
            this._areaLabel = new System.Windows.Forms.Label();
            this._areaComboBox = new System.Windows.Forms.ComboBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _standRegisterLabel
            // 
            resources.ApplyResources(this._standRegisterLabel, "_standRegisterLabel");
            this._standRegisterLabel.Name = "_standRegisterLabel";
            // 
            // _standRegisterComboBox
            // 
            resources.ApplyResources(this._standRegisterComboBox, "_standRegisterComboBox");
            this._standRegisterComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._standRegisterComboBox.Name = "_standRegisterComboBox";
            // 
            // _areaLabel
            // 
            resources.ApplyResources(this._areaLabel, "_areaLabel");
            this._areaLabel.Name = "_areaLabel";
            // 
            // _areaComboBox
            // 
            resources.ApplyResources(this._areaComboBox, "_areaComboBox");
            this._areaComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._areaComboBox.Name = "_areaComboBox";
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
            // LinkToTreatmentUnitDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._standRegisterLabel);
            this.Controls.Add(this._standRegisterComboBox);
            this.Controls.Add(this._areaLabel);
            this.Controls.Add(this._areaComboBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LinkToTreatmentUnitDialog";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.LinkToTreatmentUnitDialog_HelpButtonClicked);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
