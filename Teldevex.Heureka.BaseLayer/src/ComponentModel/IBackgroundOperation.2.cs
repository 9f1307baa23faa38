/*
 * Declares work started by DoWork that reports progress through cancelable events, plus a
 * long-running variant that adds a big-step count and status events.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
    public interface IBackgroundOperation
    {
        event System.ComponentModel.CancelEventHandler ProgressChanged;
        event System.ComponentModel.CancelEventHandler WorkChanged;
        void DoWork();
    }

    public interface ILongRunningOperation : IBackgroundOperation
    {
        int NumberOfBigSteps { get; }
        event EventHandler<StatusEventArgs> StatusChanged;
    }
}
