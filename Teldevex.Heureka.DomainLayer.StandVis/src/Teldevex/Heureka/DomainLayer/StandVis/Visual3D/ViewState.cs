/*
 * Selects what VisualForest3D.Render draws: any state other than Normal skips the blended tree
 * pass.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis.Visual3D
{
    public enum ViewState
    {
        Normal,
        StemOnly
    }
}
