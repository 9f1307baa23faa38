namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    partial class SpeciesCodeDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpeciesCodeDialog));
            this._cancelButton = new System.Windows.Forms.Button();
            this._pinusButton = new System.Windows.Forms.Button();
            this._larchButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            //
            // _cancelButton
            //
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            //
            // _pinusButton
            //
            resources.ApplyResources(this._pinusButton, "_pinusButton");
            this._pinusButton.Name = "_pinusButton";
            this._pinusButton.UseVisualStyleBackColor = true;
            this._pinusButton.Click += new System.EventHandler(this._pinusButton_Click);
            //
            // _larchButton
            //
            resources.ApplyResources(this._larchButton, "_larchButton");
            this._larchButton.Name = "_larchButton";
            this._larchButton.UseVisualStyleBackColor = true;
            this._larchButton.Click += new System.EventHandler(this._larchButton_Click);
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // pictureBox1
            //
            this.pictureBox1.Image = global::Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties.Resources.help;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            //
            // SpeciesCodeDialog
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._larchButton);
            this.Controls.Add(this._pinusButton);
            this.Controls.Add(this._cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpeciesCodeDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Silver;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _pinusButton;
        private System.Windows.Forms.Button _larchButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
