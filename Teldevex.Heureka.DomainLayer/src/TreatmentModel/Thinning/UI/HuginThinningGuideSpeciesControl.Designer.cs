namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.UI
{
    partial class HuginThinningGuideSpeciesControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HuginThinningGuideSpeciesControl));
            this.basalAreaCalculatorCoefficientsControl1 = new HuginThinningGuideCoefficientsControl();
            this.basalAreaCalculatorCoefficientsControl2 = new HuginThinningGuideCoefficientsControl();
            this.basalAreaCalculatorCoefficientsControl3 = new HuginThinningGuideCoefficientsControl();
            this.basalAreaCalculatorCoefficientsControl4 = new HuginThinningGuideCoefficientsControl();
            this.label2 = new System.Windows.Forms.Label();
            this._afterFunc1CoefficientsControl = new HuginThinningGuideCoefficientsControl();
            this.label1 = new System.Windows.Forms.Label();
            this._beforeFunc1CoefficientsControl = new HuginThinningGuideCoefficientsControl();
            this._afterFunc2CoefficientsControl = new HuginThinningGuideCoefficientsControl();
            this._beforeFunc2CoefficientsControl = new HuginThinningGuideCoefficientsControl();
            this.SuspendLayout();
            // 
            // basalAreaCalculatorCoefficientsControl1
            // 
            this.basalAreaCalculatorCoefficientsControl1.Constant = 0D;
            this.basalAreaCalculatorCoefficientsControl1.DominantHeightCoefficient = 0D;
            this.basalAreaCalculatorCoefficientsControl1.GroupBoxText = "Function 1";
            resources.ApplyResources(this.basalAreaCalculatorCoefficientsControl1, "basalAreaCalculatorCoefficientsControl1");
            this.basalAreaCalculatorCoefficientsControl1.Name = "basalAreaCalculatorCoefficientsControl1";
            this.basalAreaCalculatorCoefficientsControl1.SiteIndexCoefficient = 0D;
            // 
            // basalAreaCalculatorCoefficientsControl2
            // 
            this.basalAreaCalculatorCoefficientsControl2.Constant = 0D;
            this.basalAreaCalculatorCoefficientsControl2.DominantHeightCoefficient = 0D;
            this.basalAreaCalculatorCoefficientsControl2.GroupBoxText = "Function 1";
            resources.ApplyResources(this.basalAreaCalculatorCoefficientsControl2, "basalAreaCalculatorCoefficientsControl2");
            this.basalAreaCalculatorCoefficientsControl2.Name = "basalAreaCalculatorCoefficientsControl2";
            this.basalAreaCalculatorCoefficientsControl2.SiteIndexCoefficient = 0D;
            // 
            // basalAreaCalculatorCoefficientsControl3
            // 
            this.basalAreaCalculatorCoefficientsControl3.Constant = 0D;
            this.basalAreaCalculatorCoefficientsControl3.DominantHeightCoefficient = 0D;
            this.basalAreaCalculatorCoefficientsControl3.GroupBoxText = "Function 1";
            resources.ApplyResources(this.basalAreaCalculatorCoefficientsControl3, "basalAreaCalculatorCoefficientsControl3");
            this.basalAreaCalculatorCoefficientsControl3.Name = "basalAreaCalculatorCoefficientsControl3";
            this.basalAreaCalculatorCoefficientsControl3.SiteIndexCoefficient = 0D;
            // 
            // basalAreaCalculatorCoefficientsControl4
            // 
            this.basalAreaCalculatorCoefficientsControl4.Constant = 0D;
            this.basalAreaCalculatorCoefficientsControl4.DominantHeightCoefficient = 0D;
            this.basalAreaCalculatorCoefficientsControl4.GroupBoxText = "Function 1";
            resources.ApplyResources(this.basalAreaCalculatorCoefficientsControl4, "basalAreaCalculatorCoefficientsControl4");
            this.basalAreaCalculatorCoefficientsControl4.Name = "basalAreaCalculatorCoefficientsControl4";
            this.basalAreaCalculatorCoefficientsControl4.SiteIndexCoefficient = 0D;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _afterFunc1CoefficientsControl
            // 
            this._afterFunc1CoefficientsControl.Constant = 0D;
            this._afterFunc1CoefficientsControl.DominantHeightCoefficient = 0D;
            this._afterFunc1CoefficientsControl.GroupBoxText = "Function 1";
            resources.ApplyResources(this._afterFunc1CoefficientsControl, "_afterFunc1CoefficientsControl");
            this._afterFunc1CoefficientsControl.Name = "_afterFunc1CoefficientsControl";
            this._afterFunc1CoefficientsControl.SiteIndexCoefficient = 0D;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _beforeFunc1CoefficientsControl
            // 
            this._beforeFunc1CoefficientsControl.Constant = 0D;
            this._beforeFunc1CoefficientsControl.DominantHeightCoefficient = 0D;
            this._beforeFunc1CoefficientsControl.GroupBoxText = "Function 1";
            resources.ApplyResources(this._beforeFunc1CoefficientsControl, "_beforeFunc1CoefficientsControl");
            this._beforeFunc1CoefficientsControl.Name = "_beforeFunc1CoefficientsControl";
            this._beforeFunc1CoefficientsControl.SiteIndexCoefficient = 0D;
            // 
            // _afterFunc2CoefficientsControl
            // 
            this._afterFunc2CoefficientsControl.Constant = 0D;
            this._afterFunc2CoefficientsControl.DominantHeightCoefficient = 0D;
            this._afterFunc2CoefficientsControl.GroupBoxText = "Function 2";
            resources.ApplyResources(this._afterFunc2CoefficientsControl, "_afterFunc2CoefficientsControl");
            this._afterFunc2CoefficientsControl.Name = "_afterFunc2CoefficientsControl";
            this._afterFunc2CoefficientsControl.SiteIndexCoefficient = 0D;
            // 
            // _beforeFunc2CoefficientsControl
            // 
            this._beforeFunc2CoefficientsControl.Constant = 0D;
            this._beforeFunc2CoefficientsControl.DominantHeightCoefficient = 0D;
            this._beforeFunc2CoefficientsControl.GroupBoxText = "Function 2";
            resources.ApplyResources(this._beforeFunc2CoefficientsControl, "_beforeFunc2CoefficientsControl");
            this._beforeFunc2CoefficientsControl.Name = "_beforeFunc2CoefficientsControl";
            this._beforeFunc2CoefficientsControl.SiteIndexCoefficient = 0D;
            // 
            // HuginThinningGuideSpeciesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this._afterFunc1CoefficientsControl);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._beforeFunc1CoefficientsControl);
            this.Controls.Add(this._afterFunc2CoefficientsControl);
            this.Controls.Add(this._beforeFunc2CoefficientsControl);
            this.Name = "HuginThinningGuideSpeciesControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private HuginThinningGuideCoefficientsControl basalAreaCalculatorCoefficientsControl1;
        private HuginThinningGuideCoefficientsControl basalAreaCalculatorCoefficientsControl2;
        private HuginThinningGuideCoefficientsControl basalAreaCalculatorCoefficientsControl3;
        private HuginThinningGuideCoefficientsControl basalAreaCalculatorCoefficientsControl4;
        private System.Windows.Forms.Label label2;
        private HuginThinningGuideCoefficientsControl _afterFunc1CoefficientsControl;
        private System.Windows.Forms.Label label1;
        private HuginThinningGuideCoefficientsControl _beforeFunc1CoefficientsControl;
        private HuginThinningGuideCoefficientsControl _afterFunc2CoefficientsControl;
        private HuginThinningGuideCoefficientsControl _beforeFunc2CoefficientsControl;
    }
}
