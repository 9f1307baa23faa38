/*
 * Adds a cell-size field to the kNN import dialog and passes its value to the reader. The base
 * constructor builds the shared controls before this InitializeComponent adds the field.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Import.KNN.UI
{
    /// <summary>
    /// Imports a kNN file in the second format, one row a raster cell of the given size, as a stand
    /// register with one stand a cell.
    /// </summary>
    public class ImportKNNDialog2 : ImportKNNDialog
    {
        private Label _cellSizeLabel;
        private NumericUpDown _cellSizeNumericUpDown;

        public ImportKNNDialog2()
        {
            InitializeComponent();
        }

        protected override KNNReader CreateReader()
        {
            // The value is limited to 1–1000, with 25 as the default, and is converted from
            // decimal to double.
            return new KNNReader((double)_cellSizeNumericUpDown.Value);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportKNNDialog2));
            this._cellSizeLabel = new System.Windows.Forms.Label();
            this._cellSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this._cellSizeNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _cellSizeLabel
            // 
            resources.ApplyResources(this._cellSizeLabel, "_cellSizeLabel");
            this._cellSizeLabel.Name = "_cellSizeLabel";
            // 
            // _cellSizeNumericUpDown
            // 
            resources.ApplyResources(this._cellSizeNumericUpDown, "_cellSizeNumericUpDown");
            this._cellSizeNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._cellSizeNumericUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this._cellSizeNumericUpDown.Name = "_cellSizeNumericUpDown";
            this._cellSizeNumericUpDown.Value = new decimal(new int[] { 25, 0, 0, 0 });
            // 
            // ImportKNNDialog2
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._cellSizeLabel);
            this.Controls.Add(this._cellSizeNumericUpDown);
            this.Name = "ImportKNNDialog2";
            ((System.ComponentModel.ISupportInitialize)(this._cellSizeNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
