/*
 * Extends a background operation with a count of big steps and status-change events that carry
 * StatusEventArgs.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
    public interface ILongRunningOperation : IBackgroundOperation
    {
        int NumberOfBigSteps { get; }
        event EventHandler<StatusEventArgs> StatusChanged;
    }
}
