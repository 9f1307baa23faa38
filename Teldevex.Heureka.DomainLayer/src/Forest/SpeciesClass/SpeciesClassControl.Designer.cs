namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass
{
    partial class SpeciesClassControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpeciesClassControl));
            this.classColorPanel = new System.Windows.Forms.Panel();
            this.classNameTextBox = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.speciesListBox = new System.Windows.Forms.ListBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // classColorPanel
            // 
            this.classColorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.classColorPanel, "classColorPanel");
            this.classColorPanel.Name = "classColorPanel";
            this.classColorPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.classColorPanel_MouseDown);
            // 
            // classNameTextBox
            // 
            resources.ApplyResources(this.classNameTextBox, "classNameTextBox");
            this.classNameTextBox.Name = "classNameTextBox";
            this.classNameTextBox.TextChanged += new System.EventHandler(this.classNameTextBox_TextChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.speciesListBox);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // speciesListBox
            // 
            this.speciesListBox.AllowDrop = true;
            resources.ApplyResources(this.speciesListBox, "speciesListBox");
            this.speciesListBox.Name = "speciesListBox";
            this.speciesListBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.speciesListBox_DragDrop);
            this.speciesListBox.DragEnter += new System.Windows.Forms.DragEventHandler(this.speciesListBox_DragEnter);
            this.speciesListBox.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.speciesListBox_QueryContinueDrag);
            this.speciesListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.speciesListBox_MouseDown);
            // 
            // SpeciesClassControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.classColorPanel);
            this.Controls.Add(this.classNameTextBox);
            this.Name = "SpeciesClassControl";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel classColorPanel;
        private System.Windows.Forms.TextBox classNameTextBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListBox speciesListBox;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
