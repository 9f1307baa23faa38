/*
 * Declares progress reporting: start with a maximum, step forward, stop, and post messages.
 */
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.UICommands
{
    public interface IProgressReporter
    {
        void Start(int max);
        void IncreaseProgress();
        void Stop();
        void Message(string text);
    }
}
