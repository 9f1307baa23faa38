namespace Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard {
    partial class NewProjectWizard {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewProjectWizard));
            this._wizardControl1 = new Crownwood.DotNetMagic.Controls.WizardControl();
            this._projectTypePage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this._dbPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this._newProjectControl = new Teldevex.Heureka.DomainLayer.ProjectHandling.UI.NewProjectControl();
            this._importForestPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.label1 = new System.Windows.Forms.Label();
            this._importerControlPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this._pricelistPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this._helpButton = new System.Windows.Forms.Button();
            this._dbPage.SuspendLayout();
            this._importForestPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // _wizardControl1
            // 
            resources.ApplyResources(this._wizardControl1, "_wizardControl1");
            this._wizardControl1.EnableFinishButton = Crownwood.DotNetMagic.Controls.Status.No;
            this._wizardControl1.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this._wizardControl1.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_wizardControl1.HeaderPanel.Dock")));
            this._wizardControl1.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("_wizardControl1.HeaderPanel.Location")));
            this._wizardControl1.HeaderPanel.Name = "_panelTop";
            this._wizardControl1.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("_wizardControl1.HeaderPanel.Size")));
            this._wizardControl1.HeaderPanel.TabIndex = ((int)(resources.GetObject("_wizardControl1.HeaderPanel.TabIndex")));
            this._wizardControl1.Name = "_wizardControl1";
            this._wizardControl1.Picture = global::Teldevex.Heureka.DomainLayer.Properties.Resources.heureka_logo_small;
            this._wizardControl1.SelectedIndex = 0;
            this._wizardControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this._wizardControl1.TrailerPanel.BackColor = System.Drawing.SystemColors.Control;
            this._wizardControl1.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_wizardControl1.TrailerPanel.Dock")));
            this._wizardControl1.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("_wizardControl1.TrailerPanel.Location")));
            this._wizardControl1.TrailerPanel.Name = "_panelBottom";
            this._wizardControl1.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("_wizardControl1.TrailerPanel.Size")));
            this._wizardControl1.TrailerPanel.TabIndex = ((int)(resources.GetObject("_wizardControl1.TrailerPanel.TabIndex")));
            this._wizardControl1.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this._projectTypePage,
            this._dbPage,
            this._importForestPage,
            this._importerControlPage,
            this._pricelistPage});
            this._wizardControl1.CancelClick += new System.EventHandler(this._wizardControl1_CancelClick);
            this._wizardControl1.FinishClick += new System.EventHandler(this._wizardControl1_FinishClick);
            this._wizardControl1.NextClick += new System.ComponentModel.CancelEventHandler(this._wizardControl1_NextClick);
            this._wizardControl1.BackClick += new System.ComponentModel.CancelEventHandler(this._wizardControl1_BackClick);
            // 
            // _projectTypePage
            // 
            resources.ApplyResources(this._projectTypePage, "_projectTypePage");
            this._projectTypePage.FullPage = false;
            this._projectTypePage.InactiveBackColor = System.Drawing.Color.Empty;
            this._projectTypePage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._projectTypePage.InactiveTextColor = System.Drawing.Color.Empty;
            this._projectTypePage.Name = "_projectTypePage";
            this._projectTypePage.SelectBackColor = System.Drawing.Color.Empty;
            this._projectTypePage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._projectTypePage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // _dbPage
            // 
            resources.ApplyResources(this._dbPage, "_dbPage");
            this._dbPage.Controls.Add(this._newProjectControl);
            this._dbPage.FullPage = false;
            this._dbPage.InactiveBackColor = System.Drawing.Color.Empty;
            this._dbPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._dbPage.InactiveTextColor = System.Drawing.Color.Empty;
            this._dbPage.Name = "_dbPage";
            this._dbPage.SelectBackColor = System.Drawing.Color.Empty;
            this._dbPage.Selected = false;
            this._dbPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._dbPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // _newProjectControl
            // 
            resources.ApplyResources(this._newProjectControl, "_newProjectControl");
            this._newProjectControl.ExistingProject = null;
            this._newProjectControl.Name = "_newProjectControl";
            // 
            // _importForestPage
            // 
            resources.ApplyResources(this._importForestPage, "_importForestPage");
            this._importForestPage.Controls.Add(this.label1);
            this._importForestPage.FullPage = false;
            this._importForestPage.InactiveBackColor = System.Drawing.Color.Empty;
            this._importForestPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._importForestPage.InactiveTextColor = System.Drawing.Color.Empty;
            this._importForestPage.Name = "_importForestPage";
            this._importForestPage.SelectBackColor = System.Drawing.Color.Empty;
            this._importForestPage.Selected = false;
            this._importForestPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._importForestPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _importerControlPage
            // 
            resources.ApplyResources(this._importerControlPage, "_importerControlPage");
            this._importerControlPage.FullPage = false;
            this._importerControlPage.InactiveBackColor = System.Drawing.Color.Empty;
            this._importerControlPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._importerControlPage.InactiveTextColor = System.Drawing.Color.Empty;
            this._importerControlPage.Name = "_importerControlPage";
            this._importerControlPage.SelectBackColor = System.Drawing.Color.Empty;
            this._importerControlPage.Selected = false;
            this._importerControlPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._importerControlPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // _pricelistPage
            // 
            resources.ApplyResources(this._pricelistPage, "_pricelistPage");
            this._pricelistPage.FullPage = false;
            this._pricelistPage.InactiveBackColor = System.Drawing.Color.Empty;
            this._pricelistPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this._pricelistPage.InactiveTextColor = System.Drawing.Color.Empty;
            this._pricelistPage.Name = "_pricelistPage";
            this._pricelistPage.SelectBackColor = System.Drawing.Color.Empty;
            this._pricelistPage.Selected = false;
            this._pricelistPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this._pricelistPage.SelectTextColor = System.Drawing.Color.Empty;
            this._pricelistPage.VisibleChanged += new System.EventHandler(this._pricelistPage_VisibleChanged);
            // 
            // _helpButton
            // 
            resources.ApplyResources(this._helpButton, "_helpButton");
            this._helpButton.Name = "_helpButton";
            this._helpButton.UseVisualStyleBackColor = true;
            this._helpButton.Click += new System.EventHandler(this._helpButton_Click);
            // 
            // NewProjectWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._helpButton);
            this.Controls.Add(this._wizardControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewProjectWizard";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.Load += new System.EventHandler(this.NewProjectWizard_Load);
            this._dbPage.ResumeLayout(false);
            this._importForestPage.ResumeLayout(false);
            this._importForestPage.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private Teldevex.Heureka.DomainLayer.ProjectHandling.UI.NewProjectControl _newProjectControl;
        private Crownwood.DotNetMagic.Controls.WizardControl _wizardControl1;
        private Crownwood.DotNetMagic.Controls.WizardPage _projectTypePage;
        private Crownwood.DotNetMagic.Controls.WizardPage _dbPage;
        private Crownwood.DotNetMagic.Controls.WizardPage _importForestPage;
        private Crownwood.DotNetMagic.Controls.WizardPage _pricelistPage;
        private System.Windows.Forms.Label label1;
        private Crownwood.DotNetMagic.Controls.WizardPage _importerControlPage;
        private System.Windows.Forms.Button _helpButton;
    }
}
