/*
 * Lets the user edit before and after coefficients of the basal-area guide for six tree species,
 * one tab each. The constructor clones the passed settings and builds the tabs from that clone,
 * keeping each species configuration in its tab's Tag. On OK, the edits are copied from each tab's
 * species control back into those configurations. The caller then reads the result from
 * BasalAreaCalculatorSettings after a DialogResult of OK.
 */
#region Using directives

using System;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
  public class HuginThinningGuideCoefficientsDialog : Form
  {
    #region Fields

    private TreatmentModelControlTable.HuginThinningGuideSettings _basalAreaSettings;

    #region Windows Forms Designer fields
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button _okButton;
    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.TabControl tabControl1;
    private Label label1;

    #endregion

    #endregion

    #region Construction and Destruction

    public HuginThinningGuideCoefficientsDialog(TreatmentModelControlTable.HuginThinningGuideSettings basalAreaSettings)
    {
      InitializeComponent();
      this._basalAreaSettings = basalAreaSettings.Clone();
      loadTabs();
    }

    #endregion

    #region Properties

    public Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentModelControlTable.HuginThinningGuideSettings BasalAreaCalculatorSettings
    {
      get { return this._basalAreaSettings; }
    }

    #endregion

    #region Methods

    private void loadTabs()
    {
      tabControl1.TabPages.Add(createAndLoadTabPage(_basalAreaSettings.Pine));
      tabControl1.TabPages.Add(createAndLoadTabPage(_basalAreaSettings.Spruce));
      tabControl1.TabPages.Add(createAndLoadTabPage(_basalAreaSettings.Oak));
      tabControl1.TabPages.Add(createAndLoadTabPage(_basalAreaSettings.Beech));
      tabControl1.TabPages.Add(createAndLoadTabPage(_basalAreaSettings.Contorta));
      tabControl1.TabPages.Add(createAndLoadTabPage(_basalAreaSettings.Deciduous));
    }

    /// <summary>
    /// The Tag holds the same configuration object the control was built from, which is how
    /// _okButton_Click finds where to write each tab's edits.
    /// </summary>
    private TabPage createAndLoadTabPage(HuginThinningGuideSpeciesConfiguration spConfig)
    {
      TabPage page = new TabPage(spConfig.Species.ToString());
      HuginThinningGuideSpeciesControl control = new HuginThinningGuideSpeciesControl(spConfig);
      page.Controls.Add(control);
      page.Tag = spConfig;

      return page;
    }
    #endregion

    private void _okButton_Click(object sender, EventArgs e)
    {
      foreach (TabPage page in tabControl1.TabPages)
      {
        HuginThinningGuideSpeciesConfiguration cfg = page.Tag as HuginThinningGuideSpeciesConfiguration;
        if (cfg != null)
        {
          // Relies on createAndLoadTabPage adding the species control as the page's first and only
          // control; a page without such a control is skipped.
          HuginThinningGuideSpeciesControl sc = page.Controls[0] as HuginThinningGuideSpeciesControl;
          if (sc != null)
          {
            try
            {
              cfg.CoefficientsBefore = sc.GetBefore();
              cfg.CoefficientsAfter = sc.GetAfter();
            }
            catch (FormatException)
            {
              // An empty or unfinished coefficient box is refused, as the other guides' grids
              // refuse a cell: the tab is shown and the dialog stays open.
              tabControl1.SelectedTab = page;
              MessageBox.Show("Coefficient has invalid content.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              return;
            }
          }
        }
      }

      // The OK button has no DialogResult of its own, so setting it here is what closes the modal
      // dialog, and only after every tab has been copied.
      DialogResult = DialogResult.OK;
    }

    private void _cancelButton_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI.HuginThinningGuideCoefficientsDialog));
      this._okButton = new System.Windows.Forms.Button();
      this._cancelButton = new System.Windows.Forms.Button();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // _okButton
      // 
      resources.ApplyResources(this._okButton, "_okButton");
      this._okButton.Name = "_okButton";
      this._okButton.UseVisualStyleBackColor = true;
      this._okButton.Click += new System.EventHandler(this._okButton_Click);
      // 
      // _cancelButton
      // 
      resources.ApplyResources(this._cancelButton, "_cancelButton");
      this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._cancelButton.Name = "_cancelButton";
      this._cancelButton.UseVisualStyleBackColor = true;
      this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
      // 
      // tabControl1
      // 
      resources.ApplyResources(this.tabControl1, "tabControl1");
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // HuginThinningGuideCoefficientsDialog
      // 
      this.AcceptButton = this._okButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this._cancelButton;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.tabControl1);
      this.Controls.Add(this._cancelButton);
      this.Controls.Add(this._okButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "HuginThinningGuideCoefficientsDialog";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
