/*
 * Edits three basal-area guide coefficients (a constant, a site-index coefficient and a
 * dominant-height coefficient) in text boxes inside one group box, whose caption callers set
 * through GroupBoxText. The values are held only as box text: each getter parses that text and
 * each setter formats a double into it. All layout and label text comes from the resources applied
 * in InitializeComponent.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
  public class HuginThinningGuideCoefficientsControl : UserControl
  {
    #region Fields

    #region Windows Forms Designer fields
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.GroupBox groupBox1;
    private Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit _dominantHeightNumEdit;
    private System.Windows.Forms.Label label3;
    private Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit _siteIndexNumEdit;
    private System.Windows.Forms.Label label2;
    private Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit _constantNumEdit;
    private System.Windows.Forms.Label label1;
    #endregion

    #endregion

    #region Construction and Destruction

    public HuginThinningGuideCoefficientsControl()
    {
      InitializeComponent();
    }
    #endregion

    #region Properties

    [Browsable(false)]
    public double Constant
    {
      get { return Convert.ToDouble(_constantNumEdit.Text); }
      set { _constantNumEdit.Text = value.ToString(); }
    }

    [Browsable(false)]
    public double SiteIndexCoefficient
    {
      get { return Convert.ToDouble(_siteIndexNumEdit.Text); }
      set { _siteIndexNumEdit.Text = value.ToString(); }
    }

    [Browsable(false)]
    public double DominantHeightCoefficient
    {
      get { return Convert.ToDouble(_dominantHeightNumEdit.Text); }
      set { _dominantHeightNumEdit.Text = value.ToString(); }
    }

    public string GroupBoxText
    {
      get { return this.groupBox1.Text; }
      set { this.groupBox1.Text = value; }
    }

    #endregion

    #region Methods

    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }
    #endregion

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI.HuginThinningGuideCoefficientsControl));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this._dominantHeightNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
      this.label3 = new System.Windows.Forms.Label();
      this._siteIndexNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
      this.label2 = new System.Windows.Forms.Label();
      this._constantNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this._dominantHeightNumEdit);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this._siteIndexNumEdit);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this._constantNumEdit);
      this.groupBox1.Controls.Add(this.label1);
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // _dominantHeightNumEdit
      // 
      this._dominantHeightNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Rational;
      resources.ApplyResources(this._dominantHeightNumEdit, "_dominantHeightNumEdit");
      this._dominantHeightNumEdit.Name = "_dominantHeightNumEdit";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // _siteIndexNumEdit
      // 
      this._siteIndexNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Rational;
      resources.ApplyResources(this._siteIndexNumEdit, "_siteIndexNumEdit");
      this._siteIndexNumEdit.Name = "_siteIndexNumEdit";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // _constantNumEdit
      // 
      this._constantNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Rational;
      resources.ApplyResources(this._constantNumEdit, "_constantNumEdit");
      this._constantNumEdit.Name = "_constantNumEdit";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // HuginThinningGuideCoefficientsControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBox1);
      this.Name = "HuginThinningGuideCoefficientsControl";
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
