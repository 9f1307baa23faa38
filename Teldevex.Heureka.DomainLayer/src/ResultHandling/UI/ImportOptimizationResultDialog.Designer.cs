namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    partial class ImportOptimizationResultDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportOptimizationResultDialog));
            label1 = new System.Windows.Forms.Label();
            _browseOptimizationFileButton = new System.Windows.Forms.Button();
            _optimizationFileTextBox = new System.Windows.Forms.TextBox();
            panel2 = new System.Windows.Forms.Panel();
            _okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            label3 = new System.Windows.Forms.Label();
            _optimizationNameTextBox = new System.Windows.Forms.TextBox();
            _simulationLabel = new System.Windows.Forms.Label();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // _browseOptimizationFileButton
            // 
            resources.ApplyResources(_browseOptimizationFileButton, "_browseOptimizationFileButton");
            _browseOptimizationFileButton.Name = "_browseOptimizationFileButton";
            _browseOptimizationFileButton.UseVisualStyleBackColor = true;
            _browseOptimizationFileButton.Click += _browseOptimizationFileButton_Click;
            // 
            // _optimizationFileTextBox
            // 
            resources.ApplyResources(_optimizationFileTextBox, "_optimizationFileTextBox");
            _optimizationFileTextBox.Name = "_optimizationFileTextBox";
            // 
            // panel2
            // 
            panel2.Controls.Add(_okButton);
            panel2.Controls.Add(cancelButton);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // _okButton
            // 
            resources.ApplyResources(_okButton, "_okButton");
            _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            _okButton.Name = "_okButton";
            _okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // _optimizationNameTextBox
            // 
            resources.ApplyResources(_optimizationNameTextBox, "_optimizationNameTextBox");
            _optimizationNameTextBox.Name = "_optimizationNameTextBox";
            // 
            // _simulationLabel
            // 
            resources.ApplyResources(_simulationLabel, "_simulationLabel");
            _simulationLabel.Name = "_simulationLabel";
            // 
            // ImportOptimizationResultDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(_simulationLabel);
            Controls.Add(_optimizationNameTextBox);
            Controls.Add(label3);
            Controls.Add(panel2);
            Controls.Add(_browseOptimizationFileButton);
            Controls.Add(_optimizationFileTextBox);
            Controls.Add(label1);
            Name = "ImportOptimizationResultDialog";
            Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            HelpButtonClicked += ImportOptimizationResultDialog_HelpButtonClicked;
            panel2.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _browseOptimizationFileButton;
        private System.Windows.Forms.TextBox _optimizationFileTextBox;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox _optimizationNameTextBox;
        private System.Windows.Forms.Label _simulationLabel;
    }
}
