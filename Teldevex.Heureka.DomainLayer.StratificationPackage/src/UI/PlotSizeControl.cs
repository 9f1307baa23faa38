/*
 * Pairs a decimal matrix editor for the stratification's plot radius table with a two-decimal spin
 * box for the plant plot radius. SetStratification fills both from the stratification. IsValid
 * checks only the matrix, so any radius the spin box can hold counts as valid.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Xml.Serialization;
namespace Teldevex.Heureka.DomainLayer.StratificationPackage.UI
{
    /// <summary>
    /// Edits the per-stratum plot radius table, which accepts decimals from 3 to 10, and one plant
    /// plot radius.
    /// </summary>
    public class PlotSizeControl : UserControl
    {

        private Stratification _stratification;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private MatrixControl matrixControl1;
        private NumericUpDown _plantPlotRadiusNumericUpDown;



        public PlotSizeControl()
        {
            InitializeComponent();
        }

        public void SetStratification(Stratification stratification)
        {
            _stratification = stratification;
            // With a null stratification, both editors keep the values they already showed.
            if (_stratification != null)
            {
                matrixControl1.Matrix = _stratification.PlotRadiusTable;
                // NumericUpDown throws ArgumentOutOfRangeException for a value outside its Minimum
                // and Maximum, so the stored radius must fit the range set in the resources.
                _plantPlotRadiusNumericUpDown.Value = (decimal)_stratification.PlantPlotRadius;
            }
        }

        /// <summary>
        /// Read from the spin box each time. This control never writes it back to the
        /// stratification.
        /// </summary>
        public double PlantPlotRadius
        {
            // Casting decimal to double gives the nearest double, so a two-decimal value such as
            // 2.35 is not held exactly.
            get { return (double) _plantPlotRadiusNumericUpDown.Value; }
        }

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
        /// The matrix accepts decimals from 3 to 10. The spin box gets two decimal places here, but
        /// its Minimum and Maximum are not set in this method, so they come from the resources or
        /// the control's defaults.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Teldevex.Heureka.DomainLayer.StratificationPackage.UI.PlotSizeControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this._plantPlotRadiusNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.matrixControl1 = new Teldevex.Heureka.DomainLayer.StratificationPackage.UI.MatrixControl();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._plantPlotRadiusNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._plantPlotRadiusNumericUpDown);
            this.panel1.Controls.Add(this.label1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _plantPlotRadiusNumericUpDown
            // 
            this._plantPlotRadiusNumericUpDown.DecimalPlaces = 2;
            resources.ApplyResources(this._plantPlotRadiusNumericUpDown, "_plantPlotRadiusNumericUpDown");
            this._plantPlotRadiusNumericUpDown.Name = "_plantPlotRadiusNumericUpDown";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // matrixControl1
            // 
            this.matrixControl1.AllowDecimals = true;
            resources.ApplyResources(this.matrixControl1, "matrixControl1");
            this.matrixControl1.Matrix = null;
            this.matrixControl1.MaxValue = 10D;
            this.matrixControl1.MinValue = 3D;
            this.matrixControl1.Name = "matrixControl1";
            // 
            // PlotSizeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.matrixControl1);
            this.Controls.Add(this.panel1);
            this.Name = "PlotSizeControl";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._plantPlotRadiusNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
