/*
 * Shows a named docking content. The content is obtained through DockingHelper.GetContent. If it
 * is already docked, it is brought to the front and its control is focused; otherwise it is added
 * to the docking manager in the given default state.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;

namespace Teldevex.Heureka.BaseLayer.UICommands
{
    public class OpenContentPageCommand : CommandBase
    {
        DockingManager _dockingManager;
        State _defaultState;

        string _contentName;
        GetControl _getControl;
        CloseControl _closeControl;

        /// <summary>
        /// Leaves the close callback null.
        /// </summary>
        public OpenContentPageCommand(DockingManager dockingManager, string contentName, State defaultState, GetControl getControl)
        {
            this._dockingManager = dockingManager;
            this._defaultState = defaultState;
            this._contentName = contentName;
            this._getControl = getControl;
        }

        public OpenContentPageCommand(DockingManager dockingManager, string contentName, State defaultState, GetControl getControl, CloseControl closeControl)
        {
            this._dockingManager = dockingManager;
            this._defaultState = defaultState;
            this._contentName = contentName;
            this._getControl = getControl;
            this._closeControl = closeControl;
        }


        public override void Do()
        {
            // The content name and both callbacks are passed to DockingHelper.GetContent, which
            // supplies the content.
            Content content = DockingHelper.GetContent(_contentName, _getControl, _dockingManager, _closeControl);

            if (content.IsDocked)
            {
                content.BringToFront();
                content.Control.Focus();
            }
            else
            {
                // Content that is not docked is added in the state given at construction.
                _dockingManager.AddContentWithState(content, _defaultState);
            }
        }
    }
}
