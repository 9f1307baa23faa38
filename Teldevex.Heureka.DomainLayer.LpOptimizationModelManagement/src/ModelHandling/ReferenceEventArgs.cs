/*
 * Carries the previous and new string value of a changed reference to event handlers, fixed once
 * at construction.
 */
using System;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    public class ReferenceEventArgs : EventArgs
    {
        public readonly string OldValue;
        public readonly string NewValue;
        public ReferenceEventArgs(string o, string n)
        {
           OldValue=o;
           NewValue=n;
        }
    }

}
