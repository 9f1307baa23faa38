namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    using System.Drawing;

    /// <summary>
    /// This class represents the graphics context for the backing buffer.
    /// This class is used currently as a cached image in VisualForest drawing.
    /// </summary>
    public class BackBuffer
    {
        private Bitmap _bmp;
        private Graphics _g;
        private bool _redraw;

        /// <summary>
        /// Constructor to this class
        /// </summary>
        /// <param name="width">Width of the cached image for VisualForest</param>
        /// <param name="height">Height of the cached image for VisualForest</param>
        public BackBuffer(int width, int height)
        {
            this._bmp = new Bitmap(width, height);
            this._g = Graphics.FromImage(this._bmp);
            this.Redraw = true;
        }

        /// <summary>
        /// Boolean for if flushing is to be used to redraw or use Graphics context for drawing
        /// </summary>
        public bool Redraw
        {
            get { return this._redraw; }
            set
            {
                this._redraw = value;
            }
        }

      
        /// <summary>
        /// Redraw boolean becomes true when this method is called.
        /// </summary>
        /// <param name="width">New width of the cached image</param>
        /// <param name="height">New Height of the cached image</param>
        public void Resize(int width, int height)
        {
            this._g.Dispose();
            this._bmp.Dispose();
            this._bmp = new Bitmap(width, height);
            this._g = Graphics.FromImage(this._bmp);
            this.Redraw = true;
        }

        /// <summary>
        /// Read only property for the cached image Graphics context
        /// </summary>
        public Graphics Graphics
        {
            get { return this._g; }
        }

        /// <summary>
        /// Read only property for the cached image
        /// </summary>
        public Bitmap Bitmap
        {
            get { return this._bmp; }
        }
    }//backbuffer
}
