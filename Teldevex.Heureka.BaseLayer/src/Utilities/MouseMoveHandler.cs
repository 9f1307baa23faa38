/*
 * Raises a static event for every mouse-move message that passes through the application's message
 * loop. The static constructor creates the single filter and registers it, which happens once, the
 * first time the type is used, for example when OnMouseMoved gets its first subscriber.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Fires of an event whenever the mouse moves in the application
    /// </summary>
    public class MouseMoveHandler : IMessageFilter
    {
        static MouseMoveHandler _instance;

        static MouseMoveHandler()
        {
            _instance = new MouseMoveHandler();
            Application.AddMessageFilter(_instance);
        }

        public static event EventHandler OnMouseMoved;

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_MOUSEMOVE)
            {
                if (OnMouseMoved != null)
                    OnMouseMoved(this, EventArgs.Empty);
            }

            // Returning false passes the message on, so controls still receive it.
            return false;
        }

        const int WM_MOUSEMOVE = 0x200;
    }
}
