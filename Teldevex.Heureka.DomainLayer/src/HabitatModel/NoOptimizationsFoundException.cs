/*
 * Exception with no message, built through the base parameterless constructor.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class NoOptimizationsFoundException : Exception
    {
        public NoOptimizationsFoundException()
            : base()
        {

        }
    }
}
