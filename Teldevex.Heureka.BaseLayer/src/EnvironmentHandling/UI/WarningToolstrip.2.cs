/*
 * A tool strip that draws a warning triangle and label in an 80-pixel zone to the right of its
 * items while ShowWarning is true. A 300 ms timer toggles the triangle so it blinks. The zone is
 * recomputed when the strip is resized or a control is added. A click inside the zone hides the
 * warning and raises WarningClicked.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling.UI
{
	class WarningToolstrip : ToolStrip
	{
		private readonly Image _image;
		private bool _showWarning;
		private readonly Timer _timer;
		private bool _showingTriangle = true;
		private Rectangle _zone;

		public bool ShowWarning
		{
			get { return _showWarning; }
			set
			{
				// The timer is started or stopped only on a real change, and the zone is repainted
				// to show or hide the drawing.
				if (_showWarning != value)
				{
					if (value)
					{
						_timer.Start();
					}
					else
					{
						_timer.Stop();
					}
					_showWarning = value;
					Invalidate(_zone);
				}
			}
		}

		public event EventHandler<EventArgs> WarningClicked;
		public WarningToolstrip()
		{
			_image = Resource1.warning;
			// This placeholder zone is replaced a few lines later by fixWarningZone.
			_zone = new Rectangle(429, 0, 80, Height);

			_timer = new Timer {Interval = 300};
			_timer.Tick += TimerOnTick;

			MouseClick += OnMouseClick;
			Resize += (o, e) => { fixWarningZone(); };
			ControlAdded += (o, e) => { fixWarningZone(); };

			fixWarningZone();
		}

		private void fixWarningZone()
		{
			// The zone starts 5 pixels past the summed Width of every item. For example, items of
			// 100 and 60 pixels give X = 165 and width 80.
			var m = Items.Cast<ToolStripItem>().Sum(i => i.Width);
			_zone = new Rectangle(m + 5, 0, 80, Height);
			Invalidate(_zone);
		}
		private void TimerOnTick(object sender, EventArgs eventArgs)
		{
			_showingTriangle = !_showingTriangle;
			Invalidate(_zone);
		}
		private void OnMouseClick(object sender, MouseEventArgs mouseEventArgs)
		{
			// Only clicks while the warning is shown and someone is subscribed count. Both edges
			// of the zone are inclusive.
			if (ShowWarning && WarningClicked != null)
				if (mouseEventArgs.X >= _zone.X && mouseEventArgs.X <= _zone.X + _zone.Width && mouseEventArgs.Y >= _zone.Y &&
					mouseEventArgs.Y <= _zone.Y + _zone.Height)
				{
					// The warning is hidden before the event is raised, so handlers already see it
					// off.
					ShowWarning = false;
					WarningClicked(this, EventArgs.Empty);
				}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!ShowWarning)
				return;
			var font = new Font("Arial", 8);
			var brush = new SolidBrush(Color.Black);
			var txt = Resource1.WarningToolstrip_Warnings;
			var txtsize = e.Graphics.MeasureString(txt, font);

			// The text is positioned from the image width whether or not the triangle is drawn, so
			// the label stays still while the triangle blinks.
			if (_showingTriangle)
				e.Graphics.DrawImage(_image, _zone.X, (Height - _image.Height) / 2, 16, 16);

			e.Graphics.DrawString(txt, font, brush, _zone.X + _image.Width + 2, (Height - txtsize.Height) / 2);
			brush.Dispose();
			font.Dispose();
		}
	}
}
