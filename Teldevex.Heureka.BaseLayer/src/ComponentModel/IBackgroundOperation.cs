/*
 * Contract for work started by DoWork that reports progress and work changes through cancelable
 * events, so each handler gets a Cancel flag it can set.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
    public interface IBackgroundOperation
    {
        void DoWork();
        event CancelEventHandler ProgressChanged;
        event CancelEventHandler WorkChanged;
    }
}
