namespace Teldevex.Heureka.DomainLayer.AppSettings.UI
{
    partial class MapSettingsControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapSettingsControl));
            this.label1 = new System.Windows.Forms.Label();
            this._projectionPanel = new global::System.Windows.Forms.Panel();
            this.panel1 = new global::System.Windows.Forms.Panel();
            this._webMapComboBox = new System.Windows.Forms.ComboBox();
            this._specificMapRadioButton = new global::System.Windows.Forms.RadioButton();
            this._lastMapRadioButton = new global::System.Windows.Forms.RadioButton();
            this._noMapRadioButton = new global::System.Windows.Forms.RadioButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _projectionPanel
            // 
            resources.ApplyResources(this._projectionPanel, "_projectionPanel");
            this._projectionPanel.Name = "_projectionPanel";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._webMapComboBox);
            this.panel1.Controls.Add(this._specificMapRadioButton);
            this.panel1.Controls.Add(this._lastMapRadioButton);
            this.panel1.Controls.Add(this._noMapRadioButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _webMapComboBox
            // 
            this._webMapComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._webMapComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._webMapComboBox, "_webMapComboBox");
            this._webMapComboBox.Name = "_webMapComboBox";
            // 
            // _specificMapRadioButton
            // 
            resources.ApplyResources(this._specificMapRadioButton, "_specificMapRadioButton");
            this._specificMapRadioButton.Name = "_specificMapRadioButton";
            this._specificMapRadioButton.TabStop = true;
            this._specificMapRadioButton.UseVisualStyleBackColor = true;
            this._specificMapRadioButton.CheckedChanged += new System.EventHandler(this._specificMapRadioButton_CheckedChanged);
            // 
            // _lastMapRadioButton
            // 
            resources.ApplyResources(this._lastMapRadioButton, "_lastMapRadioButton");
            this._lastMapRadioButton.Name = "_lastMapRadioButton";
            this._lastMapRadioButton.TabStop = true;
            this._lastMapRadioButton.UseVisualStyleBackColor = true;
            // 
            // _noMapRadioButton
            // 
            resources.ApplyResources(this._noMapRadioButton, "_noMapRadioButton");
            this._noMapRadioButton.Name = "_noMapRadioButton";
            this._noMapRadioButton.TabStop = true;
            this._noMapRadioButton.UseVisualStyleBackColor = true;
            // 
            // MapSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._projectionPanel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Name = "MapSettingsControl";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Label label1;
        private global::System.Windows.Forms.Panel _projectionPanel;
        private global::System.Windows.Forms.Panel panel1;
        private global::System.Windows.Forms.ComboBox _webMapComboBox;
        private global::System.Windows.Forms.RadioButton _specificMapRadioButton;
        private global::System.Windows.Forms.RadioButton _lastMapRadioButton;
        private global::System.Windows.Forms.RadioButton _noMapRadioButton;
    }
}
