/*
 * Defines how a 3D visual is drawn: the normal way or stem only.
 */
using Teldevex.Heureka.BaseLayer.Geometry2d;

namespace View3D.Visual3D
{
    public enum ViewState { Normal, StemOnly };
}
