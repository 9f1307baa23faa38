/*
 * Exposes whether an object is valid, a message for the invalid case, and an event raised when
 * validity changes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
    public interface IValidatable
    {
        bool IsValid { get; }
        string InvalidMessage { get; }
        event EventHandler<ValidChangedEventArgs> ValidChanged;
    }
}
