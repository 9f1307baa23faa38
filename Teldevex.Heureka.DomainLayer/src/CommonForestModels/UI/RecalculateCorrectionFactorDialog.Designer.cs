namespace Teldevex.Heureka.DomainLayer.CommonForestModels.UI
{
    partial class RecalculateCorrectionFactorDialog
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
            this.label1 = new System.Windows.Forms.Label();
            this._weightNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this._calculateButton = new System.Windows.Forms.Button();
            this._closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._weightNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Weight of the measured heights (0-1):";
            // 
            // _weightNumericUpDown
            // 
            this._weightNumericUpDown.DecimalPlaces = 2;
            this._weightNumericUpDown.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this._weightNumericUpDown.Location = new System.Drawing.Point(220, 13);
            this._weightNumericUpDown.Maximum = new decimal(new int[] { 1, 0, 0, 0 });
            this._weightNumericUpDown.Name = "_weightNumericUpDown";
            this._weightNumericUpDown.Size = new System.Drawing.Size(60, 20);
            this._weightNumericUpDown.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            // 
            // _calculateButton
            // 
            this._calculateButton.Location = new System.Drawing.Point(124, 48);
            this._calculateButton.Name = "_calculateButton";
            this._calculateButton.Size = new System.Drawing.Size(75, 23);
            this._calculateButton.Text = "Calculate";
            this._calculateButton.UseVisualStyleBackColor = true;
            this._calculateButton.Click += new System.EventHandler(this._calculateButton_Click);
            // 
            // _closeButton
            // 
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeButton.Location = new System.Drawing.Point(205, 48);
            this._closeButton.Name = "_closeButton";
            this._closeButton.Size = new System.Drawing.Size(75, 23);
            this._closeButton.Text = "Close";
            this._closeButton.UseVisualStyleBackColor = true;
            this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
            // 
            // RecalculateCorrectionFactorDialog
            // 
            this.AcceptButton = this._calculateButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._closeButton;
            this.ClientSize = new System.Drawing.Size(292, 83);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._weightNumericUpDown);
            this.Controls.Add(this._calculateButton);
            this.Controls.Add(this._closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RecalculateCorrectionFactorDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Calculate correction factors";
            ((System.ComponentModel.ISupportInitialize)(this._weightNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown _weightNumericUpDown;
        private System.Windows.Forms.Button _calculateButton;
        private System.Windows.Forms.Button _closeButton;
    }
}
