/*
 * Carries the ModelStatus given to the constructor, in a public field, to handlers of a solved
 * event.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    using System;
    using ModelHandling;


    public class SolvedEventArgs : EventArgs
    {
        public ModelStatus ModelState;

        public SolvedEventArgs(ModelStatus modelState)
        {
            ModelState = modelState;
        }

    }
}
