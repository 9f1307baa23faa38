using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ToolUtil
{
    /// <summary>
    /// Raises an event on the handlers attached to it; with none attached nothing happens.
    /// </summary>
    public static class EventHandlerHelper
    {
        public static void RaiseEvent(CancelEventHandler handler, object sender, CancelEventArgs e)
        {
            handler?.Invoke(sender, e);
        }
    }
}
