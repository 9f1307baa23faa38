/*
 * Runs an action on a Windows Forms control, marshalling it onto the control's owning thread
 * through a blocking Invoke when required.
 */
using System;
using System.Windows.Forms;

namespace Teldevex.Heureka.Geoprocessing.Helpers
{
    public static class ThreadingHelpers
    {
        public static void InvokeIfRequired(this Control c, Action<Control> action)
        {
            if (c.InvokeRequired)
            {
                c.Invoke(new Action(() => action(c)));
            }
            else
            {
                action(c);
            }
        }
    }
}
