/*
 * Edits the VisualSettings object the caller passes in, holding its two colours and two plotting
 * limits in the form's controls until OK is clicked. On Load the values are copied into two
 * bordered panels, whose BackColor serves as the pending colour, and two numeric edits. Clicking a
 * panel opens a colour picker that replaces the panel's colour. OK parses both numbers first, then
 * writes each changed value back to the shared settings object; Cancel only sets DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.StandVis {
    /// <summary>
    /// Edits the given VisualSettings in place. Nothing is written back until OK is clicked.
    /// </summary>
    public class VisualSettingsDialog : HeurekaForm {
        
        /// <summary>
        /// The caller's own instance, not a copy, so the caller sees any changes after OK without
        /// reading anything back from the dialog.
        /// </summary>
        private VisualSettings _visualSettings;
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private Label label2;
        private Label label1;
        private GroupBox groupBox2;
        private Label label3;
        /// <summary>
        /// Set to Integer input in InitializeComponent and read with int.TryParse on OK.
        /// </summary>
        private NumEdit _maxStemsNumEdit;
        private Label label4;
        private NumEdit _maxAreaNumEdit;
        private Button _okButton;
        private Button _cancelButton;
        /// <summary>
        /// There is no separate colour field; the panels' BackColor is the only place a picked
        /// colour is kept before OK.
        /// </summary>
        private Panel _groundColorPanel;
        private Panel _ingrownTreePanel;        

        /// <summary>
        /// The settings are stored before the controls exist and are copied into them on Load.
        /// </summary>
        public VisualSettingsDialog(VisualSettings visualSettings) {
            _visualSettings = visualSettings;            
            InitializeComponent();
            
        }


        #region Events

        /// <summary>
        /// Load fires after InitializeComponent has created the controls, so they can be filled
        /// here.
        /// </summary>
        private void VisualSettingsDialog_Load(object sender, EventArgs e) {
            loadVisualSettings();
        }


        #endregion


        #region Private methods


        /// <summary>
        /// ToString and the Parse calls in the OK handler both use the current culture, so the
        /// decimal separator round-trips.
        /// </summary>
        private void loadVisualSettings() {
            _groundColorPanel.BackColor = _visualSettings.GroundColor;
            _ingrownTreePanel.BackColor = _visualSettings.IngrowthTreeColor;
            _maxAreaNumEdit.Text = _visualSettings.MaxAreaPlotted.ToString();
            _maxStemsNumEdit.Text = _visualSettings.MaxStemsPlotted.ToString();
        }


        /// <summary>
        /// Returns the passed colour when the picker is cancelled, so callers can assign the result
        /// without checking.
        /// </summary>
        private Color selectColor(Color defaultColor) {
            // The picker is seeded with the current colour so it opens on it; SolidColorOnly
            // limits the choice to solid colours.
            ColorDialog colorDialog = new ColorDialog();            
            colorDialog.FullOpen = true;
            colorDialog.SolidColorOnly = true;
            colorDialog.Color = defaultColor;
            DialogResult dialogRes = colorDialog.ShowDialog();
            if (dialogRes == DialogResult.OK) {
                return colorDialog.Color;
            } else {
                return defaultColor;
            }

        }


        #endregion

        /// <summary>
        /// Nothing has been written to the settings yet, so cancelling leaves them unchanged.
        /// </summary>
        private void _cancelButton_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Each property is assigned only when its value differs, so untouched fields record no
        /// change.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e) {
            // Both numbers are parsed before anything is written; on empty or non-numeric text
            // nothing is changed and DialogResult is not set.
            double maxArea;
            int maxStems;
            // The || short-circuits, so stems text is not parsed when the area text fails. For
            // example, area "abc" returns at once and the dialog stays open.
            if (!Double.TryParse(_maxAreaNumEdit.Text, out maxArea) || !int.TryParse(_maxStemsNumEdit.Text, out maxStems)) {
                return;
            }
            if (_visualSettings.IngrowthTreeColor != _ingrownTreePanel.BackColor) {
                _visualSettings.IngrowthTreeColor = _ingrownTreePanel.BackColor;
            }
            if (_visualSettings.GroundColor != _groundColorPanel.BackColor) {
                _visualSettings.GroundColor = _groundColorPanel.BackColor;
            }
            // Exact double comparison: an area of 1 is shown as "1", which parses back to 1.0, so
            // leaving it untouched records no change.
            if (_visualSettings.MaxAreaPlotted != maxArea) {
                _visualSettings.MaxAreaPlotted = maxArea;
            }
            if (_visualSettings.MaxStemsPlotted != maxStems) {
                _visualSettings.MaxStemsPlotted = maxStems;
            }
            // Setting DialogResult closes a form shown with ShowDialog.
            DialogResult = DialogResult.OK;
        }

        private void _groundColorPanel_Click(object sender, EventArgs e) {
            // A cancelled picker returns the panel's own colour, so the panel keeps its colour.
            _groundColorPanel.BackColor = selectColor(_groundColorPanel.BackColor);
        }

        private void _ingrownTreePanel_Click(object sender, EventArgs e) {
            _ingrownTreePanel.BackColor = selectColor(_ingrownTreePanel.BackColor);
        }

        #region windowsgenerated code

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and text come from the form's resources through ApplyResources. This method wires
        /// five handlers: Load, the two panel Clicks and the two button Clicks.
        /// </summary>
        private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisualSettingsDialog));
		    this.groupBox1 = new System.Windows.Forms.GroupBox();
		    this._ingrownTreePanel = new System.Windows.Forms.Panel();
		    this._groundColorPanel = new System.Windows.Forms.Panel();
		    this.label2 = new System.Windows.Forms.Label();
		    this.label1 = new System.Windows.Forms.Label();
		    this.groupBox2 = new System.Windows.Forms.GroupBox();
		    this._maxStemsNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
		    this.label4 = new System.Windows.Forms.Label();
		    this._maxAreaNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
		    this.label3 = new System.Windows.Forms.Label();
		    this._okButton = new System.Windows.Forms.Button();
		    this._cancelButton = new System.Windows.Forms.Button();
		    this.groupBox1.SuspendLayout();
		    this.groupBox2.SuspendLayout();
		    this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this._ingrownTreePanel);
			this.groupBox1.Controls.Add(this._groundColorPanel);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
		    resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// _ingrownTreePanel
			// 
			this._ingrownTreePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		    resources.ApplyResources(this._ingrownTreePanel, "_ingrownTreePanel");
			this._ingrownTreePanel.Name = "_ingrownTreePanel";
			this._ingrownTreePanel.Click += new System.EventHandler(this._ingrownTreePanel_Click);
			// 
			// _groundColorPanel
			// 
			this._groundColorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		    resources.ApplyResources(this._groundColorPanel, "_groundColorPanel");
			this._groundColorPanel.Name = "_groundColorPanel";
			this._groundColorPanel.Click += new System.EventHandler(this._groundColorPanel_Click);
			// 
			// label2
			// 
		    resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
		    resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this._maxStemsNumEdit);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this._maxAreaNumEdit);
			this.groupBox2.Controls.Add(this.label3);
		    resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// _maxStemsNumEdit
			// 
			this._maxStemsNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Integer;
		    resources.ApplyResources(this._maxStemsNumEdit, "_maxStemsNumEdit");
			this._maxStemsNumEdit.Name = "_maxStemsNumEdit";
			// 
			// label4
			// 
		    resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// _maxAreaNumEdit
			// 
			this._maxAreaNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Numeric;
		    resources.ApplyResources(this._maxAreaNumEdit, "_maxAreaNumEdit");
			this._maxAreaNumEdit.Name = "_maxAreaNumEdit";
			// 
			// label3
			// 
		    resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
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
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// VisualSettingsDialog
			// 
		    resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VisualSettingsDialog";
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
			this.Load += new System.EventHandler(this.VisualSettingsDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
        #endregion
    }
}
