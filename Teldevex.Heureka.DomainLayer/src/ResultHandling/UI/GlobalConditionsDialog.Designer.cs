namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    partial class GlobalConditionsDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalConditionsDialog));
            _cancelButton = new System.Windows.Forms.Button();
            _okButton = new System.Windows.Forms.Button();
            _conditionPropertyContainerControl1 = new ConditionPropertyContainerControl();
            SuspendLayout();
            // 
            // _cancelButton
            // 
            resources.ApplyResources(_cancelButton, "_cancelButton");
            _cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            _cancelButton.Name = "_cancelButton";
            _cancelButton.UseVisualStyleBackColor = true;
            // 
            // _okButton
            // 
            resources.ApplyResources(_okButton, "_okButton");
            _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            _okButton.Name = "_okButton";
            _okButton.UseVisualStyleBackColor = true;
            // 
            // _conditionPropertyContainerControl1
            // 
            resources.ApplyResources(_conditionPropertyContainerControl1, "_conditionPropertyContainerControl1");
            _conditionPropertyContainerControl1.Name = "_conditionPropertyContainerControl1";
            // 
            // GlobalConditionsDialog
            // 
            AcceptButton = _okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = _cancelButton;
            Controls.Add(_conditionPropertyContainerControl1);
            Controls.Add(_okButton);
            Controls.Add(_cancelButton);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GlobalConditionsDialog";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            FormClosing += GlobalConditionsDialog_FormClosing;
            ResumeLayout(false);
        }

        #endregion

        private ConditionPropertyContainerControl _conditionPropertyContainerControl1;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
    }
}
