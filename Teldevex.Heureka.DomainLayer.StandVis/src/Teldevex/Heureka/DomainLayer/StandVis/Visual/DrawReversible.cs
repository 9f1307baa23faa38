/*
 * Draws lines and frames over a control with ControlPaint's reversible drawing, which works in
 * screen coordinates, so each method first converts client coordinates. Drawing a shape a second
 * time restores what was underneath, so a shape is erased by repeating the call with the same
 * arguments.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class DrawReversible
    {
        private Control _target;

        public Control Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public DrawReversible(Control target)
        {
            _target = target;

        }

        public void DrawLine(Point p1, Point p2)
        {
            Point pt1 = _target.PointToScreen(p1);
            Point pt2 = _target.PointToScreen(p2);
            ControlPaint.DrawReversibleLine(pt1, pt2, _target.BackColor);
        }

        public void DrawLine(int x1, int y1, int x2, int y2)
        {
            DrawLine(new Point(x1, y1), new Point(x2, y2));
        }


        /// <summary>
        /// Draws a rectangle in client coordinates
        /// </summary>
        /// <param name="rec"></param>
        /// <param name="style"></param>
        public void DrawRectangle(Rectangle rec, FrameStyle style)
        {
            // BackColor lets ControlPaint choose a frame colour that contrasts with the control's
            // background.
            ControlPaint.DrawReversibleFrame(_target.RectangleToScreen(rec), _target.BackColor, style);
        }

        public void DrawRectangle(Point p1, Point p2, FrameStyle style)
        {
            DrawRectangle(p1.X, p1.Y, p2.X, p2.Y, style);
        }

        public void DrawRectangle(int x1, int y1, int x2, int y2, FrameStyle style)
        {
            // Corners may come in any order; (10,5) and (3,8) give x 3, y 5, width 8 and height 4,
            // where the +1 counts both edge pixels.
            int xmin = Math.Min(x1, x2);
            int ymin = Math.Min(y1, y2);
            int width = Math.Max(x1, x2) - xmin + 1;
            int height = Math.Max(y1, y2) - ymin + 1;
            DrawRectangle(new Rectangle(xmin, ymin, width, height), style);
        }
    }
}
