/*
 * Runs the correction factor recalculation for each root area with the weight from the numeric
 * field, then reports success or failure in a message box. While the awaited work runs, the click
 * handler disables the Calculate button and shows the wait cursor. The failure text it shows
 * depends on how the loop ended.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels.UI
{
    /// <summary>
    /// Recalculates the height correction factors of every treatment unit under the given root
    /// areas of a forest database: the old factors are removed and new ones are written with the
    /// weight given to the measured heights.
    /// </summary>
    public partial class RecalculateCorrectionFactorDialog : HeurekaForm
    {
        private readonly DBInfo _forestDb;
        private readonly IEnumerable<Area> _rootAreas;

        public RecalculateCorrectionFactorDialog(DBInfo forestDb, IEnumerable<Area> rootAreas)
        {
            InitializeComponent();
            _forestDb = forestDb;
            _rootAreas = rootAreas;
        }

        private async void _calculateButton_Click(object sender, EventArgs e)
        {
            _calculateButton.Enabled = false;
            Cursor = Cursors.WaitCursor;
            // This stays null only on success. An empty string marks a calculator result of false,
            // and an exception adds a newline and its message, so either can be appended to the
            // failure text as it stands.
            string error = null;
            try
            {
                var calculator = new CorrectionFactorCalculator();
                foreach (Area rootArea in _rootAreas)
                {
                    // The first root area whose calculation returns false ends the loop, so the
                    // areas after it are not processed.
                    if (!await calculator.CalculateAndSaveInBatches(rootArea, (double)_weightNumericUpDown.Value, _forestDb, true))
                    {
                        error = string.Empty;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                error = Environment.NewLine + ex.Message;
            }
            finally
            {
                // These are reset in finally, so the cursor and the button come back even when the
                // calculation throws.
                Cursor = Cursors.Default;
                _calculateButton.Enabled = true;
            }
            if (error == null)
            {
                MessageBox.Show(this, Resources.RecalculateCorrectionFactorDialog_Done, Text);
            }
            else
            {
                MessageBox.Show(this, Resources.RecalculateCorrectionFactorDialog_Calculation_failed + error,
                    Resources.RecalculateCorrectionFactorDialog_Calculation_failed_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void _closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
