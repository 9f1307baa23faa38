/*
 * Keeps an offscreen bitmap together with a Graphics that draws into it, so content can be painted
 * once and copied out. The Redraw flag is raised whenever the bitmap is created or replaced,
 * because a new bitmap is blank.
 */
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class BackBuffer
    {
        private Bitmap _bmp;
        private Graphics _g;
        /// <summary>
        /// Only ever set to true by this class; clearing it after repainting is left to whoever
        /// uses the buffer.
        /// </summary>
        private bool _redraw;

        public BackBuffer(int width, int height)
        {
            _bmp = new Bitmap(width, height);
            _g = Graphics.FromImage(_bmp);
            this.Redraw = true;
        }
        public bool Redraw
        {
            get
            {
                return _redraw;
            }
            set
            {
                _redraw = value;
            }
        }
        public void Resize(int width, int height)
        {
            // The old Graphics is disposed here along with its bitmap; only the new one is valid
            // after Resize.
            _g.Dispose();
            _bmp.Dispose();
            _bmp = new Bitmap(width, height);
            _g = Graphics.FromImage(_bmp);
            this.Redraw = true;
        }
        public Graphics Graphics
        {
            get
            {
                return _g;
            }
        }

        public Bitmap Bitmap
        {
            get
            {
                return _bmp;
            }
        }
    }

}
