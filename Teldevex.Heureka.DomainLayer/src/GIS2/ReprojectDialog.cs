/*
 * Asks which way a layer whose coordinate system differs from the map's is brought together with
 * it: the map (and its other layers) into the layer's system, or the layer's data into the map's.
 * Written from HeurekaMap's call: built with the layer's and the map's projection, shown modally,
 * OK accepts and SelectedOption tells the choice.
 */
using System.Windows.Forms;
using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.GIS2
{
    public class ReprojectDialog : HeurekaForm
    {
        private readonly RadioButton _reprojectMapRadioButton;
        private readonly RadioButton _reprojectAreaRadioButton;

        public ReprojectDialog(ProjectionInfo layerProjection, ProjectionInfo mapProjection)
        {
            Text = "Coordinate system";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(440, 150);

            var label = new Label
            {
                Text = "The new layer is in another coordinate system than the map.",
                Location = new System.Drawing.Point(12, 12),
                AutoSize = true
            };
            _reprojectMapRadioButton = new RadioButton
            {
                Text = "Reproject the map to the layer's system (" + layerProjection?.Name + ")",
                Location = new System.Drawing.Point(12, 40),
                AutoSize = true,
                Checked = true
            };
            _reprojectAreaRadioButton = new RadioButton
            {
                Text = "Reproject the layer to the map's system (" + mapProjection?.Name + ")",
                Location = new System.Drawing.Point(12, 66),
                AutoSize = true
            };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(272, 110) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(356, 110) };
            Controls.AddRange(new Control[] { label, _reprojectMapRadioButton, _reprojectAreaRadioButton, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public ReprojectDialogResult SelectedOption
        {
            get { return _reprojectMapRadioButton.Checked ? ReprojectDialogResult.ReprojectMap : ReprojectDialogResult.ReprojectArea; }
        }
    }
}
