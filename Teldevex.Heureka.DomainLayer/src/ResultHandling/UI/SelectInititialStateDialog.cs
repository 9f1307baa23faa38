/*
 * Shows a SelectPropertiesControl in a modal dialog so the user can choose result properties,
 * storing the choice under the InitialState identifier by default. OK sets DialogResult and then
 * saves the selection. Callers read the choice through ResultControl or SelectPropertiesControl,
 * and may pass a simulation so user node names in the tree follow it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.CommonForestModels.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class SelectInititialStateDialog : HeurekaForm
    {
        public SelectInititialStateDialog()
        {
            InitializeComponent();
            selectPropertiesControl1.MovePresetButtons(2);
            // Default key for the saved selection; the StoreIdentifier property can replace it
            // before the dialog is shown.
            selectPropertiesControl1.StoreIdentifier = "InitialState";
        }

        public ResultControl ResultControl
        {
            get
            {
                return selectPropertiesControl1.ResultControl;
            }
        }

        public SelectPropertiesControl SelectPropertiesControl
        {
            get { return selectPropertiesControl1; }
        }

        public Simulation Simulation
        {
            set
            {
                // Write-only, and the simulation is not kept: the setter only refreshes the node
                // names in the result tree from it.
                this.ResultControl.RefreshUserNodeNames(value);
            }
        }

        public string StoreIdentifier
        {
            get { return selectPropertiesControl1.StoreIdentifier; }
            set { selectPropertiesControl1.StoreIdentifier = value; }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it only after this handler returns, so
            // the save below still runs.
            this.DialogResult = DialogResult.OK;
            selectPropertiesControl1.SaveLastSelection();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #region Windows Form Designer generated code
        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectInititialStateDialog));
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            label2 = new System.Windows.Forms.Label();
            selectPropertiesControl1 = new Teldevex.Heureka.DomainLayer.Forest.UI.SelectPropertiesControl();
            SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // selectPropertiesControl1
            // 
            resources.ApplyResources(selectPropertiesControl1, "selectPropertiesControl1");
            selectPropertiesControl1.Name = "selectPropertiesControl1";
            // 
            // SelectInititialStateDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(selectPropertiesControl1);
            Controls.Add(label2);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SelectInititialStateDialog";
            ShowIcon = false;
            Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Silver;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label2;
        private SelectPropertiesControl selectPropertiesControl1;
    }
}
