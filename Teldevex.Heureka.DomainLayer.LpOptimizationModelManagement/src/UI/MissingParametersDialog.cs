/*
 * Dialog that shows a caller-supplied message with three buttons whose DialogResult values (Retry
 * for runTpgButton, OK for continue, Cancel) tell the caller which choice closed it. The
 * constructor stores the text, and the Load handler copies it into the label and sets the title to
 * the application's product name.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    public class MissingParametersDialog : Form
    {
        private readonly string _labelText;
        private System.ComponentModel.IContainer components;
        private Panel buttonPanel;
        private Button runTpgButton;
        private Button continueButton;
        private Button cancelButton;
        private Panel labelPanel;
        private PictureBox pictureBox1;
        private Label label1;

        public MissingParametersDialog(string labelText)
        {
            _labelText = labelText;
            InitializeComponent();
        }

        private void MissingParametersDialog_Load(object sender, EventArgs e)
        {
            Text = Application.ProductName;
            label1.Text = _labelText;
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(MissingParametersDialog));
            buttonPanel = new Panel();
            runTpgButton = new Button();
            continueButton = new Button();
            cancelButton = new Button();
            labelPanel = new Panel();
            label1 = new Label();
            pictureBox1 = new PictureBox();
            buttonPanel.SuspendLayout();
            labelPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // buttonPanel
            // 
            resources.ApplyResources(buttonPanel, "buttonPanel");
            buttonPanel.Controls.Add(runTpgButton);
            buttonPanel.Controls.Add(continueButton);
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Name = "buttonPanel";
            // 
            // runTpgButton
            // 
            resources.ApplyResources(runTpgButton, "runTpgButton");
            runTpgButton.DialogResult = DialogResult.Retry;
            runTpgButton.Name = "runTpgButton";
            runTpgButton.UseVisualStyleBackColor = true;
            // 
            // continueButton
            // 
            resources.ApplyResources(continueButton, "continueButton");
            continueButton.DialogResult = DialogResult.OK;
            continueButton.Name = "continueButton";
            continueButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // labelPanel
            // 
            resources.ApplyResources(labelPanel, "labelPanel");
            labelPanel.BackColor = System.Drawing.SystemColors.Window;
            labelPanel.Controls.Add(label1);
            labelPanel.Controls.Add(pictureBox1);
            labelPanel.Name = "labelPanel";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // MissingParametersDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(labelPanel);
            Controls.Add(buttonPanel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MissingParametersDialog";
            ShowIcon = false;
            TopMost = true;
            Load += MissingParametersDialog_Load;
            buttonPanel.ResumeLayout(false);
            labelPanel.ResumeLayout(false);
            labelPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
