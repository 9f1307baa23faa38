/*
 * Square colour in a checkerboard; None is 0 and the default.
 */
namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public enum CheckerboardColor
    {
        None,
        Black,
        White
    }
}
