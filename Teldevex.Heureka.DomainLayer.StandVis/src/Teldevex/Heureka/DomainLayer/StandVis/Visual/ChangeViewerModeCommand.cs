/*
 * A command that switches the 2D viewer to the info, draw or select tool when Do runs. When
 * switching to draw or select, it also clears the forest's info object and calls
 * VisualForestHasChanged so the cleared state is passed on.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis.Visual
{
    using Teldevex.Heureka.BaseLayer.CommandHandling;

    public class ChangeViewerModeCommand : CommandBase
    {
        private View2DUC.ToolType _toolType;
        private View2DUC _view2d;
        private VisualForestManager _visualForestManager;

        public ChangeViewerModeCommand(View2DUC.ToolType toolType, View2DUC view2d, VisualForestManager visualForestManager)
        {
            _toolType = toolType;
            _view2d = view2d;
            _visualForestManager = visualForestManager;
        }

        public override void Do()
        {
            // Any tool type other than Info and Draw falls to the default branch and gets select
            // mode.
            switch (_toolType)
            {
                case View2DUC.ToolType.Info:
                    _view2d.SetInfoMode();
                    break;
                case View2DUC.ToolType.Draw:
                    _view2d.SetDrawMode();
                    // The manager and its forest may be null; in that case only the viewer mode
                    // changes.
                    if (_visualForestManager != null && _visualForestManager.VisualForest != null)
                    {
                        _visualForestManager.VisualForest.ClearInfoObject();
                        _visualForestManager.VisualForestHasChanged();
                    }
                    break;
                default:
                    _view2d.SetSelectMode();
                    if (_visualForestManager != null && _visualForestManager.VisualForest != null)
                    {
                        _visualForestManager.VisualForest.ClearInfoObject();
                        _visualForestManager.VisualForestHasChanged();
                    }
                    break;
            }
        }
    }
}
