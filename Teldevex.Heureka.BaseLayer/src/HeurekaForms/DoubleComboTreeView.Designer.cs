namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    partial class DoubleComboTreeView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoubleComboTreeView));
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxTree2 = new Teldevex.Heureka.BaseLayer.HeurekaForms.ComboBoxTree();
            this.comboBoxTree1 = new Teldevex.Heureka.BaseLayer.HeurekaForms.ComboBoxTree();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // 
            // comboBoxTree2
            // 
            this.comboBoxTree2.AbsoluteChildrenSelectableOnly = true;
            this.comboBoxTree2.BranchSeparator = null;
            this.comboBoxTree2.Imagelist = null;
            resources.ApplyResources(this.comboBoxTree2, "comboBoxTree2");
            this.comboBoxTree2.Name = "comboBoxTree2";

            // 
            // comboBoxTree1
            // 
            this.comboBoxTree1.AbsoluteChildrenSelectableOnly = true;
            this.comboBoxTree1.BranchSeparator = null;
            this.comboBoxTree1.Imagelist = null;
            resources.ApplyResources(this.comboBoxTree1, "comboBoxTree1");
            this.comboBoxTree1.Name = "comboBoxTree1";

            // 
            // DoubleComboTreeView
            // 
            this.Controls.Add(this.comboBoxTree2);
            this.Controls.Add(this.comboBoxTree1);
            this.Controls.Add(this.label1);
            this.Name = "DoubleComboTreeView";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private ComboBoxTree comboBoxTree1;
        private ComboBoxTree comboBoxTree2;
    }
}
