/*
 * Opens a docking content window by name, or brings it forward. DockingHelper finds or builds the
 * Content from the name, the control factory and the optional close callback. Docked content is
 * brought to front and focused. Otherwise the content is added to the docking manager in the
 * configured default state.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Crownwood.DotNetMagic.Docking;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.BaseLayer.UICommands {
    public class OpenContentPageCommand : CommandBase {
        private DockingManager _dockingManager;
        private State _defaultState;
        private string _contentName;
        private GetControl _getControl;
        private CloseControl _closeControl;

        /// <summary>
        /// Leaves _closeControl null, and that null is passed to DockingHelper.GetContent.
        /// </summary>
        public OpenContentPageCommand(DockingManager dockingManager, string contentName, State defaultState, GetControl getControl) {
            _dockingManager = dockingManager;
            _defaultState = defaultState;
            _contentName = contentName;
            _getControl = getControl;
        }
        public OpenContentPageCommand(DockingManager dockingManager, string contentName, State defaultState, GetControl getControl, CloseControl closeControl) {
            _dockingManager = dockingManager;
            _defaultState = defaultState;
            _contentName = contentName;
            _getControl = getControl;
            _closeControl = closeControl;
        }

        public override void Do() {
            Content content = DockingHelper.GetContent(_contentName, _getControl, _dockingManager, _closeControl);
            // Docked content is only raised and focused, so re-running the command does not add it
            // again.
            if (content.IsDocked) {
                content.BringToFront();
                content.Control.Focus();
            }
            else {
                _dockingManager.AddContentWithState(content, _defaultState);
            }
        }
    }
}
