/*
 * Hosts a single matrix editor. SetStratification hands that editor the stratification's
 * plots-per-stand table, and IsValid passes on the editor's verdict. The class has no event
 * handlers or save step of its own, so whether edits reach the stratification depends on how
 * MatrixControl handles the table it is given.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using Teldevex.Heureka.DomainLayer.StratificationPackage.UI;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
    /// <summary>
    /// Edits the plots-per-stand table of the stratification. The matrix control is set to accept
    /// values from 1 to 20.
    /// </summary>
    public class PlotDistributionControl : UserControl
    {

        /// <summary>
        /// Set by each SetStratification call and read only there, for the null check.
        /// </summary>
        private Stratification _stratification;

        private System.ComponentModel.IContainer components;
        private MatrixControl matrixControl1;

        public PlotDistributionControl()
        {
            InitializeComponent();
        }

        public void SetStratification(Stratification stratification)
        {
            _stratification = stratification;
            // If the stratification is null, the matrix keeps whatever table it already showed.
            if (_stratification != null)
            {
                matrixControl1.Matrix = _stratification.NoOfPlotsPerStandTable;
            }
        }

        /// <summary>
        /// Validity is decided by the matrix control alone.
        /// </summary>
        public bool IsValid()
        {
            return matrixControl1.IsValid();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The 1 to 20 limits are set while Matrix is still null. A table arrives only later,
        /// through SetStratification.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Teldevex.Heureka.DomainLayer.StratificationPackage.UI.PlotDistributionControl));
            this.matrixControl1 = new Teldevex.Heureka.DomainLayer.StratificationPackage.UI.MatrixControl();
            this.SuspendLayout();
            // 
            // matrixControl1
            // 
            resources.ApplyResources(this.matrixControl1, "matrixControl1");
            this.matrixControl1.Matrix = null;
            this.matrixControl1.MaxValue = 20D;
            this.matrixControl1.MinValue = 1D;
            this.matrixControl1.Name = "matrixControl1";
            // 
            // PlotDistributionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.matrixControl1);
            this.Name = "PlotDistributionControl";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
