using System;
using System.Drawing;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    /// <summary>
    /// Wrapper for doing reversible draw operations in a control.
    /// </summary>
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

        /// <summary>
        /// Draws a line in the target control
        /// </summary>
        /// <param name="p1">First point</param>
        /// <param name="p2">Second point</param>
        public void DrawLine(Point p1, Point p2)
        {
            Point sPoint1 = _target.PointToScreen(p1);
            Point sPoint2 = _target.PointToScreen(p2);
            // Reversible drawing XORs onto the screen, so drawing the same line again erases it;
            // coordinates must be in screen space.
            ControlPaint.DrawReversibleLine(sPoint1, sPoint2, _target.BackColor);
        }

        /// <summary>
        /// Draws a line in the target control
        /// </summary>
        /// <param name="x1">X coordinate of the first point</param>
        /// <param name="y1">Y coordinate of the first point</param>
        /// <param name="x2">X coordinate of the second point</param>
        /// <param name="y2">Y coordinate of the second point</param>
        public void DrawLine(int x1, int y1, int x2, int y2)
        {
            DrawLine(new Point(x1, y1), new Point(x2, y2));
        }

        /// <summary>
        /// Draws a rectangle in this control.
        /// </summary>
        /// <param name="rec">The rectangle</param>
        /// <param name="style">The style to use</param>
        public void DrawRectangle(Rectangle rec, FrameStyle style)
        {
            ControlPaint.DrawReversibleFrame(_target.RectangleToScreen(rec), _target.BackColor, style);
        }

        /// <summary>
        /// Draws a rectangle from p1 to p2 in this control
        /// </summary>
        /// <param name="p1">One corner</param>
        /// <param name="p2">The opposite corner</param>
        /// <param name="style">The style to use</param>
        public void DrawRectangle(Point p1, Point p2, FrameStyle style)
        {
            DrawRectangle(p1.X, p1.Y, p2.X, p2.Y, style);
        }

        /// <summary>
        /// Draws a rectangle from p1 to p2 in this control
        /// </summary>
        /// <param name="x1">X coordinate for p1</param>
        /// <param name="y1">Y coordinate for p1</param>
        /// <param name="x2">X coordinate for p2</param>
        /// <param name="y2">Y coordinate for p2</param>
        /// <param name="style">The style to use</param>
        public void DrawRectangle(int x1, int y1, int x2, int y2, FrameStyle style)
        {
            int x= Math.Min(x1,x2);
            int y = Math.Min(y1, y2);
            // Width and height add 1 so both corner pixels are included. Example: x from 2 to 5
            // gives width 4.
            int xs=Math.Max(x1,x2)-x+1;
            int ys=Math.Max(y1,y2)-y+1;
            DrawRectangle(new Rectangle(x, y, xs, ys), style);
        }

    }

}
