/*
 * Declares an object that reports whether it is valid, a message for when it is not, and changes
 * in validity.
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
