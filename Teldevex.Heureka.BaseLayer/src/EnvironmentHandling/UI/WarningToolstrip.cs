/*
 * Toolbar that, while ShowWarning is on, paints a warning image and a label just past its last
 * item and treats that area as a click zone. A 300 ms timer toggles the image on and off to make
 * it flash while the label stays visible. The zone is recomputed on resize and when controls are
 * added. Clicking inside the zone hides the marker and raises WarningClicked.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling.UI
{
    internal class WarningToolstrip : ToolStrip
    {
        private Image _image;
        private bool _showWarning;
        /// <summary>
        /// Flipped on every timer tick; the image is drawn only while this is true.
        /// </summary>
        private bool _showingTriangle = true;
        private Timer _timer;
        /// <summary>
        /// Area used both for hit-testing and for repainting; 80 pixels wide and the strip's full
        /// height.
        /// </summary>
        private Rectangle _zone;
        public event EventHandler<EventArgs> WarningClicked;

        public WarningToolstrip()
        {
            _image = Resource1.warning;
            // Replaced by fixWarningZone at the end of the constructor.
            _zone = new Rectangle(429, 0, 80, Height);

            _timer = new Timer();
            _timer.Interval = 300;
            _timer.Tick += TimerOnTick;

            MouseClick += OnMouseClick;

            Resize += (o, e) =>
            {
                fixWarningZone();
            };

            ControlAdded += (o, e) =>
            {
                fixWarningZone();
            };

            fixWarningZone();
        }

        private void fixWarningZone()
        {
            // Calculate the sum of widths of each ToolStripItem
            int sumWidths = Items.Cast<ToolStripItem>().Sum(i => i.Width);
            // E.g. items 30, 120 and 20 pixels wide put the zone at x = 175.
            _zone = new Rectangle(sumWidths + 5, 0, 80, Height);
            Invalidate(_zone);
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            _showingTriangle = !_showingTriangle;
            // Only the zone is invalidated, so the rest of the strip is not repainted.
            Invalidate(_zone);
        }

        private void OnMouseClick(object sender, MouseEventArgs mouseEventArgs)
        {
            // Both edges count as inside; without a subscriber the click is ignored and the marker
            // keeps flashing.
            if (ShowWarning && WarningClicked != null
                && mouseEventArgs.X >= _zone.X && mouseEventArgs.X <= _zone.X + _zone.Width
                && mouseEventArgs.Y >= _zone.Y && mouseEventArgs.Y <= _zone.Y + _zone.Height)
            {
                ShowWarning = false;
                WarningClicked(this, EventArgs.Empty);
            }
        }

        public bool ShowWarning
        {
            get { return _showWarning; }
            set
            {
                // Acting only on a change keeps repeated assignments from restarting the timer or
                // repainting.
                if (_showWarning != value)
                {
                    if (value)
                        _timer.Start();
                    else
                        _timer.Stop();

                    _showWarning = value;
                    Invalidate(_zone);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // base.OnPaint has already drawn the items; the marker is drawn over them only while
            // it is switched on.
            if (!ShowWarning)
            {
                return;
            }

            Font fontText = new Font("Arial", 8F);
            SolidBrush sbText = new SolidBrush(Color.Black);

            string entireString = Resource1.WarningToolstrip_Warnings;
            SizeF entireTextDimensions = e.Graphics.MeasureString(entireString, fontText);

            if (_showingTriangle)
            {
                // The image is scaled to 16 by 16 but centred by its own height, and the text is
                // offset by its own width plus 2.
                e.Graphics.DrawImage(_image, _zone.X, (Height - _image.Height) / 2, 16, 16);
            }
            e.Graphics.DrawString(entireString, fontText, sbText, _zone.X + _image.Width + 2, (Height - entireTextDimensions.Height) / 2);
            sbText.Dispose();
            fontText.Dispose();
        }
    }
}
