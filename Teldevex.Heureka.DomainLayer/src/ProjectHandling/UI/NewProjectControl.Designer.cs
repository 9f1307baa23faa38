namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    partial class NewProjectControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button browseResultDbButton;
        private System.Windows.Forms.Button browseForestDbButton;
        private System.Windows.Forms.Button browseLocationButton;
        private System.Windows.Forms.ComboBox resultDbComboBox;
        private System.Windows.Forms.ComboBox forestDbComboBox;
        private System.Windows.Forms.ComboBox locationComboBox;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Label resultLabel;
        private System.Windows.Forms.Label forestLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolTip toolTip1;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewProjectControl));
            this.browseResultDbButton = new System.Windows.Forms.Button();
            this.browseForestDbButton = new System.Windows.Forms.Button();
            this.browseLocationButton = new System.Windows.Forms.Button();
            this.resultDbComboBox = new System.Windows.Forms.ComboBox();
            this.forestDbComboBox = new System.Windows.Forms.ComboBox();
            this.locationComboBox = new System.Windows.Forms.ComboBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.resultLabel = new System.Windows.Forms.Label();
            this.forestLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // browseResultDbButton
            // 
            resources.ApplyResources(this.browseResultDbButton, "browseResultDbButton");
            this.browseResultDbButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.data_view;
            this.browseResultDbButton.Name = "browseResultDbButton";
            this.browseResultDbButton.UseVisualStyleBackColor = true;
            this.browseResultDbButton.Click += new System.EventHandler(this.browseResultDbButton_Click);
            // 
            // browseForestDbButton
            // 
            resources.ApplyResources(this.browseForestDbButton, "browseForestDbButton");
            this.browseForestDbButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.data_view;
            this.browseForestDbButton.Name = "browseForestDbButton";
            this.browseForestDbButton.UseVisualStyleBackColor = true;
            this.browseForestDbButton.Click += new System.EventHandler(this.browseForestDbButton_Click);
            // 
            // browseLocationButton
            // 
            resources.ApplyResources(this.browseLocationButton, "browseLocationButton");
            this.browseLocationButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.browse;
            this.browseLocationButton.Name = "browseLocationButton";
            this.browseLocationButton.UseVisualStyleBackColor = true;
            this.browseLocationButton.Click += new System.EventHandler(this.browseLocationButton_Click);
            // 
            // resultDbComboBox
            // 
            resources.ApplyResources(this.resultDbComboBox, "resultDbComboBox");
            this.resultDbComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resultDbComboBox.FormattingEnabled = true;
            this.resultDbComboBox.Name = "resultDbComboBox";
            this.resultDbComboBox.DropDown += new System.EventHandler(this.resultDbComboBox_DropDown);
            this.resultDbComboBox.SelectedIndexChanged += new System.EventHandler(this.resultDbComboBox_SelectedIndexChanged);
            // 
            // forestDbComboBox
            // 
            resources.ApplyResources(this.forestDbComboBox, "forestDbComboBox");
            this.forestDbComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.forestDbComboBox.FormattingEnabled = true;
            this.forestDbComboBox.Name = "forestDbComboBox";
            this.forestDbComboBox.DropDown += new System.EventHandler(this.forestDbComboBox_DropDown);
            this.forestDbComboBox.SelectedIndexChanged += new System.EventHandler(this.forestDbComboBox_SelectedIndexChanged);
            // 
            // locationComboBox
            // 
            resources.ApplyResources(this.locationComboBox, "locationComboBox");
            this.locationComboBox.FormattingEnabled = true;
            this.locationComboBox.Name = "locationComboBox";
            this.locationComboBox.SelectedIndexChanged += new System.EventHandler(this.locationComboBox_SelectedIndexChanged);
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            // 
            // resultLabel
            // 
            resources.ApplyResources(this.resultLabel, "resultLabel");
            this.resultLabel.Name = "resultLabel";
            // 
            // forestLabel
            // 
            resources.ApplyResources(this.forestLabel, "forestLabel");
            this.forestLabel.Name = "forestLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // NewProjectControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.browseResultDbButton);
            this.Controls.Add(this.browseForestDbButton);
            this.Controls.Add(this.browseLocationButton);
            this.Controls.Add(this.resultDbComboBox);
            this.Controls.Add(this.forestDbComboBox);
            this.Controls.Add(this.locationComboBox);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.resultLabel);
            this.Controls.Add(this.forestLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "NewProjectControl";
            this.Load += new System.EventHandler(this.NewProjectControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
