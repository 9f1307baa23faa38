using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    partial class SelectResultTypesControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectResultTypesControl));
            ResultCollection resultCollection1 = new ResultCollection();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.resultControl1 = new ResultControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.saveResultVariableSettingsButton = new System.Windows.Forms.Button();
            this.loadResultVariableSettingsButton = new System.Windows.Forms.Button();
            this.selectFromSimulation = new System.Windows.Forms.Button();
            this.SetUserResultsButton = new System.Windows.Forms.Button();
            this.setAsDefaultButton = new System.Windows.Forms.Button();
            this.selectDefaultButton = new System.Windows.Forms.Button();
            this.selectNoneButton = new System.Windows.Forms.Button();
            this.selectAllButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.label1);
            this.panel3.Controls.Add(this.resultControl1);
            this.panel3.Name = "panel3";
            this.toolTip1.SetToolTip(this.panel3, resources.GetString("panel3.ToolTip"));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // resultControl1
            // 
            this.resultControl1.AbideMandatoryProperty = false;
            resources.ApplyResources(this.resultControl1, "resultControl1");
            this.resultControl1.AlwaysShowUserResults = false;
            this.resultControl1.Mode = ResultControl.SelectionMode.Types;
            this.resultControl1.MultipleSimulations = false;
            this.resultControl1.Name = "resultControl1";
            resultCollection1.ShowOnlyGeneratedResults = true;
            this.resultControl1.ResultVariables = resultCollection1;
            this.resultControl1.SelectedOptimization = null;
            this.resultControl1.SelectedSimulation = null;
            this.resultControl1.ShowOnlyGeneratedResults = true;
            this.toolTip1.SetToolTip(this.resultControl1, resources.GetString("resultControl1.ToolTip"));
            this.resultControl1.UserDefinedColumnAlias = null;
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.saveResultVariableSettingsButton);
            this.panel2.Controls.Add(this.loadResultVariableSettingsButton);
            this.panel2.Controls.Add(this.selectFromSimulation);
            this.panel2.Controls.Add(this.SetUserResultsButton);
            this.panel2.Controls.Add(this.setAsDefaultButton);
            this.panel2.Controls.Add(this.selectDefaultButton);
            this.panel2.Controls.Add(this.selectNoneButton);
            this.panel2.Controls.Add(this.selectAllButton);
            this.panel2.Name = "panel2";
            this.toolTip1.SetToolTip(this.panel2, resources.GetString("panel2.ToolTip"));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Name = "label2";
            this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // saveResultVariableSettingsButton
            // 
            resources.ApplyResources(this.saveResultVariableSettingsButton, "saveResultVariableSettingsButton");
            this.saveResultVariableSettingsButton.BackColor = System.Drawing.Color.Transparent;
            this.saveResultVariableSettingsButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.disk_blue_window;
            this.saveResultVariableSettingsButton.Name = "saveResultVariableSettingsButton";
            this.toolTip1.SetToolTip(this.saveResultVariableSettingsButton, resources.GetString("saveResultVariableSettingsButton.ToolTip"));
            this.saveResultVariableSettingsButton.UseVisualStyleBackColor = true;
            this.saveResultVariableSettingsButton.Click += new System.EventHandler(this.saveResultVariableSettingsButton_Click);
            // 
            // loadResultVariableSettingsButton
            // 
            resources.ApplyResources(this.loadResultVariableSettingsButton, "loadResultVariableSettingsButton");
            this.loadResultVariableSettingsButton.BackColor = System.Drawing.Color.Transparent;
            this.loadResultVariableSettingsButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.OpenFile;
            this.loadResultVariableSettingsButton.Name = "loadResultVariableSettingsButton";
            this.toolTip1.SetToolTip(this.loadResultVariableSettingsButton, resources.GetString("loadResultVariableSettingsButton.ToolTip"));
            this.loadResultVariableSettingsButton.UseVisualStyleBackColor = true;
            this.loadResultVariableSettingsButton.Click += new System.EventHandler(this.loadResultVariableSettingsButton_Click);
            // 
            // selectFromSimulation
            // 
            resources.ApplyResources(this.selectFromSimulation, "selectFromSimulation");
            this.selectFromSimulation.Name = "selectFromSimulation";
            this.toolTip1.SetToolTip(this.selectFromSimulation, resources.GetString("selectFromSimulation.ToolTip"));
            this.selectFromSimulation.UseVisualStyleBackColor = true;
            this.selectFromSimulation.Click += new System.EventHandler(this.selectFromSimulation_Click);
            // 
            // SetUserResultsButton
            // 
            resources.ApplyResources(this.SetUserResultsButton, "SetUserResultsButton");
            this.SetUserResultsButton.Name = "SetUserResultsButton";
            this.toolTip1.SetToolTip(this.SetUserResultsButton, resources.GetString("SetUserResultsButton.ToolTip"));
            this.SetUserResultsButton.UseVisualStyleBackColor = true;
            this.SetUserResultsButton.Click += new System.EventHandler(this.SetUserResultsButton_Click);
            // 
            // setAsDefaultButton
            // 
            resources.ApplyResources(this.setAsDefaultButton, "setAsDefaultButton");
            this.setAsDefaultButton.Name = "setAsDefaultButton";
            this.toolTip1.SetToolTip(this.setAsDefaultButton, resources.GetString("setAsDefaultButton.ToolTip"));
            this.setAsDefaultButton.UseVisualStyleBackColor = true;
            this.setAsDefaultButton.Click += new System.EventHandler(this.setAsDefaultButton_Click);
            // 
            // selectDefaultButton
            // 
            resources.ApplyResources(this.selectDefaultButton, "selectDefaultButton");
            this.selectDefaultButton.Name = "selectDefaultButton";
            this.toolTip1.SetToolTip(this.selectDefaultButton, resources.GetString("selectDefaultButton.ToolTip"));
            this.selectDefaultButton.UseVisualStyleBackColor = true;
            this.selectDefaultButton.Click += new System.EventHandler(this.selectDefaultButton_Click);
            // 
            // selectNoneButton
            // 
            resources.ApplyResources(this.selectNoneButton, "selectNoneButton");
            this.selectNoneButton.Name = "selectNoneButton";
            this.toolTip1.SetToolTip(this.selectNoneButton, resources.GetString("selectNoneButton.ToolTip"));
            this.selectNoneButton.UseVisualStyleBackColor = true;
            this.selectNoneButton.Click += new System.EventHandler(this.selectNoneButton_Click);
            // 
            // selectAllButton
            // 
            resources.ApplyResources(this.selectAllButton, "selectAllButton");
            this.selectAllButton.Name = "selectAllButton";
            this.toolTip1.SetToolTip(this.selectAllButton, resources.GetString("selectAllButton.ToolTip"));
            this.selectAllButton.UseVisualStyleBackColor = true;
            this.selectAllButton.Click += new System.EventHandler(this.selectAllButton_Click);
            // 
            // SelectResultTypesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Name = "SelectResultTypesControl";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.SelectResultTypesControl_Load);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label1;
        private ResultControl resultControl1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button setAsDefaultButton;
        private System.Windows.Forms.Button selectDefaultButton;
        private System.Windows.Forms.Button selectNoneButton;
        private System.Windows.Forms.Button selectAllButton;
        private System.Windows.Forms.Button SetUserResultsButton;
        private System.Windows.Forms.Button selectFromSimulation;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button loadResultVariableSettingsButton;
        private System.Windows.Forms.Button saveResultVariableSettingsButton;
        private System.Windows.Forms.Label label2;
    }
}
