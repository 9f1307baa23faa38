using System;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>Tracks progress of a process</summary>
    public class ProgressCounter
    {
        private readonly int _totalCount;
        private int _count;

        /// <summary>Tracks progress of a process</summary>
        /// <param name="totalCount"></param>
        public ProgressCounter(int totalCount)
        {
            // A positive total is required, so Progress never divides by zero.
            if (totalCount <= 0)
            {
                throw new ArgumentOutOfRangeException("totalCount", "A total <= 0 may not be used");
            }
            _totalCount = totalCount;
        }

        /// <summary>Total number of items to count</summary>
        public int TotalCount
        {
            get { return _totalCount; }
        }

        /// <summary>Number of counted items</summary>
        public int Count
        {
            get { return _count; }
        }

        /// <summary>Returns progress in %</summary>
        public int Progress
        {
            get
            {
                // Rounded percentage; 1 of 3 gives 33, 2 of 3 gives 67.
                return Convert.ToInt32(_count * (float)100 / _totalCount);
            }
        }

        /// <summary>Adds one to count</summary>
        public void Increment()
        {
            // Count stops at the total, so Progress never goes past 100.
            if (_count < _totalCount)
            {
                _count++;
            }
        }

        /// <summary>Adds increment to count</summary>
        public void Increment(int increment)
        {
            // A single increment may not exceed the total; a larger step within range is clamped
            // to the total.
            if (increment < 0 || increment > _totalCount)
            {
                throw new ArgumentOutOfRangeException("increment", "An increment < 0 or > total may not be used");
            }

            // Compared as remaining versus step, so _count + increment is never computed and
            // cannot overflow.
            if (_totalCount - _count <= increment)
            {
                _count = _totalCount;
            }
            else
            {
                _count += increment;
            }
        }

        /// <summary>Resets counter to 0</summary>
        public void Reset()
        {
            _count = 0;
        }
    }
}
