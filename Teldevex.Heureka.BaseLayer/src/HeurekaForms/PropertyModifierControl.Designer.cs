namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    partial class PropertyModifierControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyModifierControl));
            this._propertyComboBox = new System.Windows.Forms.ComboBox();
            this._operandComboBox = new System.Windows.Forms.ComboBox();
            this._modifierTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // _propertyComboBox
            // 
            resources.ApplyResources(this._propertyComboBox, "_propertyComboBox");
            this._propertyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._propertyComboBox.FormattingEnabled = true;
            this._propertyComboBox.Name = "_propertyComboBox";
            // 
            // _operandComboBox
            // 
            resources.ApplyResources(this._operandComboBox, "_operandComboBox");
            this._operandComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._operandComboBox.FormattingEnabled = true;
            this._operandComboBox.Name = "_operandComboBox";
            // 
            // _modifierTextBox
            // 
            resources.ApplyResources(this._modifierTextBox, "_modifierTextBox");
            this._modifierTextBox.Name = "_modifierTextBox";
            // 
            // PropertyModifierControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._modifierTextBox);
            this.Controls.Add(this._operandComboBox);
            this.Controls.Add(this._propertyComboBox);
            this.Name = "PropertyModifierControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox _propertyComboBox;
        private System.Windows.Forms.ComboBox _operandComboBox;
        private System.Windows.Forms.TextBox _modifierTextBox;
    }
}
