// CurveFitting, a replacement of the one type the program uses: the interface of a fitted curve
// that an MCDA value function holds (its defining points and its value at x). Written from the
// callers; nothing in the program creates a curve, saved value functions bring their own.
using System.Windows;

namespace CurveFitting
{
    public interface ICurveFitFunction
    {
        /// <summary>The points the curve was fitted to.</summary>
        IList<Point> Points { get; }

        /// <summary>The curve's value at x.</summary>
        double GetYValue(double x);
    }
}
