/*
 * Arranges the visible child controls in an equal-cell grid. The column count is chosen so that
 * each cell's width-to-height ratio comes closest to TargetRatio. The first Paint triggers the
 * layout. After that, resizing the panel or showing or hiding a child recomputes it, because
 * ControlAdded and ControlRemoved hook each child's VisibleChanged event.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms
{
    public class GridFlowPanel : UserControl
    {
	    public double TargetRatio { get; set; }

        public GridFlowPanel()
        {
            InitializeComponent();
            TargetRatio = 1.0;
        }

	    /// <summary>
	    /// Set after the first completed layout; only Paint checks it, so Resize and visibility
	    /// changes always lay out again.
	    /// </summary>
	    private bool _controlsSetup;
	    private System.ComponentModel.IContainer components;

        private void GridFlowPanel_Paint(object sender, PaintEventArgs e)
        {
            if (!_controlsSetup)
            {
                setupControlSizesAndPositions();
            }
        }

        private void setupControlSizesAndPositions()
        {
            var controls = Controls.Cast<Control>().Where(c => c.Visible).ToList();
            var count = controls.Count();

            double? bestRatio = null;
            var bestCols = -1;
            var bestWidth = -1;
            var bestHeight = -1;

            // Tries each column count and keeps the one whose cell ratio is nearest the target.
            // For example, with 4 controls in a 400x200 panel and a target of 1.0: 1 column gives
            // a ratio of 8, 2 columns give 2, 3 columns are skipped, and 4 columns give 0.5, so 4
            // columns win.
            for (var cols = 1; cols <= count; cols++)
            {
                // Integer ceiling of count / cols.
                var rows = count / cols + Math.Min(count % cols, 1);
                // With more than three controls, count - 1 columns would leave a single control
                // alone on the second row, so that count is never chosen.
                var isBestLastRow = cols == count - 1;
                if (isBestLastRow && count > 3)
                {
                    continue;
                }

                var cWidth = Width / cols;
                var cHeight = Height / rows;

	            var ratio = (double)cWidth / cHeight;
                // The strict comparison keeps the earlier, smaller column count when two ratios
                // tie.
                if (bestRatio is not null && !(Math.Abs(ratio - TargetRatio) < bestRatio))
                {
                    continue;
                }

                bestCols = cols;
                bestRatio = Math.Abs(ratio - TargetRatio);
                bestWidth = cWidth;
                bestHeight = cHeight;
            }

            // Reached only with no visible controls; the flag stays false, so the next Paint tries
            // again.
            if (bestRatio is null)
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                var control = controls[i];
                control.Dock = DockStyle.None;

                if (control is UserControl uc)
                {
                    uc.BorderStyle = BorderStyle.FixedSingle;
                }

                var firstCol = i % bestCols == 0;
                var lastCol = i % bestCols == bestCols - 1;
                var firstRow = i / bestCols == 0;
                var lastRow = i / bestCols == (count - 1) / bestCols;

                // Every control except those in the last column or row is trimmed by 2 pixels, and
                // every one except those in the first column or row is shifted by 2 pixels, which
                // leaves gaps between neighbours.
                control.Width = bestWidth - (lastCol ? 0 : 2);
                control.Height = bestHeight - (lastRow ? 0 : 2);
                control.Location = new Point(
	                bestWidth * (i % bestCols) + (firstCol ? 0 : 2),
	                bestHeight * (i / bestCols) + (firstRow ? 0 : 2));
            }

            _controlsSetup = true;
        }

        private void GridFlowPanel_Resize(object sender, EventArgs e)
        {
            setupControlSizesAndPositions();
        }

        private void GridFlowPanel_ControlAdded(object sender, ControlEventArgs e)
        {
	        // Hooking each child means that hiding or showing it reflows the grid; the handler is
	        // removed again in ControlRemoved.
	        e.Control.VisibleChanged += innerControlVisibleChanged;
        }

        private void GridFlowPanel_ControlRemoved(object sender, ControlEventArgs e)
        {
	        e.Control.VisibleChanged -= innerControlVisibleChanged;
		}

        private void innerControlVisibleChanged(object sender, EventArgs e)
        {
	        setupControlSizesAndPositions();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components is not null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            //GridFlowPanel
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "GridFlowPanel";
            ControlAdded += new ControlEventHandler(GridFlowPanel_ControlAdded);
            ControlRemoved += new ControlEventHandler(GridFlowPanel_ControlRemoved);
            Paint += new PaintEventHandler(GridFlowPanel_Paint);
            Resize += new EventHandler(GridFlowPanel_Resize);
            ResumeLayout(false);
        }
    }
}
