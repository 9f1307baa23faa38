/*
 * Builds a fixed-size dialog entirely in code that names the results folder; clicking the folder
 * link opens that folder, and OK closes the dialog.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Teldevex.Heureka.Geoprocessing.UI.Helpers
{
    /// <summary>
    /// Tells the user where the results were written, with a link that opens that folder.
    /// </summary>
    public class ResultMessageForm : Form
    {
        public ResultMessageForm(string title, string folder)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            // GrowAndShrink fits the form to its flow panel, so a long folder path widens the
            // dialog instead of being cut off.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill };
            layout.Controls.Add(new Label { Text = "The results are saved in the folder", AutoSize = true });
            var folderLink = new LinkLabel { Text = folder, AutoSize = true };
            folderLink.LinkClicked += (sender, e) => Process.Start(folder);
            layout.Controls.Add(folderLink);
            // The button's DialogResult closes a modal ShowDialog with OK, and AcceptButton lets
            // Enter do the same.
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            layout.Controls.Add(okButton);
            Controls.Add(layout);
            AcceptButton = okButton;
        }
    }
}
