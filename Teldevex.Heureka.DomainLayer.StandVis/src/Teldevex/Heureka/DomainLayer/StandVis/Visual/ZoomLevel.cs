/*
 * Holds the view's zoom scale, stepped through a fixed table of ten scales that starts at index 2,
 * which is 1.0. Increase and Decrease move one step and stop at the table ends. FitBoxInWindow
 * sets an exact fitting scale and moves the index to the nearest table entry, so the next step
 * continues from that entry.
 */
using System;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    public class ZoomLevel
    {
        private const int _DEFAULT_ZOOM_LEVEL_IDX = 2;
        float[] _scaleArray = { 0.25f, 0.5f, 1.0f, 2.0f, 3.0f, 5.0f, 7f, 10.0f, 15.0f, 20.0f};

        int _scaleIdx;

        float _scale;
        public float Scale
        {
            get { return _scale; }
        } 

        public ZoomLevel()
        {
            Reset();
        }

        public void Reset()
        {
            _scaleIdx = _DEFAULT_ZOOM_LEVEL_IDX;
            _scale = _scaleArray[_scaleIdx];
        }

        public void Increase()
        {
            int n = this._scaleArray.GetLength(0);
            _scaleIdx += 1;
            if (_scaleIdx >= n)
                _scaleIdx = n - 1;
            _scale = _scaleArray[_scaleIdx];
        }

        public void Decrease()
        {
            int n = this._scaleArray.GetLength(0);
            _scaleIdx -= 1;
            if (_scaleIdx < 0)
                _scaleIdx = 0;
            _scale = _scaleArray[_scaleIdx];
        }

        public void FitBoxInWindow(SizeF box, SizeF win)
        {
            // Fits the height when the box is relatively taller than the window, otherwise the
            // width, leaving one pixel. Example: a 100x50 box in an 800x600 window gives 7.99, the
            // nearest entry is 7, and Increase then gives 10.
            float boxratio = win.Width / win.Height;

            if ( (box.Width / box.Height) <= boxratio )
            {
                _scale = (win.Height - 1.0f) / box.Height;
            }
            else
            {
                _scale = (win.Width - 1.0f) / box.Width;                
            }

            int newidx = _DEFAULT_ZOOM_LEVEL_IDX;
            float dif = float.MaxValue;
            int n = this._scaleArray.GetLength(0);
            for (var i = 0; i < n; ++i)
            {
                if (Math.Abs(_scale - _scaleArray[i]) < dif)
                {
                    dif = Math.Abs(_scale - _scaleArray[i]);
                    newidx = i;
                }
            }

            _scaleIdx = newidx;
        }
    }
}
