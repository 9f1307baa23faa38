using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    partial class StandRegisterFileControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandRegisterFileControl));
            label1 = new System.Windows.Forms.Label();
            _standRegisterNoteTextBox = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            _standRegisterDescriptionTextBox = new System.Windows.Forms.TextBox();
            _selectStandregisterFileButton = new System.Windows.Forms.Button();
            lblYtor = new System.Windows.Forms.Label();
            _standRegisterPathTextBox = new System.Windows.Forms.TextBox();
            openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // _standRegisterNoteTextBox
            // 
            resources.ApplyResources(_standRegisterNoteTextBox, "_standRegisterNoteTextBox");
            _standRegisterNoteTextBox.Name = "_standRegisterNoteTextBox";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // _standRegisterDescriptionTextBox
            // 
            resources.ApplyResources(_standRegisterDescriptionTextBox, "_standRegisterDescriptionTextBox");
            _standRegisterDescriptionTextBox.Name = "_standRegisterDescriptionTextBox";
            // 
            // _selectStandregisterFileButton
            // 
            resources.ApplyResources(_selectStandregisterFileButton, "_selectStandregisterFileButton");
            _selectStandregisterFileButton.Name = "_selectStandregisterFileButton";
            _selectStandregisterFileButton.UseVisualStyleBackColor = true;
            _selectStandregisterFileButton.Click += _selectStandRegisterFileButton_Click;
            // 
            // lblYtor
            // 
            resources.ApplyResources(lblYtor, "lblYtor");
            lblYtor.Name = "lblYtor";
            // 
            // _standRegisterPathTextBox
            // 
            resources.ApplyResources(_standRegisterPathTextBox, "_standRegisterPathTextBox");
            _standRegisterPathTextBox.Name = "_standRegisterPathTextBox";
            _standRegisterPathTextBox.ReadOnly = true;
            // 
            // openFileDialog1
            // 
            resources.ApplyResources(openFileDialog1, "openFileDialog1");
            // 
            // StandRegisterFileControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(label1);
            Controls.Add(_standRegisterNoteTextBox);
            Controls.Add(label5);
            Controls.Add(_standRegisterDescriptionTextBox);
            Controls.Add(_selectStandregisterFileButton);
            Controls.Add(lblYtor);
            Controls.Add(_standRegisterPathTextBox);
            MaximumSize = new System.Drawing.Size(655, 120);
            Name = "StandRegisterFileControl";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label label1;
        private TextBox _standRegisterNoteTextBox;
        private Label label5;
        private TextBox _standRegisterDescriptionTextBox;
        private Button _selectStandregisterFileButton;
        private Label lblYtor;
        private TextBox _standRegisterPathTextBox;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;                
    }
}
