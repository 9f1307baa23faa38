namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    partial class DoubleCombo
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoubleCombo));
            this._comboLeft = new System.Windows.Forms.ComboBox();
            this._comboRight = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _comboLeft
            // 
            this._comboLeft.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboLeft.FormattingEnabled = true;
            this._comboLeft.Items.AddRange(new object[] {
            resources.GetString("_comboLeft.Items"),
            resources.GetString("_comboLeft.Items1"),
            resources.GetString("_comboLeft.Items2")});
            resources.ApplyResources(this._comboLeft, "_comboLeft");
            this._comboLeft.Name = "_comboLeft";
            // 
            // _comboRight
            // 
            this._comboRight.FormattingEnabled = true;
            this._comboRight.Items.AddRange(new object[] {
            resources.GetString("_comboRight.Items"),
            resources.GetString("_comboRight.Items1"),
            resources.GetString("_comboRight.Items2")});
            resources.ApplyResources(this._comboRight, "_comboRight");
            this._comboRight.Name = "_comboRight";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // DoubleCombo
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this._comboRight);
            this.Controls.Add(this._comboLeft);
            this.Name = "DoubleCombo";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox _comboLeft;
        private System.Windows.Forms.ComboBox _comboRight;
        private System.Windows.Forms.Label label1;
    }
}
