/*
 * A contract for reporting percentage progress with a message and raising an event for listeners.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.HabitatModel2
{
    public interface IProgressHandler
    {
        void NotifyProgress(int percent, string message);
        event EventHandler<ProgressChangedEventArgs> OnProgressChanged;
    }
}
