/*
 * Keeps a view scale chosen from ten preset steps, starting at 1.0, and moves it one step at a
 * time or sets it to fit a box in a window. Increase and Decrease stay clamped to the first and
 * last preset. FitBoxInWindow keeps the exact fitting scale but moves the step index to the
 * nearest preset, so the next step change snaps back onto the preset list.
 */
using System;
using System.Drawing;

namespace Teldevex.Heureka.DomainLayer.StandVis
{
    public class ZoomLevel
    {
        const int _DEFAULT_ZOOM_LEVEL_IDX = 2;
        int _scaleIdx;
        float _scale;
        float[] _scaleArray = { 0.25f, 0.5f, 1.0f, 2.0f, 3.0f, 5.0f, 7.0f, 10.0f, 15.0f, 20.0f };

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
            int cnt = _scaleArray.GetLength(0);
            _scaleIdx++;
            if (_scaleIdx >= cnt) _scaleIdx = cnt - 1;
            _scale = _scaleArray[_scaleIdx];
        }

        public void Decrease()
        {
            int cnt = _scaleArray.GetLength(0);
            _scaleIdx--;
            if (_scaleIdx < 0) _scaleIdx = 0;
            _scale = _scaleArray[_scaleIdx];
        }

        public void FitBoxInWindow(SizeF box, SizeF win)
        {
            float win_aspect_ratio = win.Width / win.Height;
            // A box relatively wider than the window is limited by width, otherwise by height; one
            // unit is left free. Box 200x100 in window 401x201 has ratio 2 above about 1.995,
            // giving 400 / 200 = 2.0 and nearest preset index 3.
            if (box.Width / box.Height <= win_aspect_ratio)
            {
                _scale = (win.Height - 1) / box.Height;
            }
            else
            {
                _scale = (win.Width - 1) / box.Width;
            }
            int l_best = _DEFAULT_ZOOM_LEVEL_IDX;
            float d_best = float.MaxValue;
            for (int i = 0, cnt = _scaleArray.GetLength(0); i < cnt; i++)
            {
                if (Math.Abs(_scale - _scaleArray[i]) < d_best)
                {
                    d_best = Math.Abs(_scale - _scaleArray[i]);
                    l_best = i;
                }
            }
            _scaleIdx = l_best;
        }
    }
}
